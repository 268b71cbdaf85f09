// A plain stand-in for the Unity engine: sound, animation, sprites, cameras and post-processing.
// Nothing is drawn or heard: the host's text renderer prints what these hold.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A silent clip: a name and a length in seconds.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// Logs the clip, for the host's next print.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Host.log.Add("♪ " + clip.name);
        }
    }

    /// <summary>
    /// Keeps the parameters it is set; there is no state machine to consume a trigger.
    /// </summary>
    public class Animator : Component
    {
        internal readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Camera : Component
    {
        public float orthographicSize;
        internal readonly RenderTexture source = new RenderTexture();
        internal readonly RenderTexture target = new RenderTexture();
    }

    public class Canvas : Component
    {
        public float scaleFactor = 1;
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    /// <summary>
    /// Holds the material values it was last blitted with, in place of pixels.
    /// </summary>
    public class RenderTexture : Object
    {
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            dest.floats = new Dictionary<string, float>(mat.floats);
        }
    }
}
