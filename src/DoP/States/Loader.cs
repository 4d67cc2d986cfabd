/*
 * Shows two splash images in turn while preloading textures and fonts into the retained content
 * manager. It then leaves for the benchmark, for a state restored from save data or for the main
 * menu. Update drives everything: it advances the splash timer and loads one asset per call, but
 * only after a Draw has run since the last load. It also switches splashes and starts the
 * transition once both the elapsed time and the loading allow it. The splash images come from
 * their own content manager, which is unloaded when the transition out is about to complete.
 */
using Artificial;
using Artificial.Mirage;
using DoP.Data;
using DoP.Other;
using DoP.ProgressTracking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;


namespace DoP.States
{
	public class Loader : GameState
	{
		#region variables 
		/// <summary>
		/// Set by Draw and cleared by Update, so a frame is drawn between consecutive asset loads.
		/// </summary>
		protected bool drawWasCalled;
		protected bool transitionToNextStateHasStarted;
		protected bool hasLoadedAssets;
		/// <summary>
		/// Seconds each splash stays up, indexed by splash number: 5 for the first and 4 for the
		/// second.
		/// </summary>
		protected static int[] splashDurations = {5, 4};
		protected List<string> texturesToLoad;
		protected List<string> fontsToLoad;
		#endregion

		#region properties
		#region protected properties
		private PerformanceContentManager splashContentManager;  

		protected AMImage splash;
		#endregion

		#region public properties


		protected int currentSplash;
		protected float currentSplashTime;
		#endregion
		#endregion

		#region constructors 

		public Loader(Game game): base(game)
		{    
			// Both lists are consumed from the end, so loading runs from "menu_bcg" back to
			// "Brushes256", then from "DominicanBlackCapsGlow" back to "Dominican".
			texturesToLoad = new List<string> { "Brushes256", "guy-brushes", "Pixel-glow", "grid-edge", "explosion-shine", "Stars", "GameplaySprites", "ModeSelection", "menu_bcg" };

			fontsToLoad = new List<string> { "Dominican", "DominicanNumbers", "DominicanWhiteGlow", "DominicanBlackGlow", "DominicanBlackGlowSmall", "DominicanWhiteCaps", "DominicanBlackCapsGlow" };

			currentSplash = 0;

			drawWasCalled = false;
			hasLoadedAssets = false;
			transitionToNextStateHasStarted = false;

			splashContentManager = new PerformanceContentManager(Game.Services);
			splashContentManager.RootDirectory = Game.Content.RootDirectory; 

			// An UpdateOrder of -1 places this state before components that keep the default order
			// of 0 in each update.
			UpdateOrder = -1;
		}
		#endregion

		#region methods


		#region private methods
		/// <summary>
		/// Empty override, so performance profile changes are ignored while loading.
		/// </summary>
		protected override void PerformanceProfileChanged (object sender, EventArgs args)
		{
		}

		protected override void LoadContent()
		{
			TalroDor.UnlockModes ();     
			// The level the benchmark kept is the quality of every later start.
			int benchmarkScore = DOPProgressTracker.SharedTracker.GeneralScoreForKey ("benchmarkscore");
			if (benchmarkScore > 0)
				DoP.Helpers.PerformanceProfile.SetPerformance ((DoP.Helpers.Performance)benchmarkScore, false);
			splash = new AMImage(Game, talroDor.SpriteBatch);
			splash.DrawOrder = 10000; 

			AddSubviewToScreen (splash);

			changeSplash(0);
		} 

		/// <summary>
		/// Splash 0 is scaled to width 25 with its height from the aspect ratio, while splash 1 is
		/// sized in LayoutViewsToScreen; any switch resets the timer and lays the view out again.
		/// </summary>
		void changeSplash(int splashType)
		{ 
			switch (splashType) {
			case 0: {
					splash.Texture = splashContentManager.Load<Texture2D>("noodle");
					splash.Width = 25;
					splash.SetHeightFromAspectRatio();
					splash.SourceRectangle =  new Rectangle(0, 0, splash.Texture.Width, splash.Texture.Height);
					break;
				}
			case 1: {
					splash.Texture = splashContentManager.Load<Texture2D>("Default");
					splash.SourceRectangle =  new Rectangle(0, 0, splash.Texture.Width, splash.Texture.Height);
					break;
				}
			}
			currentSplash = splashType;
			currentSplashTime = 0;
			LayoutViewsToScreen ();
		}

		private bool LoadNextAsset()
		{
			// Returns true only while assets remain after this load; with 9 textures and 7 fonts,
			// the sixteenth call loads the last font and returns false, which marks loading as
			// done.
			if (texturesToLoad.Count + fontsToLoad.Count == 0)
			{
				return false;
			}
			// Every texture is taken before any font is loaded.
			if (texturesToLoad.Count > 0)
			{
				string nextAsset = texturesToLoad[texturesToLoad.Count - 1];
				texturesToLoad.RemoveAt(texturesToLoad.Count - 1);
				talroDor.RetainedContent.Load<Texture>(nextAsset);
			} 
			else if (fontsToLoad.Count > 0)
			{
				string nextAsset = fontsToLoad[fontsToLoad.Count - 1];
				talroDor.RetainedContent.Load<SpriteFont>(nextAsset);
				fontsToLoad.RemoveAt(fontsToLoad.Count - 1);
			}
			else
			{
				return false;
			}
			return texturesToLoad.Count + fontsToLoad.Count > 0;
		}

	
		/// <summary>
		/// Called at most once, guarded by transitionToNextStateHasStarted in Update.
		/// </summary>
		private void EnterNextState()
		{
			// A stored value of 0 means the benchmark has not run yet; it runs first and then goes
			// to the main menu.
			bool needsBenchmark = DOPProgressTracker.SharedTracker.GeneralScoreForKey ("applicationdidrunbenchmark") == 0;

			if (needsBenchmark) {
				talroDor.Transition.TransitionImmediately (new BenchmarkMenu (Game, DOPGameState.MainMenu));
			} else { 
				TalroDor.ShowInterstitial ("bootup");
				// A state rebuilt from save data takes priority; without one, a new MainMenu is
				// used.
				GameState gameState = talroDor.GameStateFromSaveData ();
				if (gameState == null) {
					gameState = new MainMenu (Game, true);            
				}
				talroDor.AddAds ();
				talroDor.Transition.StartTransitionToState(gameState, true, true);
			}
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			 
			// Splash time accumulates real seconds on every update, whether or not an asset was
			// loaded.
			currentSplashTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (drawWasCalled)
			{
				drawWasCalled = false;
				if (!hasLoadedAssets)
				{
					if (!LoadNextAsset())
					{
						hasLoadedAssets = true;
					}
				}
			} 

			// Splash 0 switches after 5 seconds regardless of loading. Splash 1 holds until 4 more
			// seconds have passed and every asset is loaded: if loading ends at 7 seconds the exit
			// waits until about 9, and if it ends at 12 the exit happens then.
			if (currentSplash == 0 && currentSplashTime > splashDurations[0])
			{
				changeSplash(1);
				currentSplashTime = 0;
			}
			else if(currentSplash == 1 && currentSplashTime > splashDurations[1] && hasLoadedAssets)
			{  
				if(!transitionToNextStateHasStarted){
					transitionToNextStateHasStarted = true;
					EnterNextState();
				}
			}
		}

		public override void TransitionOutWillComplete()
		{
			base.TransitionOutWillComplete();
			// Only the splash textures are released here; the assets loaded into retained content
			// stay.
			splashContentManager.Unload();
			splashContentManager = null;

			splash = null;
			RemoveAllSubviewsFromScreen () ;
		}


		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			drawWasCalled = true;
		}  


		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen ();

			// bottomBarSize is the screen height divided by the Screen's scale, minus
			// Screen.Height.
			float bottomBarSize = talroDor.ScreenHeight / talroDor.Screen.Scale - talroDor.Screen.Height;

			// Splash 1 is stretched to Screen.Height plus that strip and moved up by it, keeping
			// its aspect ratio and horizontal centre; splash 0 is centred and then moved up by the
			// same amount.
			if (currentSplash == 1) {
				splash.Y = -bottomBarSize;
				splash.Height = talroDor.Screen.Height + bottomBarSize;
				splash.SetWidthFromAspectRatio();
				splash.AlignHorizontally(HorizontalAlign.Center);
			} else if (currentSplash == 0) {
				splash.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
				splash.Y -= bottomBarSize;
			}
		}
		#endregion
		#endregion
		}
    
}
