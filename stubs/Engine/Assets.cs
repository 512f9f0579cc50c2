// Stand-in for Unity's assets and media components: Texture2D (a real pixel array), Sprite, Material (property
// values), AudioClip and AudioSource (play state and volume, no sound), Animator (parameters and the state last
// played, no clips), Renderer. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        /// <summary>Out-of-range coordinates clamp to the edge, as with a clamped texture.</summary>
        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return Color.clear;
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        /// <summary>Unity's Resize leaves the contents undefined; here they are cleared.</summary>
        [Obsolete("use Reinitialize")]
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }
        public Material(Shader shader) { }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.properties = new Dictionary<string, object>(properties);
            return copy;
        }

        T Get<T>(string property) { object v; return properties.TryGetValue(property, out v) && v is T ? (T)v : default(T); }
        public float GetFloat(string property) { return Get<float>(property); }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public Color GetColor(string property) { return Get<Color>(property); }
        public void SetColor(string property, Color value) { properties[property] = value; }
        public Texture GetTexture(string property) { return Get<Texture>(property); }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    }

    public class Renderer : Component
    {
        [SerializeField] internal Material m_Material;
        public Material material { get { return m_Material; } set { m_Material = value; } }
    }

    public class AudioClip : Object
    {
        float clipLength;
        public AudioClip(string name, float length) { this.name = name; clipLength = length; }
        public float length { get { return clipLength; } }
    }

    /// <summary>Tracks what would play; a non-looping clip stops after its length.</summary>
    public class AudioSource : MonoBehaviour
    {
        [SerializeField] internal AudioClip m_Clip;
        [SerializeField] internal float m_Volume = 1f;
        [SerializeField] internal float m_Pitch = 1f;
        public bool loop;
        float playedFor;
        bool playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool isPlaying { get { return playing; } }
        public float time { get { return playedFor; } }
        /// <summary>The clips started with PlayOneShot, newest last.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() { playing = true; playedFor = 0f; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }

        void Update()
        {
            if (!playing) return;
            playedFor += Time.deltaTime;
            if (!loop && m_Clip != null && playedFor >= m_Clip.length) playing = false;
        }
    }

    /// <summary>Parameters and the state last played; no animation clips run.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        /// <summary>The state last passed to Play.</summary>
        public string currentState { get; private set; }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0f; }
        public void Play(string stateName) { currentState = stateName; }
        public void Play(string stateName, int layer) { currentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
    }
}
