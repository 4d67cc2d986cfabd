using Microsoft.Xna.Framework;
using Artificial;
using Artificial.Mirage;
using DoP.Helpers;
using DoP.Other;
using DoP.ProgressTracking;

namespace DoP.States
{
	/// <summary>
	/// Runs on the first start and after a progress reset: counts the frames the game draws in a
	/// fixed time, keeps the quality level that frame rate allows and goes on to the next state.
	/// </summary>
	public class BenchmarkMenu : Menu
	{
		/// <summary>
		/// Seconds left out at the start (loading, fade), then seconds measured.
		/// </summary>
		const float warmUpTime = 0.5f;
		const float measureTime = 2f;

		protected DOPGameState nextState;
		protected float elapsed;
		protected int framesDrawn;
		protected bool finished;
		protected AMLabel waitLabel;

		public BenchmarkMenu(Game theGame, DOPGameState theNextState) : base(theGame)
		{
			nextState = theNextState;
		}

		protected override void LoadContent()
		{
			LoadContentWithStarsBackground();
			waitLabel = new AMLabel(Game, talroDor.SpriteBatch, Fonts.Dominican(), "Please wait...", Color.White, 3, VerticalAlign.Middle, HorizontalAlign.Center);
			AddSubviewToScreen(waitLabel);
			LayoutViewsToScreen();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (finished) {
				return;
			}
			elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (elapsed >= warmUpTime + measureTime) {
				finished = true;
				Finish(framesDrawn / measureTime);
			}
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			if (elapsed >= warmUpTime) {
				framesDrawn++;
			}
		}

		/// <summary>
		/// 50 frames a second or more allow the high quality, 30 or more the medium one.
		/// </summary>
		void Finish(float framesPerSecond)
		{
			Performance performance = Performance.VeryLow;
			if (framesPerSecond >= 50) {
				performance = Performance.High;
			} else if (framesPerSecond >= 30) {
				performance = Performance.Medium;
			}

			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey((int)performance, "benchmarkscore");
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "applicationdidrunbenchmark");
			PerformanceProfile.SetPerformance(performance, false);
			TransitionToState(nextState);
		}

		public override void LayoutViewsToScreen()
		{
			base.LayoutViewsToScreen();
			if (waitLabel != null) {
				waitLabel.X = Screen.Width * 0.5f;
				waitLabel.Y = Screen.Height * 0.5f;
			}
		}
	}
}
