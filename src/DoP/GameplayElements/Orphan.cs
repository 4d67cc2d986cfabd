using System;
using Microsoft.Xna.Framework;

namespace DoP.GameplayElements
{

	public class Orphan
	{
		public int Group { get; set; }

		public int Count { get; set; }

		public int Left { get; set; }

		public int Right { get; set; }

		public int Top { get; set; }

		public int Bottom { get; set; }

		public TetrominoShape Shape { get; set; }

		public bool Special { get; set; }

		public int Width {
			get { return Right - Left + 1; }
		}

		public int Height {
			get { return Top - Bottom + 1; }
		}

		public Orphan()
		{
			Shape = TetrominoShape.All;
		}

		/// <summary>
		/// Special is true if gold sits at any of the three cells near the top-left corner of the
		/// bounding box. Top - 1 is read only with a height of at least 2; a height of 1 is a
		/// width-4 I.
		/// </summary>
		public void DetectShapeOnGrid(Grid grid)
		{
			//Shapes only work with 4 squares
			if (Count != 4) {
				return;
			}

			//Check for special block
			var cells = grid.Cells;
			if (cells [Top] [Left].Gold
			    || (Top > Bottom && cells [Top - 1] [Left].Gold)
			    || cells [Top] [Left + 1].Gold) {
				Special = true;
			}

			//Special cases
			int w = Width;
			int h = Height;
			// Any 4-cell group spanning four rows or four columns must be an I.
			if (w == 4 || h == 4) {
				Shape = TetrominoShape.I;
				return;
			}
			if (w == 2 && h == 2) {
				Shape = TetrominoShape.O;
				return;
			}

			//Make a piece and find out if grid contains it
			//We brute force all possible variants of the orphan
			//Shape to find a match
			Tetromino tetromino = new Tetromino();
			tetromino.Shape = TetrominoShape.J;

			// Tries each shape from J up to All in every rotation whose piece height matches. If
			// none fits, the shape is All.
			while (tetromino.Shape < TetrominoShape.All) {
				for (int i = 0; i < 4; i++) {
					tetromino.Rotation = (TetrominoRotation)i;

					//Grab the piece part of the grid
					//and if it has the same height, line it up and check it
					Grid pieceGrid = tetromino.Grid;
					int topBottomDifference = pieceGrid.TopNonEmptyRow - pieceGrid.BottomNonEmptyRow + 1;
					if (topBottomDifference == h) {
						//Tentatively align and check
						tetromino.position.X = Left;
						// Lines up the piece's lowest full row with the orphan's Bottom.
						tetromino.position.Y = Bottom - pieceGrid.BottomNonEmptyRow;

						//Also if it's jot or left, tweak to left of left
						if ((tetromino.Shape == TetrominoShape.J && tetromino.Rotation == TetrominoRotation._180)
						    || (tetromino.Shape == TetrominoShape.L && tetromino.Rotation == TetrominoRotation._0)
						    || (tetromino.Shape == TetrominoShape.T && tetromino.Rotation == TetrominoRotation._180)) {
							tetromino.position.X -= 1;
						}

						if ((grid.ContainsTetromino(tetromino))) {
							Shape = tetromino.Shape;
							return; //We found a match
						}
					}
				}

				tetromino.Shape++;
			}

			Shape = TetrominoShape.All;
		}

		public void PrintOnGrid(Grid grid)
		{
			//Top Bottom
			for (int y = Top; y >= Bottom; y--) {
				string buffer = "";
				for (int x = Left; x <= Right; x++) {
					buffer += grid.Cells [y] [x].Full ? "#" : ".";
				}
				Console.WriteLine(buffer);
			}
		}
	}
}
