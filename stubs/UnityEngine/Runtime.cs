// A plain stand-in for the Unity engine: time, input, screen, maths and colours.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The step of the frame that is playing.
        /// </summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool mouseDown;

        /// <summary>
        /// True for the one frame after the host's click.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    }

    /// <summary>
    /// The window size, as the host sets it.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
    }

    public static class Application
    {
        public static string dataPath { get; set; }
    }

    public static class Random
    {
        /// <summary>
        /// A random whole number from min up to but not including max.
        /// </summary>
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public static class Mathf
    {
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Max(float a, float b) => System.Math.Max(a, b);
        public static float Ceil(float f) => (float)System.Math.Ceiling(f);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.x, d * a.y, d * a.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }
}
