using System.Diagnostics;

namespace DoP.GameplayElements
{
	/// <summary>
	/// A height x width array of samples, Values[row][column]. Jagged so that samples can be
	/// passed by ref.
	/// </summary>
	public class Field<T>
	{
		public T[][] Values { get; set; }

		public int Height {
			get { return Values.Length; }
		}

		public int Width {
			get { return Values.Length > 0 ? Values[0].Length : 0; }
		}

		public Field(int height, int width)
		{
			Values = new T[height][];
			for (int y = 0; y < height; y++) {
				Values[y] = new T[width];
			}
		}
	}

	public static class Field
	{
		/// <summary>
		/// Exchanges the samples of two same-sized fields, so the live object (shared by the
		/// playfield, the fluid and the renderer) holds what was computed into scratch.
		/// </summary>
		public static void SwapAnd<T>(Field<T> live, Field<T> scratch)
		{
			T[][] values = live.Values;
			live.Values = scratch.Values;
			scratch.Values = values;
		}
	}

	public static class Log
	{
		public static void LogMessage(string format, params object[] args)
		{
			Debug.WriteLine(string.Format(format, args));
		}
	}
}
