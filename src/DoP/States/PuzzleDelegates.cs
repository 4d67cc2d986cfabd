/*
 * Puzzle callback passing the sender and the index of a piece.
 */
namespace DoP.States
{
	using DoP.GameplayElements;
	
	public delegate void PieceChangedDelegate(PuzzleGameplay sender, int tetrominoIndex);
}
