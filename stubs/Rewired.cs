// Stand-in for the input plug-in (Rewired) and its devices: buttons are held and released by a
// call of the example or a test.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static bool isReady = true;
        public static readonly Players players = new Players();
    }

    public class Players
    {
        readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId)
        {
            if (!players.ContainsKey(playerId))
            {
                players[playerId] = new Player();
            }
            return players[playerId];
        }
    }

    public class Player
    {
        // Each held button, with the frame in which its press counts.
        readonly Dictionary<string, int> held = new Dictionary<string, int>();

        /// <summary>
        /// Holds the button from the next frame on; GetButtonDown is true in that frame only.
        /// </summary>
        public void Press(string actionName)
        {
            held[actionName] = Time.frameCount + 1;
        }

        public void Release(string actionName)
        {
            held.Remove(actionName);
        }

        public bool GetButton(string actionName)
        {
            return held.ContainsKey(actionName);
        }

        public bool GetButtonDown(string actionName)
        {
            return held.TryGetValue(actionName, out int frame) && frame == Time.frameCount;
        }
    }
}
