// Stand-in for Unity: textures (PNG/JPG decode and PNG encode through StbImageSharp/StbImageWriteSharp), sprites,
// meshes, renderers, particles, camera, physics body, audio, animator, text mesh, video player and addressables,
// as plain data with the behaviour the scripts use. Nothing is drawn: the screen reads back blank.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Most of these types only hold values; Texture2D keeps one RGBA array that LoadImage
    /// replaces, ReadPixels writes and EncodeToPNG reads, and VideoPlayer's Update marks a clip
    /// prepared one frame after Prepare and stops it once unscaled time reaches its length.
    /// </summary>
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] rgba;
        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format and mip flag are ignored: every texture here is RGBA with four bytes a pixel
        /// and no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        void Resize(int w, int h) { width = w; height = h; rgba = new byte[w * h * 4]; }

        /// <summary>Decodes PNG or JPG data and takes the image's own size; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width; height = image.Height; rgba = image.Data;
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>Copies a rectangle of the screen, which reads back blank (opaque black).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    int i = ((destY + y) * width + destX + x) * 4;
                    rgba[i] = rgba[i + 1] = rgba[i + 2] = 0; rgba[i + 3] = 255;
                }
        }
        /// <summary>
        /// Both do nothing here; Unity's Apply uploads the pixels to the GPU and Compress changes
        /// the texture's format.
        /// </summary>
        public void Apply() { }
        public void Compress(bool highQuality) { }
        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(Texture2D tex) => tex.EncodeToPNG();
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public sealed class Material : Object { public Color color { get; set; } = Color.white; }
    public sealed class Mesh : Object { public Bounds bounds { get; set; } }
    public sealed class MeshFilter : Component { public Mesh mesh { get; set; } }

    public class Renderer : Component
    {
        Material shared;
        [NonSerialized] bool copied;
        /// <summary>The material as assigned, shared with every renderer that has it (a prefab's copies too).</summary>
        public Material sharedMaterial { get => shared; set { shared = value; copied = false; } }
        /// <summary>As in Unity: the first read gives this renderer its own copy of its shared material, kept from then on.</summary>
        public Material material
        {
            get { if (!copied && shared != null) { shared = new Material { color = shared.color }; copied = true; } return shared; }
            set => sharedMaterial = value;
        }
        /// <summary>The world box of the mesh on this object: its bounds scaled by the object's scale, around its position.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.mesh;
                var b = mesh != null ? mesh.bounds : default;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }
    }
    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        public float startLifetime = 5f;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public MainModule main => new MainModule(this);
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startLifetimeMultiplier { get => system.startLifetime; set => system.startLifetime = value; }
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
        /// <summary>Perspective projection: (0,0) is the bottom left of the view, (1,1) the top right, z the depth.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float half = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            float depth = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
            return new Vector3(0.5f + v.x / (2 * depth * half * aspect), 0.5f + v.y / (2 * depth * half), v.z);
        }
    }

    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    /// <summary>
    /// Rigidbody only stores its constraints; no physics runs, so bodies never move or fall as they
    /// would in Unity.
    /// </summary>
    public sealed class Rigidbody : Component { public RigidbodyConstraints constraints { get; set; } }

    public sealed class AudioClip : Object { }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        /// <summary>
        /// Unlike Unity, isPlaying stays true after a clip without loop would have ended, until
        /// Stop is called.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
    public sealed class Animator : Behaviour { }
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoAudioOutputMode { None, AudioSource, Direct }
    public sealed class VideoClip : Object { public double length { get; set; } }

    /// <summary>Prepares on the next frame and plays for its clip's length (a URL: UrlLength seconds), then stops.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public const float UrlLength = 1f;
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoSource source { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public bool playOnAwake { get; set; } = true;
        public RenderTexture targetTexture { get; set; }
        [NonSerialized] bool preparing, prepared, playing, wantPlay, paused;
        [NonSerialized] double played;
        public bool isPrepared => prepared;
        public bool isPlaying => playing;
        public bool isPaused => paused;
        public Texture texture => prepared ? (Texture)targetTexture ?? new RenderTexture(Screen.width, Screen.height, 0) : null;

        public void Prepare() { if (!prepared) preparing = true; }
        public void Play() { Prepare(); wantPlay = true; paused = false; if (prepared) playing = true; }
        public void Pause() { wantPlay = playing = false; paused = true; }
        /// <summary>
        /// Both audio calls ignore their arguments and no sound is played, where Unity would route
        /// or mute the track.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        void OnEnable() { if (playOnAwake) Play(); }
        void Update()
        {
            if (preparing && !prepared) { prepared = true; preparing = false; if (wantPlay) playing = true; return; }
            if (!playing) return;
            played += Time.unscaledDeltaTime;
            if (played >= (clip != null ? clip.length : UrlLength)) { playing = wantPlay = false; played = 0; }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class AssetReference { }
}
