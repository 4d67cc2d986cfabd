namespace DoP.Sound
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Media;

	using DoP.States;
	
	/// <summary>
	/// Those sounds linked to a sound event.
	/// </summary>
	public enum SoundEvent
	{
		/// <summary>
		/// Count is the number of sound events, not a sound.
		/// </summary>
		FailTouch = 0,
		MinoTouch,
		GoldMinoTouch,
		GoldMinoFail,
		ClearSingle,
		Collision,
		Contract,
		Button,
		PlayButton,
		Count,
	}
	
	public enum SongIntensity
	{
		Low,
		Mid,
		High,
		/// <summary>
		/// SongIntensities is the number of intensity levels, not a level.
		/// </summary>
		SongIntensities,
	}
	
	public enum MusicMode 
	{
		Intro,
		Menu, 
		Classic,
		Christmas,
		Pro,
		Race,
		Death,
	}
	
	/// <summary>
	/// Playing mode for the sound. 
	/// </summary>
	public enum PlayMode
	{
		Stopped,
		Playing,
		FadeOut,
		/// <summary>
		/// Pausing and Resuming are transitional states, separate from Stopped and Playing.
		/// </summary>
		Pausing,
		Resuming,
	}
}
