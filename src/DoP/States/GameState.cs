using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Artificial.Mirage;
using DoP.Data;
using DoP.Helpers;

namespace DoP.States
{
	/// <summary>
	/// One screen of the game. The Transition adds it to the game's components, so Initialize,
	/// LoadContent, Update and Draw run while it is current, and calls TransitionOutWillComplete
	/// before it removes it.
	/// </summary>
	public class GameState : DrawableGameComponent
	{
		protected TalroDor talroDor;

		/// <summary>
		/// Views this state put on the screen, removed again when the state leaves.
		/// </summary>
		private List<AMView> screenViews;

		public GameState(Game theGame) : base(theGame)
		{
			talroDor = (TalroDor)theGame;
			screenViews = new List<AMView>();
			PerformanceProfile.PerformanceChanged += PerformanceProfileChanged;
		}

		public AMView Screen
		{
			get { return talroDor.Screen; }
		}

		public void AddSubviewToScreen(AMView view)
		{
			talroDor.Screen.Subviews.Add(view);
			if (!screenViews.Contains(view)) {
				screenViews.Add(view);
			}
		}

		public void RemoveSubviewFromScreen(AMView view)
		{
			talroDor.Screen.Subviews.Remove(view);
			screenViews.Remove(view);
		}

		public void RemoveAllSubviewsFromScreen()
		{
			// TalroDor.Destroy lets go of the screen before it clears the components.
			foreach (AMView view in screenViews) {
				if (talroDor.Screen != null)
					talroDor.Screen.Subviews.Remove(view);
			}
			screenViews.Clear();
		}

		/// <summary>
		/// Places the views for the current screen size; called after the state enters and after
		/// every resize.
		/// </summary>
		public virtual void LayoutViewsToScreen()
		{
		}

		/// <summary>
		/// Called by the Transition just before the state is removed from the game.
		/// </summary>
		public virtual void TransitionOutWillComplete()
		{
			PerformanceProfile.PerformanceChanged -= PerformanceProfileChanged;
			RemoveAllSubviewsFromScreen();
		}

		protected virtual void PerformanceProfileChanged(object sender, EventArgs args)
		{
		}

		/// <summary>
		/// The data saved when the game is left, so the next start resumes in this state.
		/// </summary>
		public virtual SaveData CreateSaveData()
		{
			return new SaveData { GameState = talroDor.StateForGameState(this), RowGaps = new List<AnimatableFloat>() };
		}
	}
}
