/*
 * Holds per-match player data and colors as a single shared instance: the first Awake claims
 * Instance, and any later copy destroys its own GameObject.
 */
using System.Collections.Generic;
using Elbevo.Core.Networking.Types.Types;
using UnityEngine;

namespace Elbevo.Game
{
    public class MatchData : MonoBehaviour
    {
        public static MatchData Instance { get; set; }
        public Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow };

        public List<PlayerData> PlayerData { get; set; }

        public void Awake()
        {
            if (Instance && Instance != this)
                Destroy(gameObject);
            else
                Instance = this;
        }
    }
}
