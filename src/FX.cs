/*
 * Removes a one-shot effect object after all of its child particle systems and audio sources have
 * stopped playing. The children are collected once in Start.
 */
using UnityEngine;

public class FX : MonoBehaviour
{
    private ParticleSystem[] particles;
    AudioSource[] audioSources;

    void Start()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
        audioSources = GetComponentsInChildren<AudioSource>();
    }	
	
	void Update ()
    {
        // If the object has no particle systems or audio sources, destroy stays true and the
        // object is removed on its first Update.
        bool destroy = true;
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i].isPlaying)
            {
                destroy = false;
            }
        }
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].isPlaying)
            {
                destroy = false;
            }
        }
        if (destroy)
            Destroy(gameObject);
	}
}
