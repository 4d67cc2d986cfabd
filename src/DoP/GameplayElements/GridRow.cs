/*
 * Holds one board row: the cell array shared with Grid, a count of full cells behind the full and
 * empty tests, an animated gap value read by Grid, and randomly scattered points split by how
 * close each falls to a cell edge.
 */
using System;
using System.Collections.Generic;
using Artificial.Mirage;
using Artificial.Everywhere;
using DoP.Helpers;
using Microsoft.Xna.Framework;
using Random = Artificial.Everywhere.Random;

namespace DoP.GameplayElements
{
	public class GridRow
	{
		public int width;
		public GridCell[] cells;
		public List<Vector2> paintPositions;
		public List<Vector2> safePaintPositions;
		public int unique;
		/// <summary>
		/// Counts Full cells; FillX and ClearX change it only when the flag actually flips, so
		/// repeated calls on the same cell don't drift it.
		/// </summary>
		public int fillCount;
		public AnimatableFloat gap;
		public float verticalOffset = 0;

		public bool fullExceptGutter {
			// True once all but two cells are filled, for example 10 of width 12.
			get { return fillCount >= width - 2; }
		}

		public bool Empty {
			get { return fillCount == 0; }
		}

		public int FullCellsCount {
			get { return fillCount; }
		}

		public GridRow(int theWidth, GridCell[] theCells)
		{
			width = theWidth;
			cells = theCells;
			// Example: width 12 gives 120 points with detailed boundaries and 36 otherwise, split
			// between the two lists.
			int pointsPerColumn = PerformanceProfile.RenderDetailedBoundaries ? 10 : 3;
			int count = theWidth * pointsPerColumn;
			paintPositions = new List<Vector2>(count);
			safePaintPositions = new List<Vector2>(count);

			gap = new AnimatableFloat();

			float littleWeight = 0.15f;
			for (int i = 0; i < count; ++i) {
				float ex = Random.Float();
				float x = Random.IntLessThan(theWidth) + ex;
				float y = Random.Float();

				// A point within 0.15 of either side edge of its column (ex) or of the row's top
				// or bottom (y) goes to paintPositions, the rest to safePaintPositions; ex 0.5
				// with y 0.9 lands in paintPositions.
				if ((ex < littleWeight) | (ex > 1 - littleWeight) | (y < littleWeight) | (y > 1 - littleWeight)) {
					paintPositions.Add(new Vector2(x, y));
				} else {
					safePaintPositions.Add(new Vector2(x, y));
				}
			}
			unique = Random.IntLessThan(1024);
		}

		public int Width {
			get { return width; }
		}

		public GridCell[] Cells {
			get { return cells; }
		}

		public List<Vector2> PaintPositions {
			get { return paintPositions; }
		}

		public List<Vector2> SafePaintPositions {
			get { return safePaintPositions; }
		}

		public int Unique {
			get { return unique; }
		}

		public AnimatableFloat Gap {
			get { return gap; }
		}

		public float VerticalOffset {
			get { return verticalOffset; }
			set {
				verticalOffset = value;
			}
		}

		public void FillX(int x)
		{
			var cell = cells [x];
			if (!cell.Full)
				fillCount += 1;
			cells [x].Full = true;
		}

		public void ClearX(int x)
		{
			var cell = cells [x];
			if ((cell.Full))
				fillCount -= 1;
			cells [x].Full = false;
		}

		public void TouchX(int x)
		{
			cells [x].Touched = true;
		}

		public void ReleaseX(int x)
		{
			cells [x].Touched = false;
		}

		public void MarkGoldX(int x)
		{
			cells [x].Gold = true;
		}

		public void UnmarkGoldX(int x)
		{
			cells [x].Gold = false;
		}
	}
}
