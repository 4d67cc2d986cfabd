using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DoP.GameplayElements;
using Microsoft.Xna.Framework.Input.Touch;
using DoP.States;
using DoP.Tutorials;

namespace DoP.Players
{
	/// <summary>
	/// This class represents a Player, a source of gameplay decision making.
	/// </summary>
	public class Player : GameComponent
	{
		protected Gameplay gameplay;

		public Gameplay Gameplay {
			get { return gameplay; }
			set { gameplay = value; }
		}

		public Player (Game theGame) : base (theGame)
		{
		}

		/// <summary>
		/// Determines which Tetromino will be mined by the player.
		/// This method passes back null until a final Tetromino is determined.
		/// When inheriting from Player, start here!
		/// </summary>
		/// <returns>A selected TetrominoPath. If there are no matching TetrominoPaths, null is returned.</returns>
		public virtual TetrominoPath SelectTetrominoToMine ()
		{
			return null;
		}

		public event TouchRegisteredDelegate touchRegistered;

		public void RaiseTouchRegistered (Vector2 touch)
		{
			if (touchRegistered != null) {
				touchRegistered (this, touch);
			}
		}

		public event NextMoveDeterminedDelegate nextMoveDetermined;
		
		public void RaiseNextMoveDetermined (PlannedMoveEventArgs args)
		{
			if (nextMoveDetermined != null) {
				nextMoveDetermined (this, args);
			}
		}

		/// <summary>
		/// Projects a point in 2D space to their world position on a given plane.
		/// </summary>
		/// <returns>World position of point on given plane.</returns>
		public Vector2 WorldPositionOfTouchLocationZ (TouchLocation touch, float z)
		{
			// The touch is unprojected at the near plane (depth 0) and the far plane (depth 1),
			// and the ray between them is cut at the plane for z.
			var positionNear = gameplay.Renderer.Camera.UnprojectToWorld (new Vector3 (touch.Position.X, touch.Position.Y, 0), gameplay.PlayfieldWorld);
			var positionFar = gameplay.Renderer.Camera.UnprojectToWorld (new Vector3 (touch.Position.X, touch.Position.Y, 1), gameplay.PlayfieldWorld);
			var direction = Vector3.Subtract (positionFar, positionNear);
			// This is the fraction of the ray to travel. The sign of positionNear.Z is flipped, so
			// the target plane is found by measuring from -z in playfield space.
			var distanceToZ = (-positionNear.Z - z) / direction.Z;
			direction *= distanceToZ;
			positionNear += direction;
			return new Vector2 (positionNear.X, positionNear.Y);
		}

		/// <summary>
		/// Projects a world position to a TouchLocation in 2D space.
		/// </summary>
		public TouchLocation TouchLocationOfWorldPositionState (Vector3 position, TouchLocationState state)
		{
			var projected = gameplay.Renderer.Camera.ProjectFromWorld (position, gameplay.PlayfieldWorld);
			// An id of -1 marks a synthetic touch that is not tied to any real finger.
			return new TouchLocation (-1, state, new Vector2 (projected.X, projected.Y));
		}

		/// <summary>
		/// Projects a point in 2D space to a coordinate on the playfield matrix.
		/// </summary>
		/// <returns>Coordinate in playfield matrix of point.</returns>
		public Point CoordinateOfTouchLocationZ (TouchLocation touch, float z)
		{
			var worldPosition = WorldPositionOfTouchLocationZ (touch, z);
			// This scans from the top row downward and stops at the first row whose base, shifted
			// by that row's VerticalOffset, lies at or below the touch. For example, with a height
			// of 10, rows without offsets and a touch at Y=3.4, the scan returns j=3.
			int j = gameplay.Playfield.Grid.Height;
			float y;
			do {
				j--;
				y = j;
				// Once j drops below zero, no row is indexed and the plain j is used, so a touch
				// below the grid yields a negative row.
				if (j >= 0) {
					y += gameplay.Playfield.Grid.Rows [j].VerticalOffset;
				}
			} while (worldPosition.Y < y);
			return new Point ((int)Math.Floor(worldPosition.X), j);
		}
	}
}
