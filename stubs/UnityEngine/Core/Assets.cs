// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and AudioClip (Unity engine): state
// only. A texture knows its size (read from the PNG or JPEG header); a clip knows its length
// (read from the WAV header) and holds the samples it is given. Own implementation.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBAHalf = 17, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, RFloat = 14 }

    public partial class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Takes the size from a PNG or JPEG header; false for other data, as Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                // Only the width and height are read from the header; no pixels are decoded,
                // unlike Unity, which loads the image into the texture.
                m_Width = BigEndian(data, 16);
                m_Height = BigEndian(data, 20);
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        m_Height = (data[i + 5] << 8) | data[i + 6];
                        m_Width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            m_Width = 8; m_Height = 8;
            return false;
        }
        static int BigEndian(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

        /// <summary>
        /// Does nothing here; in Unity it uploads the texture's pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public partial class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }
        /// <summary>
        /// Always succeeds and allocates nothing, where Unity creates the texture on the GPU;
        /// Release likewise frees nothing.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
        public RenderBuffer colorBuffer { get { return new RenderBuffer { m_Owner = this }; } }
        public RenderBuffer depthBuffer { get { return new RenderBuffer { m_Owner = this, m_Depth = true }; } }
        public static RenderTexture active;
    }

    public partial class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        [NonSerialized] float[] m_Data;

        public float length { get { return m_Frequency <= 0 ? 0f : (float)m_Samples / m_Frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip { m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
            c.name = name;
            c.m_Data = new float[Math.Max(0, lengthSamples) * Math.Max(1, channels)];
            return c;
        }
        [Obsolete("The _3D argument of AudioClip is deprecated")]
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null || data == null) return false;
            Array.Copy(data, 0, m_Data, Math.Min(m_Data.Length, offsetSamples * m_Channels), Math.Min(data.Length, Math.Max(0, m_Data.Length - offsetSamples * m_Channels)));
            return true;
        }
        public bool UnloadAudioData() { return true; }

        /// <summary>A clip from a WAV file: its length comes from the header.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = 1, rate = 44100, bits = 16, dataLen = 0;
            for (int i = 12; i + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                int len = BitConverter.ToInt32(wav, i + 4);
                if (id == "fmt " && i + 24 <= wav.Length)
                {
                    channels = BitConverter.ToInt16(wav, i + 10);
                    rate = BitConverter.ToInt32(wav, i + 12);
                    bits = BitConverter.ToInt16(wav, i + 22);
                }
                else if (id == "data") { dataLen = Math.Min(len, wav.Length - i - 8); break; }
                i += 8 + len + (len & 1);
            }
            int frame = Math.Max(1, channels * Math.Max(1, bits / 8));
            AudioClip c = new AudioClip { m_Samples = dataLen / frame, m_Channels = Math.Max(1, channels), m_Frequency = rate };
            c.name = name;
            return c;
        }
    }
}
