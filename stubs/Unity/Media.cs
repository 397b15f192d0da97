// A plain stand-in for the Unity engine's animation, sound, light, rendering and asset types,
// written from what the game's scripts call. Nothing is drawn or heard: each remembers what it
// was told. It is not Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys.OrderBy(k => k.time).ToArray();
        }

        /// <summary>Linear between the keys, holding the end values outside them; 0 with no keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }
            int next = System.Array.FindIndex(keys, k => k.time > time);
            if (next <= 0)
            {
                return next == 0 ? keys[0].value : keys[keys.Length - 1].value;
            }
            Keyframe a = keys[next - 1], b = keys[next];
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The triggers set, in order.</summary>
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    /// <summary>Once played it plays on, but only while enabled.</summary>
    public class AudioSource : Behaviour
    {
        private bool playing;

        public bool isPlaying => playing && enabled;

        public void Play()
        {
            playing = true;
        }
    }

    public class Light : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        /// <summary>The rectangle and pivot are not kept: nothing is drawn.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        public Texture mainTexture;

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float value) ? value : 0;

        internal Material Copy()
        {
            Material copy = (Material)Clone();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class Renderer : Component
    {
        private Material[] slots = new Material[0];
        private bool ownsMaterial;

        /// <summary>The first slot, made this renderer's own copy the first time it is read.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    slots[0] = slots[0].Copy();
                    ownsMaterial = true;
                }
                return slots[0];
            }
        }

        /// <summary>A copy of the slots; set the array back whole to change them.</summary>
        public Material[] materials { get => (Material[])slots.Clone(); set => slots = (Material[])value.Clone(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
