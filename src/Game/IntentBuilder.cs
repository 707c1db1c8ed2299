/*
 * Turns player input into one Intent per simulation tick. Init enables the Player map and
 * subscribes press callbacks that only latch flags. CollectInput reads the continuous axes and
 * combines them with the latched flags into an Intent stamped with the world tick. It then clears
 * the flags, so a press between polls reaches exactly one Intent. Aim comes from a mouse ray
 * against the terrain or from a stick.
 */
using Elbevo.Core.ECS;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.Extensions;
using Elbevo.Core.ECS.Types;
using Elbevo.Game.Utils;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Elbevo.Game
{
    public class IntentBuilder
    {
        private PlayerInput _input;
        private int _localPlayerId;

        /// <summary>
        /// Set by the performed callbacks and cleared only in CollectInput; several presses between
        /// two polls collapse into a single true.
        /// </summary>
        private bool _switchBuddyPerformed;
        private bool _carryPerformed;
        private bool _destroyPerformed;
        private bool _actionPerformed;
        private bool _switchTaskPerformed;

        public void Init(PlayerInput input, int localPlayerId)
        {
            _input = input;
            _localPlayerId = localPlayerId;
            // Passing false makes a missing map return null instead of throwing, and ?. then skips
            // enabling it.
            _input.actions.FindActionMap("Player", false)?.Enable();

            _input.actions["Destroy"].performed += DestroyPerformed;
            _input.actions["Carry"].performed += CarryPerformed;
            _input.actions["SwitchBuddy"].performed += SwitchBuddyPerformed;
            _input.actions["Action"].performed += ActionPerformed;
            _input.actions["SwitchTask"].performed += SwitchTaskPerformed;
            _input.actions["RotateCamRight"].performed += RotateCamRight;
            _input.actions["RotateCamLeft"].performed += RotateCamLeft;
        }

        public void UnregisterEvents()
        {
            // Unity's overloaded truth test is false for a destroyed input component as well as an
            // unassigned one.
            if (!_input)
                return;

            _input.actions["Destroy"].performed -= DestroyPerformed;
            _input.actions["Carry"].performed -= CarryPerformed;
            _input.actions["SwitchBuddy"].performed -= SwitchBuddyPerformed;
            _input.actions["Action"].performed -= ActionPerformed;
            _input.actions["SwitchTask"].performed -= SwitchTaskPerformed;
            _input.actions["RotateCamRight"].performed -= RotateCamRight;
            _input.actions["RotateCamLeft"].performed -= RotateCamLeft;
        }

        public Intent CollectInput(World world, Camera cam)
        {
            var move = _input.actions["Move"].ReadValue<Vector2>();
            world.GetBaseById((byte)_localPlayerId, out var @base);

            var look = System.Numerics.Vector2.Zero;
            var lockedOnVehicle = false;

            // -1 means no active buddy, so look stays zero and movement stays camera-relative.
            if (@base._activeBuddyIndex != -1)
            {
                var buddyId = @base._buddyIds[@base._activeBuddyIndex];
                world.GetBuddyById(buddyId, out var buddy);
                look = GetLook(world, buddy, cam);

                lockedOnVehicle = buddy._vehicleId != 0;
            }

            // Zeroes near-zero input so float noise does not register as movement.
            if (move.sqrMagnitude < 1e-12f)
                move = Vector2.zero;

            System.Numerics.Vector2 worldMove;
            // While the buddy rides a vehicle, the raw stick axes pass through unrotated;
            // otherwise they are turned by the camera's yaw.
            if (lockedOnVehicle)
            {
                worldMove = new System.Numerics.Vector2(move.x, move.y);
            }
            else
            {
                // Only yaw is used, so camera pitch never shortens ground movement. For example,
                // at yaw 90° a stick push up (0,1) becomes world +x (1,0).
                var yaw = Quaternion.Euler(0f, cam.transform.eulerAngles.y, 0f);
                var worldMove3 = yaw * new Vector3(move.x, 0f, move.y);
                worldMove = new System.Numerics.Vector2(worldMove3.x, worldMove3.z);
            }


            // Held buttons are read as analog values and count as pressed above 0.5.
            var attack = _input.actions["Attack"].ReadValue<float>() > 0.5f;
            var jump = _input.actions["Jump"].ReadValue<float>() > 0.5f;

            var controlVehicleTop = new System.Numerics.Vector2(_input.actions["RotateVehicleTop"].ReadValue<float>(),
                _input.actions["AimVehicleTop"].ReadValue<float>());

            var intent = new Intent(
                world._tick,
                worldMove,
                look,
                controlVehicleTop,
                jump,
                _carryPerformed,
                attack,
                _switchBuddyPerformed,
                _destroyPerformed,
                _actionPerformed,
                _switchTaskPerformed);

            // Clearing only after building means presses that arrive during the next interval go
            // into the next Intent.
            _switchBuddyPerformed = false;
            _carryPerformed = false;
            _destroyPerformed = false;
            _actionPerformed = false;
            _switchTaskPerformed = false;

            return intent;
        }

        private System.Numerics.Vector2 GetLook(World world, BuddyState buddy, Camera cam)
        {
            var currentControlScheme = _input.currentControlScheme;

            // Mouse aim applies only to the Keyboard&Mouse scheme; every other scheme reads the
            // Look action directly.
            if (currentControlScheme == "Keyboard&Mouse")
            {
                var mousePos = Mouse.current.position.ReadValue();
                var ray = cam.ScreenPointToRay(mousePos);

                // The ray first hits the y=0 plane to find roughly where the cursor points.
                var groundPlane = new Plane(Vector3.up, Vector3.zero);

                if (groundPlane.Raycast(ray, out var distance))
                {
                    var hitPoint = ray.GetPoint(distance);
                    // Off the map there is no heightmap to sample, so the flat-plane hit serves as
                    // the aim target.
                    if (hitPoint.x < 0f || hitPoint.x >= world._width - 1 || hitPoint.z < 0f ||
                        hitPoint.z >= world._height - 1)
                    {
                        var direction = hitPoint - buddy._position.FromVec3();
                        return new System.Numerics.Vector2(direction.x, direction.z).Normalized();
                    }

                    // On the map, marching along the ray finds where it meets the terrain, which
                    // differs from the y=0 hit on raised ground.
                    var correctedPos = RaycastHeightmap(ray, world);
                    if (correctedPos != null)
                    {
                        var direction = correctedPos.Value - buddy._position;
                        return new System.Numerics.Vector2(direction.X, direction.Z).Normalized();
                    }
                }

                // Look is zero when the ray misses the plane or never meets the terrain.
                return System.Numerics.Vector2.Zero;
            }

            return _input.actions["Look"].ReadValue<Vector2>().ToVec2();
        }

        private void DestroyPerformed(InputAction.CallbackContext context) => _destroyPerformed = true;
        private void CarryPerformed(InputAction.CallbackContext context) => _carryPerformed = true;
        private void SwitchBuddyPerformed(InputAction.CallbackContext context) => _switchBuddyPerformed = true;
        private void ActionPerformed(InputAction.CallbackContext context) => _actionPerformed = true;
        private void SwitchTaskPerformed(InputAction.CallbackContext context) => _switchTaskPerformed = true;

        /// <summary>
        /// Camera rotation happens immediately on press instead of going into the Intent.
        /// </summary>
        private void RotateCamRight(InputAction.CallbackContext context) => CameraManager.Instance.RotateRight();
        private void RotateCamLeft(InputAction.CallbackContext context) => CameraManager.Instance.RotateLeft();

        /// <summary>
        /// Steps 0.5 units at a time from the ray origin, sampling at most 60 points up to 30
        /// units, and returns the first point at or below the terrain, snapped onto it. Samples off
        /// the map are skipped rather than ending the search.
        /// </summary>
        private System.Numerics.Vector3? RaycastHeightmap(Ray ray, World world)
        {
            var limit = 30f;
            float step = 0.5f;

            var distance = 0f;
            while (distance < limit)
            {
                var samplePos = ray.origin + ray.direction * distance;

                if (samplePos.x < 0f || samplePos.x >= world._width - 1 || samplePos.z < 0f ||
                    samplePos.z >= world._height - 1)
                {
                    distance += step;
                    continue;
                }

                var terrainHeight = world.GetMapHeight(samplePos.x, samplePos.z);

                if (samplePos.y <= terrainHeight)
                    return new System.Numerics.Vector3(samplePos.x, terrainHeight, samplePos.z);

                distance += step;
            }

            return null;
        }
    }
}
