// Stand-in for Unity's rendering, audio and animation components, plain: they keep what is set.
// Nothing is drawn; a Texture2D encodes as a valid PNG of its size with blank pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }
    public enum TextureFormat { RGB24 }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public static Camera main
        {
            get
            {
                return Engine.Objects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
        /// <summary>
        /// Nothing is drawn into targetTexture, and ReadPixels copies nothing, unlike Unity, where
        /// both move real pixels.
        /// </summary>
        public void Render() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }

        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            foreach (int v in new[] { width, height }) header.Write(BigEndian(v), 0, 4);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        private static byte[] BigEndian(int v) { return BigEndian((uint)v); }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(body, 0, body.Length);
            png.Write(BigEndian(~crc), 0, 4);
        }
    }

    public class Sprite : Object { }
    public class Avatar : Object { }
    public class AudioClip : Object { }

    public class Light : Behaviour
    {
        public float range = 10f;
        public LightShadows shadows;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f;
        public bool loop, playOnAwake = true;
        public bool isPlaying { get; private set; }
        public AudioClip last_one_shot { get; private set; }
        /// <summary>
        /// isPlaying stays true once set, and playOnAwake is never acted on. In Unity, a
        /// non-looping clip stops at its end, and playOnAwake starts playback when the source is
        /// enabled.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip sound) { last_one_shot = sound; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class SkinnedMeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Animator : Behaviour
    {
        public Avatar avatar;
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public List<string> triggers = new List<string>();
        [SerializeField] private List<(string trigger, string method, float length)> clip_events = new List<(string, string, float)>();
        public Vector3 look_at_position { get; private set; }
        public float look_at_weight { get; private set; }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            foreach (var clip in clip_events.Where(c => c.trigger == name))
                Engine.AddTimer(clip.length, this, () => { if (running) gameObject.SendMessage(clip.method); });
        }

        /// <summary>Stand-in only: the clip a trigger plays calls method after length seconds, as its animation event.</summary>
        public void AddClipEvent(string trigger, string method, float length) { clip_events.Add((trigger, method, length)); }
        public void SetLookAtPosition(Vector3 position) { look_at_position = position; }
        /// <summary>
        /// bodyWeight is ignored here, while Unity uses it to weight how far the body turns toward
        /// the target.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight) { look_at_weight = weight; }
    }
}
