// Stand-in for Unity's sound, rendering and camera parts (AudioClip, AudioSource, AudioListener, Renderer, Material,
// Mesh, MeshFilter, Light, Camera, TextMesh, GUIText, GUI, ParticleSystem, Terrain, QualitySettings): state only,
// nothing is drawn or played. Sounds "play" for their clip's length in unscaled time; a blank clip lasts 1 s.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---- audio ----
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        float seconds = 1f;
        AudioClip() { }
        public float length => seconds;

        /// <summary>A clip of lengthSamples samples at frequency Hz (how a host makes a clip of a given length).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, seconds = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float startTime;
        float oneShotsUntil = float.MinValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        static float Now => Time.unscaledTime;
        float Speed => Math.Abs(pitch);
        // seconds of the clip played so far
        float Played => (Now - startTime) * Speed;
        bool ClipPlaying => playing && clip != null && (loop || Played < clip.length);

        public bool isPlaying => isActiveAndEnabled && (ClipPlaying || Now < oneShotsUntil);

        public void Play()
        {
            // Returns silently for a disabled source in this stub, where Unity logs a warning that
            // a disabled audio source cannot play.
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            startTime = Now;
        }
        public void Stop() { playing = false; oneShotsUntil = float.MinValue; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled || Speed == 0f) return;
            oneShotsUntil = Math.Max(oneShotsUntil, Now + clip.length / Speed);
        }

        protected internal override void EngineActivated(bool active)
        {
            if (!active) Stop();
            else if (playOnAwake) Play();
        }
    }

    public sealed class AudioListener : Behaviour { }

    // ---- rendering ----
    public sealed class Material : Object
    {
        internal Object owner;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        Material() { name = "Default-Material"; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
            foreach (var o in source.offsets) offsets[o.Key] = o.Value;
        }

        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
        public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out var o) ? o : Vector2.zero;
    }

    public abstract class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own material: the shared one is copied the first time (as Unity does).</summary>
        public Material material
        {
            // There is only a getter here, whereas Unity's material property can also be assigned.
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                {
                    var m = sharedMaterial == null ? (Material)Activator.CreateInstance(typeof(Material), true) : new Material(sharedMaterial);
                    if (sharedMaterial != null) m.name = sharedMaterial.name + " (Instance)";
                    m.owner = this;
                    sharedMaterial = m;
                }
                return sharedMaterial;
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        internal Object owner;
        Vector3[] verts = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];

        public Mesh() { }
        internal Mesh(Mesh source) { name = source.name + " Instance"; verts = source.vertices; uvs = source.uv; tris = source.triangles; }

        // Unity hands out and takes copies of the arrays.
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])(value ?? new int[0]).Clone(); }
        public void Clear() { verts = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0]; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which computes the mesh's normals from its
        /// triangles and vertices.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>This filter's own mesh: the shared one is copied the first time; with none, a new empty mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    var m = sharedMesh == null ? new Mesh() : new Mesh(sharedMesh);
                    m.owner = this;
                    sharedMesh = m;
                }
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }

    public sealed class Light : Behaviour { }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which starts the system emitting particles.
        /// </summary>
        public void Play() { }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        string value = "";
        public string text { get => value; set => this.value = value; }
    }

    public sealed class GUIText : Behaviour
    {
        string value = "";
        public string text { get => value; set => this.value = value; }
    }

    public sealed class Terrain : Behaviour
    {
        /// <summary>The first enabled terrain on an active object.</summary>
        public static Terrain activeTerrain =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Terrain>()).FirstOrDefault(t => t != null && t.enabled);
        public float detailObjectDensity { get; set; } = 1f;
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    public static class QualitySettings
    {
        static int level = (int)QualityLevel.Good;
        static QualitySettings() { Engine.Resetting += () => { level = (int)QualityLevel.Good; vSyncCount = 1; }; }

        [Obsolete] public static QualityLevel currentLevel { get => (QualityLevel)level; set => level = (int)value; }
        public static int vSyncCount { get; set; } = 1;
    }

    // ---- immediate-mode GUI (nothing is drawn) ----
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public string name { get; set; } = "";
        public GUIStyleState normal { get; } = new GUIStyleState();
        public int fontSize { get; set; }
        public static implicit operator GUIStyle(string styleName) => new GUIStyle { name = styleName };
    }

    public static class GUI
    {
        public static int depth { get; set; }
        /// <summary>Host side: the text of each label of the latest frame's OnGUI (nothing is drawn); the frame loop
        /// empties it before each frame's OnGUI.</summary>
        public static readonly List<string> labels = new List<string>();
        static GUI() { Engine.Resetting += () => labels.Clear(); }
        public static void Label(Rect position, string text) => labels.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
    }

    // ---- cameras ----
    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                  .SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Read-only and fixed at 0.3 in this stub, unlike Unity, where nearClipPlane can be set.
        /// </summary>
        public float nearClipPlane { get; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Always derived from the screen size here, with 1 for a zero height, while Unity also
        /// lets a script set the camera's aspect.
        /// </summary>
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z;

        Vector3 WorldToViewport(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z), w = h * aspect;
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2 * w), 0.5f + local.y / (2 * h), local.z);
        }
        Vector3 ViewportToWorld(Vector3 v)
        {
            float h = HalfHeight(v.z), w = h * aspect;
            var local = new Vector3((v.x - 0.5f) * 2 * w, (v.y - 0.5f) * 2 * h, v.z);
            return transform.position + transform.rotation * local;
        }
        static Vector3 ScreenToViewport(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);

        /// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewport(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorld(ScreenToViewport(position));
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewport(position));
        /// <summary>From the near plane through the point: away from the eye, or along forward when orthographic.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorld(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}
