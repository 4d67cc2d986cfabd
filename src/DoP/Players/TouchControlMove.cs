/*
 * Describes one recorded drag for playback: the shape, world start and end positions, times, and
 * whether to withhold the release.
 */
using Microsoft.Xna.Framework;
using DoP.GameplayElements;

namespace DoP.Players
{
	public class TouchControlMove
	{
		public bool DontRelease { get; set; }

		public TetrominoShape Shape { get; set; }

		public Vector2 DragStartLocation { get; set; }

		public Vector2 DragEndLocation { get; set; }

		public double DragStartTime { get; set; }

		public double DragEndTime { get; set; }

		public TouchControlMove ()
		{
		}
	}
}
