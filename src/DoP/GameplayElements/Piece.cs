/*
 * Turns a found TetrominoPath into an animated piece. The factory copies the playfield colours
 * under the start cell into the source field. Painting then brightens those colours and lifts the
 * piece in z. After that, each frame advances step and stepProgress through the path's nodes. The
 * world matrix combines three things: the local matrix, lerped between the rotations before and
 * after the current node; the position, interpolated between nodes; and the vertical offset of the
 * piece's origin row. Speed and acceleration scale with the display level, capped at level 9.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;

using Newtonsoft.Json;

using DoP.Sound;

namespace DoP.GameplayElements
{
	/// <summary>
	/// A block moving along a found path. It first brightens ("painting"), then slides from node to
	/// node, turning, speeding up and playing a landing sound. It is saved field by field; a
	/// restored piece needs SetPlayfield.
	/// </summary>
	[JsonObject(MemberSerialization.Fields)]
	public class Piece
	{
		[JsonIgnore]
		public Tetromino Tetromino { get { return path.Nodes[step]; } }

		protected TetrominoPath path;
		[JsonIgnore]
		protected Grid grid;
		protected Field<Vector3> colorField;
		protected Field<Vector3> sourceColorField;

		protected float painted = 0; //0..1

		[JsonIgnore]
		private static Vector3 pieceColor = new Color(159, 226, 253).ToVector3();
		[JsonIgnore]
		private static int subdivisions = 4;

		[JsonIgnore]
		private static float acceleration = 20;
		[JsonIgnore]
		private static float slowAcceleration = 10;
		[JsonIgnore]
		private static float startSpeed = 10;
		[JsonIgnore]
		private static float slowStartSpeed = 2;
		[JsonIgnore]
		private static float paintSpeed = 5;

		protected int step = 0; //Stepping through the pieces nodes
		protected float stepProgress = 0; //progress to next step
		protected float speed;
		
		protected float glow = 0;
		protected float glowTime = 0;

		protected int rowOrigin = 0; //Which row does the piece start at?
		protected float rowOffset = 0;

		/// <summary>
		/// Per node, localMatrix is lerped from oldLocalMatrix to newLocalMatrix by stepProgress;
		/// newLocalMatrix gathers the rotation leading into the next node.
		/// </summary>
		protected Matrix oldLocalMatrix, newLocalMatrix;
		protected Matrix localMatrix;
		protected Matrix worldMatrix;

		protected Vector3 position;

		[JsonIgnore]
		protected Playfield playfield;

		public bool DidClearLines { get; set; }

		/// <summary>
		/// Set on the first frame after painting, so the touch sound is considered only once.
		/// </summary>
		protected bool releaseSound; //Should play the release sound

		protected bool gold = false;
		protected bool fail = false;

		[JsonIgnore]
		public Grid Grid { get { return grid; } }
		[JsonIgnore]
		public float Glow { get { return glow; } }
		public Field<Vector3> ColorField { get { return colorField; } }
		public Field<Vector3> SourceColorField { get { return sourceColorField; } }

		public int RowOrigin { get { return rowOrigin; } set { rowOrigin = value; } }

		public Vector3 Position { get { return position; } }

		public TetrominoPath Path { get { return path; } }

		public Matrix LocalMatrix { get { return localMatrix; } }
		public Matrix WorldMatrix { get { return worldMatrix; } }

		public bool Gold { get { return gold; } set { gold = value; } }
		public bool Fail { get { return fail; } set { fail = value; } }

		public int Step { get { return step; } }
		public float StepProgress { get { return stepProgress; } }

		/// <summary>
		/// Moves every node of the path by verticalOffset rows in place, so Tetromino and the world
		/// matrix follow at once; -2 drops the whole path two rows.
		/// </summary>
		public void OffsetBy(int verticalOffset)
		{
			foreach (var tetromino in path.Nodes)
			{
				tetromino.position.Y += verticalOffset;
			}
			UpdateWorldMatrix();
		}

		/// <summary>
		/// With dx = dy = 4 cells and four subdivisions, each colour field is 4*4+2 = 18 samples
		/// square. Speed runs from slowStartSpeed at level 0 to startSpeed at level 9 or above;
		/// level 4 gives 2 + 8*4/9, about 5.56.
		/// </summary>
		public Piece(TetrominoPath thePath, Playfield thePlayfield, int displayLevel)
		{
			int dx = 4;
			int dy = 4;

			var startTetromino = thePath.Start;

			grid = startTetromino.Grid;
			path = thePath;
			playfield = thePlayfield;

			float relativeLevel = Math.Min(1, displayLevel / 9.0f);
			speed = slowStartSpeed + (startSpeed - slowStartSpeed) * relativeLevel;

			painted = 0;
			glow = 0;

			int w = dx * subdivisions + 2;
			int h = dy * subdivisions + 2;

			colorField = new Field<Vector3>(w, h);

			sourceColorField = new Field<Vector3>(w, h);

			position = new Vector3((float)path.Start.Position.X, (float)path.Start.Position.Y, 0);

			// The unpainted lift is 0.05; full painting raises M43 to 0.05+0.1 = 0.15, the z that
			// both rotation matrices start with.
			localMatrix = Matrix.CreateTranslation(0, 0, 0.05f);
			oldLocalMatrix = Matrix.CreateTranslation(0, 0, 0.15f);
			newLocalMatrix = Matrix.CreateTranslation(0, 0, 0.15f);

			Tetromino thisTetromino = path.Nodes[0];
			Tetromino nextTetromino;
			// If the first move is a rotation, newLocalMatrix is turned now, so the first segment
			// animates that turn.
			if (path.Nodes.Count > 1)
			{
				nextTetromino = path.Nodes[1];
				if (nextTetromino.Action == TetrominoAction.RotateClockwise ||
					nextTetromino.Action == TetrominoAction.RotateClockwiseSpecial)
				{
					newLocalMatrix = newLocalMatrix * thisTetromino.ClockwiseRotationTransform;
				}
				else if (nextTetromino.Action == TetrominoAction.RotateCounterClockwise ||
					nextTetromino.Action == TetrominoAction.RotateCounterClockwiseSpecial)
				{
					newLocalMatrix = newLocalMatrix * thisTetromino.CounterClockwiseRotationTransform;
				}
			}

			// Counts consecutive empty rows from row 0 up to the first non-empty one and adds them
			// to the start row.
			int emptyRows = 0;
			for (; grid.Rows[emptyRows].Empty; ++emptyRows);
			rowOrigin = thisTetromino.Position.Y + emptyRows;

			worldMatrix = new Matrix();
			UpdateWorldMatrix();
		}

		[JsonConstructor]
		private Piece()
		{
		}

		/// <summary>
		/// grid is not serialized, so it is taken back from the path's start tetromino once the
		/// fields are restored.
		/// </summary>
		[OnDeserialized]
		private void RestoreGrid(StreamingContext context)
		{
			grid = path.Start.Grid;
		}

		public void SetPlayfield(Playfield thePlayfield)
		{
			playfield = thePlayfield;
		}

		/// <summary>
		/// Copies an 18x18 window of playfield colours that starts one cell left of and below the
		/// start position. With start X = 3, sample w = 0 reads playfield x = 8. Samples outside
		/// the playfield keep their default value. PaintWithElapsed(0) then fills colorField from
		/// the source.
		/// </summary>
		public static void PreparePieceWithPathThePlayfieldPiece(TetrominoPath thePath, Playfield thePlayfield, Piece piece)
		{
			var startLocation = thePath.Start.Position;

			int playfieldHeight = thePlayfield.ColorField.Height;
			int playfieldWidth = thePlayfield.ColorField.Width;

			for (int h = 0; h < piece.SourceColorField.Height; ++h)
			{
				int y = (startLocation.Y - 1) * subdivisions + h;
				if (y >= 0 && y < playfieldHeight)
				{
					for (int w = 0; w < piece.SourceColorField.Width; ++w)
					{
						int x = (startLocation.X - 1) * subdivisions + w;
						if (x >= 0 && x < playfieldWidth)
						{
							piece.SourceColorField.Values[h][w] = thePlayfield.ColorField.Values[y][x];
						}
					}
				}
			}
			piece.PaintWithElapsed(0);
		}

		public static Piece PieceFromTetrominoPathPlayfieldDisplayLevel(TetrominoPath thePath, Playfield thePlayfield, int displayLevel)
		{
			Piece thePiece = new Piece(thePath, thePlayfield, displayLevel);
			PreparePieceWithPathThePlayfieldPiece(thePath, thePlayfield, thePiece);

			return thePiece;
		}

		/// <summary>
		/// Overwrites the source as well as the current colours, so later painting brightens from
		/// this colour.
		/// </summary>
		public void PaintTo(Color color)
		{
			var newColor = color.ToVector3();

			for (int y = 0; y < colorField.Height; y++)
			{
				for (int x = 0; x < colorField.Width; x++)
				{
					colorField.Values[y][x] = newColor;
					sourceColorField.Values[y][x] = newColor;
				}
			}
		}

		/// <summary>
		/// Glow swings between 0 and 1, starting at 0, with a period of 2π seconds of glowTime.
		/// </summary>
		public void HintWithElapsed(float elapsed)
		{
			glowTime += elapsed;
			glow = (float)(-Math.Cos(glowTime)) * 0.5f + 0.5f;
		}

		/// <summary>
		/// Glow swings between 0.5 and 1, five times faster than the hint glow.
		/// </summary>
		public void FailWithElapsed(float elapsed)
		{
			glowTime += elapsed * 5;
			glow = (float)Math.Cos(glowTime) * 0.25f + 0.75f;
		}

		/// <summary>
		/// With paintSpeed 5, painting takes 0.2 s. Once it is complete, the call only pulses glow,
		/// as FailWithElapsed does.
		/// </summary>
		public void PaintWithElapsed(float elapsed)
		{
			if (painted >= 1)
			{
				glowTime += elapsed * 5;
				glow = (float)Math.Cos(glowTime) * 0.25f + 0.75f;

				return;
			}

			painted += elapsed * paintSpeed;
			painted = Math.Min(painted, 1);

			glow = painted;

			localMatrix.M43 = 0.05f + 0.1f * painted;
			UpdateWorldMatrix();

			for (int y = 0; y < colorField.Height; y++)
			{
				for (int x = 0; x < colorField.Width; x++)
				{
					// At full paint each channel becomes min(1, s^1.75 * 1.2). A source of 0.5
					// gives about 0.357, while 1.0 is clamped to 1, so dark channels darken and
					// bright ones hold.
					float cv = 1 + painted * 0.75f; //0.75
					float mp = 1 + painted * 0.2f; //0.2
					colorField.Values[y][x].X = (float)Math.Pow(sourceColorField.Values[y][x].X, cv) * mp;
					colorField.Values[y][x].Y = (float)Math.Pow(sourceColorField.Values[y][x].Y, cv) * mp;
					colorField.Values[y][x].Z = (float)Math.Pow(sourceColorField.Values[y][x].Z, cv) * mp;
					colorField.Values[y][x].X = Math.Min(1, colorField.Values[y][x].X);
					colorField.Values[y][x].Y = Math.Min(1, colorField.Values[y][x].Y);
					colorField.Values[y][x].Z = Math.Min(1, colorField.Values[y][x].Z);
				}
			}
		}

		/// <summary>
		/// Does nothing but paint until painting completes. After that, speed is raised to the
		/// level's target but never lowered here, except when the next action is not a fall.
		/// </summary>
		public void MoveAlongPathWithElapsedDisplayLevel(float elapsed, int displayLevel)
		{
			if (painted < 1)
			{
				PaintWithElapsed(elapsed);
				return;
			}

			float relativeLevel = Math.Min(1, displayLevel / 9.0f);

			float targetSpeed = slowStartSpeed + (startSpeed - slowStartSpeed) * relativeLevel;
			speed = Math.Max(speed, targetSpeed);

			if (!releaseSound)
			{
				releaseSound = true;

				// The touch sound plays only if glowTime has run past 3. Pan is (X + 1 - width) /
				// (width / 2); with width 10 and X = 4 this gives -1.
				if (glowTime > 3)
				{
					float pan = Tetromino.Position.X + 1 - playfield.Width;
					pan /= playfield.Width * 0.5f;

					if (gold)
					{
						SoundEffects.PlaySoundForEvent(SoundEvent.GoldMinoTouch);
					}
					else
					{
						SoundEffects.PlayMinoTouchAt(pan);
					}
				}
			}

			// A full glow of 1 fades to 0 in 0.2 s.
			if (glow > 0)
			{
				glow -= elapsed * 5;
				if (glow < 0)
				{
					glow = 0;
				}
			}

			stepProgress += elapsed * speed;

			// Advances one node per whole unit of progress. A normal piece may reach the last
			// node; a failing piece stops at the second-to-last one. Progress left over at that
			// point stays above 1.
			while (stepProgress > 1 &&
				(step < path.Nodes.Count - 1 && !fail || step < path.Nodes.Count - 2))
			{
				step++;
				stepProgress -= 1;

				var thisTetromino = Tetromino;

				oldLocalMatrix = newLocalMatrix;

				if (step + 1 < path.Nodes.Count)
				{
					var nextTetromino = path.Nodes[step + 1];

					if (nextTetromino.Action == TetrominoAction.RotateClockwise ||
						nextTetromino.Action == TetrominoAction.RotateClockwiseSpecial)
					{
						newLocalMatrix = newLocalMatrix * thisTetromino.ClockwiseRotationTransform;
					}
					else if (nextTetromino.Action == TetrominoAction.RotateCounterClockwise ||
						nextTetromino.Action == TetrominoAction.RotateCounterClockwiseSpecial)
					{
						newLocalMatrix = newLocalMatrix * thisTetromino.CounterClockwiseRotationTransform;
					}

					// A sideways move or rotation resets speed to the level's base speed, so it
					// does not inherit the fall's acceleration.
					if (nextTetromino.Action != TetrominoAction.MoveDown)
					{
						speed = slowStartSpeed + (startSpeed - slowStartSpeed) * relativeLevel;
					}
				}
			}

			if (stepProgress > 1 && step == path.Nodes.Count)
			{
				oldLocalMatrix = newLocalMatrix;
			}

			// Past the last node the action counts as a fall, so the piece keeps accelerating.
			TetrominoAction nextAction = TetrominoAction.MoveDown;
			if (step + 1 < path.Nodes.Count)
			{
				nextAction = path.Nodes[step + 1].Action;
			}

			// Acceleration runs from 10 at level 0 to 20 at level 9 or above.
			float thisAcceleration = slowAcceleration + (acceleration - slowAcceleration) * relativeLevel;

			if (nextAction == TetrominoAction.MoveDown)
			{
				float multiplier = 1;
				// Below row 0 the acceleration is multiplied by 2 + relativeLevel, so at level 9
				// it is tripled.
				if (position.Y < 0)
				{
					multiplier = 2 + relativeLevel;
				}

				speed += elapsed * thisAcceleration * multiplier;
			}

			Matrix.Lerp(ref oldLocalMatrix, ref newLocalMatrix, stepProgress, out localMatrix);
			UpdateWorldMatrix();
		}

		/// <summary>
		/// Origin rows at or above the grid height get no offset. Otherwise the piece follows its
		/// origin row's VerticalOffset, so it moves with that row.
		/// </summary>
		public void UpdateRowOffset()
		{
			if (rowOrigin > playfield.Grid.Height - 1)
			{
				rowOffset = 0;
			}
			else
			{
				rowOffset = playfield.Grid.Rows[rowOrigin].VerticalOffset;
			}

			UpdateWorldMatrix();
		}

		/// <summary>
		/// Position interpolates from the current node to the next. At the last node it keeps
		/// sinking by stepProgress, so progress 1.5 puts it 1.5 rows below. A failing piece at the
		/// second-to-last node or beyond stays on that node's row. The translation is applied after
		/// the local matrix, so rotation and lift happen around the piece's own origin.
		/// </summary>
		public void UpdateWorldMatrix()
		{
			var thisTetromino = Tetromino;

			position.X = thisTetromino.Position.X;
			position.Y = thisTetromino.Position.Y;

			if (step + 1 < path.Nodes.Count)
			{
				var nextTetromino = path.Nodes[step + 1];

				position.X += ((nextTetromino.Position.X - thisTetromino.Position.X) * stepProgress);
				position.Y += ((nextTetromino.Position.Y - thisTetromino.Position.Y) * stepProgress);
			}
			else
			{
				position.Y = thisTetromino.Position.Y - stepProgress;
			}

			if (fail && step >= path.Nodes.Count - 2)
			{
				position.Y = thisTetromino.Position.Y;
			}

			worldMatrix = localMatrix * Matrix.CreateTranslation(position.X, position.Y + rowOffset, position.Z);
		}
	}
}
