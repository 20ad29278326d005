// Stand-in for the Unity engine: Texture and Texture2D (pixels in memory, PNG through BigGustave).
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // Row 0 is the bottom row, as in Unity.
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            // Copies only as many colors as both arrays hold, where Unity reports an error for an
            // array that doesn't match the texture's size.
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        /// <summary>
        /// Empty because the pixels are read straight from the array. Unity's Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[(height - 1 - y) * width + x];
                    builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, y);
                }
            }
            return builder.Save();
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }

        // Replaces the size and pixels with the decoded PNG; false (texture unchanged) if the bytes are not a PNG.
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                    png = Png.Open(stream);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
            {
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, y);
                    pixels[(png.Height - 1 - y) * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, png.HasAlphaChannel ? p.A / 255f : 1f);
                }
            }
            return true;
        }
    }
}
