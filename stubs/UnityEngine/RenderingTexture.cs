// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture: plain pixel stores; PNG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : UnityEngine.Object
    {
        protected int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    /// <summary>Pixels are kept as Colors, row 0 at the bottom (as Unity). 8-bit formats store values
    /// rounded to 1/255; formats without alpha keep alpha 1.</summary>
    public class Texture2D : Texture
    {
        Color[] px;
        bool alpha = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap argument is ignored and no mip levels are kept, whereas Unity builds a mip
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = Math.Max(1, width); h = Math.Max(1, height);
            SetFormat(format);
            px = new Color[w * h];
            if (!alpha) for (int i = 0; i < px.Length; i++) px[i].a = 1f;
        }

        void SetFormat(TextureFormat f)
        {
            alpha = f != TextureFormat.RGB24;
        }

        public override int width { get => w; set { } }
        public override int height { get => h; set { } }

        Color Store(Color c)
        {
            c.r = Quantize(c.r); c.g = Quantize(c.g); c.b = Quantize(c.b); c.a = alpha ? Quantize(c.a) : 1f;
            return c;
        }

        static float Quantize(float v) => (float)Math.Round(Math.Clamp(v, 0f, 1f) * 255f) / 255f;

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
            // them by the texture's wrap mode.
            x = Math.Clamp(x, 0, w - 1); y = Math.Clamp(y, 0, h - 1);
            return px[y * w + x];
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            px[y * w + x] = Store(c);
        }

        /// <summary>Copies the rectangle of RenderTexture.active (black when none) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int j = 0; j < sh; j++)
                for (int i = 0; i < sw; i++)
                {
                    // With no active render texture this stub gives black, where Unity reads from
                    // the screen.
                    Color c = rt != null ? rt.GetPixel(sx + i, sy + j) : Color.black;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        /// <summary>
        /// Does nothing here, since the pixels live only in this array. Unity uploads the changed
        /// pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>A real PNG (RGBA, or RGB for formats without alpha).</summary>
        public byte[] EncodeToPNG()
        {
            int comp = alpha ? 4 : 3;
            var data = new byte[w * h * comp];
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * w * comp; // PNG rows go top to bottom
                for (int x = 0; x < w; x++)
                {
                    Color c = px[y * w + x];
                    int o = row + x * comp;
                    data[o] = ToByte(c.r); data[o + 1] = ToByte(c.g); data[o + 2] = ToByte(c.b);
                    if (alpha) data[o + 3] = ToByte(c.a);
                }
            }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, w, h,
                    alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }

        static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        /// <summary>Replaces size and pixels with the decoded image (PNG, JPG...); false if it cannot be read.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            w = img.Width; h = img.Height;
            SetFormat(TextureFormat.RGBA32);
            px = new Color[w * h];
            const float k = 1f / 255f;
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int o = row + x * 4;
                    px[y * w + x] = new Color(img.Data[o] * k, img.Data[o + 1] * k, img.Data[o + 2] * k, img.Data[o + 3] * k);
                }
            }
            return true;
        }
    }

    /// <summary>A target for Camera.Render; its pixels are kept here. `active` is what ReadPixels reads.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        Color[] px;

        public RenderTexture(int width, int height, int depth)
        {
            w = Math.Max(1, width); h = Math.Max(1, height);
        }

        public bool Create() { if (px == null) px = new Color[w * h]; return true; }

        internal void Fill(Color c)
        {
            Create();
            for (int i = 0; i < px.Length; i++) px[i] = c;
        }

        internal Color GetPixel(int x, int y)
        {
            if (px == null || x < 0 || y < 0 || x >= w || y >= h) return Color.black;
            return px[y * w + x];
        }
    }
}
