using System;
using System.Numerics;

namespace Elbevo.Core.ECS.Entities
{
    public static class TestMapBuilder
    {
        private const int Size = 32;

        /// <summary>
        /// A 32 x 32 map of rolling hills with a spawn point near each corner and the box spawner in
        /// the middle.
        /// </summary>
        public static (byte[,] heightmap, Vector3[] spawns, Vector3 boxSpawner) Build()
        {
            var heightmap = new byte[Size, Size];
            for (var x = 0; x < Size; x++)
            for (var z = 0; z < Size; z++)
                heightmap[x, z] = (byte)(4 + 3 * Math.Sin(x / 4.0) * Math.Cos(z / 5.0));

            Vector3 At(int x, int z) => new(x, heightmap[x, z], z);
            var spawns = new[] { At(4, 4), At(Size - 5, Size - 5), At(Size - 5, 4), At(4, Size - 5) };
            return (heightmap, spawns, At(Size / 2, Size / 2));
        }
    }
}
