// A plain stand-in of the Unity engine's particles, audio, rendering, UI, logging and application:
// nothing is drawn or heard; each keeps the state that the game's scripts and the host read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plays for duration seconds of game time.</summary>
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public float duration = 1;
        internal float rateOverDistance;
        float playedAt = float.NegativeInfinity;

        void Awake()
        {
            if (playOnAwake)
                Play();
        }

        public void Play() => playedAt = Time.time;
        public bool isPlaying => Time.time < playedAt + duration;
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Writes through to its system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) => this.system = system;

            public float rateOverDistance { set => system.rateOverDistance = value; }
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Plays its clip: while looping until stopped, else for the clip's length.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float playedAt;

        public void Play()
        {
            playing = true;
            playedAt = Time.time;
        }

        public void Stop() => playing = false;
        public bool isPlaying => playing && (loop || Time.time < playedAt + clip.length);
    }

    public class Material
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Camera : Behaviour
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
