using System;
using Microsoft.Xna.Framework;
using Artificial.Control;
using DoP.GUI;

namespace DoP.States
{
	/// <summary>
	/// Cover drawn over the screen (in pixels) that swaps the game states: it fades in, swaps the
	/// old state for the new one while the screen is covered, and fades out again. While a
	/// transition runs it takes the touches, and further requests are ignored.
	/// </summary>
	public class Transition : Fade
	{
		protected TalroDor talroDor;
		protected GameState currentState;
		protected GameState nextState;
		protected bool running;
		protected bool swapOnUpdate;
		protected bool fadeInAfterSwap;

		public Transition(Game theGame) : base(theGame)
		{
			talroDor = (TalroDor)theGame;
			FadeDuration = 0.3f;
		}

		/// <summary>
		/// The state in the game's components now; it changes when the screen is covered.
		/// </summary>
		public GameState CurrentState
		{
			get { return currentState; }
		}

		/// <summary>
		/// The state on screen once the running transition ends.
		/// </summary>
		public GameState ActiveState
		{
			get { return nextState ?? currentState; }
		}

		/// <summary>
		/// Goes to the state. fadeOut covers the current screen first; fadeIn uncovers the new one.
		/// </summary>
		public void StartTransitionToState(GameState state, bool fadeOut = true, bool fadeIn = true)
		{
			if (running || state == null) {
				return;
			}
			running = true;
			nextState = state;
			TouchPanelHelper.SetView(this);

			if (fadeOut && currentState != null) {
				StartWithCompletion(delegate(bool completed) {
					SwapTo(state);
					Uncover(fadeIn);
				});
			} else {
				// Swapped in the next Update: a state added while the game is still initializing
				// (the first one, from TalroDor.Initialize) would never be initialized itself.
				swapOnUpdate = true;
				fadeInAfterSwap = fadeIn;
			}
		}

		private void Uncover(bool fadeIn)
		{
			if (fadeIn) {
				EndFromFull();
			} else {
				End();
				Opacity = 0;
			}
		}

		/// <summary>
		/// Swaps to the state at once, without a fade.
		/// </summary>
		public void TransitionImmediately(GameState state)
		{
			SwapTo(state);
		}

		private void SwapTo(GameState state)
		{
			GameState old = currentState;
			currentState = state;
			nextState = null;
			if (old != null) {
				old.TransitionOutWillComplete();
				Game.Components.Remove(old);
			}
			// Adding initializes the state, which builds and lays out its views.
			Game.Components.Add(state);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (swapOnUpdate) {
				swapOnUpdate = false;
				SwapTo(nextState);
				Uncover(fadeInAfterSwap);
			}
			// The transition ends once the new state is in and the cover has faded out.
			if (running && nextState == null && !OpacityAnimation.Animating) {
				running = false;
				TouchPanelHelper.SetView(talroDor.Screen);
			}
		}
	}
}
