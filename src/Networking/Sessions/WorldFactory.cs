/*
 * Builds a fresh World from the test map regardless of the requested name, which is only logged,
 * and applies fixed entity limits.
 */
using System.Linq;
using Elbevo.Core.ECS.Entities;
using UnityEngine;

namespace Elbevo.Networking.Sessions
{
    public static class WorldFactory
    {
        public static World Build(string mapName, int players, byte startBuddies)
        {
            Debug.Log("Should build map: " + mapName);
            var (heightmap, spawns, boxSpawner) = TestMapBuilder.Build();

            // Only the first `players` spawn points become base positions; asking for more than
            // the map has yields fewer.
            return new World(new WorldParams
            {
                _width = heightmap.GetLength(0),
                _height = heightmap.GetLength(1),
                _maxBuddiesPerPlayer = 4,
                _maxBoxes = 20,
                _maxItems = 50,
                _maxProjectiles = 20,
                _maxVehicles = 10,
                _playerBasePositions = spawns.Take(players).ToArray(),
                _startBuddies = startBuddies,
                _boxSpawner = boxSpawner
            })
            {
                // Width and height above come from this same heightmap, so the world's dimensions
                // match its terrain.
                _heightMap = heightmap
            };
        }
    }
}
