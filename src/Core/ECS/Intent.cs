/*
 * An immutable record of one player's input for a given tick: three vectors and seven button
 * flags, all set once through the constructor.
 */
using System.Numerics;

namespace Elbevo.Core.ECS
{
    /// <summary>
    /// One player's input for one tick.
    /// </summary>
    public readonly struct Intent
    {
        public readonly int _tick;
        /// <summary>
        /// In Simulation.Decide, X drives world X and Y drives world Z, each scaled by MoveSpeed.
        /// </summary>
        public readonly Vector2 _move;
        /// <summary>
        /// A zero look vector keeps the buddy's previous facing.
        /// </summary>
        public readonly Vector2 _look;
        public readonly Vector2 _controlVehicleTop;
        public readonly bool _jump;
        public readonly bool _carry;
        public readonly bool _attack;
        public readonly bool _switchBuddy;
        public readonly bool _destroy;
        public readonly bool _action;
        public readonly bool _switchTask;

        public Intent(int tick, Vector2 move, Vector2 look, Vector2 controlVehicleTop, bool jump, bool carry,
            bool attack, bool switchBuddy, bool destroy, bool action, bool switchTask)
        {
            _tick = tick;
            _move = move;
            _look = look;
            _controlVehicleTop = controlVehicleTop;
            _jump = jump;
            _carry = carry;
            _attack = attack;
            _switchBuddy = switchBuddy;
            _destroy = destroy;
            _action = action;
            _switchTask = switchTask;
        }
    }
}
