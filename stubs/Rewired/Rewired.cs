// A plain stand-in of the Rewired input manager: no device is read; the host sets each action's
// axis or presses its button. Only the members that the game's scripts and the host call.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        /// <summary>The host puts in a new set of players when it loads a scene.</summary>
        public static PlayerHelper players = new PlayerHelper();
    }

    public class PlayerHelper
    {
        readonly List<Player> list = new List<Player>();

        public Player GetPlayer(int playerId)
        {
            while (list.Count <= playerId)
                list.Add(new Player());
            return list[playerId];
        }
    }

    public class Player
    {
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        readonly Dictionary<string, int> pressedFor = new Dictionary<string, int>();

        public float GetAxis(string actionName) => axes.GetValueOrDefault(actionName);
        public float GetAxisRaw(string actionName) => axes.GetValueOrDefault(actionName);

        /// <summary>True in the one frame after the host pressed the button.</summary>
        public bool GetButtonDown(string actionName) => pressedFor.GetValueOrDefault(actionName, -1) == Time.frameCount;

        public void SetAxis(string actionName, float value) => axes[actionName] = value;
        public void Press(string actionName) => pressedFor[actionName] = Time.frameCount + 1;
    }
}
