/*
 * Advances the world one tick by running the decide, sensor, system, spawn/despawn and simulate
 * phases in a fixed order, applying the local input under the local player id first.
 */
using Elbevo.Core.ECS;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.Types;

namespace Elbevo.Networking.Sessions
{
    public static class SimulationStep
    {
        public static void Run(Simulation simulation, IIdProvider idProvider, int localPlayerId, World world,
            Intent input)
        {
            simulation.Decide(world, (byte)localPlayerId, input);
            simulation.BuildSensors(world);
            simulation.System(world);
            idProvider.ProcessSpawnsAndDespawns(world);
            simulation.Simulate(world);
        }
    }
}
