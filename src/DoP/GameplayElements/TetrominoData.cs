using System;
using Microsoft.Xna.Framework;

namespace DoP.GameplayElements
{
	/// <summary>
	/// Per-shape tables: the 4x4 cell masks, the number of distinct rotations, the rotation pivots
	/// and the wall-kick offsets, all indexed [(int)shape, (int)rotation].
	/// The masks follow the standard rotation system's pictures (drawn top row first, turned
	/// clockwise as the rotation grows). Rotation _0 is that system's "L" state for every shape but
	/// L, whose _0 is the "R" state, so that _0 of J, T, L and S/Z reads as the vertical pose and
	/// only J _180, L _0 and T _180 of the three-wide shapes have an empty first column (Orphan
	/// lines those up one column left).
	/// </summary>
	public static class TetrominoData
	{
		/// <summary>
		/// Indexed by (int)TetrominoShape; All and Fail use the one-cell mask.
		/// </summary>
		public static readonly int[] TotalRotations = { 2, 1, 4, 4, 2, 4, 2, 1, 1 };

		public static readonly Grid[,] Masks;

		/// <summary>
		/// Far corner of the rectangle of shifts TetrominoPool tries for a blocked turn: the first,
		/// sideways kick test of the standard rotation system for that turn. A kick never shifts a
		/// piece up or down, so a kicked turn never stands in for moving down.
		/// </summary>
		public static readonly Point[,] SpecialRotationOffsetClockwise;
		public static readonly Point[,] SpecialRotationOffsetCounterClockwise;

		static readonly Vector2[] pivots = {
			new Vector2(2, 2), new Vector2(2, 3), new Vector2(1.5f, 2.5f), new Vector2(1.5f, 2.5f),
			new Vector2(1.5f, 2.5f), new Vector2(1.5f, 2.5f), new Vector2(1.5f, 2.5f),
			new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f)
		};

		// Standard states 0, R, 2, L, each four rows drawn top first.
		static readonly string[][] pictures = {
			new [] { "....IIII........", "..I...I...I...I.", "........IIII....", ".I...I...I...I.." },
			new [] { ".OO..OO.........", ".OO..OO.........", ".OO..OO.........", ".OO..OO........." },
			new [] { "J...JJJ.........", ".JJ..J...J......", "....JJJ...J.....", ".J...J..JJ......" },
			new [] { "..L.LLL.........", ".L...L...LL.....", "....LLL.L.......", "LL...L...L......" },
			new [] { ".SS.SS..........", ".S...SS...S.....", ".....SS.SS......", "S...SS...S......" },
			new [] { ".T..TTT.........", ".T...TT..T......", "....TTT..T......", ".T..TT...T......" },
			new [] { "ZZ...ZZ.........", "..Z..ZZ..Z......", "....ZZ...ZZ.....", ".Z..ZZ..Z......." },
		};

		// Kicks per standard state (0, R, 2, L).
		static readonly Point[] kickClockwise = { new Point(-1, 0), new Point(1, 0), new Point(1, 0), new Point(-1, 0) };
		static readonly Point[] kickCounterClockwise = { new Point(1, 0), new Point(1, 0), new Point(-1, 0), new Point(-1, 0) };
		static readonly Point[] kickClockwiseI = { new Point(-2, 0), new Point(-1, 0), new Point(2, 0), new Point(1, 0) };
		static readonly Point[] kickCounterClockwiseI = { new Point(-1, 0), new Point(2, 0), new Point(1, 0), new Point(-2, 0) };

		static TetrominoData()
		{
			int shapes = (int)TetrominoShape.Fail + 1;
			Masks = new Grid[shapes, 4];
			SpecialRotationOffsetClockwise = new Point[shapes, 4];
			SpecialRotationOffsetCounterClockwise = new Point[shapes, 4];

			Grid single = new Grid(4, 4);
			single.Fill(new Point(0, 0));

			for (int shape = 0; shape < shapes; shape++) {
				for (int rotation = 0; rotation < 4; rotation++) {
					if (shape >= (int)TetrominoShape.All) {
						Masks[shape, rotation] = single;
						continue;
					}
					int state = (rotation + (shape == (int)TetrominoShape.L ? 1 : 3)) % 4;
					string picture = pictures[shape][state];
					Grid mask = new Grid(4, 4);
					for (int i = 0; i < 16; i++) {
						if (picture[i] != '.') {
							// Picture row r is drawn top first, so it is mask row 3 - r.
							mask.Fill(new Point(i % 4, 3 - i / 4));
						}
					}
					Masks[shape, rotation] = mask;

					if (shape != (int)TetrominoShape.O) {
						bool isI = shape == (int)TetrominoShape.I;
						SpecialRotationOffsetClockwise[shape, rotation] = isI ? kickClockwiseI[state] : kickClockwise[state];
						SpecialRotationOffsetCounterClockwise[shape, rotation] = isI ? kickCounterClockwiseI[state] : kickCounterClockwise[state];
					}
				}
			}
		}

		/// <summary>
		/// A turn by angle about the shape's pivot in the XY plane.
		/// </summary>
		public static Matrix RotationAboutPivot(TetrominoShape shape, float angle)
		{
			Vector2 pivot = pivots[(int)shape];
			return Matrix.CreateTranslation(-pivot.X, -pivot.Y, 0) * Matrix.CreateRotationZ(angle) * Matrix.CreateTranslation(pivot.X, pivot.Y, 0);
		}
	}
}
