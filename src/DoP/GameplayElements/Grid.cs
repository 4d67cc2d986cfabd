/*
 * Keeps a height-by-width board of GridCell arrays, each paired with a GridRow that shares the
 * same array, and tracks which rows are occupied as cells are filled and cleared singly or through
 * a 4×4 Tetromino footprint. Fill and Clear keep three counters in step: emptyHeight, the first
 * not-full row found scanning downward from index height-2, and topNonEmptyRow and
 * bottomNonEmptyRow, the highest and lowest occupied indices. Columns 0 and width-1 and row
 * height-1 act as a gutter that the placement test rejects, and the orphan scans start only from
 * inner cells. The orphan scans flood-fill connected full cells into Orphan records, using each
 * cell's Group as a scratch mark that is zeroed again before they return.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DoP.Helpers;
using Microsoft.Xna.Framework;

namespace DoP.GameplayElements
{
	public class Grid
	{
		/// <summary>
		/// Raised by FloatRowToTopGutter; the public RowFloated event forwards subscriptions to
		/// this field.
		/// </summary>
		protected event RowFloatedDelegate rowFloated;

		/// <summary>
		/// Operation applied to one grid coordinate by CallOnCellsUnderTetromino.
		/// </summary>
		protected delegate void CellDelegate(Point gridCoordinate);

		public delegate void RowFloatedDelegate(Grid grid, GridRowFloatEventArgs args);

		public event RowFloatedDelegate RowFloated {
			add { rowFloated += value; }
			remove { rowFloated -= value; }
		}

		/// <summary>
		/// Starts as the initial emptyHeight; nothing in this class updates it afterwards.
		/// </summary>
		public int HeightToFullRow { get; set; }

		private int height;
		private int width;
		/// <summary>
		/// Rows emptyHeight+1 through height-2 are all full except the gutter; it starts at
		/// height-2, meaning no full rows, and never drops below 0. Example: height 22, row 19
		/// already full and row 18 not, completing row 20 walks it 20→19→18.
		/// </summary>
		private int emptyHeight;
		/// <summary>
		/// Lowest occupied row index, or height when no row has a filled cell.
		/// </summary>
		private int bottomNonEmptyRow;
		/// <summary>
		/// Highest occupied row index, or -1 when none.
		/// </summary>
		private int topNonEmptyRow;

		/// <summary>
		/// cells[i] is the same array as rows[i].cells; any reordering must move both lists
		/// together, as FloatRowToTopGutter does.
		/// </summary>
		private List<GridCell[]> cells;
		private List<GridRow> rows;

		/// <summary>
		/// Scratch coordinate shared by FillCells and the Tetromino methods; Point is a struct, so
		/// each callee receives its own copy.
		/// </summary>
		private Point tempPoint;

		/// <summary>
		/// Allocates one cell array per row and hands that same array to its GridRow, so changes
		/// made through either view agree.
		/// </summary>
		public Grid(int theHeight, int theWidth)
		{
			height = theHeight;
			width = theWidth;
			emptyHeight = height - 2;
			HeightToFullRow = emptyHeight;
			bottomNonEmptyRow = height;
			topNonEmptyRow = -1;

			cells = new List<GridCell[]>();
			rows = new List<GridRow>();

			for (int i = 0; i < height; i++) {
				var cellRow = new GridCell[width];
				cells.Add(cellRow);
				GridRow row = new GridRow(width, cellRow);
				rows.Add(row);
			}

			tempPoint = new Point();
		}


		/// <summary>
		/// Filling must come first, because UpdateCellNeighbors derives every neighbour flag from
		/// the Full values.
		/// </summary>
		public Grid(int theHeight, int theWidth, int[] values) : this(theHeight, theWidth)
		{
			FillCells(values);
			UpdateCellNeighbors();
		}

		public int Height {
			get { return height; }
		}

		public int Width {
			get { return width; }
		}

		public int EmptyHeight {
			get { return emptyHeight; }
		}

		public int BottomNonEmptyRow {
			get { return bottomNonEmptyRow; }
		}

		public int TopNonEmptyRow {
			get { return topNonEmptyRow; }
		}

		public List<GridCell[]> Cells {
			get { return cells; }
		}

		public List<GridRow> Rows {
			get { return rows; }
		}

		/// <summary>
		/// values is a flattened width×height array read row by row, and its first row lands at
		/// grid index height-1, so the grid is stored flipped relative to the array. Example: width
		/// 10, height 22, a nonzero values[23] gives x 3, y 2 and fills (3, 19). Zero entries are
		/// skipped, not cleared, and values needs at least width×height entries.
		/// </summary>
		public void FillCells(int[] values)
		{
			for (var y = 0; y < height; y++) {
				for (var x = 0; x < width; x++) {
					var value = values [x + width * y];
					if (value != 0) {
						tempPoint.X = x;
						tempPoint.Y = height - 1 - y;
						Fill(tempPoint);
					}
				}
			}
		}

		/// <summary>
		/// Fills one cell through its GridRow, which counts a cell only once. Only completing the
		/// row at emptyHeight moves emptyHeight, and it then walks down past every consecutive full
		/// row; a completed row at another index is passed later when that walk reaches it.
		/// </summary>
		public void Fill(Point coordinate)
		{
			var row = rows [coordinate.Y];
			row.FillX(coordinate.X);
			if ((row.fullExceptGutter) && (coordinate.Y == emptyHeight)) {
				while ((emptyHeight > 0) && rows [emptyHeight].fullExceptGutter) {
					emptyHeight -= 1;
				}
			}
			// The markers only widen here; narrowing them is left to Clear.
			topNonEmptyRow = Math.Max(topNonEmptyRow, coordinate.Y);
			bottomNonEmptyRow = Math.Min(bottomNonEmptyRow, coordinate.Y);
		}

		/// <summary>
		/// Undoes Fill for one cell. If the row was full and has a higher index than emptyHeight,
		/// emptyHeight jumps to that row so rows emptyHeight+1..height-2 stay full; the top and
		/// bottom markers move only when this row turns empty and was one of them.
		/// </summary>
		public void Clear(Point coordinate)
		{
			var row = rows [coordinate.Y];
			// Read before ClearX lowers fillCount, since afterwards the row no longer reports
			// full.
			bool rowWasFilled = row.fullExceptGutter;
			row.ClearX(coordinate.X);

			if ((rowWasFilled) && (emptyHeight < coordinate.Y)) {
				emptyHeight = coordinate.Y;
			}

			if ((row.Empty)) {
				//We only want to check if we truly need to change our top and BottomNonEmptyRow
				//If this is the case, we don't need to iterate through each row to determine our
				//non-empty top and bottom - we only need to move our topNonEmptyRow down by one row
				//as long as it's still empty. If the gutter has now become the top non-empty row, no
				//cell is truly non-empty
				if (coordinate.Y == topNonEmptyRow) {
					// Example: top 7, rows 7 and 6 empty, row 5 not: the walk stops at 5; with no
					// occupied rows left it ends at -1.
					while ((topNonEmptyRow > -1 && rows [topNonEmptyRow].Empty)) {
						topNonEmptyRow -= 1;
					}
				}

				//Same here, only check if we need to
				if (coordinate.Y == bottomNonEmptyRow) {
					while ((bottomNonEmptyRow < height) && rows [bottomNonEmptyRow].Empty ) {
						bottomNonEmptyRow += 1;
					}
				}
			}

		}

		/// <summary>
		/// Touched, and the gold flags set by the following methods, leave fillCount, emptyHeight
		/// and the row markers unchanged.
		/// </summary>
		public void Touch(Point coordinate)
		{
			var row = rows [coordinate.Y];
			row.TouchX(coordinate.X);
		}

		public void Release(Point coordinate)
		{
			var row = rows [coordinate.Y];
			row.ReleaseX(coordinate.X);
		}

		public void MarkGold(Point coordinate)
		{
			var row = rows [coordinate.Y];
			row.MarkGoldX(coordinate.X);
		}

		public void UnmarkGold(Point coordinate)
		{
			var row = rows [coordinate.Y];
			row.UnmarkGoldX(coordinate.X);
		}

		/// <summary>
		/// Walks the piece's 4×4 local grid; each full local cell (X, Y) maps to (X + position.X, Y
		/// + position.Y), and cells landing outside the grid are skipped rather than rejected, so a
		/// partly off-grid piece is applied partially. The Clear, Touch, Release and gold variants
		/// below use the same mapping.
		/// </summary>
		public void FillTetromino(Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						tempPoint.X = cell.X + tetromino.position.X;
						tempPoint.Y = cell.Y + tetromino.position.Y;
						if (IsValidCoordinate(tempPoint)) {
							Fill(tempPoint);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each cell goes through Clear, so emptyHeight and the row markers update exactly as for
		/// single cells.
		/// </summary>
		public void ClearTetromino(Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						tempPoint.X = cell.X + tetromino.position.X;
						tempPoint.Y = cell.Y + tetromino.position.Y;
						if (IsValidCoordinate(tempPoint)) {
							Clear(tempPoint);
						}
					}
				}
			}
		}

		public void TouchTetromino(Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						tempPoint.X = cell.X + tetromino.position.X;
						tempPoint.Y = cell.Y + tetromino.position.Y;
						if (IsValidCoordinate(tempPoint)) {
							Touch(tempPoint);
						}
					}
				}
			}
		}

		public void ReleaseTetromino(Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						tempPoint.X = cell.X + tetromino.position.X;
						tempPoint.Y = cell.Y + tetromino.position.Y;
						if (IsValidCoordinate(tempPoint)) {
							Release(tempPoint);
						}
					}
				}
			}
		}

		public void MarkGoldTetromino(Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						tempPoint.X = cell.X + tetromino.position.X;
						tempPoint.Y = cell.Y + tetromino.position.Y;
						if (IsValidCoordinate(tempPoint)) {
							MarkGold(tempPoint);
						}
					}
				}
			}
		}

		public void UnmarkGoldTetromino(Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						tempPoint.X = cell.X + tetromino.position.X;
						tempPoint.Y = cell.Y + tetromino.position.Y;
						if (IsValidCoordinate(tempPoint)) {
							UnmarkGold(tempPoint);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same traversal as the Tetromino methods, but the per-cell operation is passed in and
		/// each coordinate is a fresh Point rather than tempPoint.
		/// </summary>
		private void CallOnCellsUnderTetromino(CellDelegate cellOperator, Tetromino tetromino)
		{
			Point cell = new Point(0, 0);
			for (cell.Y = 0; cell.Y < 4; cell.Y++) {
				for (cell.X = 0; cell.X < 4; cell.X++) {
					var c = tetromino.Grid.Cells [cell.Y] [cell.X];
					if (c.Full) {
						Point absoluteGridCoordinate = new Point(cell.X + tetromino.position.X, cell.Y + tetromino.position.Y);
						if (IsValidCoordinate(absoluteGridCoordinate)) {
							cellOperator(absoluteGridCoordinate);
						}
					}
				}
			}
		}

		/// <summary>
		/// True only if every full piece cell sits on a full grid cell; a negative row index counts
		/// as empty, so a piece reaching below index 0 fails.
		/// </summary>
		public bool ContainsTetromino(Tetromino tetromino)
		{
			return CellsUnderTetrominoHaveValue(tetromino, true);
		}

		/// <summary>
		/// True only if every full piece cell sits on an empty inner cell; a negative row index
		/// counts as empty, so a piece partly below index 0 can still be free.
		/// </summary>
		public bool IsFreeUnderTetromino(Tetromino tetromino)
		{
			return CellsUnderTetrominoHaveValue(tetromino, false);
		}

		/// <summary>
		/// Returns false at the first piece cell in column 0, column width-1 or beyond, or row
		/// height-1 or beyond, whatever value is asked, and at the first cell whose Full differs
		/// from value; a piece with no full cells passes. Example: position (3, -1) maps local cell
		/// (1, 0) to row -1, column 4, which is not read and is taken as empty, so it passes for
		/// value false.
		/// </summary>
		public bool CellsUnderTetrominoHaveValue(Tetromino tetromino, bool value)
		{
			int cellsChecked = 0;
			for (int row = 0; row < 4; row++) {
				for (int column = 0; column < 4; column++) {
					var c = tetromino.Grid.Cells [row] [column];
					if (c.Full) {
						int designatedRow = tetromino.position.Y + row;
						int designatedColumn = tetromino.position.X + column;
						if ((designatedColumn < 1) || (designatedColumn > width - 2) || (designatedRow > height - 2)) {
							return false;
						}
						bool coordinateFull = false;
						if (designatedRow >= 0) {
							coordinateFull = cells [designatedRow] [designatedColumn].Full;
						}

						if (coordinateFull != value) {
							return false;
						}
						cellsChecked += 1;

						if ((cellsChecked == 4)) {
							return true; //This is a tautology but let's optimize the 99% case
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Counts gold cells under the piece only within rows 1..height-2 and columns 1..width-2;
		/// piece cells outside that area are ignored rather than ending the count.
		/// </summary>
		public int GoldCountUnderTetromino(Tetromino tetromino)
		{
			int count = 0;
			for (int row = 0; row < 4; row++) {
				for (int column = 0; column < 4; column++) {
					var c = tetromino.Grid.Cells [row] [column];
					if (c.Full) {
						int designatedRow = tetromino.position.Y + row;
						int designatedColumn = tetromino.position.X + column;
						if ((designatedColumn >= 1) && (designatedColumn <= width - 2) && (designatedRow >= 1) && (designatedRow <= height - 2)) {
							if (cells [designatedRow] [designatedColumn].Gold) {
								count += 1;
							}
						}
					}
				}
			}
			return count;
		}

		public bool IsValidCoordinate(Point coordinate)
		{
			return ((coordinate.X >= 0) && (coordinate.X < width) && (coordinate.Y >= 0) && (coordinate.Y < height));
		}

		/// <summary>
		/// The bounds test runs first, so the array is indexed only for coordinates inside the
		/// grid.
		/// </summary>
		public bool IsValidFullCoordinate(Point coordinate)
		{
			return ((IsValidCoordinate(coordinate)) && (cells [coordinate.Y] [coordinate.X].Full));
		}

		/// <summary>
		/// Prints rows from index height-1 down to 0, matching the order FillCells reads, with a
		/// comma after every row including the last. Example: width 3, height 2 with only (0, 0)
		/// full gives [[0, 0, 0],[1, 0, 0],].
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("");
			builder.Append("[");
			for (var row = height - 1; row >= 0; row--) {
				builder.Append("[");
				for (var column = 0; column < width; column++) {
					if (cells [row] [column].Full) {
						builder.Append("1");
					} else {
						builder.Append("0");
					}
					if (column < (width - 1)) {
						builder.Append(", ");
					}
				}
				builder.Append("],");
			}				
			builder.Append("]");
			return builder.ToString();
		}

		/// <summary>
		/// Moves the row at index to index height-2, shifting rows index+1..height-2 down one index
		/// while keeping cells and rows paired. Example: height 22, index 5: rows 6..20 move to
		/// 5..19 and the old row 5 becomes row 20. The moved row's cells and fillCount, and the
		/// grid's emptyHeight and row markers, stay as they were.
		/// </summary>
		public void FloatRowToTopGutter(int index)
		{
			GridRow row = rows [index];
			GridCell[] cellsToFloat = cells [index];
			// A nonzero gap is handed to the row that takes over this index, so the separation
			// stays at the same place in the stack instead of travelling with the moved row.
			if (row.Gap.Value != 0) {
				rows [index + 1].Gap.Value += row.gap.Value;
				row.gap.Value = 0;
			}
			for (int i = index; i < (height - 2); i++) {
				rows [i] = rows [i + 1];
				cells [i] = cells [i + 1];
			}
			rows [height - 2] = row;
			cells [height - 2] = cellsToFloat;
			// The event field is invoked directly, so with no subscribed handler this throws
			// NullReferenceException.
			rowFloated(this, new GridRowFloatEventArgs(index, 0, 0));
		}

		/// <summary>
		/// Finds groups of 4-connected full inner cells. When inner cell (1, height-2) is full,
		/// rows emptyHeight+2..height-2 are pre-marked as group 1 and the fill continues from row
		/// emptyHeight+1; that group is not returned and only stops the scan from reporting those
		/// cells. The scan then flood-fills each unmarked full cell, rows height-2 down to 1, into
		/// a new Orphan.
		/// </summary>
		private List<Orphan> CalculateOrphans()
		{
			List<Orphan> orphans = new List<Orphan>();
			//Specially handle the case where the bottom row is filled
			if ((cells [height - 2] [1].Full)) {
				Orphan orphan = new Orphan();
				orphan.Group = 1;
				//Fill in orphan rect to the top of the gutter
				for (int y = height - 2; y > emptyHeight + 1; y--) {
					for (int x = 1; x < width - 1; x++) {
						cells [y] [x].Group = 1;
						orphan.Count += 1;
					}
				}
				FillOrphanAtYX(orphan, emptyHeight + 1, 1);
			}

			// currentGroup is not advanced, so every returned orphan carries group 2; a nonzero
			// Group serves only as a processed mark.
			int currentGroup = 2;
			for (int y = height - 2; y > 0; y--) {
				for (int x = 1; x < width - 1; x++) {
					//An orphan was found
					if (cells [y] [x].Full && cells [y] [x].Group == 0) {
						Orphan orphan = new Orphan();
						orphan.Group = currentGroup;
						FillOrphanAtYX(orphan, y, x);
						orphans.Add(orphan);
					}
				}
			}

			// Clears the scratch marks over rows 1..height-1 and the inner columns, so the next
			// scan starts from zero.
			for (int y = height - 1; y > 0; y--) {
				for (int x = 1; x < width - 1; x++) {
					cells [y] [x].Group = 0;
				}
			}
			return orphans;
		}

		/// <summary>
		/// Breadth-first flood fill: toProcess is used as a FIFO queue, a point may be queued
		/// twice, and the Group == 0 test on removal counts each cell once. Top keeps the largest
		/// row index and Bottom the smallest, so Height = Top - Bottom + 1. Only the Y+1 step is
		/// bounds-checked; the other three neighbours are read directly.
		/// </summary>
		private void FillOrphanAtYX(Orphan orphan, int y, int x)
		{
			orphan.Left = x;
			orphan.Right = x;
			orphan.Top = y;
			orphan.Bottom = y;
			List<Point> toProcess = new List<Point>();
			toProcess.Add(new Point(x, y));
			while (toProcess.Count > 0) {
				Point p = toProcess [0];
				if (cells [p.Y] [p.X].Group == 0) {
					//Not processed yet
					orphan.Count += 1;
					cells [p.Y] [p.X].Group = orphan.Group;

					//Update bounds
					orphan.Left = Math.Min(orphan.Left, p.X);
					orphan.Right = Math.Max(orphan.Right, p.X);
					orphan.Top = Math.Max(orphan.Top, p.Y);
					orphan.Bottom = Math.Min(orphan.Bottom, p.Y);

					//Add other cells in the vicinity
					if ((p.Y < height - 1) && (cells [p.Y + 1] [p.X].Full) && (cells [p.Y + 1] [p.X].Group == 0)) {
						toProcess.Add(new Point(p.X, p.Y + 1));
					}
					if ((cells [p.Y - 1] [p.X].Full) && (cells [p.Y - 1] [p.X].Group == 0)) {
						toProcess.Add(new Point(p.X, p.Y - 1));
					}
					if ((cells [p.Y] [p.X + 1].Full) && (cells [p.Y] [p.X + 1].Group == 0)) {
						toProcess.Add(new Point(p.X + 1, p.Y));
					}
					if ((cells [p.Y] [p.X - 1].Full) && (cells [p.Y] [p.X - 1].Group == 0)) {
						toProcess.Add(new Point(p.X - 1, p.Y));
					}
				}
				toProcess.RemoveAt(0);
			}
		}

		/// <summary>
		/// Sets each cell's eight neighbour flags from the surrounding Full values; flags pointing
		/// outside the grid are false. A vertical or diagonal link between rows y and y+1 also
		/// needs rows[y+1].Gap.Value to be 0. Example: a nonzero rows[5].Gap makes Top false for
		/// cells in row 4 and Bottom false for cells in row 5.
		/// </summary>
		public void UpdateCellNeighbors()
		{
			//Update the neighbors
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					var cell = cells [y] [x];
					cell.Left = ((x > 0) && (cells [y] [x - 1].Full));
					cell.TopLeft = ((x > 0) && (y < height - 1) && (cells [y + 1] [x - 1].Full) && (rows [y + 1].Gap.Value == 0));
					cell.Top = ((y < height - 1) && (cells [y + 1] [x].Full) && (rows [y + 1].Gap.Value == 0));
					cell.TopRight = ((x < width - 1) && (y < height - 1) && (cells [y + 1] [x + 1].Full) && (rows [y + 1].Gap.Value == 0));
					cell.Right = ((x < width - 1) && (cells [y] [x + 1].Full));
					cell.BottomRight = ((y > 0) && (x < width - 1) && (cells [y - 1] [x + 1].Full) && (rows [y].Gap.Value == 0));
					cell.Bottom = ((y > 0) && (cells [y - 1] [x].Full) && (rows [y].Gap.Value == 0));
					cell.BottomLeft = ((y > 0) && (x > 0) && (cells [y - 1] [x - 1].Full) && (rows [y].Gap.Value == 0));
					cells [y] [x] = cell;
				}
			}
		}

		/// <summary>
		/// Same flood fill as FillOrphanAtYX, except that with mergeEmptyLines the vertical steps
		/// jump over runs of empty rows, so cells separated only by empty rows join one orphan.
		/// Example: from row 10 with rows 9 and 8 empty and row 7 not, upRowShift ends at 3 and row
		/// 7 is tested. With mergeEmptyLines false both shifts stay 1, and the step toward lower
		/// indices never enters row 0.
		/// </summary>
		public void FillOrphanAtYXMergeEmptyLines(Orphan orphan, int y, int x, bool mergeEmptyLines)
		{
			orphan.Left = x;
			orphan.Right = x;
			orphan.Top = y;
			orphan.Bottom = y;
			List<Point> toProcess = new List<Point>();
			toProcess.Add(new Point(x, y));
			while (toProcess.Count > 0) {
				Point p = toProcess [0];
				if (cells [p.Y] [p.X].Group == 0) {
					//Not processed yet
					orphan.Count += 1;
					cells [p.Y] [p.X].Group = orphan.Group;

					//Update bounds
					orphan.Left = Math.Min(orphan.Left, p.X);
					orphan.Right = Math.Max(orphan.Right, p.X);
					orphan.Top = Math.Max(orphan.Top, p.Y);
					orphan.Bottom = Math.Min(orphan.Bottom, p.Y);

					//Calculate amount of empty rows beyond this one
					int upRowShift = 1;
					// The loops have empty bodies; the conditions alone advance each shift,
					// stopping at the first non-empty row or on reaching row 0 or row height-1.
					for (; ((mergeEmptyLines) && ((p.Y - upRowShift > 0) && (rows [p.Y - upRowShift].Empty))); upRowShift++) {
					}
					int downRowShift = 1;
					for (; ((mergeEmptyLines) && ((p.Y + downRowShift < height - 1) && (rows [p.Y + downRowShift].Empty))); downRowShift++) {
					}

					//Add other cells in the vicinity
					if ((p.Y + downRowShift < height) && (cells [p.Y + downRowShift] [p.X].Full) && (cells [p.Y + downRowShift] [p.X].Group == 0)) {
						toProcess.Add(new Point(p.X, p.Y + downRowShift));
					}
					if ((p.Y - upRowShift >= 1) && (cells [p.Y - upRowShift] [p.X].Full) && (cells [p.Y - upRowShift] [p.X].Group == 0)) {
						toProcess.Add(new Point(p.X, p.Y - upRowShift));
					}
					if ((cells [p.Y] [p.X + 1].Full) && (cells [p.Y] [p.X + 1].Group == 0)) {
						toProcess.Add(new Point(p.X + 1, p.Y));
					}
					if ((cells [p.Y] [p.X - 1].Full) && (cells [p.Y] [p.X - 1].Group == 0)) {
						toProcess.Add(new Point(p.X - 1, p.Y));
					}
				}
				toProcess.RemoveAt(0);
			}
		}

		/// <summary>
		/// Same scan as CalculateOrphans using the merging fill, and each returned orphan also gets
		/// DetectShapeOnGrid, which runs before the Group marks are cleared and sets Shape and
		/// Special only for orphans of exactly 4 cells.
		/// </summary>
		public List<Orphan> CalculateOrphansWithLineClearing(bool mergeEmptyLines)
		{
			List<Orphan> orphans = new List<Orphan>();
			//Specially handle the case where the bottom row is filled
			if ((cells [height - 2] [1].Full)) {
				Orphan orphan = new Orphan();
				orphan.Group = 1;
				//Fill in orphan rect to the top of the gutter
				for (int y = height - 2; y > emptyHeight + 1; y--) {
					for (int x = 1; x < width - 1; x++) {
						cells [y] [x].Group = 1;
						orphan.Count += 1;
					}
				}
				FillOrphanAtYXMergeEmptyLines(orphan, emptyHeight + 1, 1, mergeEmptyLines);
			}

			int currentGroup = 2;
			for (int y = height - 2; y > 0; y--) {
				for (int x = 1; x < width - 1; x++) {
					//An orphan was found
					if (cells [y] [x].Full && cells [y] [x].Group == 0) {
						Orphan orphan = new Orphan();
						orphan.Group = currentGroup;
						FillOrphanAtYXMergeEmptyLines(orphan, y, x, mergeEmptyLines);
						orphan.DetectShapeOnGrid(this);
						orphans.Add(orphan);
					}
				}
			}

			for (int y = height - 1; y > 0; y--) {
				for (int x = 1; x < width - 1; x++) {
					cells [y] [x].Group = 0;
				}
			}
			return orphans;
		}
	}

	/// <summary>
	/// Carries the index a floated row left; FloatRowToTopGutter passes 0 for the display index and
	/// the spectrum offset.
	/// </summary>
	public class GridRowFloatEventArgs : EventArgs
	{
		protected int rowIndex;
		protected float displayIndex;
		protected int spectrumOffset;

		public GridRowFloatEventArgs(int theRowIndex, float theDisplayIndex, int theSpectrumOffset)
		{
			rowIndex = theRowIndex;
			displayIndex = theDisplayIndex;
			spectrumOffset = theSpectrumOffset;
		}

		/// <summary>
		/// Builds the same object as the constructor, typed as Object.
		/// </summary>
		static public Object EventArgsWithRowIndexDisplayIndexSpectrumOffset(int theRowIndex, float displayIndex, int theSpectrumOffset)
		{
			return (new GridRowFloatEventArgs(theRowIndex, displayIndex, theSpectrumOffset));
		}

		public int RowIndex {
			get { return rowIndex; }
		}

		public float DisplayIndex {
			get { return displayIndex; }
		}

		public int SpectrumOffset {
			get { return spectrumOffset; }
		}
	}
}
