/*
 * Replays recorded drags as synthetic touches so that the selection logic in TouchControlPlayer
 * runs as it would for a finger. Update advances playbackTime. Each GetTouch call eases the head
 * move between its start and end times and projects the world point to the screen. It reports
 * Pressed, then Moved, then Released. Shape changes and upcoming moves are announced through
 * NextTetrominoChanged, and Finish unsubscribes from it.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using DoP.States;
using Microsoft.Xna.Framework.Input.Touch;
using Artificial;
using Artificial.Control;
using Artificial.Mirage;
using DoP.GameplayElements;
using DoP.Tutorials;

namespace DoP.Players
{
	public class TouchControlPlaybackPlayer : TouchControlPlayer
	{
		protected List<TouchControlMove> moves;
		protected double playbackTime;
		protected bool dragging;
		
		public bool Completed { get{ return moves.Count == 0; }}

		public TouchControlMove NextMove
		{
			get{
				if (moves.Count == 0) {
					return null;
				}
				return moves[0];
			}
		}
		
		public TouchControlPlaybackPlayer (Game theGame, List<TouchControlMove> theMoves) : base (theGame)
		{
			moves = new List<TouchControlMove>();
			moves.AddRange(theMoves);
		}
		
		public override void Initialize ()
		{
			gameplay.NextTetrominoChanged += TetrominoChanged;
			TetrominoChanged(null);
		}
		
		void TetrominoChanged(Gameplay sender)
		{
			var nextMove = NextMove;
			if (nextMove == null) {return;}
			
			if (gameplay.TetrominoSelection.Tetromino.Shape != nextMove.Shape) {
				gameplay.SetNextTetrominoToShape(nextMove.Shape);
				return;
			}
			
			// Seconds until the drag begins; the value is negative if playback has already passed
			// the start.
			var timeToMove = (float)(nextMove.DragStartTime - playbackTime);

			RaiseNextMoveDetermined(PlannedMoveEventArgs.EventArgsWithPositionTimeToMove(nextMove.DragStartLocation, timeToMove));
		}
		
		public override TouchLocation? GetTouch ()
		{
			var move = NextMove;
			if (move == null) {return null;}
			
			var touch = default(TouchLocation?);
			
			// Before a move's start time, no touch is produced.
			if (move.DragStartTime < playbackTime) {
				// Fraction of the drag elapsed, e.g. start 2, end 4, playback 3 gives 0.5 before
				// easing.
				var t = (float)((playbackTime - move.DragStartTime) / (move.DragEndTime - move.DragStartTime));
				t = TransitionFunctions.TransitionValue(t, TransitionCurve.EaseInOutSine);
				var position = Vector2.Lerp(move.DragStartLocation, move.DragEndLocation, t);
				
				var state = TouchLocationState.Moved;
				// The first frame of a drag is Pressed and later frames are Moved; dragging resets
				// when the move ends.
				if (!dragging) {state = TouchLocationState.Pressed;}
				dragging = true;
				
				// Once past the end time the touch reads Released, which lets the base class
				// commit its active path as the selection.
				if (move.DragEndTime < playbackTime) {
					state = TouchLocationState.Released;
				}
				
				RaiseTouchRegistered(position);
				
				touch = TouchLocationOfWorldPositionState(new Vector3(position.X, position.Y, 0), state);
			}
			
			// A finished move is dropped on the same call that emits its release. With
			// DontRelease, null is returned instead, so the base class clears its active path
			// rather than committing it.
			if (move.DragEndTime < playbackTime) {
				if (move.DontRelease) {touch = null;}
				moves.RemoveAt(0);
				dragging = false;
				move = NextMove;
				// The next move is announced with the time remaining until its drag starts.
				if (move != null) {
					var timeToMove = (float)(NextMove.DragStartTime - playbackTime);
					RaiseNextMoveDetermined(PlannedMoveEventArgs.EventArgsWithPositionTimeToMove(move.DragStartLocation, timeToMove));
				}
			}
			
			return touch;
		}
		
		public override void Update (GameTime gameTime)
		{
			this.playbackTime += gameTime.ElapsedGameTime.TotalSeconds;
		}
		
	
		public void Finish()
		{
			gameplay.NextTetrominoChanged -= TetrominoChanged;
		}
	}	
}
