namespace DoP.GameplayElements
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;


	public enum TetrominoAction
	{
		MoveLeft = 0,	
		MoveRight,
		MoveDown,
		RotateClockwise,
		RotateCounterClockwise,

		RotateClockwiseSpecial,
		RotateCounterClockwiseSpecial,
		/// <summary>
		/// Count is the number of actions, not an action.
		/// </summary>
		Count,
	}

	public enum TetrominoRotation
	{
		_0 = 0,
		_90,
		_180,
		_270,
		/// <summary>
		/// All is one past _270, so it can serve as a count.
		/// </summary>
		All,
	}

	public enum TetrominoShape
	{
		I = 0,
		O,
		J,
		L,
		S,
		T,
		Z,
		/// <summary>
		/// All counts the seven shapes.
		/// </summary>
		All,
	}
}
