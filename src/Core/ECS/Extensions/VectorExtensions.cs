using System.Numerics;

namespace Elbevo.Core.ECS.Extensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Unit length in the same direction; the zero vector stays zero.
        /// </summary>
        public static Vector2 Normalized(this Vector2 v) => v == Vector2.Zero ? v : Vector2.Normalize(v);
    }
}
