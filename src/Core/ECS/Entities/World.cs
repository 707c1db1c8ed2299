/*
 * Holds the whole simulated world: the map size and heights, the bases built from WorldParams, and
 * the lists of buddies and boxes that the simulation stages and IdProvider read and change. The
 * constructor gives each base its starting buddies, taking ids from _nextId in base order, so
 * peers that build from the same parameters get the same ids. GetMapHeight samples the byte
 * heightmap bilinearly; the constructor does not set _heightMap, so it must be assigned before any
 * height is read.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Elbevo.Core.ECS.Types;

namespace Elbevo.Core.ECS.Entities
{
    public class WorldParams
    {
        public int _width;
        public int _height;
        public int _maxBuddiesPerPlayer;
        public int _maxBoxes;
        public int _maxItems;
        public int _maxProjectiles;
        public int _maxVehicles;
        public Vector3[] _playerBasePositions;
        public byte _startBuddies;
        public Vector3 _boxSpawner;
    }

    /// <summary>
    /// The simulated state; player id is the index of the player's base. Entity ids start at 1, as 0
    /// marks an empty slot.
    /// </summary>
    public class World
    {
        public int _tick;
        public int _width;
        public int _height;
        public byte[,] _heightMap;
        public uint _nextId = 1;
        public readonly WorldParams _params;
        public readonly BaseState[] _bases;
        public readonly List<BuddyState> _buddies = new();
        public readonly List<BoxState> _boxes = new();
        public readonly List<BoxState> _boxSpawns = new();
        public readonly List<uint> _despawns = new();

        public World(WorldParams worldParams)
        {
            _params = worldParams;
            _width = worldParams._width;
            _height = worldParams._height;
            _bases = new BaseState[worldParams._playerBasePositions.Length];
            for (var i = 0; i < _bases.Length; i++)
            {
                var position = worldParams._playerBasePositions[i];
                _bases[i] = new BaseState
                {
                    _position = position,
                    _buddyIds = new uint[worldParams._maxBuddiesPerPlayer],
                    _activeBuddyIndex = worldParams._startBuddies > 0 ? 0 : -1,
                    _boxOrderType = BoxBuildType.None
                };
                // With 3 start buddies and 5 slots, base 0 gets ids 1 to 3 and base 1 gets ids 4
                // to 6; Math.Min drops any start buddies beyond the slots, and the unused slots
                // stay 0.
                for (var b = 0; b < Math.Min(worldParams._startBuddies, worldParams._maxBuddiesPerPlayer); b++)
                {
                    _bases[i]._buddyIds[b] = _nextId;
                    _buddies.Add(new BuddyState { _id = _nextId++, _position = position, _groundHeight = position.Y, _health = 100 });
                }
            }
        }

        public bool GetBaseById(byte id, out BaseState state)
        {
            // A byte id cannot be negative, so only the upper bound needs checking.
            state = id < _bases.Length ? _bases[id] : default;
            return id < _bases.Length;
        }

        public bool GetBuddyById(uint id, out BuddyState state)
        {
            var index = _buddies.FindIndex(b => b._id == id);
            state = index >= 0 ? _buddies[index] : default;
            return index >= 0;
        }

        /// <summary>
        /// Height between grid points, interpolated from the four around (x, z); outside the map
        /// the nearest edge is used.
        /// </summary>
        public float GetMapHeight(float x, float z)
        {
            x = Math.Clamp(x, 0f, _width - 1);
            z = Math.Clamp(z, 0f, _height - 1);
            // x0 is capped at _width - 2 so that x0 + 1 stays inside the map; on a 32-wide map, x
            // = 31 gives x0 = 30 and fx = 1, which yields the edge height exactly.
            var x0 = Math.Min((int)x, _width - 2);
            var z0 = Math.Min((int)z, _height - 2);
            var fx = x - x0;
            var fz = z - z0;
            var near = _heightMap[x0, z0] + (_heightMap[x0 + 1, z0] - _heightMap[x0, z0]) * fx;
            var far = _heightMap[x0, z0 + 1] + (_heightMap[x0 + 1, z0 + 1] - _heightMap[x0, z0 + 1]) * fx;
            return near + (far - near) * fz;
        }
    }
}
