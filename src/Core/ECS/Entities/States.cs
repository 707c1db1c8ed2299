/*
 * Plain value structs for the simulated entities; World keeps them in lists and arrays, and code
 * changes one by copying it out, editing it and writing it back. A base's _buddyIds refer to
 * buddies by id, with 0 meaning an empty slot.
 */
using System.Numerics;
using Elbevo.Core.ECS.Types;

namespace Elbevo.Core.ECS.Entities
{
    /// <summary>
    /// Id 0 marks an empty slot.
    /// </summary>
    public struct BuddyState
    {
        public uint _id;
        public Vector3 _position;
        public Vector3 _velocity;
        public Vector2 _facing;
        public float _groundHeight;
        public int _health;
        public int _ammo;
        public WeaponType _weaponType;
        public uint _vehicleId;
    }

    public struct BaseState
    {
        public Vector3 _position;
        public uint[] _buddyIds;
        /// <summary>
        /// -1 means the base has no active buddy.
        /// </summary>
        public int _activeBuddyIndex;
        public BoxBuildType _boxOrderType;
    }

    public struct BoxState
    {
        public uint _id;
        public Vector3 _position;
    }

    public struct ItemState
    {
        public uint _id;
        public Vector3 _position;
    }

    public struct ProjectileState
    {
        public uint _id;
        public Vector3 _position;
    }

    public struct VehicleState
    {
        public uint _id;
        public Vector3 _position;
    }
}
