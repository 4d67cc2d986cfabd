using DoP.GameplayElements;

namespace DoP.Data
{
	/// <summary>
	/// Counts of one game, kept in the save. Shape arrays are indexed by (int)TetrominoShape, line
	/// counts by the number of rows one piece cleared (1..4).
	/// </summary>
	public class Statistics
	{
		public int[] BlockShapesMined = new int[(int)TetrominoShape.All];
		public int[] GoldShapesMined = new int[(int)TetrominoShape.All];
		public int[] SimultaneousLinesCleared = new int[5];
		public int TotalGoldMined;
		public int TotalLinesMerged;
	}
}
