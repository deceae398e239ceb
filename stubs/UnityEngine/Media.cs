// Stand-in for the Unity engine's audio, animation and rendering types: AudioSource/AudioClip (play state
// only, no sound), Animator (the played state is the current clip), ParticleSystem, Renderer/Material
// (colour and texture slots kept as data), Texture/Texture2D and TextAsset.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
        /// <summary>
        /// Every clip here reports a length of 1 second and a frequency of 44100, unlike Unity,
        /// where both come from the clip's audio data, so any timing that rests on clip.length sees
        /// 1 second.
        /// </summary>
        public float length { get; private set; } = 1f;
        public int frequency { get; private set; } = 44100;
    }

    // Plays while enabled on an active object: a looping source until Stop, else for delay + clip length
    // (unscaled time). A one-shot also counts as playing for its clip's length (until Stop), clip unchanged.
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        double endTime, oneShotEndTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public bool isPlaying
        {
            get { return !paused && enabled && gameObject.activeInHierarchy && ((playing && (loop || World.unscaledTime < endTime)) || World.unscaledTime < oneShotEndTime); }
        }
        public void Play() { Play(0UL); }
        public void Play(ulong delay)
        {
            if (!enabled || !gameObject.activeInHierarchy || clip is null) return;
            playing = true;
            paused = false;
            endTime = World.unscaledTime + delay / 44100.0 + clip.length;
        }
        public void Stop() { playing = false; paused = false; oneShotEndTime = 0; }
        public void Pause() { paused = true; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!enabled || !gameObject.activeInHierarchy || clip is null) return;
            oneShotEndTime = System.Math.Max(oneShotEndTime, World.unscaledTime + clip.length);
        }
    }

    public sealed class AnimationClip : Object
    {
        internal AnimationClip(string name) { this.name = name; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipField;
        public AnimationClip clip { get { return clipField; } }
    }

    public class Animator : Behaviour
    {
        AnimationClip current = new AnimationClip("");
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Layer and normalizedTime are ignored, and the state name itself becomes the clip name
        /// that GetCurrentAnimatorClipInfo reports, also for any layerIndex; Unity reports the
        /// clips the state plays, whose names need not match the state's name.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (current.name != stateName) current = new AnimationClip(stateName);
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clipField = current } };
        }
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public void Play(bool withChildren = true) { playing = true; if (withChildren) ForChildren(p => p.playing = true); }
        public void Stop(bool withChildren = true) { playing = false; if (withChildren) ForChildren(p => p.playing = false); }
        void ForChildren(System.Action<ParticleSystem> act)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }

    // material/materials return this renderer's own copies of the shared materials (made on first use).
    public class Renderer : Component
    {
        Material[] shared;
        Material[] own;
        int ownOwner;
        public bool enabled { get; set; } = true;

        Material[] Shared() { if (shared == null) shared = new[] { new Material() }; return shared; }
        public Material[] materials
        {
            get
            {
                if (own == null || ownOwner != id)
                {
                    Material[] s = Shared();
                    own = new Material[s.Length];
                    for (int i = 0; i < s.Length; i++) own[i] = s[i] is null ? null : new Material(s[i]);
                    ownOwner = id;
                }
                return own;
            }
            set { shared = value; own = value; ownOwner = id; }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
        }

        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(name, out v) ? v : new Vector2(1, 1); }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are discarded, so the texture has no size or pixel data, unlike Unity's
        /// Texture2D, which creates a texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
    }
}
