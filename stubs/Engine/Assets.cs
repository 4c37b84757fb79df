// Stand-in for Unity's art and sound: Renderer, Material, Texture, Sprite, AudioClip, AudioSource (sounds
// played are logged) and Animator (triggers move the state after a short clip time).
using System.Collections.Generic;
using EngineStub;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        internal Renderer owner;
        public Material() { }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        /// <summary>Like Unity, this renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                    sharedMaterial = new Material(sharedMaterial ?? new Material()) { owner = this };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class AudioClip : Object { }

    /// <summary>Playing writes "sound: CLIP" to the log (a Resources clip is named by its path).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public void Play() { if (clip != null) Log.Write("sound: " + clip.name); }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) Log.Write("sound: " + clip.name); }
    }

    public struct AnimatorStateInfo
    {
        readonly string _state;
        internal AnimatorStateInfo(string state) { _state = state; }
        public bool IsName(string name) { return name == "Base Layer." + _state || name == _state; }
    }

    /// <summary>SetTrigger(t): the state is t at once (the clip plays), and after ClipTime seconds
    /// Transitions[t] when the layout maps t, else t.</summary>
    public class Animator : Behaviour
    {
        public const float ClipTime = 0.3f;
        public Dictionary<string, string> Transitions = new Dictionary<string, string>();
        public string State = "Idle";
        public float speed = 1f;
        string _next;
        float _at;

        public void SetTrigger(string name)
        {
            Settle();
            string to;
            State = name;
            _next = Transitions != null && Transitions.TryGetValue(name, out to) ? to : name;
            _at = Time.time + ClipTime;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Settle(); return new AnimatorStateInfo(State); }
        void Settle() { if (_next != null && Time.time >= _at - 1e-4f) { State = _next; _next = null; } }
    }
}
