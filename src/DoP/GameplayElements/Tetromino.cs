namespace DoP.GameplayElements
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Newtonsoft.Json;


	public enum TetrominoAction
	{
		MoveLeft = 0,	
		MoveRight,
		MoveDown,
		RotateClockwise,
		RotateCounterClockwise,

		RotateClockwiseSpecial,
		RotateCounterClockwiseSpecial,
		/// <summary>
		/// Count is the number of actions, not an action.
		/// </summary>
		Count,
	}

	public enum TetrominoRotation
	{
		_0 = 0,
		_90,
		_180,
		_270,
		/// <summary>
		/// All is one past _270, so it can serve as a count.
		/// </summary>
		All,
	}

	public enum TetrominoShape
	{
		I = 0,
		O,
		J,
		L,
		S,
		T,
		Z,
		/// <summary>
		/// All counts the seven shapes.
		/// </summary>
		All,
		/// <summary>
		/// The one-cell marker of a touch that found no piece (FailTetromino).
		/// </summary>
		Fail,
	}

	/// <summary>
	/// A piece pose: shape and rotation pick a 4x4 cell mask from TetrominoData, and position is
	/// the grid cell under the mask's bottom-left corner (rows count bottom-up). Two poses are equal
	/// when shape, rotation and position match, which the path search and the recorded moves use.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Tetromino
	{
		[JsonProperty]
		public Point position;
		[JsonProperty]
		public TetrominoShape shape;
		[JsonProperty]
		public TetrominoAction action;
		public int cost;
		[JsonProperty]
		protected TetrominoRotation rotation;

		public Point Position {
			get { return position; }
		}

		public TetrominoShape Shape {
			get { return shape; }
			set { shape = value; }
		}

		/// <summary>
		/// Wraps any value into _0.._270, so callers may add 1 or 3 to turn.
		/// </summary>
		public TetrominoRotation Rotation {
			get { return rotation; }
			set { rotation = (TetrominoRotation)((((int)value % 4) + 4) % 4); }
		}

		public TetrominoAction Action {
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// The shared 4x4 cell mask of this shape and rotation; it must not be changed.
		/// </summary>
		[JsonIgnore]
		public Grid Grid {
			get { return TetrominoData.Masks[(int)shape, (int)rotation]; }
		}

		public int TotalRotations {
			get { return TetrominoData.TotalRotations[(int)shape]; }
		}

		public bool HasSpecialRotationClockwise {
			get { return TetrominoData.SpecialRotationOffsetClockwise[(int)shape, (int)rotation] != Point.Zero; }
		}

		public bool HasSpecialRotationCounterClockwise {
			get { return TetrominoData.SpecialRotationOffsetCounterClockwise[(int)shape, (int)rotation] != Point.Zero; }
		}

		/// <summary>
		/// A quarter turn clockwise (seen with Y up) about the shape's pivot, in mask coordinates.
		/// </summary>
		public Matrix ClockwiseRotationTransform {
			get { return TetrominoData.RotationAboutPivot(shape, -MathHelper.PiOver2); }
		}

		public Matrix CounterClockwiseRotationTransform {
			get { return TetrominoData.RotationAboutPivot(shape, MathHelper.PiOver2); }
		}

		/// <summary>
		/// Mean of the full cells' centres relative to position. When that point does not lie in a
		/// full cell, the centre of the nearest full cell is used, so it always floors to the piece.
		/// </summary>
		public Vector2 MassCenter {
			get {
				Grid mask = Grid;
				Vector2 sum = Vector2.Zero;
				int count = 0;
				for (int y = 0; y < 4; y++) {
					for (int x = 0; x < 4; x++) {
						if (mask.Cells[y][x].Full) {
							sum += new Vector2(x + 0.5f, y + 0.5f);
							count++;
						}
					}
				}
				Vector2 center = sum / count;
				int cx = (int)Math.Floor(center.X);
				int cy = (int)Math.Floor(center.Y);
				if (cx >= 0 && cx < 4 && cy >= 0 && cy < 4 && mask.Cells[cy][cx].Full) {
					return center;
				}
				Vector2 best = center;
				float bestDistance = float.MaxValue;
				for (int y = 0; y < 4; y++) {
					for (int x = 0; x < 4; x++) {
						Vector2 cell = new Vector2(x + 0.5f, y + 0.5f);
						if (mask.Cells[y][x].Full && Vector2.DistanceSquared(cell, center) < bestDistance) {
							bestDistance = Vector2.DistanceSquared(cell, center);
							best = cell;
						}
					}
				}
				return best;
			}
		}

		public Tetromino()
		{
		}

		public static Tetromino TetrominoWithShapeRotationAtXY(TetrominoShape shape, TetrominoRotation rotation, int x, int y)
		{
			Tetromino tetromino = new Tetromino();
			tetromino.Shape = shape;
			tetromino.Rotation = rotation;
			tetromino.position = new Point(x, y);
			return tetromino;
		}

		/// <summary>
		/// True when the absolute grid cell is one of this pose's full cells.
		/// </summary>
		public bool CoversCoordinate(Point coordinate)
		{
			int x = coordinate.X - position.X;
			int y = coordinate.Y - position.Y;
			return x >= 0 && x < 4 && y >= 0 && y < 4 && Grid.Cells[y][x].Full;
		}

		/// <summary>
		/// Number of absolute cells both poses cover; 0 when other is null.
		/// </summary>
		public int IntersectsTetromino(Tetromino other)
		{
			if (other == null) {
				return 0;
			}
			int count = 0;
			Grid mask = Grid;
			for (int y = 0; y < 4; y++) {
				for (int x = 0; x < 4; x++) {
					if (mask.Cells[y][x].Full && other.CoversCoordinate(new Point(position.X + x, position.Y + y))) {
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Sum over the full cells of their row distance to row, so poses around the touched row
		/// cost least.
		/// </summary>
		public int CalculateHeightCostRelativeTo(int row)
		{
			int cost = 0;
			Grid mask = Grid;
			for (int y = 0; y < 4; y++) {
				for (int x = 0; x < 4; x++) {
					if (mask.Cells[y][x].Full) {
						cost += Math.Abs(position.Y + y - row);
					}
				}
			}
			return cost;
		}

		/// <summary>
		/// A copy of the same type (a FailTetromino stays one); the mask is shared.
		/// </summary>
		internal Tetromino Copy()
		{
			return (Tetromino)MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			Tetromino other = obj as Tetromino;
			return other != null && other.shape == shape && other.rotation == rotation && other.position == position;
		}

		public override int GetHashCode()
		{
			return (((int)shape * 4 + (int)rotation) * 397 + position.X) * 397 + position.Y;
		}
	}

	/// <summary>
	/// A one-cell marker at position: a touched cell that starts no piece, or a blocking cell.
	/// </summary>
	public class FailTetromino : Tetromino
	{
		public FailTetromino()
		{
			shape = TetrominoShape.Fail;
		}
	}
}
