/*
 * Recycles Tetromino objects. Tetromino() pops one from free or allocates a new one, and records
 * each object handed out in used. Reset moves all of them back to free, so any tetromino still
 * referenced after a Reset may be reissued and overwritten. Successor and SuccessorsSpecial copy a
 * pooled tetromino and apply one action to it. SuccessorsSpecial returns a single shared list that
 * is cleared on each call, so it must be consumed before the next call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DoP.GameplayElements
{
	class TetrominoPool
	{
		private static List<Tetromino> used = new List<Tetromino>(256);
		private static List<Tetromino> free = new List<Tetromino>(256);

		public static Tetromino Tetromino()
		{
			Tetromino tetromino = null;

			if (free.Count > 0)
			{
				int freeIndex = free.Count - 1;
				tetromino = free[freeIndex];
				free.RemoveAt(freeIndex);
			}
			else
			{
				tetromino = new Tetromino();
			}

			used.Add(tetromino);

			return tetromino;
		}

		/// <summary>
		/// The copy is itself pooled, so it stays valid only until the next Reset.
		/// </summary>
		public static Tetromino Tetromino(Tetromino copy)
		{
			Tetromino copyTetromino = Tetromino();

			copyTetromino.shape = copy.shape;
			copyTetromino.position = copy.position;
			copyTetromino.Rotation = copy.Rotation;
			copyTetromino.action = copy.action;
			copyTetromino.cost = copy.cost;

			return copyTetromino;
		}

		public static Tetromino Successor(Tetromino tetromino, TetrominoAction action)
		{
			var successor = Tetromino(tetromino);
			successor.action = action;
			switch (action)
			{
				case TetrominoAction.MoveDown:
					successor.position.Y -= 1;
					break;
				case TetrominoAction.MoveLeft:
					successor.position.X -= 1;
					break;
				case TetrominoAction.MoveRight:
					successor.position.X += 1;
					break;
				case TetrominoAction.RotateClockwise:
					successor.Rotation = (TetrominoRotation)((int)successor.Rotation + 1);
					break;
				case TetrominoAction.RotateCounterClockwise:
					// Adding 3 rather than subtracting 1 keeps the number non-negative; counted
					// modulo 4, it lands one step back.
					successor.Rotation = (TetrominoRotation)((int)successor.Rotation + 3);
					break;
				case TetrominoAction.RotateClockwiseSpecial:
				case TetrominoAction.RotateCounterClockwiseSpecial:
					// A special rotation can yield several candidates, so it goes through
					// SuccessorsSpecial.
					throw new InvalidOperationException("Check special rotation with other method.");
			}
			return successor;
		}

		static List<Tetromino> reusable = new List<Tetromino>();

		public static List<Tetromino> SuccessorsSpecial(Tetromino tetromino, TetrominoAction action)
		{
			reusable.Clear();

			Tetromino successor;
			Point offset;
			switch (action)
			{
				case TetrominoAction.RotateClockwiseSpecial:
					if (!tetromino.HasSpecialRotationClockwise)
					{
						throw new InvalidOperationException("Tetromino has no clockwise special rotation.");
					}
					offset = TetrominoData.SpecialRotationOffsetClockwise[(int)tetromino.shape, (int)tetromino.Rotation];
					// Gives the sign of each offset component: 1, -1 or 0.
					int xDir = offset.X > 0 ? 1 : 0 - (offset.X < 0 ? 1 : 0);
					int yDir = offset.Y > 0 ? 1 : 0 - (offset.Y < 0 ? 1 : 0);

					int ox = Math.Abs(offset.X);
					int oy = Math.Abs(offset.Y);

					// Produces one rotated candidate for every shift between the origin and the
					// offset, skipping (0, 0). An offset of (1, -2) yields (0,-1), (0,-2), (1,0),
					// (1,-1) and (1,-2), five candidates.
					for (int ix = 0; ix <= ox; ++ix)
					{
						for (int iy = ix == 0 ? 1 : 0; iy <= oy; ++iy)
						{
							successor = Tetromino(tetromino);
							successor.Action = TetrominoAction.RotateClockwiseSpecial;
							successor.Rotation = (TetrominoRotation)((int)successor.Rotation + 1);
							successor.position.X += ix * xDir;
							successor.position.Y += iy * yDir;

							reusable.Add(successor);
						}
					}

					break;
				case TetrominoAction.RotateCounterClockwiseSpecial:
					if (!tetromino.HasSpecialRotationCounterClockwise)
					{
						throw new InvalidOperationException("Tetromino has no counter-clockwise special rotation.");
					}
					offset = TetrominoData.SpecialRotationOffsetCounterClockwise[(int)tetromino.shape, (int)tetromino.Rotation];
					xDir = offset.X > 0 ? 1 : 0 - (offset.X < 0 ? 1 : 0);
					yDir = offset.Y > 0 ? 1 : 0 - (offset.Y < 0 ? 1 : 0);

					ox = Math.Abs(offset.X);
					oy = Math.Abs(offset.Y);

					for (int ix = 0; ix <= ox; ++ix)
					{
						for (int iy = ix == 0 ? 1 : 0; iy <= oy; ++iy)
						{
							successor = Tetromino(tetromino);
							successor.Action = TetrominoAction.RotateCounterClockwiseSpecial;
							successor.Rotation = (TetrominoRotation)((int)successor.Rotation + 3);
							successor.position.X += ix * xDir;
							successor.position.Y += iy * yDir;

							reusable.Add(successor);
						}
					}

					break;
				default:
					throw new InvalidOperationException("Check special rotation with other method.");
			}

			return reusable;
		}

		/// <summary>
		/// Hands every issued tetromino back at once; there is no way to release a single one.
		/// </summary>
		public static void Reset()
		{
			foreach (Tetromino tetromino in used)
			{
				free.Add(tetromino);
			}
			used.Clear();
		}
	}
}
