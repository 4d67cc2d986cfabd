using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Artificial.Mirage;

namespace DoP.GameplayElements
{
	/// <summary>
	/// The board: a Grid of height x width cells inside a one-cell gutter, and the fluid fields at
	/// four samples per cell plus a one-sample border. Mining a piece takes out its cells; every
	/// row that empties leaves the data at once (it floats to the top and comes back full), and
	/// the rows under it are drawn where they were and then close the gap (ContractWithElapsed).
	/// Rows[y].Gap is the distance still open between row y and row y - 1, and each row is drawn
	/// lowered by the sum of the gaps above it.
	/// </summary>
	public class Playfield : GameComponent
	{
		public delegate void PlayfieldCollisionDelegate(object sender, PlayfieldCollisionEventArgs e);

		/// <summary>
		/// Raised when a contracting gap closes and the rows under it hit the rows above.
		/// </summary>
		public event PlayfieldCollisionDelegate CollisionEvent;

		/// <summary>
		/// Raised once for each row a mined piece empties.
		/// </summary>
		public event EventHandler<GridRowFloatEventArgs> rowCleared;

		/// <summary>
		/// Rows per second squared at which open gaps close.
		/// </summary>
		const float contractAcceleration = 20.0f;

		int height;
		int width;
		Grid grid;
		float contractSpeed;

		public Grid Grid {
			get { return grid; }
		}

		public int Height {
			get { return height; }
		}

		public int Width {
			get { return width; }
		}

		public Field<Vector3> ColorField { get; set; }
		public Field<Vector2> VelocityField { get; set; }
		public Field<float> PressureField { get; set; }

		/// <summary>
		/// The loose groups of the board as it is now (the mass joined to the top is not one).
		/// </summary>
		public List<Orphan> Orphans {
			get { return grid.CalculateOrphansWithLineClearing(true); }
		}

		public bool NeedsToClear {
			get {
				for (int y = 1; y < grid.Height; y++) {
					if (grid.Rows[y].Gap.Value != 0) {
						return true;
					}
				}
				return false;
			}
		}

		public Playfield(Game game, int theHeight, int theWidth) : base(game)
		{
			height = theHeight;
			width = theWidth;
			grid = new Grid(height + 2, width + 2);

			int fieldHeight = height * 4 + 2;
			int fieldWidth = width * 4 + 2;
			ColorField = new Field<Vector3>(fieldHeight, fieldWidth);
			VelocityField = new Field<Vector2>(fieldHeight, fieldWidth);
			PressureField = new Field<float>(fieldHeight, fieldWidth);
		}

		public override void Update(GameTime gameTime)
		{
			grid.HeightToFullRow = grid.EmptyHeight;
			base.Update(gameTime);
		}

		/// <summary>
		/// Takes the piece's cells out of the grid. signature has bit k set when row baseRef + k of
		/// the piece emptied (baseRef is the lowest such row), so it is 0 or odd and below 16.
		/// </summary>
		public void MineReturnClearSignatureBaseRef(Tetromino tetromino, out int signature, out int baseRef)
		{
			grid.ClearTetromino(tetromino);

			List<int> emptied = new List<int>();
			for (int k = 3; k >= 0; k--) {
				int row = tetromino.position.Y + k;
				if (row >= 1 && row <= height && grid.Rows[row].Empty && !tetromino.Grid.Rows[k].Empty) {
					emptied.Add(row);
				}
			}

			signature = 0;
			baseRef = emptied.Count > 0 ? emptied[emptied.Count - 1] : 0;
			for (int i = 0; i < emptied.Count; i++) {
				int row = emptied[i];
				signature |= 1 << (row - baseRef);

				// Top row first, so the lower rows still have their indices when they float.
				grid.FloatRowToTopGutter(row);
				for (int x = 1; x <= width; x++) {
					grid.UnmarkGold(new Point(x, height));
					grid.Fill(new Point(x, height));
				}
				grid.Rows[row].Gap.Value += 1.0f;

				if (rowCleared != null) {
					rowCleared(this, new GridRowFloatEventArgs(row, emptied.Count - 1 - i, emptied.Count - 1));
				}
			}

			if (emptied.Count > 0) {
				UpdateEmptyHeight();
				UpdateRowOffsets();
			}
		}

		/// <summary>
		/// Takes the piece's cells out with no line clearing (puzzles).
		/// </summary>
		public void Remove(Tetromino tetromino)
		{
			grid.ClearTetromino(tetromino);
		}

		/// <summary>
		/// Closes the open gaps a little. Returns true while some gap is still open.
		/// </summary>
		public bool ContractWithElapsed(float elapsed)
		{
			if (!NeedsToClear) {
				contractSpeed = 0;
				return false;
			}

			contractSpeed += contractAcceleration * elapsed;
			float step = contractSpeed * elapsed;
			for (int y = 1; y < grid.Height; y++) {
				AnimatableFloat gap = grid.Rows[y].Gap;
				if (gap.Value == 0) {
					continue;
				}
				if (gap.Value > step) {
					gap.Value -= step;
					continue;
				}
				gap.Value = 0;
				RaiseCollisionAtRow(y);
			}
			UpdateRowOffsets();

			return NeedsToClear;
		}

		public void LoadGapToRow(AnimatableFloat gap, int row)
		{
			grid.Rows[row].Gap.Value = gap != null ? gap.Value : 0;
			UpdateRowOffsets();
		}

		public void LogToCrashlytics()
		{
			Com.Crashlytics.Android.Crashlytics.SetString("playfield", grid.ToString());
		}

		/// <summary>
		/// Row y - 1 has just met row y: the collision is at the first full cell of row y - 1
		/// under a full cell of row y (or its first full cell). An empty row y - 1 hits nothing.
		/// </summary>
		void RaiseCollisionAtRow(int y)
		{
			if (y < 2 || grid.Rows[y - 1].Empty || CollisionEvent == null) {
				return;
			}
			int hit = -1;
			for (int x = 1; x <= width; x++) {
				if (grid.Cells[y - 1][x].Full && (hit < 0 || grid.Cells[y][x].Full)) {
					hit = x;
					if (grid.Cells[y][x].Full) {
						break;
					}
				}
			}
			CollisionEvent(this, new PlayfieldCollisionEventArgs(hit, y, contractSpeed));
		}

		/// <summary>
		/// Each row is lowered by the gaps still open above it.
		/// </summary>
		void UpdateRowOffsets()
		{
			float offset = 0;
			for (int y = grid.Height - 1; y >= 0; y--) {
				grid.Rows[y].VerticalOffset = -offset;
				offset += grid.Rows[y].Gap.Value;
			}
		}

		/// <summary>
		/// Floating rows down leaves Grid.EmptyHeight above the highest row that is not full.
		/// Clearing and filling back one cell of a full row at EmptyHeight makes the grid walk it
		/// down again.
		/// </summary>
		void UpdateEmptyHeight()
		{
			int y = grid.EmptyHeight;
			if (y > 0 && grid.Rows[y].fullExceptGutter) {
				Point cell = new Point(1, y);
				grid.Clear(cell);
				grid.Fill(cell);
			}
			grid.HeightToFullRow = grid.EmptyHeight;
		}
	}

	public class PlayfieldCollisionEventArgs : EventArgs
	{
		public int X { get; private set; }
		public int Y { get; private set; }
		public float Power { get; private set; }

		public PlayfieldCollisionEventArgs(int x, int y, float power)
		{
			X = x;
			Y = y;
			Power = power;
		}
	}
}
