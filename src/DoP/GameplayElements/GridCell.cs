/*
 * Per-cell board data: fill, touch, gold and group, plus eight neighbour-direction flags; also
 * three clearing states.
 */
namespace DoP.GameplayElements
{
	public enum GameplayClearingState
	{
		Normal = 0,
		Waiting,
		Active,
	}

	public struct GridCell
	{
		public bool Full;
		public bool Touched;
		public int Group;
		public bool Gold;
		public bool Left;
		public bool TopLeft;
		public bool Top;
		public bool TopRight;
		public bool Right;
		public bool BottomRight;
		public bool Bottom;
		public bool BottomLeft;
	}
}
