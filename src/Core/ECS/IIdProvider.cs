using Elbevo.Core.ECS.Entities;

namespace Elbevo.Core.ECS
{
    public interface IIdProvider
    {
        void ProcessSpawnsAndDespawns(World world);
    }

    /// <summary>
    /// Hands out the world's next ids in queue order, so every peer gives the same entity the same id.
    /// </summary>
    public class IdProvider : IIdProvider
    {
        public void ProcessSpawnsAndDespawns(World world)
        {
            foreach (var spawn in world._boxSpawns)
            {
                var box = spawn;
                box._id = world._nextId++;
                world._boxes.Add(box);
            }

            world._boxSpawns.Clear();
            world._boxes.RemoveAll(b => world._despawns.Contains(b._id));
            world._despawns.Clear();
        }
    }
}
