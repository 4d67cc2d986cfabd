using System;
using Microsoft.Xna.Framework;
using DoP.GameplayElements;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Artificial.Control;
using DoP.States;

namespace DoP.Players
{
	/// <summary>
	/// TouchControlPlayer is a Player that receives input from first-party, otherwise
	/// unknown sources. It must have its GetTouch method overridden for it to be
	/// of any use, and for this reason it should never be instantiated directly,
	/// rather be subclassed, probably as a one-off solution.
	/// </summary>
	public class TouchControlPlayer : Player
	{
		/// <summary>
		/// Holds the most recent touched grid cells, oldest first, at most four.
		/// </summary>
		private List<Point> touched;
		private TetrominoPath selection;
		private TetrominoPath active;

		public bool PuzzleModeStyle { get; set; }

		public TouchControlPlayer (Game theGame) : base (theGame)
		{
			touched = new List<Point>();
		}
		
		/// <summary>
		/// GetTouch is a virtual method that was designed to be overridden.
		/// It should return a nullable TouchLocation. There should only be one
		/// TouchLocation at any time.
		/// </summary>
		public virtual TouchLocation? GetTouch ()
		{
			return null;
		}
		
		public override TetrominoPath SelectTetrominoToMine ()
		{
			var currentTouch = GetTouch();
			// A missing touch cancels any active selection and clears the touch history.
			if (currentTouch == null || gameplay == null || gameplay.TetrominoSelection == null) {
				ClearActiveAndResetTouches(true);
				if (gameplay != null) {
					gameplay.ActivateFailTetromino(null);
				}
				return null;
			}

			TouchLocation touch = currentTouch.Value;
			
			bool selectionComplete = false;
			Point finalTouchPoint = new Point();
			
			// Pass 0 searches normal paths and pass 1 searches fail paths. Each pass tests the
			// touch on plane 0 first, then plane 0.5.
			for (int pass=0; pass<2; pass++) {
				if (selectionComplete) break;
				
				// Plane 0 is at the Z=0 Tetromino plane, Plane 1 is at Z=0.5,
				// the middle of the Tetromino and the Playfield.
				
				for (int plane=0; plane<2; plane++) {
					var coordinate = CoordinateOfTouchLocationZ(touch, plane == 0 ? 0f : .5f);
					if (plane == 0)  {
						// Plane 0 alone decides the recorded touch point and where a fail is
						// placed.
						finalTouchPoint = coordinate;
					}
					
					if (pass == 0 && plane == 0) {
						if (gameplay.Playfield.Grid.IsValidFullCoordinate(coordinate)) {
							TouchAtCoordinate(coordinate);
						}
					}
					
					var paths = new List<TetrominoPath>();
					
					if (pass == 0) {
						Tetromino tetromino = null;
						// When a hint piece covers the touch, only the path that starts from that
						// exact Tetromino is accepted. If several hints overlap, the last one
						// wins.
						foreach (Piece piece in gameplay.HintPieces) {
							if (piece.Tetromino.CoversCoordinate(coordinate)) {
								tetromino = piece.Tetromino;
							}
						}
						
						foreach (TetrominoPath path in gameplay.TetrominoSelection.Paths) {
							if (path.Start.CoversCoordinate(coordinate)) {
								if (tetromino == null || path.Start.Equals(tetromino)) {
									paths.Add(path);
								}
							}
						}
					} else {
						foreach (TetrominoPath path in gameplay.TetrominoSelection.FailPaths) {
							if (path.Start.CoversCoordinate(coordinate)) {
								paths.Add(path);
							}
						}
					}
					
					if (paths.Count == 0) {
						// This runs only at the end of the fail pass on plane 0.5, once nothing at
						// all has matched.
						if (plane != 0 && pass != 0) {
							bool clear = false;
							if (gameplay.Playfield.Grid.IsValidFullCoordinate(finalTouchPoint)) {
								// Touch is over the Playfield.
								FailTetromino fail = new FailTetromino();
								fail.position.X = finalTouchPoint.X;
								fail.position.Y = finalTouchPoint.Y;
								
								var path = TetrominoPath.TetrominoPathFail(fail);
								gameplay.ActivateFailTetromino(path);
								
								ClearActiveAndResetTouches(true);
							} else  {
								// If the touch is off the playfield, it is dropped only when it
								// lies outside the tolerance of every recent touch. The tolerance
								// is one cell in puzzle mode and two cells otherwise, since the
								// test is strictly less than.
								int flexibility = PuzzleModeStyle ? 1 : 3;
								
								if (touched.Count > 0) {
									bool nearRecentTouch = false;
									foreach (Point recentTouch in touched) {
										if (Math.Abs(recentTouch.X - coordinate.X) < flexibility && Math.Abs(recentTouch.Y - coordinate.Y) < flexibility) {
											nearRecentTouch = true;
										}
									}
									if (!nearRecentTouch) clear = true;
								}
							}
							
							if (clear) {
								gameplay.ActivateFailTetromino(null);
								ClearActiveAndResetTouches(true);
							}
						}
					} else {
						if (paths.Count == 1) {
							if (pass == 0) {
								selectionComplete = true;
								SetActive(paths[paths.Count-1]);
								break;
							} else {
								gameplay.ActivateFailTetromino(paths[0]);
								
								ClearActiveAndResetTouches(false);
								break;
							}
						} else {
							// Pick the Tetromino based on:
							// 1. Minimum orphan count (this takes this Tetromino into account).
							// 2. Height cost (Tetrominoes should stay closer to their origin).
							// 3. Gold touch (gold cores are preferred over non-gold cores).
							// 4. Touched cost (fewer touches is better).
							
							int bestScore = int.MaxValue;
							int startOrphanCost = this.CalculateOrphanCost (gameplay.Playfield.Orphans, this.PuzzleModeStyle);
							TetrominoPath bestPath = null;
							foreach (TetrominoPath path in paths) {
								// Each candidate is lifted out of the grid to measure the orphans
								// it would leave, then put back. The grid is unchanged after the
								// loop.
								gameplay.Playfield.Grid.ClearTetromino(path.Start);
								var pathOrphans = gameplay.Playfield.Grid.CalculateOrphansWithLineClearing(!this.PuzzleModeStyle);
								int pathOrphanCost = CalculateOrphanCost (pathOrphans, this.PuzzleModeStyle);
								gameplay.Playfield.Grid.FillTetromino(path.Start);
								
								var deltaOrphanCost = pathOrphanCost - startOrphanCost;
								var pathDirectionCost = 0;
								if (path.Nodes.Count > 1) {
									var action = path.Nodes[1].Action;
									if (action == TetrominoAction.RotateClockwiseSpecial ||
										action == TetrominoAction.RotateCounterClockwiseSpecial) {
										pathDirectionCost = 1;
									}
								}
								var heightCost = path.Start.CalculateHeightCostRelativeTo(coordinate.Y);
								var goldCount = gameplay.Playfield.Grid.GoldCountUnderTetromino(path.Start);
								var goldCost = 0;
								if (pass == 0) {
									// Only perform this on the Tetromino, not the fail.
									if (goldCount == 4) {
										// Pass 0 only: a core that is entirely gold gets a large
										// bonus, and a partly gold core gets a penalty.
										goldCost = -100;
									} else if (goldCount > 0) {
										goldCost = 10;
									}
								}
								
								// Every earlier touch the candidate covers lowers its cost by that
								// touch's position plus one. For example, covering touches at
								// index 0 and 2 gives 1 - 1 - 3 = -3.
								var touchCost = 1;
								for (var j=0; j<touched.Count; j++) {
									var t = touched[j];
									if (path.Start.CoversCoordinate(t)) {
										touchCost -= j + 1;
									}
								}
								
								// Weights: orphans 50, height 1, special rotation 5, gold 5,
								// touches 500. The touch term dominates, so the path the finger
								// has traced wins. The lowest score wins, and the earlier
								// candidate wins a tie.
								var score = deltaOrphanCost * 50 + heightCost + pathDirectionCost * 5 + goldCost * 5 + touchCost * 500;
								if (score < bestScore) {
									bestScore = score;
									bestPath = path;
								}
							}
							
							if (pass == 0) {
								selectionComplete = true;
								SetActive(bestPath);
								break;
							} else {
								gameplay.ActivateFailTetromino(bestPath);
								
								ClearActiveAndResetTouches(false);
								break;
							}
						}
					}
				}
			}
			
			// Touch has finished, the active path becomes the selection.
			if (touch.State == TouchLocationState.Released) {
				// A selection is delivered only on release. Before that the path is only shown as
				// active.
				selection = active;
			}
			
			var chosen = selection;
			
			if (selection != null) {
				selection = null;
				// The chosen path is released from touch highlighting and returned exactly once.
				gameplay.Playfield.Grid.ReleaseTetromino(active.Start);
				active = null;
			}
			return chosen;
		}
		
		int CalculateOrphanCost(List<Orphan> orphans, bool puzzleMode)
		{
			// Puzzle mode charges a flat 20 if any orphan group is not a multiple of four.
			// Otherwise the cost is the total number of orphans.
			if (puzzleMode) {
				foreach (var orphan in orphans) {
					if (orphan.Count % 4 != 0) {
						return 20;
					}
				}
				return 0;
			} else {
				int orphanCost = 0;
				foreach (var orphan in orphans) {
					orphanCost += orphan.Count;
				}
				return orphanCost;
			}
		}

		void TouchAtCoordinate (Point coordinate)
		{
			// A touch that is two or more cells from every recent touch starts a new trail.
			if (touched.Count > 0) {
				var nearRecentTouch = false;
				foreach (Point recentTouch in touched) {
					if (Math.Abs(recentTouch.X - coordinate.X) < 2 && Math.Abs(recentTouch.Y - coordinate.Y) < 2) {
						nearRecentTouch = true;
					}
				}
				if (!nearRecentTouch) {
					touched.Clear ();
				}
			}
			
			// A repeated cell is moved to the newest position instead of being stored twice.
			touched.Remove(coordinate);
			
			// The trail holds four cells. The oldest is released from the grid to make room.
			if (touched.Count == 4) {
				gameplay.Playfield.Grid.Release(touched[0]);
				touched.RemoveAt(0);
			}
			
			touched.Add(coordinate);
			
		}

		void SetActive (TetrominoPath path)
		{
			// The previous active Tetromino is released first, so only one stays touched on the
			// grid.
			if (active != null && active.Start != null) {
				gameplay.Playfield.Grid.ReleaseTetromino(active.Start);
			}
			
			active = path;
			
			gameplay.ActivateTetromino(active);
			gameplay.Playfield.Grid.TouchTetromino(active.Start);
			gameplay.ActivateFailTetromino(null);
		}

		void ClearActiveAndResetTouches (bool resetTouches)
		{
			if (active != null) {
				gameplay.Playfield.Grid.ReleaseTetromino(active.Start);
				gameplay.ActivateTetromino(null);
				gameplay.ActivateFailTetromino(null);
				active = null;
			}
			if (resetTouches) { touched.Clear(); }
		}
	}
}
