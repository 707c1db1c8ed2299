// Stand-in for the Unity engine's (not rebuilt) math and rendering types that the game's scripts use.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
        public static Vector2 zero => default;
        public float sqrMagnitude => x * x + y * y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => default;
        public static Vector3 up => new(0f, 1f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Exact comparison here; Unity's == counts vectors within a tiny distance of each other as
        /// equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
        internal static Vector3 From(Num.Vector3 v) => new(v.X, v.Y, v.Z);
        internal Num.Vector3 ToNumerics() => new(x, y, z);
    }

    /// <summary>
    /// Unity's convention: Euler(x, y, z) turns about z, then x, then y, in degrees.
    /// </summary>
    public struct Quaternion
    {
        private Num.Quaternion _q;
        private Quaternion(Num.Quaternion q) => _q = q;
        public static Quaternion identity => new(Num.Quaternion.Identity);

        public static Quaternion Euler(float x, float y, float z) =>
            new(Num.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180f, x * MathF.PI / 180f, z * MathF.PI / 180f));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a._q * b._q);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(Num.Vector3.Transform(v.ToNumerics(), q._q));

        public Vector3 eulerAngles
        {
            get
            {
                var (x, y, z, w) = (_q.X, _q.Y, _q.Z, _q.W);
                var pitch = MathF.Asin(Math.Clamp(-2f * (y * z - w * x), -1f, 1f));
                var yaw = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                var roll = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                float Degrees(float r) => (r * 180f / MathF.PI % 360f + 360f) % 360f;
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction);
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Plane
    {
        private readonly Num.Vector3 _normal;
        private readonly float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = Num.Vector3.Normalize(inNormal.ToNumerics());
            _distance = -Num.Vector3.Dot(_normal, inPoint.ToNumerics());
        }

        /// <summary>
        /// True when the ray meets the plane in front of its origin; enter is the distance along it.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            var facing = Num.Vector3.Dot(ray.direction.ToNumerics(), _normal);
            enter = 0f;
            if (MathF.Abs(facing) < 1e-6f)
                return false;
            enter = -(Num.Vector3.Dot(ray.origin.ToNumerics(), _normal) + _distance) / facing;
            return enter > 0f;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        public static Color red => new(1f, 0f, 0f);
        public static Color green => new(0f, 1f, 0f);
        public static Color blue => new(0f, 0f, 1f);
        public static Color yellow => new(1f, 0.92f, 0.016f);
    }

    public static class Random
    {
        private static readonly System.Random s_random = new();

        /// <summary>
        /// Max is never returned here, whereas Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);

        public static Vector3 onUnitSphere
        {
            get
            {
                var z = Range(-1f, 1f);
                var angle = Range(0f, 2f * MathF.PI);
                var r = MathF.Sqrt(1f - z * z);
                return new Vector3(r * MathF.Cos(angle), r * MathF.Sin(angle), z);
            }
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Fixed size here; Unity takes the camera's pixel size from its render target or the
        /// screen.
        /// </summary>
        public int pixelWidth = 1280, pixelHeight = 720;

        /// <summary>
        /// A perspective ray from the camera's position through the pixel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var tan = MathF.Tan(fieldOfView * MathF.PI / 360f);
            var local = new Vector3((2f * pos.x / pixelWidth - 1f) * tan * pixelWidth / pixelHeight,
                (2f * pos.y / pixelHeight - 1f) * tan, 1f);
            var direction = Num.Vector3.Normalize((transform.rotation * local).ToNumerics());
            // The ray starts at the camera's position; Unity's starts on the near clip plane.
            return new Ray(transform.position, Vector3.From(direction));
        }
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices;

        /// <summary>
        /// As in Unity, reading gives a copy, and a change shows only once it is assigned back.
        /// </summary>
        public Vector3[] vertices
        {
            get => (Vector3[])_vertices?.Clone();
            set => _vertices = value;
        }

        /// <summary>
        /// Returns the stored array itself; Unity's getter hands out a copy, as vertices does.
        /// </summary>
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }

        /// <summary>
        /// Normals only shade the rendered surface, and nothing is rendered here.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Component { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public float volume { get; set; } = 1f;
        /// <summary>
        /// Only logs a line; Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Debug.Log($"Sound {clip.name} at {transform.position}, volume {volume}");
    }

    public static class GUI
    {
        internal static readonly System.Collections.Generic.List<string> _labels = new();
        /// <summary>
        /// Only records the text for Engine.Screen; Unity draws it.
        /// </summary>
        public static void Label(Rect position, string text) => _labels.Add(text);
    }
}
