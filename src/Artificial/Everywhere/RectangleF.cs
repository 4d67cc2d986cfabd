/*
 * Holds an axis-aligned float rectangle, built from four values, another RectangleF, or an XNA
 * integer Rectangle. Point tests count all edges as inside, and comparison only reports equality.
 */
using System;
using Microsoft.Xna.Framework;

namespace Artificial.Everywhere {
	public struct RectangleF : IComparable {
		public float X;
		public float Y;
		public float Width;
		public float Height;
		
		public static RectangleF Empty {
			get { return new RectangleF(0, 0, 0, 0); }
		}

		public RectangleF (float x, float y, float w, float h) {
			X = x;
			Y = y;
			Width = w;
			Height = h;
		}
		
		public RectangleF(RectangleF rectangleStruct) {
			X = rectangleStruct.X;
			Y = rectangleStruct.Y;
			Width = rectangleStruct.Width;
			Height = rectangleStruct.Height;
		}
		
		public RectangleF(Rectangle rect) {
			X = (float)rect.X;
			Y = (float)rect.Y;
			Width = (float)rect.Width;
			Height = (float)rect.Height;
		}
		
		public void Set(RectangleF value) {
			X = value.X;
			Y = value.Y;
			Width = value.Width;
			Height = value.Height;
		}

		/// <summary>
		/// Edges are inclusive: with X=0 and Width=10, both x=0 and x=10 pass. A negative Width or
		/// Height makes every point fail.
		/// </summary>
		public bool ContainsXY(float x, float y) {
			return (x >= X && x <= X + Width && y >= Y && y <= Y + Height);
		}
		
		public bool ContainsPoint(Point point) {
			return ContainsXY(point.X, point.Y);
		}
		
		public bool ContainsVector(Vector2 vector) {
			return ContainsXY(vector.X, vector.Y);
		}
		
		/// <summary>
		/// True only when all four fields are zero, so a zero-size rectangle at a nonzero position
		/// is not empty.
		/// </summary>
		public bool IsEmpty() {
			return (X==0 && Y==0 && Width==0 && Height==0);
		}
		
		private string Description() {
			return string.Format("RectangleF({0}, {1}, {2}, {3})", X, Y, Width, Height);
		}

		#region IComparable implementation

		/// <summary>
		/// Gives 0 when all four fields match exactly and -1 otherwise, including for null or other
		/// types, never a positive value.
		/// </summary>
		public int CompareTo (object orect)
		{
			if (!(orect is RectangleF)) return -1;
			
			RectangleF rect = (RectangleF)orect;
			if (X == rect.X &&
				Y == rect.Y &&
				Width == rect.Width &&
				Height == rect.Height)
				return 0;
			
			return -1;
		}

		#endregion
	}
}
