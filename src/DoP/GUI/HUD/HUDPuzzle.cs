/*
 * Builds and lays out the heads-up display for a puzzle round on top of the classic HUD. It strips
 * the score and lines views, and adds a strip of the round's piece images and an undo button. In
 * the pause menu the restart entry gives way to a skip entry when a later unsolved puzzle exists.
 * The constructor subscribes to the gameplay's win and no-valid-moves events: a win hides the HUD
 * and shows the win panel through the popup stack, and a no-moves signal pulses the undo button
 * until the next undo press. Undo presses are passed on through the UndoStep event, and
 * LayoutViewsToScreen reapplies the offsets that AddPauseMenu and AddGameWin first set.
 */
using System.Collections.Generic;
using DoP.ProgressTracking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Artificial.Mirage;
using Artificial.Everywhere;
using Artificial;
using DoP.States;
using DoP.Helpers;
using DoP.GameplayElements;
using DoP.Analytics;
using DoP.Sound;

namespace DoP.GUI.HUD
{
	public class HUDPuzzle : HUDClassic
	{
		/// <summary>
		/// Backing delegate for UndoStep. It stays null until a handler subscribes, which is why
		/// the undo button's release handler checks it before invoking it with the current
		/// gameplay.
		/// </summary>
		event GameplayDelegate undoStep = null;
		public event GameplayDelegate UndoStep
		{
			add
			{
				undoStep += value;
			}
			remove
			{
				undoStep -= value;
			}
		}

		#region Attributes
		/// <summary>
		/// Gate for the undo pulse. AnimateUndo sets it to 4 and an undo press resets it to 0, and
		/// EmphasizeUndo only flips the button's scale while it is above zero.
		/// </summary>
		protected int emphasizeUndoCount = 0;

		/// <summary>
		/// Created in AddHUD and set to null in Remove. AddHUD and UndoButton copy it into locals
		/// that their lambdas capture.
		/// </summary>
		protected PuzzleSlideView puzzleSlideView = null;
		private PuzzleGameplay gameplay = null;
		#endregion

		public HUDPuzzle(Gameplay gp, string theBackgroundTextureName) : base(gp, theBackgroundTextureName)
		{
			// The cast throws InvalidCastException if the gameplay passed in is not a
			// PuzzleGameplay, so this HUD only works with puzzle rounds.
			this.gameplay = (PuzzleGameplay)gp;
			
			// A win routes to ShowGameWin, and a round with no valid moves routes to AnimateUndo
			// to draw the player's eye to the undo button.
			gameplay.GameWin += new GameplayDelegate(ShowGameWin);
			gameplay.NoValidMoves += new GameplayDelegate(AnimateUndo);
		}

		#region Hud Pieces Initialization
		/// <summary>
		/// Builds the panels in a fixed order. AddGameWin and AddPauseMenu read
		/// gameplay.CurrentPuzzleIndex, so they depend on the constructor having set gameplay.
		/// AddPauseMenu also runs after AddHUD, which creates the undo button and slide view.
		/// </summary>
		public override void Initialize()
		{
			AddBlocker();
				
			AddProgressWithTitleCancelTitle("Uploading", "To background");
			
			AddGameWin();
			
			AddHUD();
				
			AddPauseMenu();
			
			AddGameCenterHud();
			
			DisplayHUD(true);
			
			AddChallengeAFriend();
		}
		/// <summary>
		/// Adapter with the GameplayDelegate signature, so the GameWin event can call the
		/// parameterless overload.
		/// </summary>
		private void ShowGameWin(Gameplay sender)
		{
			ShowGameWin();
		}
		/// <summary>
		/// Hides the in-game HUD and may queue a one-time "want more puzzles" popup. It then hands
		/// the win panel's Show to ShowNextPopupFromStackExecuteOnEmpty as the action to run once
		/// the popup stack is empty.
		/// </summary>
		public void ShowGameWin()
		{
			Hud.Hide();
			
			// The popup is queued only when every puzzle is completed and the stored flag still
			// reads 0. For example, with 40 puzzles and 40 completed it appears on the first such
			// win. The flag is saved as 1 before the popup is added, so later wins skip it.
			if(PuzzleHelper.AllPuzzles().Count == PuzzleHelper.NumberOfCompletedPuzzles() && DOPProgressTracker.SharedTracker.GeneralScoreForKey("WANT_MORE_PUZZLES_SHOWED") == 0)
			{
				DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1,"WANT_MORE_PUZZLES_SHOWED");
				
				AddWantMorePuzzles();
			}
			
			ShowNextPopupFromStackExecuteOnEmpty(()=>{
			    GameWin.Show();
			});
		}
		/// <summary>
		/// Logs the exit, stops music and deletes save data. It then works out which page of the
		/// pack's puzzle grid holds the current puzzle, saves that page, and transitions to the
		/// pack's menu.
		/// </summary>
		public override void MenuButtonReleased()
		{
			DOATracker.SharedTracker.TrackEvent("MenuButton");
			
			if (gameplay != null)
			{
				DOATracker.SharedTracker.TrackEvent(
					"GameExit",
					new string[] 
					{
						"PlayTime", ((int)(gameplay.Time*100)).ToString(),
						"Puzzle", gameplay.CurrentPuzzleIndex.ToString()
					}
					);
			}
			else
			{
				DOATracker.SharedTracker.TrackEvent(
					"GameExit",
					new string[] 
					{
						"PlayTime", ((int)(gameplay.Time*100)).ToString(),
						"Score", gameplay.Score.ToString(),
						"Lines", gameplay.Lines.ToString(),
						"TetrominosMined", gameplay.TetrominosMined.ToString(),
						"GoldTetrominosMined", gameplay.Statistics.TotalGoldMined.ToString()
					}
					);
			}
			
			Music.Stop();
			talroDor.DeleteSaveData();
			// Finds the pack that holds the current puzzle and that pack's puzzle indexes. The
			// loop counts how many entries come before the current puzzle. If the puzzle is not in
			// the list, smallIndex ends equal to the list's count.
			int packIndex = PuzzleHelper.PackForPuzzleIndex(gameplay.CurrentPuzzleIndex);
			var indexes = PuzzleHelper.IndexesForPack(packIndex);
			int smallIndex = 0;

			foreach (var index in indexes)
			{
				if(gameplay.CurrentPuzzleIndex == index)
				{
					break;
				}
				
				smallIndex ++;
			}

			// Integer division by the puzzles per page: 24 when the aspect ratio is above 1.7,
			// otherwise 20. For example, position 22 is page 0 on a 1.78 screen (22/24) and page 1
			// on a 1.5 screen (22/20).
			var pageToShow = (GUIHelper.ScreenAspectRatio>1.7f)?smallIndex/24:smallIndex/20;
			
			// The key carries the pack index, for example "LAST_PUZZLE_VIEWPack2" for pack 2, so
			// each pack keeps its own last page.
			DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(pageToShow, "LAST_PUZZLE_VIEW"+"Pack"+packIndex);

			var gameMenu = new PuzzleGameMenu(talroDor,packIndex);
			talroDor.Transition.StartTransitionToState(gameMenu);
		}
		/// <summary>
		/// Reworks the pause menu the base class built. All offsets are multiples of paddingY from
		/// the screen middle, so each row sits 4 units below the last. With skip shown, the rows
		/// from title to share sit at -12, -6, -2, +2, +6 and +10. Without it, resume, menu, sound
		/// and share sit at -6, -2, +2 and +6, and the title keeps its base position.
		/// </summary>
		public override void AddPauseMenu()
		{
			base.AddPauseMenu();

			var middleX = rootView.Width/2;
			var middleY = rootView.Height/2;

			var paddingY = 4f;
			var buttonWidth = 13f;
			var buttonHeight = 3.7f;

			// Here only a result greater than the current index counts as a later puzzle to skip
			// to. AddGameWin uses a different test on the same call.
			var nextPuzzle = PuzzleHelper.NextUnsolvedPuzzleFromIndex(gameplay.CurrentPuzzleIndex);

			// Skip is offered only when the next unsolved puzzle comes after this one. Its slot
			// takes restart's place, and the other rows shift so each sits paddingY * 1 below the
			// one before.
			if(nextPuzzle > gameplay.CurrentPuzzleIndex)
			{
				AMLabel pauseTitle = (AMLabel)PauseMenu.ViewForKey("pauseTitle");
				pauseTitle.Y = middleY - paddingY * 3;

				DOPShineButton resumeButton = (DOPShineButton)PauseMenu.ViewForKey("resumeButton");
				resumeButton.Y = middleY - paddingY * 1.5f;

				PauseMenu.RemoveViewForKey("restartButton");

				// The virtual ButtonForNameBackgroundTexture builds this button, and its "Skip"
				// branch attaches the handler that logs and loads the next unsolved puzzle.
				DOPShineButton skipButton = ButtonForNameBackgroundTexture("Skip", true);
				skipButton.BackgroundWidth = buttonWidth;
				skipButton.BackgroundHeight = buttonHeight;
				skipButton.X = middleX;
				skipButton.Y = middleY - paddingY * 0.5f;
				PauseMenu.AddViewForKey(skipButton, "skipButton");

				DOPShineButton menuButton = (DOPShineButton)PauseMenu.ViewForKey("menuButton");
				menuButton.Y = middleY + paddingY * 0.5f;

				DOPShineButton soundButton = (DOPShineButton)PauseMenu.ViewForKey("soundButton");
				soundButton.Y = middleY + paddingY * 1.5f;

				// The share button may not exist in the base menu, so it is moved only when found.
				DOPShineButton shareButton = (DOPShineButton)PauseMenu.ViewForKey("shareButton");
				if (shareButton != null) 
				{
					shareButton.Y = middleY + paddingY * 2.5f;
				}

			}
			else
			{
				PauseMenu.RemoveViewForKey("restartButton");
				DOPShineButton resumeButton = (DOPShineButton)PauseMenu.ViewForKey("resumeButton");
				resumeButton.Y = middleY - paddingY * 1.5f;

				DOPShineButton menuButton = (DOPShineButton)PauseMenu.ViewForKey("menuButton");
				menuButton.Y = middleY - paddingY * 0.5f;

				DOPShineButton soundButton = (DOPShineButton)PauseMenu.ViewForKey("soundButton");
				soundButton.Y = middleY + paddingY * 0.5f;

				DOPShineButton shareButton = (DOPShineButton)PauseMenu.ViewForKey("shareButton");
				if (shareButton != null) 
				{
					shareButton.Y = middleY + paddingY * 1.5f;
				}
			}
		}
		/// <summary>
		/// Starts from the base HUD and removes its score, lines and next-piece views. It then adds
		/// the slide view with one image per puzzle piece, hooks piece changes and touches to the
		/// slide view, and adds the undo button.
		/// </summary>
		public override void AddHUD()
		{
			base.AddHUD();
			
			Hud.SetInputBoundsFromDimensions();
			Hud.TouchPassthrough = true;
			
			Hud.RemoveViewForKey("nextTetromino");
			Hud.RemoveViewForKey("score");
			Hud.RemoveViewForKey("lines");
			
			puzzleSlideView = new PuzzleSlideView(this.Game);
			// The fixed DrawOrder of 5 controls where the strip draws relative to its sibling
			// views.
			puzzleSlideView.DrawOrder = 5;
			Hud.AddViewForKey (puzzleSlideView, "puzzleSlideView");
			puzzleSlideView.X = 0.3f;
			puzzleSlideView.Y = -0.7f;
			puzzleSlideView.Width = 6.7f;
			puzzleSlideView.Height =  6f;
			
			puzzleSlideView.InputBounds = new RectangleF(0,0,21,7);
			puzzleSlideView.TouchPassthrough = true;

			// Local copy for the touch lambda. The handler keeps this reference even after Remove
			// sets the field to null.
			var slideView = puzzleSlideView;
			var shapesList = gameplay.PuzzlePieces;
			// Images are added from the last piece to the first, so the strip's child order is the
			// reverse of PuzzlePieces.
			for (int i = shapesList.Count - 1; i >= 0; i--)
			{
				var shape = shapesList[i];
				
				// The shape enum is cast to int and used as an index into TetrominoSpriteNames, so
				// that array's order must match the enum's values.
				var imageName = TetrominoSpriteNames[(int)shape.Shape];
				var image = GameSprites.ImageFromSprite(imageName);
				// Height is the source height times 0.04 times hdFactor, so a 100-pixel sprite
				// with hdFactor 1 becomes 4 units tall. Width then follows the aspect ratio, and
				// the origin is centred.
				image.Height = image.SourceHeight * 0.04f * hdFactor;
				image.SetWidthFromAspectRatio();
				image.SetOriginByPercentageWidthHeight(0.5f,0.5f);
				puzzleSlideView.AddView(image);
			}
			
			// Once AllPiecesMined is set, the strip jumps straight to the new piece with
			// SetCurrentPieceImmediate. Otherwise it uses SetCurrentPiece.
			gameplay.PieceChanged +=
				(PuzzleGameplay sender, int currentPiece) => 
				{
				if(gameplay.AllPiecesMined)
				{
					puzzleSlideView.SetCurrentPieceImmediate(currentPiece);
				}
				else 
				{
					puzzleSlideView.SetCurrentPiece(currentPiece);
				}
			};
			
			// Any touch that starts on the HUD snaps the strip back to the current piece.
			Hud.TouchStart += (object sender, TouchLocation touch) => 
			{
				slideView.ResetToCurrentTetromino();
			};
			
			Hud.RemoveViewForKey("nextTetrominoBottom");
			
			// UndoButton captures puzzleSlideView when it builds the button. The button must
			// therefore be created after the slide view above, or its handler would hold null.
			DOPShineButton undoButton = ButtonForName("Undo");
			Hud.AddViewForKey(undoButton, "undoButton");
			// X is 23 on small devices and 24 otherwise.
			undoButton.X = GUIHelper.IsDeviceSmall? 23:24;
			undoButton.Y = 2.2f;
		}
		/// <summary>
		/// Builds the win panel centred on screen and scaled by deviceScale. Below the title it
		/// stacks the puzzle number, the puzzle name, then Next (if any), Restart, Menu and Share,
		/// 3 units apart. The background height grows with each button row.
		/// </summary>
		public void AddGameWin()
		{
			var gameWinContainer = new AMContainer(this.Game);
			GameWin = gameWinContainer;
			gameWinContainer.SetInputBoundsFromDimensions();
			gameWinContainer.X = talroDor.Screen.Width/2;
			gameWinContainer.Y = talroDor.Screen.Height/2;
			gameWinContainer.SetOriginByPercentageOfWidthHeight(0.5f,0.5f);
			gameWinContainer.Scale = deviceScale;
			
			// Reset to 13 below, then 3 is added per button. With Next, four rows give 25 and a
			// background height of 26. Without Next, three rows give 22 and a height of 23.
			float containerHeight = 0;
			
			var middleY = rootView.Height/2;
			AMImage background = ImageLoader.ImageByName("menu_end_bcg");
			background.DrawOrder = -1;
			gameWinContainer.AddViewForKey(background, "gameOverBackground");
			background.Width = 19;
			background.SetHeightFromAspectRatio();
			background.Y = middleY-12;
			background.AlignHorizontally(HorizontalAlign.Center);
			// On show, the panel starts at opacity 0 and fades to 1. On hide, it fades to 0, and
			// DisplayWinGame(false) runs only in the fade's completion callback, so the panel
			// stays drawn while fading out. Game Center's HUD is shown and hidden alongside the
			// panel.
			gameWinContainer.VisibilityHandler = (bool visibility) => {
				if (visibility) 
				{
					DisplayWinGame(true);
					gameWinContainer.Opacity = 0;
					GamecenterHud.Show();
				} 
				else 
				{
					GamecenterHud.Hide();
				}
				gameWinContainer.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility?1:0, HUDBasic.popupFadeInDuration, TransitionCurve.EaseInOutSine, (bool completed) => 
				{
					if(!visibility)
					{
						DisplayWinGame(false);
					}
				});
			};
			
			containerHeight = 13;
			AMLabel title = GetTitle("Puzzle complete");
			gameWinContainer.AddViewForKey(title, "title");
			title.AlignHorizontally(HorizontalAlign.Center);
			title.Y = middleY - 17;
			
			// The label is one-based: index 0 shows "Puzzle 1".
			AMLabel puzzleLabel = LabelWithTitle("Puzzle "+(gameplay.CurrentPuzzleIndex+1));
			puzzleLabel.FontSize = 4f;
			gameWinContainer.AddViewForKey(puzzleLabel, "currentPuzzle");
			puzzleLabel.AlignHorizontally(HorizontalAlign.Center);
			puzzleLabel.Y = middleY - 7f;
			
			// Concatenating with "" yields an empty string rather than null if the name lookup
			// returns null.
			AMLabel puzzleNameLabel = LabelWithTitle(""+PuzzleHelper.NameForPuzzleIndex(gameplay.CurrentPuzzleIndex));
			puzzleNameLabel.Color = Color.Black;
			puzzleNameLabel.FontSize = 2.5f;
			gameWinContainer.AddViewForKey(puzzleNameLabel, "currentPuzzleName");
			puzzleNameLabel.AlignHorizontally(HorizontalAlign.Center);
			puzzleNameLabel.Y = puzzleLabel.Y+2.5f;

			// The name label sits 2.5 below the number label at middleY-7, so the first button
			// lands at middleY-1. With Next present, the rows fall at -1, +2, +5 and +8.
			float topButton = puzzleNameLabel.Y + 3.5f;
			var buttonPaddingY = 3f;
			
			var nextPuzzle = PuzzleHelper.NextUnsolvedPuzzleFromIndex(gameplay.CurrentPuzzleIndex);
			
			// Next is offered when the result is 0 or more, or exactly -2. Any other negative
			// result leaves it out, and Restart moves up to the first row.
			if(nextPuzzle >= 0 || nextPuzzle == -2)
			{
				DOPShineButton toNextButton = ButtonForName("Next");
				gameWinContainer.AddViewForKey(toNextButton, "nextButton");
				toNextButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
				toNextButton.Y = topButton;
				topButton += buttonPaddingY;
				
				containerHeight += buttonPaddingY;
			}
			
			
			DOPShineButton toRestartButton = ButtonForName("Restart");
			gameWinContainer.AddViewForKey(toRestartButton, "restartButton");
			toRestartButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			toRestartButton.Y = topButton;
			topButton += buttonPaddingY;
			
			containerHeight += buttonPaddingY;
			
			
			DOPShineButton menuButton = ButtonForName("Menu");
			gameWinContainer.AddViewForKey(menuButton, "menuButton");
			menuButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
			menuButton.Y = topButton;
			topButton += buttonPaddingY;
			
			containerHeight += buttonPaddingY;

            DOPShineButton shareButton = ButtonForName("Share");
            gameWinContainer.AddViewForKey(shareButton, "shareButton");
            shareButton.AlignHorizontally(HorizontalAlign.Center);
            shareButton.Y = topButton;
            topButton += buttonPaddingY;

            containerHeight += buttonPaddingY;

			background.Height = (containerHeight)+1;
		}
		/// <summary>
		/// Reuses the base game-over panel, retitles it, and drops the tweet button and the final
		/// score and lines labels.
		/// </summary>
		public override void AddGameOver()
		{
			base.AddGameOver();
			
			AMLabel title = (AMLabel)GameOver.ViewForKey("title");
			title.Text = "Puzzle broken";
			
			GameOver.RemoveViewForKey("tweetButton");
			GameOver.RemoveViewForKey("finalLines");
			GameOver.RemoveViewForKey("finalScore");
		}
		
		/// <summary>
		/// An "Undo" request never reaches the base builder. Other names are built by the base, and
		/// "Next" and "Skip" then get extra release handlers. solvanex and gp are taken from the
		/// fields when the button is created, so the handlers use those values rather than the
		/// fields at press time.
		/// </summary>
		public override DOPShineButton ButtonForNameBackgroundTexture(
			string name, 
			bool background)
		{
			TalroDor solvanex = talroDor;
			PuzzleGameplay gp = gameplay;

			if(name == "Undo")
			{
				return UndoButton();
			}
			
			DOPShineButton button = base.ButtonForNameBackgroundTexture(name,background);
			
			if(name == "Next")
			{
				// The next unsolved index is looked up when the button is pressed, logged, and
				// used to start a fresh PuzzleGameplay through the game's transition.
				button.TouchReleased += (object Event)=>{
					var indexToLoad = PuzzleHelper.NextUnsolvedPuzzleFromIndex(gp.CurrentPuzzleIndex);
					DOATracker.SharedTracker.TrackEvent("NextPuzzleButton",new string[]{"NextPuzzle", indexToLoad.ToString()});
					var newGp = new PuzzleGameplay(solvanex, indexToLoad);
					solvanex.Transition.StartTransitionToState(newGp);
				};
			}
			else if(name == "Skip")
			{
				// Logs the skipped puzzle and the exit with play time in hundredths. It then
				// starts the next unsolved puzzle after gp's index, the same way Next does.
				button.TouchReleased += (sender)=>{
					DOATracker.SharedTracker.TrackEvent("SkipPuzzleButton",new string[]{"SkippedPuzzle", gameplay.CurrentPuzzleIndex.ToString()});
					
					if (gameplay != null)
					{
						DOATracker.SharedTracker.TrackEvent(
							"GameExit",
							new string[] 
							{
								"PlayTime", ((int)(gameplay.Time*100)).ToString(),
								"Puzzle", gameplay.CurrentPuzzleIndex.ToString()
							}
							);
					}
					else
					{
						DOATracker.SharedTracker.TrackEvent(
							"GameExit",
							new string[] 
							{
								"PlayTime", ((int)(gameplay.Time*100)).ToString(),
								"Score", gameplay.Score.ToString(),
								"Lines", gameplay.Lines.ToString(),
								"TetrominosMined", gameplay.TetrominosMined.ToString(),
								"GoldTetrominosMined", gameplay.Statistics.TotalGoldMined.ToString()
							}
							);
					}
					
					var indexToLoad = PuzzleHelper.NextUnsolvedPuzzleFromIndex(gp.CurrentPuzzleIndex);
					var newGp = new PuzzleGameplay(solvanex, indexToLoad);
					solvanex.Transition.StartTransitionToState(newGp);
				};
			}
			else if(name == "Ask for Help")
			{
				var puzzleName = PuzzleHelper.NameForPuzzleIndex(gameplay.CurrentPuzzleIndex);
				var message = string.Format("Help! I need help with the \"{0}\" puzzle in Dream of Pixels!", puzzleName);
				button.TouchReleased += (object Event)=>{
				};
			}
			
			return button;
		}
		
		/// <summary>
		/// Builds the undo button from two 3-unit-wide centred images. A release raises UndoStep,
		/// stops any pulsing by zeroing the count, restores scale 1.0, and snaps the slide view
		/// back to the current piece.
		/// </summary>
		private DOPShineButton UndoButton()
		{
			var slideView = puzzleSlideView;
		
			var buttonImage = HudSprites.ImageFromSprite("puzzle_undo.png");
			var buttonImageT = HudSprites.ImageFromSprite("puzzle_undo_t.png");
			
			buttonImageT.Width = buttonImage.Width = 3f;
			
			buttonImage.SetHeightFromAspectRatio();
			buttonImageT.SetHeightFromAspectRatio();
			
			buttonImage.SetOriginByPercentageWidthHeight(0.5f,0.5f);
			buttonImageT.SetOriginByPercentageWidthHeight(0.5f,0.5f);

			var undoButton = new DOPShineButton(this.Game, buttonImage, buttonImageT, buttonShineTime);
			
			undoButton.TouchReleased += (object Event) => {
				if(undoStep != null)
				{
					undoStep(gameplay);
				}
				
				emphasizeUndoCount = 0;
				undoButton.Scale = 1.0f;
				
				slideView.ResetToCurrentTetromino();
			};
			
			// Scale animations on this button last 1.0. When one ends, EmphasizeUndo flips the
			// scale again, producing the pulse between 1.0 and 1.5.
			undoButton.ScaleAnimation.DefaultDuration = 1.0f;
			undoButton.ScaleAnimation.AnimationEnded += EmphasizeUndo;
			
			
			float scaleFactor = 1.3f;
			// The touch area is 1.3 times the image and centred on its origin. For the 3-wide
			// image, it spans x from -1.95 with a width of 3.9.
			undoButton.InputBounds = new RectangleF(-buttonImage.Width*0.5f*scaleFactor,-buttonImage.Height*0.5f*scaleFactor,buttonImage.Width*scaleFactor,buttonImage.Height*scaleFactor);
			
			return undoButton;
		}
		
		/// <summary>
		/// Builds a full-screen popup sized to the root view. It holds a title, three text labels,
		/// a row of three social buttons and a Continue button, with the same fade behaviour as the
		/// win panel. It is pushed onto the popup stack rather than shown directly, so
		/// ShowGameWin's stack handling decides when it appears.
		/// </summary>
		private void AddWantMorePuzzles()
		{
			AMContainer rewardContainer = new AMContainer(this.Game);
			
			rewardContainer.Width = rootView.Width;
			rewardContainer.Height = rootView.Height;
			
			float middleY = rootView.Height/2;
			
			AMImage background = ImageLoader.ImageByName("menu_end_bcg");
			rewardContainer.AddViewForKey(background, "gameOverBackground");
			background.Height = 29;
			background.SetWidthFromAspectRatio();
			background.Y = middleY-12;
			background.AlignHorizontally(HorizontalAlign.Center);
			
			AMLabel title = GetTitle("End of galaxy");
			rewardContainer.AddViewForKey(title, "title");
			title.AlignHorizontally(HorizontalAlign.Center);
			// With the background 29 tall, the title sits at middleY-16.5: half the height plus 2
			// above the middle.
			title.Y = middleY - (background.Height/2+2);
			
			AMLabel wantMoreLabel = LabelWithTitle("Want more");
			wantMoreLabel.Font = Other.Fonts.DominicanWhiteCaps();
			wantMoreLabel.FontSize = 3;
			rewardContainer.AddViewForKey(wantMoreLabel, "wantMore");
			wantMoreLabel.AlignHorizontally(HorizontalAlign.Center);
			wantMoreLabel.Y = middleY - 5;
			
			// Built from wantMoreLabel and then given its own text and size.
			AMLabel puzzleLabel = AMLabel.LabelWithLabel(wantMoreLabel);
			puzzleLabel.Text = "PUZZLES?";
			puzzleLabel.FontSize = 3.2f;
			rewardContainer.AddViewForKey(puzzleLabel, "puzzles");
			puzzleLabel.AlignHorizontally(HorizontalAlign.Center);
			puzzleLabel.Y = middleY - 2;
			
			AMLabel suggestionLabel = AMLabel.LabelWithLabel(wantMoreLabel);
			suggestionLabel.Text = "Tell us about it";
			suggestionLabel.FontSize = 2;
			rewardContainer.AddViewForKey(suggestionLabel, "tellus");
			suggestionLabel.AlignHorizontally(HorizontalAlign.Center);
			suggestionLabel.Y = middleY + 3.5f;
			
			DOPShineButton twitterButton = talroDor.SocialButton("twitter", "Hey, @lannoto, I want more Dream of Pixels puzzles!");
			rewardContainer.AddViewForKey(twitterButton, "twitterButton");
			twitterButton.AlignHorizontally(HorizontalAlign.Center);
			twitterButton.Y = middleY + 8;
			// The three social buttons share one row at middleY+8. After horizontal centring they
			// are offset 4.2 left, centred, and 4.2 right.
			twitterButton.X -= 4.2f;
			
			DOPShineButton facebookButton = talroDor.SocialButton("facebook", "Hey, lannoto, I want more Dream of Pixels puzzles! http://lannoto.example/TalroDor/");
			rewardContainer.AddViewForKey(facebookButton, "facebookButton");
			facebookButton.AlignHorizontally(HorizontalAlign.Center);
			facebookButton.Y = middleY + 8;
			
			DOPShineButton mailButton = talroDor.SocialButton("newsletter", "Hey! I want to get notified when you add more puzzles!");
			rewardContainer.AddViewForKey(mailButton, "mailButton");
			mailButton.AlignHorizontally(HorizontalAlign.Center);
			mailButton.Y = middleY + 8;
			mailButton.X += 4.2f;
			
			DOPShineButton continueButton = ButtonForName("Continue");
			rewardContainer.AddViewForKey(continueButton, "continueButton");
			continueButton.AlignHorizontally(HorizontalAlign.Center);
			continueButton.Y = middleY + 13;

			rewardContainer.VisibilityHandler = (bool visibility) => {
				if (visibility) 
				{
					DisplayInformation(true);
					rewardContainer.Opacity = 0;
				}
				
				rewardContainer.OpacityAnimation.AnimateToDurationTransitionCompletion(visibility?1:0, HUDBasic.popupFadeInDuration, TransitionCurve.EaseInOutSine, (bool completed) => 
				{
					if(!visibility)
					{
						DisplayInformation(false);
					}
				});
			};
			
			this.PushPopup(rewardContainer);
		}
		
		/// <summary>
		/// Runs each time a scale animation ends. It does nothing once the count is 0 or below;
		/// otherwise it flips the undo button between 1.0 and 1.5. Both values are assigned
		/// exactly, so the equality test matches them.
		/// </summary>
		private void EmphasizeUndo(AnimatableFloat sender)
		{
			if (emphasizeUndoCount <= 0)
				return;
			
			var undoButton = (DOPShineButton)Hud.ViewForKey("undoButton");
			if (undoButton.Scale == 1.0f) 
			{
				undoButton.Scale = 1.5f;
			} 
			else 
			{
				undoButton.Scale = 1.0f;
			}
		}
		
		private void AnimateUndo(Gameplay sender)
		{
			AnimateUndo();
		}
		
		/// <summary>
		/// Arms the pulse by setting the count to 4. The first flip is made here only when no scale
		/// animation is running. If one is running, its end calls EmphasizeUndo, which continues
		/// the pulse.
		/// </summary>
		private void AnimateUndo()
		{
			emphasizeUndoCount = 4;
			
			var undoButton = (DOPShineButton)Hud.ViewForKey("undoButton");
			if (!undoButton.ScaleAnimation.Animating) 
			{
				if (undoButton.Scale == 1.5f) 
				{
					undoButton.Scale = 1.0f;
				} 
				else 
				{
					undoButton.Scale = 1.5f;
				}
			}
		}

		/// <summary>
		/// Reapplies the pause-menu and win-panel positions after the base layout, using the same
		/// offsets as AddPauseMenu and AddGameWin. Views are looked up by key and null-checked, so
		/// rows that were never added are skipped. The skip button is only moved here, not created.
		/// </summary>
		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen ();
			
			if(PauseMenu != null)
			{
				var middleX = rootView.Width/2;
				var middleY = rootView.Height/2;
			
				var paddingY = 4f;
			
				var nextPuzzle = PuzzleHelper.NextUnsolvedPuzzleFromIndex(gameplay.CurrentPuzzleIndex);
			
				if(nextPuzzle > gameplay.CurrentPuzzleIndex)
				{
					AMLabel pauseTitle = (AMLabel)PauseMenu.ViewForKey("pauseTitle");
					pauseTitle.Y = middleY - paddingY * 3;
					
					DOPShineButton resumeButton = (DOPShineButton)PauseMenu.ViewForKey("resumeButton");
					resumeButton.Y = middleY - paddingY * 1.5f;

					DOPShineButton skipButton = (DOPShineButton)PauseMenu.ViewForKey("skipButton");
					if (skipButton != null) 
					{
						skipButton.X = middleX;
						skipButton.Y = middleY - paddingY * 0.5f;
					}

					DOPShineButton menuButton = (DOPShineButton)PauseMenu.ViewForKey("menuButton");
					if (menuButton != null) 
					{
						menuButton.Y = middleY + paddingY * 0.5f;
					}

					DOPShineButton soundButton = (DOPShineButton)PauseMenu.ViewForKey("soundButton");
					if (soundButton != null) 
					{
						soundButton.Y = middleY + paddingY * 1.5f;
					}

					DOPShineButton shareButton = (DOPShineButton)PauseMenu.ViewForKey("shareButton");
					if (shareButton != null) 
					{
						shareButton.Y = middleY + paddingY * 2.5f;
					}
				}
				else
				{
					DOPShineButton resumeButton = (DOPShineButton)PauseMenu.ViewForKey("resumeButton");
					if (resumeButton != null) 
					{
						resumeButton.Y = middleY - paddingY * 1.5f;
					}

					DOPShineButton menuButton = (DOPShineButton)PauseMenu.ViewForKey("menuButton");
					if (menuButton != null) 
					{
						menuButton.Y = middleY - paddingY * 0.5f;
					}

					DOPShineButton soundButton = (DOPShineButton)PauseMenu.ViewForKey("soundButton");
					if (soundButton != null) 
					{
						soundButton.Y = middleY + paddingY * 0.5f;
					}

					DOPShineButton shareButton = (DOPShineButton)PauseMenu.ViewForKey("shareButton");
					if (shareButton != null) 
					{
						shareButton.Y = middleY + paddingY * 1.5f;
					}
				}
			}
			
			
			// The win container is also resized to the full root view here. containerHeight counts
			// only the button rows that exist, so the background matches the buttons actually
			// present.
			if(GameWin != null)
			{
				var gameWinContainer = GameWin;
				
				gameWinContainer.Width = rootView.Width;
				gameWinContainer.Height = rootView.Height;
				gameWinContainer.SetInputBoundsFromDimensions();
				gameWinContainer.X = talroDor.Screen.Width/2;
				gameWinContainer.Y = talroDor.Screen.Height/2;
				
				gameWinContainer.SetOriginByPercentageOfWidthHeight(0.5f,0.5f);
				
				float containerHeight = 0;
				
				var middleY = rootView.Height/2;
				var background = (AMImage)gameWinContainer.ViewForKey("gameOverBackground");
				background.Y = middleY-12;
				background.AlignHorizontally(HorizontalAlign.Center);
				
				containerHeight = 13;
				var title = (AMLabel)gameWinContainer.ViewForKey("title");
				title.AlignHorizontally(HorizontalAlign.Center);
				title.Y = middleY - 17;
				
				var puzzleLabel = (AMLabel)gameWinContainer.ViewForKey("currentPuzzle");
				puzzleLabel.FontSize = 4f;
				puzzleLabel.AlignHorizontally(HorizontalAlign.Center);
				puzzleLabel.Y = middleY - 7f;
				
				var puzzleNameLabel = (AMLabel)gameWinContainer.ViewForKey("currentPuzzleName");
				puzzleNameLabel.Color = Color.Black;
				puzzleNameLabel.FontSize = 2.5f;
				puzzleNameLabel.AlignHorizontally(HorizontalAlign.Center);
				puzzleNameLabel.Y = puzzleLabel.Y+2.5f;

				float topButton = puzzleNameLabel.Y + 3.5f;
				var buttonPaddingY = 3f;
				
				var toNextButton = (DOPShineButton)gameWinContainer.ViewForKey("nextButton");
				if (toNextButton != null) 
				{
					toNextButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
					toNextButton.Y = topButton;
					topButton += buttonPaddingY;
					
					containerHeight += buttonPaddingY;
				}
				
				var toRestartButton = (DOPShineButton)gameWinContainer.ViewForKey("restartButton");
				if (toRestartButton != null) 
				{
					toRestartButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
					toRestartButton.Y = topButton;
					topButton += buttonPaddingY;
					
					containerHeight += buttonPaddingY;
				}

				var menuButton = (DOPShineButton)gameWinContainer.ViewForKey("menuButton");
				if (menuButton != null) 
				{
					menuButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
					menuButton.Y = topButton;
					topButton += buttonPaddingY;
					
					containerHeight += buttonPaddingY;
				}

	            var shareButton = (DOPShineButton)gameWinContainer.ViewForKey("shareButton");
				if (shareButton != null) 
				{
	                shareButton.AlignHorizontally(HorizontalAlign.Center);
	                shareButton.Y = topButton;
	                topButton += buttonPaddingY;

	                containerHeight += buttonPaddingY;
				}

				background.Height = (containerHeight)+1;

				// The optional leaderboards and achievements buttons are pinned to the bottom-left
				// and bottom-right corners, then nudged inward by 3 and upward by 2.5 and 3.7.
				var leaderboardsButton = (DOPShineButton)gameWinContainer.ViewForKey("leaderboardsButton");
				if (leaderboardsButton != null) 
				{
					leaderboardsButton.AlignHorizontallyVertically(HorizontalAlign.Left, VerticalAlign.Bottom);
					leaderboardsButton.X += 3;
					leaderboardsButton.Y -= 2.5f;
				}
				
				var achievementsButton = (DOPShineButton)gameWinContainer.ViewForKey("achivementsButton");
				if (achievementsButton != null) 
				{
					achievementsButton.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
					achievementsButton.X -= 3;
					achievementsButton.Y -= 3.7f;
				}
			}
		}
		
		public override void Remove ()
		{
			// Lambdas that captured the slide view in locals still hold it after this field is set
			// to null.
			puzzleSlideView = null;

			base.Remove ();
		}
		#endregion
	}
}
