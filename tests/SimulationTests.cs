/*
 * Tests of the deterministic simulation and its input, map and rendering helpers. Most of them
 * build a world with WorldFactory and advance it through Step, one tick per call, then read its
 * fields directly. Two tests set up a scene through TestScene.Load: one feeds engine input to
 * IntentBuilder, and the other draws height maps through MapRenderer.
 */
using System.IO;
using Elbevo.Core.ECS;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.Types;
using Elbevo.Game;
using Elbevo.Networking.Sessions;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Vec2 = System.Numerics.Vector2;

namespace Elbevo.Tests
{
    public class SimulationTests
    {
        /// <summary>
        /// Only movement and the jump, buddy and task switches vary; the two aim vectors are zero
        /// and the other flags are false. Stamping the world's current tick keeps the intent
        /// matched to the step it drives.
        /// </summary>
        private static Intent Input(World world, Vec2 move = default, bool jump = false, bool switchBuddy = false,
            bool switchTask = false) =>
            new(world._tick, move, Vec2.Zero, Vec2.Zero, jump, false, false, switchBuddy, false, false, switchTask);

        /// <summary>
        /// A fresh Simulation and IdProvider on every call, with player 0 acting.
        /// </summary>
        private static void Step(World world, Intent intent) =>
            SimulationStep.Run(new Simulation(), new IdProvider(), 0, world, intent);

        [Fact]
        public void StepSwitchesBuddyAndTaskMovesAndSpawnsBoxes()
        {
            var world = WorldFactory.Build("Test", 2, 3);
            world.GetBaseById(0, out var before);
            world.GetBuddyById(before._buddyIds[1], out var second);

            Step(world, Input(world, new Vec2(1, 0), switchBuddy: true, switchTask: true));

            world.GetBaseById(0, out var after);
            world.GetBuddyById(after._buddyIds[1], out var moved);
            // Index 0 becomes 1, the order type goes from None to Pistol, the newly active buddy
            // moved along +X, and the tick counts one step.
            Assert.Equal(1, after._activeBuddyIndex);
            Assert.Equal(BoxBuildType.Pistol, after._boxOrderType);
            Assert.True(moved._position.X > second._position.X);
            Assert.Equal(1, world._tick);
            Assert.Equal(7u, Assert.Single(world._boxes)._id);
        }

        [Fact]
        public void SwitchesWrapAroundAndSkipEmptySlots()
        {
            var world = WorldFactory.Build("Test", 1, 2);
            world._bases[0]._boxOrderType = BoxBuildType.Vehicle;

            // Two buddy switches from index 0 with two buddies end back at 0, and a task switch
            // from Vehicle wraps round to None.
            Step(world, Input(world, switchBuddy: true, switchTask: true));
            Step(world, Input(world, switchBuddy: true));

            Assert.Equal(0, world._bases[0]._activeBuddyIndex);
            Assert.Equal(BoxBuildType.None, world._bases[0]._boxOrderType);
        }

        [Fact]
        public void BuddyJumpsOnlyFromTheGroundAndStaysInsideTheMap()
        {
            var world = WorldFactory.Build("Test", 1, 1);
            Step(world, Input(world, jump: true));
            var height = world._buddies[0]._position.Y;
            Step(world, Input(world, jump: true));
            // The expected speed is 6 less two steps of 20/60, 5.333, so the second press added
            // nothing in the air.
            Assert.Equal(6f - 2 * 20f / 60f, world._buddies[0]._velocity.Y, 3);
            Assert.True(height > world.GetMapHeight(4, 4));

            // 600 steps towards -X and -Z run the buddy into the corner, where it is clamped to 0
            // and rests on the map height.
            for (var i = 0; i < 600; i++)
                Step(world, Input(world, new Vec2(-1, -1)));
            var buddy = world._buddies[0];
            Assert.Equal(0f, buddy._position.X);
            Assert.Equal(0f, buddy._position.Z);
            Assert.Equal(world.GetMapHeight(0, 0), buddy._position.Y);
        }

        [Fact]
        public void SpawnerStopsAtMaxBoxesAndHeightInterpolates()
        {
            var world = WorldFactory.Build("Test", 1, 1);
            world._params._maxBoxes = 2;
            for (var i = 0; i < 1500; i++)
                Step(world, Input(world));
            Assert.Equal(2, world._boxes.Count);
            Assert.NotEqual(world._boxes[0]._id, world._boxes[1]._id);

            // Heights interpolate between the four cells: at (0.5, 0.5) the mean (0+4+8+12)/4 = 6;
            // at (0, 0.5) halfway between 0 and 4 = 2, so the second coordinate walks the second
            // index.
            world._heightMap = new byte[,] { { 0, 4 }, { 8, 12 } };
            Assert.Equal(6f, world.GetMapHeight(0.5f, 0.5f));
            Assert.Equal(2f, world.GetMapHeight(0f, 0.5f));
        }

        [Fact]
        public void IntentTurnsMoveByCameraLatchesPressesAndAimsMouseAtTerrain()
        {
            Camera cam = null;
            PlayerInput input = null;
            TestScene.Load(() =>
            {
                cam = new GameObject("Camera").AddComponent<Camera>();
                cam.gameObject.AddComponent<CameraManager>();
                input = new GameObject("Player").AddComponent<PlayerInput>();
                input.actions = InputActionAsset.FromJson(File.ReadAllText("Input/PlayerControls.inputactions"));
                input.currentControlScheme = "Gamepad";
            });
            var world = WorldFactory.Build("Test", 1, 2);
            var builder = new IntentBuilder();
            builder.Init(input, 0);

            Engine.Command("hold Move 0 1");
            Engine.Command("press RotateCamRight");
            Engine.Command("press SwitchBuddy");
            var first = builder.CollectInput(world, cam);
            var second = builder.CollectInput(world, cam);
            // The held forward move of (0, 1) comes out as (1, 0) after the camera turn, and the
            // switch press is reported once and then cleared.
            Assert.Equal(1f, first._move.X, 3);
            Assert.Equal(0f, first._move.Y, 3);
            Assert.True(first._switchBuddy);
            Assert.False(second._switchBuddy);

            input.currentControlScheme = "Keyboard&Mouse";
            cam.transform.position = new Vector3(16, 30, 16);
            cam.transform.rotation = Quaternion.Euler(90, 0, 0);
            // With the camera looking straight down from (16, 30, 16), the mouse position gives a
            // unit look vector at 45 degrees, 0.7071 on each axis.
            Engine.Command("mouse 640 360");
            var look = builder.CollectInput(world, cam)._look;
            Assert.Equal(0.7071f, look.X, 3);
            Assert.Equal(0.7071f, look.Y, 3);
            builder.UnregisterEvents();
        }

        [Fact]
        public void MapRendererBuildsTheMeshOnceThenMovesHeights()
        {
            MeshFilter filter = null;
            MapRenderer renderer = null;
            TestScene.Load(() =>
            {
                var map = new GameObject("Map");
                filter = map.AddComponent<MeshFilter>();
                renderer = map.AddComponent<MapRenderer>().SetField("meshFilter", filter)
                    .SetField("meshRenderer", map.AddComponent<MeshRenderer>());
            });

            renderer.DrawMap(new byte[3, 3]);
            var mesh = filter.mesh;
            // For a 3x3 map, 13 vertices fit nine grid points plus one centre per cell, and 48
            // indices fit four triangles per cell.
            Assert.Equal(13, mesh.vertices.Length);
            Assert.Equal(48, mesh.triangles.Length);

            renderer.DrawMap(new byte[,] { { 4, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } });
            Assert.Same(mesh, filter.mesh);
            // A second draw reuses the mesh and only changes heights: vertex 0 takes height 4, and
            // vertex 9, a cell centre, takes the mean (4+0+0+0)/4 = 1.
            Assert.Equal(4f, mesh.vertices[0].y);
            Assert.Equal(1f, mesh.vertices[9].y);
        }
    }
}
