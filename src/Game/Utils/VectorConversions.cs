namespace Elbevo.Game.Utils
{
    /// <summary>
    /// Converts between the engine's vectors and the System.Numerics ones of the simulation.
    /// </summary>
    public static class VectorConversions
    {
        public static System.Numerics.Vector2 ToVec2(this UnityEngine.Vector2 v) => new(v.x, v.y);

        public static UnityEngine.Vector3 FromVec3(this System.Numerics.Vector3 v) => new(v.X, v.Y, v.Z);
    }
}
