/*
 * Hosts the Android game: the constructor configures a portrait full-screen device, registers the
 * view, input, sound, timer and transition components, and subscribes saving and pausing to
 * deactivation. Initialize hooks device-reset and activation events, then starts on a Loader
 * state, and the Transition component holds the current state from then on. UpdateScreen fits a
 * 30-unit-wide virtual view into whatever height is left after the ad banner, and AddAds,
 * RemoveAds and the ad helper's size event all call it again. Gameplay is saved as BSON to
 * isolated storage on a background task, and a load removes the file by default, so each save can
 * be restored once. Static helpers show alerts, a single shared progress dialog, interstitials and
 * unlock flags stored in the progress tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using DoP.ProgressTracking;
using Android.Net;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json;
using System.IO.IsolatedStorage;
using System.IO;
using DoP.Other;
using DoP.GUI;
using DoP.States;
using DoP.GUI.HUD;
using DoP.Helpers;
using DoP.Data;
using Artificial.Spectrum;

namespace DoP {
	/// <summary>
	/// Main game class; other code reaches drawing batches, content managers, the root view and the
	/// transition component through its read-only properties.
	/// </summary>
	public class TalroDor : Game {
		#region Public events
		/// <summary>
		/// Raised once, at the end of Initialize, after base initialization has run and before the
		/// Loader transition starts.
		/// </summary>
		public event EventHandler OnAfterInitialize {
			add { onAfterInitialize += value; }
			remove { onAfterInitialize -= value; }
		}
		#endregion
		
		#region Public variables
		public int ScreenWidth { get { return width; } }
		public int ScreenHeight { get { return height; } }
		public SpriteBatch SpriteBatch { get { return spriteBatch; } }
		public PrimitiveBatch PrimitiveBatch { get { return primitiveBatch; } }
		public Transition Transition { get { return transition; } }
		public Artificial.Mirage.AMView Screen { get { return screen; } }
		public PerformanceContentManager RetainedContent { get { return retainedContent; } }
		public PerformanceContentManager MenuContent { get { return menuContent; } }
		public PerformanceContentManager GameContent { get { return gameContent; } }
		public AdHelper AdmobHelper { get { return admob; } }
		#endregion
		
		#region ATTRIBUTES
		
		/// <summary>
		/// Default text for the progress dialog when ShowProgress is called without a message.
		/// </summary>
		protected static string waitMessage = "Please wait...";
		
		protected SpriteBatch spriteBatch;
		protected PrimitiveBatch primitiveBatch;
		protected GraphicsDeviceManager graphics;
		protected Artificial.Mirage.AMView screen;
						
		protected PerformanceContentManager menuContent;
		protected PerformanceContentManager gameContent;
		protected PerformanceContentManager retainedContent;
				
		protected Transition transition;
		/// <summary>
		/// Name of the single save file in isolated storage; it is read, written and deleted by the
		/// savegame methods.
		/// </summary>
		protected string saveFile;
		protected IsolatedStorageFile storage;
		/// <summary>
		/// Body of a save, kept as a delegate so that SaveGameData can run it on a background task.
		/// </summary>
		protected Action saveStateAction;
		
		/// <summary>
		/// Smaller of the preferred back-buffer sides, so it holds the portrait width in pixels.
		/// </summary>
		protected int width;
		protected int height;
		protected EventHandler onAfterInitialize;
		protected AdHelper admob;
		/// <summary>
		/// Static, so only one progress dialog exists at a time; ShowProgress creates it and clears
		/// it.
		/// </summary>
		protected static ProgressDialog progressDialog;
		/// <summary>
		/// Set when the graphics device begins a reset, and cleared once the reset is done; while
		/// it is set, the next activation shows a loading dialog.
		/// </summary>
		protected bool contentIsLost;
		/// <summary>
		/// Set by Destroy, so that a device reset after teardown no longer marks content as lost.
		/// </summary>
		protected bool killed;
		
		/// <summary>
		/// Placeholder banner, shown at the top until a real ad reports a height; tapping it offers
		/// the purchase that removes ads.
		/// </summary>
		protected Artificial.Mirage.AMImage bannerImage;
		
		/// <summary>
		/// When true, UpdateScreen moves the root view down by the banner height, so the banner
		/// area stays at the top.
		/// </summary>
		protected bool positionAdmobOnTop = true;
		
		#endregion ATTRIBUTES
		
		#region CONSTRUCTOR
		/// <summary>
		/// Order matters: the screen view must exist before the touch helper is pointed at it, and
		/// the transition needs the screen's update and draw order.
		/// </summary>
		public TalroDor () {
						
			//Graphics and content
			graphics = new GraphicsDeviceManager (this);
			Content.RootDirectory = "Content";
			
			//Savegame
			saveFile = "lastgameplaysave";
			storage = IsolatedStorageFile.GetUserStoreForApplication();
			// Runs on a background task, so any exception is caught and logged here rather than
			// lost with the task; states that return null SaveData write nothing.
			saveStateAction = () => {
				try {
					GameState state = transition.CurrentState;
					if (state == null) { return; }
					SaveData data = state.CreateSaveData();
					if (data == null) { return; }
		
					//Open the file; it is closed even when writing fails
					using (FileStream fileStream = storage.OpenFile(saveFile, FileMode.Create)) {
					
						//Empty content
						fileStream.Seek(0, SeekOrigin.Begin);
						// Truncates the file so that no bytes of an older, longer save remain
						// after the new one.
						fileStream.SetLength(0);
					
						//Write new content
						JsonSerializer serializer = new JsonSerializer();
						// BSON writer over the file stream; the serializer walks the SaveData
						// object into it.
						BsonWriter writer = new BsonWriter(fileStream);
						serializer.Serialize(writer, data);
					
						//Save
						fileStream.Flush();
						fileStream.Close();
					}
					
					Console.WriteLine("Saving game data");
					
					
				} catch (Exception e) {
					Console.WriteLine("Failed to save game data:"+e);
				}
			};
			
			//Configuration
			graphics.SupportedOrientations = DisplayOrientation.Portrait;
			graphics.GraphicsProfile = GraphicsProfile.HiDef;
			graphics.IsFullScreen = true;
			// Portrait layout: with preferred sides of 800 by 480, width becomes 480 and height
			// 800, whatever order the device reports them in.
			width = (graphics.PreferredBackBufferWidth < graphics.PreferredBackBufferHeight) ? graphics.PreferredBackBufferWidth : graphics.PreferredBackBufferHeight;
			height = (graphics.PreferredBackBufferWidth > graphics.PreferredBackBufferHeight) ? graphics.PreferredBackBufferWidth : graphics.PreferredBackBufferHeight;
			graphics.ApplyChanges ();
			
			IsFixedTimeStep = true;
			// A 3 ms target step, which is about 333 updates per second.
			TargetElapsedTime = new TimeSpan (0, 0, 0, 0, 3);
			
			//Initiate data
			screen = new Artificial.Mirage.AMView (this);
			// Draw order 50; the transition is set to draw just above it and the ad banner far
			// above it.
			screen.DrawOrder=50;
			Components.Add (screen);
			Components.Add (new Artificial.Control.TouchPanelHelper (this));
			
			//Setup components
			Components.Add (new Sound.SoundEffects (this));
			Components.Add (new Sound.Music (this));
			// Music is turned on or off to match the stored sound setting.
			Sound.Music.MusicEnabled ( Sound.SoundEffects.SoundEnabled () );
			Components.Add (new Other.GameTimer (this));
			

			// Set the touch delegates in Mirage
			Artificial.Control.TouchPanelHelper.SetView (screen);
			
			//Declare content
			gameContent = new PerformanceContentManager (Services);
			gameContent.RootDirectory = Content.RootDirectory;
			// All three properties share one content manager, so unloading any one of them unloads
			// the assets of all three.
			menuContent = gameContent;
			retainedContent = gameContent;
			
			Fonts.initializeWithGame (this);
			
			//Transition
			transition = new Transition (this);
			// The transition updates one step before the screen and draws one step after it, so
			// its overlay covers the screen view.
			transition.UpdateOrder = screen.UpdateOrder - 1;
			transition.DrawOrder = screen.DrawOrder + 1;
			Components.Add (transition);
			
			//Update position and size of the screen
			UpdateScreen ();
			
			//Pause on de-activation
			Deactivated += SaveGameData;
			// Both handlers run when the app is deactivated: the save task starts first, then
			// gameplay is paused at once.
			Deactivated += PauseGameplay;
			
			// Fixed time step is switched off again here, and this is the setting that holds once
			// construction is done.
			IsFixedTimeStep = false;
		}
		#endregion
		
		#region BASIC EVENT LOOP FUNCTIONS
		//Called when the device is reset
		protected void GraphicsDeviceIsResetting (Object sender, EventArgs e) {
			// After Destroy the app is going away, so a reset no longer counts as lost content.
			if (!killed) {
				contentIsLost = true;
			}
		}
		
		protected void GameActivated (Object sender, EventArgs e) {
			// Content was lost during a device reset, so a spinner covers the wait until
			// GraphicsDeviceReset hides it.
			if (contentIsLost) {
				ShowProgress (true, "Loading...");
			}
			Com.Crashlytics.Android.Crashlytics.Log("GameActivated");
		}
		
		protected void GameDeactivated(Object sender, EventArgs e) {
			Com.Crashlytics.Android.Crashlytics.Log("GameDeactivated");
		}
		
		protected void GraphicsDeviceReset (Object sender, EventArgs e) {
			// Reset done: clear the flag and hide any loading dialog that GameActivated opened.
			contentIsLost = false;
			ShowProgress (false);
		}
		
		//Set up device, add well-defined objects and initialize underlying components
		protected override void Initialize () {
			
			//Content loss handling
			contentIsLost = false;
			// Device events can only be hooked here, because GraphicsDevice is not created yet in
			// the constructor.
			GraphicsDevice.DeviceResetting += GraphicsDeviceIsResetting;
			GraphicsDevice.DeviceReset += GraphicsDeviceReset;

			Activated += GameActivated;
			Deactivated += GameDeactivated;
			
			// Base initialization initializes every registered component and calls LoadContent, so
			// the batches exist before the event below fires.
			base.Initialize ();
			if (onAfterInitialize != null) {
				onAfterInitialize.Invoke(this, EventArgs.Empty);
			}

			//Start by showing the loader
			transition.StartTransitionToState (new Loader (this), false);
		}
		
		//Loads the content on the first run and creates all the underlying objects
		protected override void LoadContent () {
			// Batches are shared through the SpriteBatch and PrimitiveBatch properties and are
			// released again in UnloadContent and Destroy.
			spriteBatch = new SpriteBatch (GraphicsDevice);
			primitiveBatch = new PrimitiveBatch(this.GraphicsDevice);
			Console.WriteLine("LOAD CONTENT");
		}
		
		/// <summary>
		/// Adds the placeholder banner and the ad helper only while the ADS_DISABLED score is 0 and
		/// no helper exists yet; a repeated call does nothing.
		/// </summary>
		public void AddAds() {
			
			// We only create the ads if we havent yet bought the game and ad-streaming is enabled:
			if (ProgressTracking.DOPProgressTracker.SharedTracker.GeneralScoreForKey("ADS_DISABLED") == 0 && this.admob == null) {
				bannerImage = new Artificial.Mirage.AMImage(this, SpriteBatch);

				// Tablets, meaning screen layout large or above, get their own banner texture.
				if (IsTablet()) {
					bannerImage.Texture = RetainedContent.Load<Texture2D>("banner_tablet");
				}
				else {
					bannerImage.Texture = RetainedContent.Load<Texture2D>("banner_phone");
				}

				screen.Subviews.Add(bannerImage);
				bannerImage.SetWidthFromParent (1f);
				bannerImage.SetHeightFromAspectRatio();
				// Very high draw order, so the banner draws over every other subview of the
				// screen.
				bannerImage.DrawOrder = 1000000;
                bannerImage.AllowInput = true;
                bannerImage.SetInputBoundsFromDimensions();
				bannerImage.TouchReleased += delegate(object sender) {
					// While a real ad has a height above 0 it covers the placeholder, so a tap
					// must not start a purchase.
					if (admob != null && admob.AdView != null && admob.AdView.Height > 0) {
						// We cannot spend money on anything in the game, that ad is serving.
						return;
						
					}
					
					Analytics.DOATracker.SharedTracker.TrackEvent("BannerClicked");
					// A purchase that succeeds unlocks the full version, which also removes the
					// ads; a failure is only tracked.
					LannoTo.Billing.BillingProvider.Instance.Buy("com.zalmevel.talrodor.iap01", delegate(bool unlocked) {
						if (unlocked) {
							UnlockFullVersionIAP();
						} else {
							Analytics.DOATracker.SharedTracker.TrackEvent("InAppPurchaseFailed");
						}
					});
				};

				
				admob = new AdHelper(this, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
				// Each size change of the ad reruns the layout, so the game area shrinks or grows
				// to match the banner.
				admob.OnSizeChanged += UpdateScreen;
				Components.Add(admob);
				// Lays the game out under the placeholder until an ad reports its own size.
				UpdateScreen();
			}
						
		}
		
		/// <summary>
		/// Takes the placeholder and the ad helper away, then relays the screen out with a banner
		/// height of 0, so the game fills the full height again.
		/// </summary>
		public void RemoveAds() {
			if (bannerImage != null) {
				screen.Subviews.Remove(bannerImage);
				bannerImage = null;
			}
			
			if (admob != null) {
				admob.RemoveAdAds();
				Components.Remove(admob);
				admob = null;
			}
			
			UpdateScreen();
			
			
		}
		
		//Process user input and update objects accordingly
		protected override void Update (GameTime gameTime) {
			
			// Back button pressed, forward to the right handler
			if (GamePad.GetState (PlayerIndex.One).Buttons.Back == ButtonState.Pressed) {
				// On Android the system Back key is reported as the gamepad Back button.
				this.BackButtonPressed ();
			}
			
			//Run game logic
			base.Update (gameTime);
		}
		
		protected override void Draw (GameTime gameTime) {
			
			// The whole back buffer is cleared to black before the components draw.
			GraphicsDevice.Clear (Color.Black);
			base.Draw (gameTime);
		}
		#endregion
		
		#region METHODS

		
		/// <summary>
		/// Picks a touch action by name: the two social names open the studio page and newsletter
		/// opens an email draft; any other name gets no action.
		/// </summary>
		public GUI.DOPShineButton SocialButton(string name) {
			Artificial.Mirage.TouchDelegate action = null;
			if (name == "facebook") {
				action = delegate(object sender) {
					Analytics.DOATracker.SharedTracker.TrackEvent ("FacebookButton", "Action", "OpenWebsite");
					OpenUrl ("http://www.fb.com/lannoto");
				};
			} 
			else if (name == "twitter") {
				action = delegate(object sender) {
					Analytics.DOATracker.SharedTracker.TrackEvent ("TwitterButton", "Action", "OpenWebsite");
					OpenUrl ("https://twitter.com/lannoto");
				};
			}
			else if (name == "newsletter") {
				action = delegate(object sender) {
					Analytics.DOATracker.SharedTracker.TrackEvent ("NewsletterButton");
					SendEmail ("I would like to hear more from you.", "studio@lannoto.com", "Tell us whats on your mind...");
				};
			}
			// 4.5 is in virtual units, so the icon spans 4.5 of the 30 units of screen width.
			return SocialButton(name, 4.5f, action);
		}

        /// <summary>
        /// Like the name-only overload but opens the given website; the newsletter name and unknown
        /// names get no action.
        /// </summary>
        public GUI.DOPShineButton SocialButtonWithWebsiteLink(string name, string website)
        {
            Artificial.Mirage.TouchDelegate action = null;
            if (name == "facebook")
            {
                action = delegate(object sender)
                {
                    Analytics.DOATracker.SharedTracker.TrackEvent ("FacebookButton", "Action", "OpenWebsite");
                    OpenUrl (website);
                };
            }
            else if (name == "twitter")
            {
                action = delegate(object sender)
                {
                    Analytics.DOATracker.SharedTracker.TrackEvent ("TwitterButton", "Action", "OpenWebsite");
                    OpenUrl (website);
                };
            }

            return SocialButton(name, 4.5f, action);
        }
		
		/// <summary>
		/// Same icons, but the two social names share the given text through the social utilities,
		/// and newsletter mails it.
		/// </summary>
		public GUI.DOPShineButton SocialButton(string name, string text) {
			Artificial.Mirage.TouchDelegate action = null;
			if (name == "facebook") {
				action = delegate(object sender) {
					Analytics.DOATracker.SharedTracker.TrackEvent ("FacebookButton");
					LannoTo.Social.SocialUtils.ShareOnFacebook (TalroDorActivity.CurrentActivity.ApplicationContext, text, null);
				};
			} 
			else if (name == "twitter") {
				action = delegate(object sender) {
					Analytics.DOATracker.SharedTracker.TrackEvent ("TwitterButton");
					LannoTo.Social.SocialUtils.ShareOnTwitter (TalroDorActivity.CurrentActivity.ApplicationContext, text, null);
				};
			}
			else if (name == "newsletter") {
				action = delegate(object sender) {
					Analytics.DOATracker.SharedTracker.TrackEvent ("NewsletterButton");
					SendEmail ("Newsletter", "studio@lannoto.com", text);
				};
			}
			return SocialButton(name, 4.5f, action);
		}
		
		/// <summary>
		/// Builds a centred icon button that scales when touched; a null callback still yields a
		/// button, and that case is only logged.
		/// </summary>
		public GUI.DOPShineButton SocialButton(string name, float iconSize, Artificial.Mirage.TouchDelegate onClickCallback) {
			// Icons come from the menu content manager, which is the same manager as game and
			// retained content.
			ImageLoader loader = new ImageLoader(this, this.menuContent);
			Artificial.Mirage.AMImage icon = loader.ImageByName(name);
			icon.Width = iconSize;
			icon.SetHeightFromAspectRatio();
			icon.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);
			
			GUI.DOPShineButton shineButton = new GUI.DOPShineButton(this, icon, null, 0.15f);
			shineButton.ScaleOnTouch = true;
			if (onClickCallback != null) {
				shineButton.TouchReleased += onClickCallback;
			} else {
				Console.WriteLine("No listener was attached to share button: "+name);
			}
			
			return shineButton;
		}

		/// <summary>
		/// Masks out the screen-size bits of the layout and compares them with the large size
		/// class, so large and extra-large screens count as tablets.
		/// </summary>
		public static bool IsTablet() {
			return (TalroDorActivity.CurrentActivity.ApplicationContext.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeLarge;
		}
		
		/********************************
		******* SCREEN ADJUSTMENTS ******
		*********************************/
		
		public void UpdateScreen(Android.Views.View adView) {
			UpdateScreen();
		}
		
		/// <summary>
		/// Lays out the virtual screen under the banner: with width 480, height 800 and an 80 px
		/// banner, aspect is 480 / 720, the screen is 30 by 45 units, the scale is 480 / 30 = 16
		/// and the screen is placed 80 px down.
		/// </summary>
		public void UpdateScreen () {
			float bannerHeight = 0;
			
			// Check for admob height, and update:
			if (bannerImage != null || admob != null) {
                
                // A real ad height wins whenever it is non-zero; otherwise the placeholder's
                // height, converted to pixels with the current scale, is used.
                if (admob.AdView != null && admob.AdView.Height != bannerHeight) {
                    bannerHeight = admob.AdView.Height;
                } 
                else if (bannerHeight == 0 && bannerImage != null)
                {
                    // Fallback to our dummy image
                    bannerHeight = bannerImage.Height * screen.Scale;
                }

				if (bannerImage != null) {
					// Moves the placeholder up by the banner height in virtual units, for example
					// -80 / 16 = -5, so it sits in the strip above the moved-down screen.
					bannerImage.Y = -bannerHeight / screen.Scale; // preparing for animation
				}
			}
			
			// A served ad replaces the placeholder, which is hidden by making it transparent
			// rather than by removing it.
			if (admob != null && admob.AdView != null && admob.AdView.Height > 0 && bannerImage != null) {
				// Remove fake banner
				bannerImage.Opacity = 0;
			}
			else if (bannerImage != null) {
				bannerImage.Opacity = 1;
			}


					
			Console.WriteLine("Ad height:{0}", bannerHeight);
			
			// Height available to the game is the full height minus the banner height in pixels.
			float aspect = (float)(width) / (height - bannerHeight);
            
			//Creating a common virtual resolution
			screen.Width = 30;
			screen.Height = 30 / aspect;
			
			
			if (positionAdmobOnTop) {
				// With an 80 px banner, the screen starts at y = 80 and the banner fills the strip
				// above it.
				screen.Y = bannerHeight;
			}
			
			// Pixels per virtual unit; 480 px across 30 units gives 16.
			screen.Scale = width / screen.Width;
			
			//Transition
			transition.X = -width * 0.025f;
			transition.Y = -height * 0.025f;
			transition.Width = width * 1.05f;
			transition.Height = height * 1.05f;
			transition.SetInputBoundsFromDimensions ();
			// The current state's views are laid out again against the new screen size.
			if (transition != null && transition.CurrentState != null) {
				transition.CurrentState.LayoutViewsToScreen();
			}
		}
		
		/***********************
		******* ACTION ********
		***********************/
		public void OpenUrl (string url) {
			// Lets the system pick an app that handles the URL, such as a browser.
			Intent intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (url));
			Game.Activity.StartActivity (intent);
		}
		
		public void SendEmail (string subject, string receiver, string message) {
			// A mailto: URI with ACTION_SENDTO limits the chooser to email apps; recipient,
			// subject and body travel as extras.
			Intent emailIntent = new Intent (Intent.ActionSendto, Android.Net.Uri.Parse ("mailto:"));
			emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { receiver });
			emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, subject);
			emailIntent.PutExtra (Intent.ExtraText, message);

			try {
				Game.Activity.StartActivity (Intent.CreateChooser (emailIntent, "Send mail..."));
			} catch (Android.Content.ActivityNotFoundException) {
				// Shown when no app can take the mail intent, instead of letting the exception
				// reach the game.
				Toast.MakeText (Game.Activity, "There are no email clients installed.", ToastLength.Short).Show();
			}
		}
		
		public enum SOLVANEXGameState {
			None,
			MainMenu,
			ModeSelection,
			PuzzleGameMenu,
			ClassicGameplay,
			TutorialGameplay,
			ProGameplay,
			NightmareGameplay,
			ShatteredGameplay,
			PuzzleGameplay,
			MoreGames,
			CreditsMenu,
			SettingsMenu,
			Loader
		}
		/// <summary>
		/// The first type test that matches decides, so a state that is an instance of more than
		/// one listed type maps to the earlier entry; unlisted types give None.
		/// </summary>
		public DOPGameState StateForGameState(GameState state) {
			if (state is ClassicGameplay) {
				return DOPGameState.ClassicGameplay;
			} else if (state is TutorialGameplay){
				return DOPGameState.TutorialGameplay;
			} else if (state is PuzzleGameplay) {
				return DOPGameState.PuzzleGameplay;
			} else if (state is NightmareGameplay) {
				return DOPGameState.NightmareGameplay;
			} else if (state is ProGameplay) {
				return DOPGameState.ProGameplay;
			} else if (state is ShatteredGameplay) {
				return DOPGameState.ShatteredGameplay;
			} else if (state is ModeSelectionMenu) {
				return DOPGameState.ModeSelection;
			} else if (state is MainMenu) {
				return DOPGameState.MainMenu;
			} else if (state is PuzzleGameMenu) {
				return DOPGameState.PuzzleGameMenu;
			} else if (state is CreditsMenu) {
				return DOPGameState.CreditsMenu;
			} else if (state is MoreGamesMenu) {
				return DOPGameState.MoreGames;
			} else if (state is SettingsMenu) {
				return DOPGameState.SettingsMenu;
			} else if (state is Loader) {
				return DOPGameState.Loader;
			} else {
				return DOPGameState.None;
			}
		}
		
		public GameState GetState(DOPGameState state) { return GetState(state, null); }
		/// <summary>
		/// Gameplay states are built with the savegame overload whenever saveFile is set, so the
		/// one-argument GetState passes null into those constructors; None, Loader and unknown
		/// values give null.
		/// </summary>
		public GameState GetState(DOPGameState state, SaveData savegame) {
			switch (state) {
				
				case DOPGameState.ClassicGameplay:
					if (saveFile != null) {
						return new ClassicGameplay(this, savegame);
					} else {
						return new ClassicGameplay(this);
					}
					
					
				case DOPGameState.TutorialGameplay:
					if (saveFile != null) {
						return new TutorialGameplay(this, savegame);
					} else {
						return new TutorialGameplay(this);
					}
					
				case DOPGameState.ProGameplay:
					if (saveFile != null) {
						return new ProGameplay(this, savegame);
					} else {
						return new ProGameplay(this);
					}
					
					
				case DOPGameState.ShatteredGameplay:
					if (saveFile != null) {
						return new ShatteredGameplay(this, savegame);
					} else {
						return new ShatteredGameplay(this);
					}
					
					
				case DOPGameState.NightmareGameplay:
					if (saveFile != null) {
						return new NightmareGameplay(this, savegame);
					} else {
						return new NightmareGameplay(this);
					}
					
					
				case DOPGameState.PuzzleGameplay:
					
					if (saveFile != null) {
						// The puzzle gameplay constructor also takes 0 as an extra argument.
						return new PuzzleGameplay(this, savegame, 0);
					} else {
						return new PuzzleGameplay(this);
					}
					
				case DOPGameState.ModeSelection:
					return new ModeSelectionMenu(this);
					
				case DOPGameState.PuzzleGameMenu:
					return new PuzzleGameMenu(this);
					
				case DOPGameState.MainMenu:
					return new MainMenu(this);
					
				case DOPGameState.MoreGames:
					return new MoreGamesMenu(this);
					
				case DOPGameState.CreditsMenu:
					return new CreditsMenu(this);
					
				case DOPGameState.SettingsMenu:
					// Settings receives the enum of whichever state is current when it is created.
					return new SettingsMenu(this, StateForGameState(transition.CurrentState));
					
				default:
					return null;
			}
		}
		
		/// <summary>
		/// Gameplay: a paused, unfinished game resumes; a paused, finished game goes to the menu
		/// through a classic HUD; otherwise it pauses. Menus: sub-menus go back one level, and the
		/// main menu or loader asks before quitting.
		/// </summary>
		private void BackButtonPressed () {
			DOPGameState state = StateForGameState(transition.CurrentState);
			
			if (transition.CurrentState is Gameplay) {
				Gameplay gameplay = (Gameplay)transition.CurrentState;
				
				
				// Pause game, unless game finished 
				if (gameplay.Paused == true && gameplay.IsFinished == false) {
					gameplay.Paused = false;
					gameplay.Hud.PauseMenu.Hide();
				} else if (gameplay.Paused == true && gameplay.IsFinished == true) {
				
					// Only a classic HUD offers the way back to the menu; with other HUDs the key
					// does nothing here.
					if (gameplay.Hud is HUDClassic) {
						HUDClassic classic = (HUDClassic)gameplay.Hud;
						classic.TransitionToMenu();
					}
					
				} else {
					// Pause gameplay and display pause menu
					PauseGameplay(false);
				}
				
			} else {
				// Settings always returns to the main menu, whichever state opened it.
				if (state == DOPGameState.MoreGames || state == DOPGameState.ModeSelection || state == DOPGameState.CreditsMenu || state == DOPGameState.SettingsMenu) {
					transition.StartTransitionToState(new MainMenu(this));
				} else if (state == DOPGameState.PuzzleGameMenu) {
					transition.StartTransitionToState(new ModeSelectionMenu(this));
				} else if (state == DOPGameState.MainMenu || state == DOPGameState.Loader) {

				    // Quit confirmation on the main menu or loader; Yes kills the app, No only
				    // dismisses the dialog.
				    AlertDialog.Builder builder = new AlertDialog.Builder(Game.Activity);
					builder.SetMessage("Are you sure that you want to quit Dream of Pixels?")
					.SetCancelable(true)
					.SetNegativeButton("No", delegate(object sender, DialogClickEventArgs e) {
						((AlertDialog)sender).Dismiss ();
					})
					.SetPositiveButton("Yes", delegate(object sender, DialogClickEventArgs e) {
						Kill();
					}).Show();
					
				}
				
				
				
			}
		}
		
		/// <summary>
		/// Interstitials show only while the full version is not unlocked, and the placement goes
		/// to both interstitial providers held by the activity.
		/// </summary>
		public static void ShowInterstitial(string placement) {
			if (ProgressTracking.DOPProgressTracker.SharedTracker.GeneralScoreForKey("UNLOCKED_FULL_VERSION") == 0) {
				TalroDorActivity.PlayhavenInstance.PublishContent (Game.Activity, placement);
				TalroDorActivity.ChartboostInstance.ShowInterstitial (placement);
			}
		}
		
		/// <summary>
		/// A message with only an OK button.
		/// </summary>
		public static void ShowAlert(string message) {
			ShowAlert(message, null, null, null, null);
		}
		
		/// <summary>
		/// Null arguments drop their part; a negative button without a delegate just dismisses, and
		/// with neither button set a single OK button is added so the dialog can always be closed.
		/// </summary>
		public static void ShowAlert(string message, string positiveButton, string negativeButton, EventHandler<DialogClickEventArgs> positiveDelegate, EventHandler<DialogClickEventArgs> negativeDelegate ) {
			
			AlertDialog.Builder builder = new AlertDialog.Builder(Game.Activity);
			if (message != null) {
				builder.SetMessage(message);
			}
			
			if (positiveButton != null) {
				builder.SetPositiveButton(positiveButton, positiveDelegate);
			}
			
			if (negativeButton != null) {
				if (negativeDelegate == null) {
					negativeDelegate = delegate(object sender, DialogClickEventArgs e) {
						((AlertDialog)sender).Dismiss ();
					};
				}
				builder.SetNegativeButton(negativeButton, negativeDelegate);
			}
			
			if (positiveButton == null && negativeButton == null) {
				builder.SetNeutralButton("OK", delegate(object sender, DialogClickEventArgs e) {
					((AlertDialog)sender).Dismiss ();
				});
			}
			
			builder.Show ();
		}
		
		/// <summary>
		/// Signature matches the Deactivated event, so it can be subscribed directly.
		/// </summary>
		public void SaveGameData(object sender, EventArgs args) {
			SaveGameData();
		}
		
		/************************
		******* SAVEGAME ********
		************************/
		public GameState GameStateFromSaveData () {
			SaveData savegame = LoadSaveGameData (true);
			if (savegame != null && savegame.GameState != DOPGameState.None) {
				return GetState(savegame.GameState, savegame);
			}
			return null;
		}
		
		/// <summary>
		/// Reads and deletes, so a second call finds no file and returns null.
		/// </summary>
		public SaveData LoadSaveGameData () {
			return LoadSaveGameData (true);
		}
		
		/// <summary>
		/// Reads the BSON save. With delete true the file is removed after a good read; a file that
		/// cannot be read is always removed and null is returned.
		/// </summary>
		public SaveData LoadSaveGameData (bool delete) {
			if (storage.FileExists (saveFile)) {
				try {
					FileStream fileStream = storage.OpenFile(saveFile, FileMode.Open);
					JsonSerializer serializer = new JsonSerializer();
					BsonReader reader = new BsonReader(fileStream);
					SaveData data = serializer.Deserialize<SaveData>(reader);
					fileStream.Close();
					
					if (delete) { DeleteSaveData(); }
					
					Console.WriteLine("Loaded savegame data.");
					return data;
				} catch (Exception) {
					DeleteSaveData();
					Console.WriteLine("Failed to load savegame data.");
				}
			} else {

				return null;
			}
			return null;
		}
		
		/// <summary>
		/// Returns at once; the save runs on a thread-pool task, so the file may not be written yet
		/// when this call returns.
		/// </summary>
		public void SaveGameData () {
			Task.Factory.StartNew(saveStateAction);
		}
		
		/// <summary>
		/// A missing file means there is nothing to do; a failed delete is only logged.
		/// </summary>
		public void DeleteSaveData () {
			
			//Delete old saves
			if (storage.FileExists (saveFile)) {
				try {
					storage.DeleteFile (saveFile);
					Console.WriteLine("Deleted old savegame data.");
				} catch (Exception e) {
					Console.WriteLine ("Failed to delete old save file."+e);
				}
				
			}
		}
		
		/// <summary>
		/// Handler for the Deactivated event; it pauses at once rather than animated.
		/// </summary>
		private void PauseGameplay (object sender, EventArgs args) {
			PauseGameplay (true);
		}
		
		/// <summary>
		/// Only an unfinished gameplay with a HUD and a pause menu is paused. With immediately true
		/// the pause menu, and the game-center HUD of a classic HUD, get opacity 1 at once;
		/// otherwise the menu is brought up through Show.
		/// </summary>
		private void PauseGameplay (bool immediately) {
			Gameplay gameplay = Gameplay.CurrentGameplay();
			if (gameplay != null && !gameplay.IsFinished && gameplay.Hud != null && gameplay.Hud.PauseMenu != null) {
				if (immediately) {
					gameplay.Pause();
					gameplay.Hud.DisplayPause(true);
					gameplay.Hud.PauseMenu.Opacity = 1f;
					if (gameplay.Hud is HUDClassic) {
						HUDClassic hudClassic = (HUDClassic)gameplay.Hud;
						if (hudClassic.GamecenterHud != null) {
							hudClassic.DisplayGameCenterHud(true);
							hudClassic.GamecenterHud.Opacity = 1f;
						}
					}
					
				} else {
					gameplay.Pause();
					gameplay.Hud.DisplayPause(true);
					gameplay.Hud.PauseMenu.Show();
				}
			}
		}
		
		/***********************
		*** PROGRESS DIALOG ****
		***********************/
		public static void ShowProgress(bool visible) {
			ShowProgress(visible, waitMessage);
		}
		
		/// <summary>
		/// Runs on the UI thread, where Android dialogs must be touched. It only creates a dialog
		/// when none exists and only hides an existing one, so a new message while one is showing
		/// is ignored.
		/// </summary>
		public static void ShowProgress(bool visible, String message) {
			Game.Activity.RunOnUiThread (
				delegate {
					if (progressDialog == null && visible) {
						progressDialog = new ProgressDialog (Game.Activity);
						progressDialog.SetMessage (message);
						progressDialog.SetProgressStyle (ProgressDialogStyle.Spinner);
						// Not cancelable, so the user cannot dismiss the spinner; only
						// ShowProgress(false) or Destroy closes it.
						progressDialog.SetCancelable (false);
						progressDialog.SetMessage (message);
						progressDialog.Show ();
						Console.WriteLine("PROGRESS: Show.");
					}
					else if (progressDialog != null && !visible) {
						progressDialog.Hide();
						// Cleared after hiding, so the next show builds a new dialog with its own
						// message.
						progressDialog = null;
						Console.WriteLine("PROGRESSS: hide...");
					} else {
						Console.WriteLine("PROGRESS: Nothing to do: {0}, {1}", visible, message);
					}
				}
			);
		}
		
		/*********************
		**** DESTRUCTION *****
		*********************/
		protected override void UnloadContent () {
			
			// Base unloading comes first, then the shared objects are released and references
			// dropped.
			base.UnloadContent ();
			
			spriteBatch = null;
			primitiveBatch = null;
			graphics = null;
			Fonts.Unload ();
			if (screen != null) {
				screen.Subviews.Clear();
			}
			screen = null;
			
			
			// Destroy references and content for the music instance.
			Sound.Music.Instance.Destroy ();
			
			// This is the manager shared with game and menu content, so the assets of all three
			// are unloaded.
			retainedContent.Unload();
			
			Console.WriteLine("UNLOADING CONTENT");
		}
		
		//Destroy everything
		public void Destroy () {
			//Ads:
			if (admob != null) {
				// The screen may already be unloaded (Exit), so the removal must not lay it out.
				admob.OnSizeChanged -= UpdateScreen;
				admob.RemoveAdAds();
			}
			admob = null;
			
			//Events
			Deactivated -= SaveGameData;
			Deactivated -= PauseGameplay;
			
			
			if (GraphicsDevice != null) {
				GraphicsDevice.DeviceResetting -= GraphicsDeviceIsResetting;
				GraphicsDevice.DeviceReset -= GraphicsDeviceReset;
			}
			Activated -= GameActivated;
			Deactivated -= GameDeactivated;
			if (progressDialog != null) {
				progressDialog.Hide();
			}
			progressDialog = null;
	
			// Marks the game as torn down, so a later device reset no longer flags lost content.
			killed = true;
			contentIsLost = false;
		
			spriteBatch = null;
			primitiveBatch = null;
			screen = null;
			bannerImage = null;
			storage = null;
			saveStateAction = null;
			graphics = null;
			transition = null;
			
			if (Components != null) {
				Components.Clear();
			}
			Console.WriteLine("DESTROY APP.");
		}
		
		public void Kill () {
			Console.WriteLine("KILL APP.");
			
			// First stop the game (It is calling Dispose on the global sprite batch)
			Exit ();
			TalroDorActivity.CurrentActivity.Finish();
		}
		
		/// <summary>
		/// Clears achievements, user scores and general scores and deletes the save, then calls
		/// UnlockModes again so the base modes come back unlocked after the reset.
		/// </summary>
		public void ResetProgress () {
			DOPProgressTracker.SharedTracker.ResetAllAchievements();
			DOPProgressTracker.SharedTracker.ResetCurrentUserScores();
			DOPProgressTracker.SharedTracker.ResetGeneralScores();
			DeleteSaveData();
			
			Sound.Music.Instance.GetDefaultVolume();
			Sound.SoundEffects.Instance.GetDefaultVolume();
			
			UnlockModes();
		}
		
		/// <summary>
		/// Stores both flags, which turns off interstitials and ads from now on, removes the
		/// current banner, and unlocks every mode.
		/// </summary>
		public void UnlockFullVersionIAP () {
			Analytics.DOATracker.SharedTracker.TrackEvent("InAppPurchaseSuccessful");
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "UNLOCKED_FULL_VERSION");
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "ADS_DISABLED");
			this.RemoveAds();
			UnlockModes();
			
			// An open mode-selection menu is replaced with a new one, created after the unlock
			// flags were stored.
			if (Transition.ActiveState is ModeSelectionMenu) {
				Transition.StartTransitionToState(new ModeSelectionMenu(this));	
			}
		}
		
		public static void UnlockAchievement (string name) {
			// Reports the named achievement with a value of 100.
			DOPProgressTracker.SharedTracker.ReportAchievement(name, 100);
		}
		
		/// <summary>
		/// Tutorial, puzzle and classic are always set to 1; the remaining modes are set only when
		/// the full version is unlocked.
		/// </summary>
		public static void UnlockModes() {
			bool unlockingEnabled = false;
			
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "TUTORIAL_STATUS");
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "PUZZLE_STATUS");
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "CLASSIC_STATUS");
			
			if (unlockingEnabled || DOPProgressTracker.SharedTracker.GeneralScoreForKey("UNLOCKED_FULL_VERSION") > 0) {
				// These keys must match the keys that the mode screens read from the tracker,
				// including the space in the shattered dream key.
				List<string> unlockKeys = new List<string>() { "CLASSIC_STATUS", "PUZZLE_STATUS", "PRO_STATUS", "NIGHTMARE_STATUS", "SHATTERED DREAM_STATUS" };
				
				foreach (string key in unlockKeys) {
					DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, key);
				}
			}
		}
		#endregion
	}
}
