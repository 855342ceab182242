// Stand-in for UnityEngine.Texture, Texture2D, Sprite and ImageConversion (Unity engine): blank art that keeps its size.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public Vector2 texelSize => new Vector2(1f / width, 1f / height);
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }
    }

    public static class ImageConversion
    {
        /// <summary>Takes the size from a PNG or JPEG header; other data leaves the texture as it is.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (tex == null || data == null)
            {
                return false;
            }
            if (TryReadPngSize(data, out int w, out int h) || TryReadJpegSize(data, out w, out h))
            {
                // Only the size changes and no pixels are decoded, whereas Unity fills the texture
                // with the image.
                tex.width = w;
                tex.height = h;
                return true;
            }
            return false;
        }

        private static int BigEndian(byte[] d, int i, int count)
        {
            int v = 0;
            for (int k = 0; k < count; k++)
            {
                v = (v << 8) | d[i + k];
            }
            return v;
        }

        private static bool TryReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24 || !StartsWith(d, signature) || d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R')
            {
                return false;
            }
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        private static bool StartsWith(byte[] d, byte[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
            {
                if (d[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TryReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 4 <= d.Length)
            {
                if (d[i] != 0xFF)
                {
                    return false;
                }
                byte marker = d[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                int length = BigEndian(d, i + 2, 2);
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame && i + 9 <= d.Length)
                {
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                if (marker == 0xD9 || marker == 0xDA || length < 2)
                {
                    return false;
                }
                i += 2 + length;
            }
            return false;
        }
    }
}
