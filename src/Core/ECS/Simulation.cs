using System;
using System.Numerics;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.Types;

namespace Elbevo.Core.ECS
{
    /// <summary>
    /// The stages of one tick, run in the order SimulationStep calls them; a tick lasts TickSeconds.
    /// </summary>
    public class Simulation
    {
        public const float TickSeconds = 1f / 60f;
        private const float MoveSpeed = 5f;
        private const float JumpSpeed = 6f;
        private const float Gravity = 20f;
        private const int BoxSpawnInterval = 300;

        /// <summary>
        /// Applies a player's intent to the base and its active buddy. Carry, attack, destroy, action
        /// and the vehicle top act on things this world does not hold yet.
        /// </summary>
        public void Decide(World world, byte playerId, Intent intent)
        {
            if (!world.GetBaseById(playerId, out var @base))
                return;

            if (intent._switchBuddy && @base._activeBuddyIndex != -1)
            {
                var slots = @base._buddyIds.Length;
                for (var step = 1; step <= slots; step++)
                {
                    var next = (@base._activeBuddyIndex + step) % slots;
                    if (@base._buddyIds[next] == 0)
                        continue;
                    @base._activeBuddyIndex = next;
                    break;
                }
            }

            if (intent._switchTask)
                @base._boxOrderType = (BoxBuildType)(((int)@base._boxOrderType + 1) % Enum.GetValues<BoxBuildType>().Length);
            world._bases[playerId] = @base;

            if (@base._activeBuddyIndex == -1)
                return;
            var index = world._buddies.FindIndex(b => b._id == @base._buddyIds[@base._activeBuddyIndex]);
            if (index < 0)
                return;
            var buddy = world._buddies[index];
            buddy._velocity = new Vector3(intent._move.X * MoveSpeed, buddy._velocity.Y, intent._move.Y * MoveSpeed);
            if (intent._look != Vector2.Zero)
                buddy._facing = intent._look;
            if (intent._jump && buddy._position.Y <= buddy._groundHeight)
                buddy._velocity.Y = JumpSpeed;
            world._buddies[index] = buddy;
        }

        public void BuildSensors(World world)
        {
            for (var i = 0; i < world._buddies.Count; i++)
            {
                var buddy = world._buddies[i];
                buddy._groundHeight = world.GetMapHeight(buddy._position.X, buddy._position.Z);
                world._buddies[i] = buddy;
            }
        }

        /// <summary>
        /// The box spawner queues a box every BoxSpawnInterval ticks while there is room for it.
        /// </summary>
        public void System(World world)
        {
            if (world._tick % BoxSpawnInterval == 0 && world._boxes.Count + world._boxSpawns.Count < world._params._maxBoxes)
                world._boxSpawns.Add(new BoxState { _position = world._params._boxSpawner });
        }

        /// <summary>
        /// Moves the buddies inside the map and not below the ground, then advances the tick. Walking
        /// speed lasts one tick, so a buddy without input stops.
        /// </summary>
        public void Simulate(World world)
        {
            for (var i = 0; i < world._buddies.Count; i++)
            {
                var buddy = world._buddies[i];
                buddy._velocity.Y -= Gravity * TickSeconds;
                var position = buddy._position + buddy._velocity * TickSeconds;
                position.X = Math.Clamp(position.X, 0f, world._width - 1);
                position.Z = Math.Clamp(position.Z, 0f, world._height - 1);
                var ground = world.GetMapHeight(position.X, position.Z);
                if (position.Y <= ground)
                {
                    position.Y = ground;
                    buddy._velocity.Y = 0f;
                }

                buddy._position = position;
                buddy._velocity = new Vector3(0f, buddy._velocity.Y, 0f);
                world._buddies[i] = buddy;
            }

            world._tick++;
        }
    }
}
