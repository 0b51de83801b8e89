// Stand-in for the Unity engine's textures, sprites, render textures, materials and the web camera, written for this project.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    /// <summary>A texture keeps its size and, while they still show it, the encoded bytes its image came from.</summary>
    public class Texture : Object
    {
        internal int w, h;
        internal byte[] encoded;
        public virtual int width => w;
        public virtual int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// The format and mip chain arguments are ignored, so the texture keeps only its size.
        /// Unity allocates storage in the given format, with mip levels when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Reads the size from a PNG or JPEG header and keeps the bytes; false for other data.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (!ImageSize(data, out w, out h)) return false;
            encoded = data;
            return true;
        }

        /// <summary>The PNG the texture was loaded from, or a valid PNG of its size with blank pixels.</summary>
        public byte[] EncodeToPNG() => encoded != null && ImageSize(encoded, out _, out _) && encoded[0] == 0x89 ? (byte[])encoded.Clone() : BlankPng(w, h);

        /// <summary>Copies the active render texture (blank when it is the screen) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            // Only a full-size read at the origin, from a render texture of the same size, keeps
            // an image. Any other read leaves the texture blank, whereas Unity copies the given
            // rectangle of pixels from the active target.
            bool whole = rt != null && rt.w == w && rt.h == h && source.width == w && source.height == h && destX == 0 && destY == 0;
            encoded = whole ? rt.encoded : null;
        }
        /// <summary>
        /// The colours are discarded and the texture becomes blank, where Unity stores them as the
        /// texture's pixels.
        /// </summary>
        public void SetPixels(Color[] colors) => encoded = null;
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(16));
                height = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(20));
                return width > 0 && height > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0x01 || m >= 0xD0 && m <= 0xD8) { i += 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) // start of frame
                {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }

        static byte[] BlankPng(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 6; // 8-bit RGBA
            Chunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest))
            {
                var row = new byte[1 + width * 4]; // filter byte 0, then transparent black
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head); s.Write(data);
            var crc = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(crc, ~Crc(Crc(0xFFFFFFFF, head.AsSpan(4)), data));
            s.Write(crc);
        }

        static uint Crc(uint c, ReadOnlySpan<byte> data)
        {
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0,
            RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
            => new RenderTexture { w = width, h = height };
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.encoded = null; }
    }

    public static class Graphics
    {
        /// <summary>Copies the source image into dest; a scaled copy is blank.</summary>
        public static void Blit(Texture source, RenderTexture dest) =>
            dest.encoded = source.w == dest.w && source.h == dest.h ? source.encoded : null;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
    }

    public sealed class Sprite : Object
    {
        Vector2 pivotNormalized;
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector2 pivot => new Vector2(rect.width * pivotNormalized.x, rect.height * pivotNormalized.y);
        public Bounds bounds => new Bounds(new Vector3(rect.width * (0.5f - pivotNormalized.x), rect.height * (0.5f - pivotNormalized.y)) / pixelsPerUnit,
                                           new Vector3(rect.width, rect.height) / pixelsPerUnit);

        /// <summary>pivot is relative to the rect (0..1), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivotNormalized = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        internal Material() { }   // the stand-in's default UI material
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>The device's cameras: blank 640x480 frames.</summary>
    public class WebCamTexture : Texture
    {
        /// <summary>
        /// A fixed pair of cameras whose frames are always empty: Unity lists the device's real
        /// cameras, and its GetPixels returns the current camera image rather than all-zero
        /// colours.
        /// </summary>
        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { name = "Back Camera" },
            new WebCamDevice { name = "Front Camera", isFrontFacing = true },
        };
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public WebCamTexture(string deviceName) { this.deviceName = deviceName; w = 640; h = 480; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public Color[] GetPixels() => new Color[w * h];
    }
}
