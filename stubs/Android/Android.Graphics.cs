// Stand-in for Android.Graphics of Xamarin.Android (Mono.Android.dll): Bitmap, BitmapFactory and
// Color. PNG (and other) images are really decoded by StbImageSharp and JPEG written by
// StbImageWriteSharp; a bitmap keeps its pixels as packed ARGB ints, as Android's getPixel answers.
namespace Android.Graphics
{
	using System.IO;
	using StbImageSharp;
	using StbImageWriteSharp;

	public class Bitmap : Java.Lang.Object
	{
		readonly int[] pixels;

		Bitmap(int[] pixels, int width, int height)
		{
			this.pixels = pixels;
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		public enum Config
		{
			Argb8888
		}

		public enum CompressFormat
		{
			Jpeg
		}

		public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
		{
			return new Bitmap((int[])colors.Clone(), width, height);
		}

		public int GetPixel(int x, int y)
		{
			return pixels[y * Width + x];
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var rgba = new byte[pixels.Length * 4];
			for (int i = 0; i < pixels.Length; i++)
			{
				Color c = new Color(pixels[i]);
				rgba[i * 4] = c.R;
				rgba[i * 4 + 1] = c.G;
				rgba[i * 4 + 2] = c.B;
				rgba[i * 4 + 3] = c.A;
			}
			new ImageWriter().WriteJpg(rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
			return true;
		}

		internal static Bitmap FromRgba(byte[] rgba, int width, int height)
		{
			var argb = new int[width * height];
			for (int i = 0; i < argb.Length; i++)
				argb[i] = Color.Argb(rgba[i * 4 + 3], rgba[i * 4], rgba[i * 4 + 1], rgba[i * 4 + 2]);
			return new Bitmap(argb, width, height);
		}
	}

	public static class BitmapFactory
	{
		/// <summary>
		/// Decodes an image; null when the stream holds none, as Android answers.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream)
		{
			try
			{
				ImageResult image = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				return Bitmap.FromRgba(image.Data, image.Width, image.Height);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}

	public struct Color
	{
		readonly int argb;

		public Color(int argb)
		{
			this.argb = argb;
		}

		public byte A { get { return (byte)(argb >> 24); } }
		public byte R { get { return (byte)(argb >> 16); } }
		public byte G { get { return (byte)(argb >> 8); } }
		public byte B { get { return (byte)argb; } }

		public static Color Argb(int alpha, int red, int green, int blue)
		{
			return new Color((alpha & 0xff) << 24 | (red & 0xff) << 16 | (green & 0xff) << 8 | (blue & 0xff));
		}

		public static implicit operator int(Color color)
		{
			return color.argb;
		}
	}
}
