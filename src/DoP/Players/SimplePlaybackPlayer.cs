/*
 * Replays a fixed list of tetromino placements in order. Initialize subscribes to next-tetromino
 * changes, and each change either forces the next shape to match the head move or announces where
 * that move will land. Update counts timeToMove down in seconds. SelectTetrominoToMine acts only
 * once that reaches zero: it restarts the delay, reports a touch at the tetromino's mass center,
 * and then matches the move against valid paths and then fail paths. Finish removes the
 * subscription.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DoP.GameplayElements;
using DoP.States;
using DoP.Tutorials;

namespace DoP.Players
{
	public class SimplePlaybackPlayer : Player
	{
		protected List<Tetromino> moves;
		protected double timeToMove;
		
		public bool Completed { get{ return moves.Count == 0; }}
		
		public Tetromino NextTetromino
		{
			get{
				if (moves.Count == 0) {
					return null;
				}
				return moves[0];
			}
		}
		
		public SimplePlaybackPlayer (Game theGame, List<Tetromino> theMoves) : base (theGame)
		{
			moves = new List<Tetromino>();
			moves.AddRange(theMoves);
		}
		
		public double StartDelay { get; set; }
		public double MoveDelay { get; set; }
		
		public override void Initialize ()
		{
			// The first move waits StartDelay seconds, and each later move waits MoveDelay, which
			// is set when a move fires.
			timeToMove = StartDelay;
			gameplay.NextTetrominoChanged += TetrominoChanged;
			// Called once directly so the current next tetromino is adjusted or announced without
			// waiting for a change event.
			TetrominoChanged(null);
		}
		
		void TetrominoChanged(Gameplay sender)
		{
			var nextTetromino = NextTetromino;
			if (nextTetromino == null) {return;}
			
			// If the shape differs, gameplay is asked to switch to it and nothing is announced; a
			// later call that finds the shapes equal does the announcing.
			if (gameplay.TetrominoSelection.Tetromino.Shape != nextTetromino.Shape) {
				gameplay.SetNextTetrominoToShape(nextTetromino.Shape);
				return;
			}
			// Aim point is position plus mass center, e.g. position (3,5) with mass center
			// (1.5,0.5) gives (4.5,5.5).
			var location = new Vector2(nextTetromino.Position.X + nextTetromino.MassCenter.X,
			                           nextTetromino.Position.Y + nextTetromino.MassCenter.Y);
			
			RaiseNextMoveDetermined(PlannedMoveEventArgs.EventArgsWithPositionTimeToMove(location, (float)this.timeToMove));
		}
		
		public override TetrominoPath SelectTetrominoToMine ()
		{
			// Nothing happens while the delay is still running or after the last move.
			if (timeToMove > 0 || NextTetromino == null)
				return null;
			
			// The delay restarts before matching, so a move that matches no path is retried only
			// after a full MoveDelay.
			timeToMove = MoveDelay;
			
			var nextTetromino = NextTetromino;
			var location = new Vector2(nextTetromino.Position.X + nextTetromino.MassCenter.X,
			                           nextTetromino.Position.Y + nextTetromino.MassCenter.Y);
			RaiseTouchRegistered(location);
			
			if (nextTetromino == null) {return null;}
			
			if (Gameplay == null || Gameplay.TetrominoSelection == null) {return null;}
			
			// A valid path whose start equals the queued tetromino consumes the move, becomes
			// active, clears any fail highlight and is returned for mining.
			foreach (TetrominoPath path in Gameplay.TetrominoSelection.Paths) {
				if (path.Start.Equals (nextTetromino)) {
					moves.RemoveAt(0);
					gameplay.ActivateTetromino(path);
					gameplay.ActivateFailTetromino(null);
					return path;
				}
			}
			
			// A matching fail path is only displayed and null is returned, but the move is still
			// consumed and the following one is announced.
			foreach (TetrominoPath path in Gameplay.TetrominoSelection.FailPaths) {
				if (path.Start.Equals(nextTetromino)) {
					gameplay.ActivateFailTetromino(null);
					gameplay.ActivateFailTetromino(path);
					moves.RemoveAt(0);
					nextTetromino = NextTetromino;
					if (nextTetromino != null) {
						location = new Vector2(nextTetromino.Position.X + nextTetromino.MassCenter.X,
						                           nextTetromino.Position.Y + nextTetromino.MassCenter.Y);
						RaiseNextMoveDetermined(PlannedMoveEventArgs.EventArgsWithPositionTimeToMove(location, (float)this.timeToMove));
					}
					return null;
				}
			}
			// No match leaves the move queued for the next attempt.
			return null;
		}
		
		public override void Update (GameTime gameTime)
		{
			timeToMove -= gameTime.ElapsedGameTime.TotalSeconds;
		}
		
		public void Finish ()
		{
			gameplay.NextTetrominoChanged -= TetrominoChanged;
		}

	}
}
