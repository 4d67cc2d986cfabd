/*
 * Decodes a PNG from the title container with Android's BitmapFactory and copies every pixel into
 * XNA colors, returned either as one array per row or as a single flat array.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Graphics = Android.Graphics;

namespace DoP.Helpers {
    public static class AndroidHelper {
        public static Color[][] ReadPNG(string filename) {
            Stream stream = TitleContainer.OpenStream(filename);
            Graphics.Bitmap bitmap = Graphics.BitmapFactory.DecodeStream(stream);
            stream.Dispose();
            // The outer index is the row (y) and the inner index is the column (x); GetPixel takes
            // (x, y), so j is passed first.
            Color[][] colorData = new Color[bitmap.Height][];
            for (int i = 0; i < bitmap.Height; i++) {
                colorData[i] = new Color[bitmap.Width];
                for (int j = 0; j < bitmap.Width; j++) {
                    // GetPixel returns a packed int, and wrapping it in an Android Color splits it
                    // into channels that are copied one by one into the XNA Color.
                    Android.Graphics.Color col = new Android.Graphics.Color(bitmap.GetPixel(j, i));
                    colorData[i][j] = new Color(col.R, col.G, col.B, col.A);
                }
            }
            return colorData;
        }

        public static void ReadPNG(string filename, out Color[] colorData) {
            Stream stream = TitleContainer.OpenStream(filename);
            Graphics.Bitmap bitmap = Graphics.BitmapFactory.DecodeStream(stream);
            stream.Dispose();
            // The flat layout is row-major: in a 4-pixel-wide image, pixel x=2, y=1 is stored at
            // index 1*4+2 = 6.
            colorData = new Color[bitmap.Height * bitmap.Width];
            for (int i = 0; i < bitmap.Height; i++) {
                for (int j = 0; j < bitmap.Width; j++) {
                    Android.Graphics.Color col = new Android.Graphics.Color(bitmap.GetPixel(j, i));
                    colorData[i * bitmap.Width + j] = new Color(col.R, col.G, col.B, col.A);
                }
            }
        }
    }
}
