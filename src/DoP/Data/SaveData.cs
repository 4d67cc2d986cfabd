using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Artificial.Mirage;
using DoP.GameplayElements;

namespace DoP.Data
{
	/// <summary>
	/// A game in progress as it is written to the save file (BSON): the state to return to, the
	/// board, the pieces on their way, the gold piece, the score and the statistics.
	/// </summary>
	public class SaveData
	{
		public DOPGameState GameState;

		// Board
		public Field<bool> Playfield;
		public List<AnimatableFloat> RowGaps = new List<AnimatableFloat>();
		public Field<Vector2> VelocityField;
		public Field<float> PressureField;
		public Field<Vector3> ColorField;
		public int Palette;
		public int CloudColorIndex;
		public float VerticalOffset;

		// Pieces
		public TetrominoBag TetrominoBag;
		public TetrominoShape NextTetromino;
		public List<Piece> FallingPieces;
		public int CurrentFallingPiece;
		public GameplayClearingState ClearingState;
		public Tetromino GoldTetromino;

		// Progress
		public int Level;
		public int LinesForLevelLeft;
		public double Time;
		public bool TimingStarted;
		public int Lines;
		public int Score;
		public int Combo;
		public int TetrominosMined;
		public int BackToBack4Lines;
		public int BackToBackSpecial;
		public Statistics Statistics;

		// Music
		public string CurrentSong;
		public float CurrentSongPosition;

		// Puzzles
		public int PuzzleIndex;
	}
}
