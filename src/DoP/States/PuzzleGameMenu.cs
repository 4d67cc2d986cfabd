/*
 * Builds a paged menu of puzzle icons for one pack. The constructor stores the pack index and the
 * pack's ordered list of global puzzle indexes. Initialize fills a horizontal slide view with one
 * grid page per batch of icons, then adds a closing request page, restores the page saved for this
 * pack and adds one indicator dot per page. Unlocked puzzles get a DOPPuzzleIcon and a release
 * handler that opens that puzzle; locked ones get a lock image. The icons are kept in puzzleIcons
 * so a graphics device reset can reload them. TransitionOutWillComplete drops those references and
 * removes the reset handler that Initialize added.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Artificial.Mirage;
using Artificial.Everywhere;
using Artificial;
using DoP.Sound;
using DoP.Analytics;
using DoP.Helpers;
using DoP.Other;
using DoP.Render;
using DoP.GUI;
using DoP.ProgressTracking;

namespace DoP.States
{
    /// <summary>
    /// Paged grid of puzzle icons for one pack, followed by a closing page that asks players to
    /// request more puzzles.
    /// </summary>
    public class PuzzleGameMenu : Menu
    {
        /// <summary>
        /// Part of the per-pack key under which the last viewed page is saved and read back.
        /// </summary>
        protected int packIndex;
        protected List<int> puzzleIndexes;
        /// <summary>
        /// One switch per slide page, in page order, so a switch's position equals the page index
        /// it marks.
        /// </summary>
        protected List<AMSwitch> viewIndicators;
        protected DoP.Other.SpriteLoader menuSprites;
        /// <summary>
        /// Holds only icons of unlocked puzzles, because locked cells never create a DOPPuzzleIcon.
        /// </summary>
        protected List<DOPPuzzleIcon> puzzleIcons;
        protected AMSlideView slideView;
        protected AMView progressView;

        /// <summary>
        /// Without a pack index the menu shows pack 0.
        /// </summary>
        public PuzzleGameMenu(Game theGame) : this(theGame, 0)
        {
        }

        public PuzzleGameMenu(Game theGame, int thePackIndex) : base(theGame)
        {
            packIndex = thePackIndex;
            // Indexes are global puzzle indexes; this list sets the order and the number of icons.
            puzzleIndexes = PuzzleHelper.IndexesForPack(packIndex);
        }

        public override void Initialize()
        {
            TalroDor.ShowInterstitial("puzzlemenu");
            talroDor.SaveGameData();

            // Recreated on every Initialize, so icons from an earlier build of this menu are not
            // reloaded on a device reset.
            puzzleIcons = new List<DOPPuzzleIcon>();
            // Must run before statuses are read, so every pack has playable puzzles even with no
            // progress.
            PuzzleHelper.UnlockFirst3PuzzlesForEachPack();
            // DEBUG
            bool shouldDrawNumbersOnIcon = false;

            Music.PlayForModeGameState(MusicMode.Menu, null);

            DOATracker.SharedTracker.EnterState("PuzzleMenu");
            LoadContentWithStarsBackground();

            AddBackButtonAndTitle("");

            // This is a static on Menu, so the shorter shine time also applies to menus created
            // afterwards, not only to the buttons built here.
            Menu.buttonShineTime = 0.05f;

            menuSprites = new DoP.Other.SpriteLoader(Game, talroDor.MenuContent, "ModeSelection");

            List<string> puzzleFiles = PuzzleHelper.AllPuzzles();

            // Sizes are in screen units. Each cell is the diameter plus padding on both sides: 6 +
            // 2 × 0.2 = 6.4 wide. On screens with ratio 1.5 or less the vertical padding is
            // negative, so a cell is 6 − 0.2 = 5.8 tall and the rows sit closer together.
            float puzzleImageDiameter = 6.0f;
            float puzzleImagePadding = 0.2f;
            float puzzleImagePaddingY = DoP.Helpers.GUIHelper.ScreenAspectRatio > 1.5f ? 0.2f : -0.1f;
            int iconsPerRow = 4;
            const int IPHONE5ICONSPERCOL = 6;
            const int IPADICONSPERCOL = 5;
            // Wide screens, ratio 1.774 or more, fit 6 rows, others 5; with 4 columns a page holds
            // 24 or 20 icons.
            int iconsPerCol = DoP.Helpers.GUIHelper.ScreenAspectRatio >= 1.774f ? IPHONE5ICONSPERCOL : IPADICONSPERCOL;

            // The slide view fills the whole screen, and each page added to it becomes one
            // horizontal step.
            slideView = new AMSlideView(Game, ScrollDirection.Horizontal);
            AddSubviewToScreen(slideView);
            slideView.SetWidthHeightFromParent(1, 1);
            slideView.SetInputBoundsFromDimensions();
            slideView.DefaultAnimationTime = 0.4f;

            AMLabel puzzleIndexLabel = new AMLabel(Game);
            puzzleIndexLabel.Font = Fonts.DominicanWhiteCaps();
            puzzleIndexLabel.FontSize = 3;
            puzzleIndexLabel.VerticalAlign = VerticalAlign.Middle;
            puzzleIndexLabel.HorizontalAlign = HorizontalAlign.Center;

            // Counts down as pages are filled; an empty pack builds no puzzle pages and leaves
            // only the request page.
            int totalPuzzlesCount = puzzleIndexes.Count;            

            int iconsOnPage;

            // Each pass builds one page. With 50 puzzles and 20 per page the pages hold 20, 20 and
            // 10.
            while (totalPuzzlesCount > 0)
            {
                // Position in the pack list of this page's first icon.
                int cellStartIndex = puzzleIndexes.Count - totalPuzzlesCount;

                if (iconsPerCol * iconsPerRow  > totalPuzzlesCount)
                {
                    iconsOnPage = totalPuzzlesCount;
                }
                else
                {
                    iconsOnPage = iconsPerCol * iconsPerRow;
                }

                totalPuzzlesCount -= iconsOnPage;

                AMBoundingView boundingView = new AMBoundingView(Game, new RectangleF(0, 0, talroDor.Screen.Width, talroDor.Screen.Height));
                boundingView.AllowInput = false;
                AMGridLayout iconLayout = new AMGridLayout(Game, iconsPerCol, iconsPerRow);
                // Sized to exactly fit the cells. With 4 columns, width = 4 × 6 + 4 × 0.4 = 25.6.
                // Height with 5 rows and padding 0.2 is 5 × 6 + 5 × 0.4 = 32; with padding −0.1 it
                // is 30 − 1 = 29.
                iconLayout.Width = iconsPerRow * puzzleImageDiameter + iconsPerRow * 2 * puzzleImagePadding;
                iconLayout.Height = iconsPerCol * puzzleImageDiameter + iconsPerCol * 2 * puzzleImagePaddingY;
                iconLayout.AllowInput = false;

                // The loop variable is a position in the pack list, not a puzzle number; the
                // global index is looked up from it on the next line.
                for (int puzzleIndex = cellStartIndex; puzzleIndex < cellStartIndex + iconsOnPage; puzzleIndex++)
                {
                    int puzzleGlobalIndex = puzzleIndexes[puzzleIndex];
                    int puzzleStatus = PuzzleHelper.PuzzleStatusForIndex(puzzleGlobalIndex);

                    AMView puzzleImageWrapper = new AMView(Game);
                    // The wrapper has the same size as one layout cell, so the grid divides evenly
                    // into wrappers.
                    puzzleImageWrapper.Width = puzzleImageDiameter + 2 * puzzleImagePadding;
                    puzzleImageWrapper.Height = puzzleImageDiameter + 2 * puzzleImagePaddingY;
                    puzzleImageWrapper.AllowInput = false;

                    AMImage puzzleImage;

                    AMImage puzzleImageHighlight;
                    // Status 0 is locked; any positive status is playable, and 2 gets the light
                    // tint.
                    if (puzzleStatus > 0)
                    {
                        puzzleImage = menuSprites.ImageFromSpriteWidthOriginPercentage("puzzle_solved.png", puzzleImageDiameter, new Vector2(0.5f, 0.5f));
                        puzzleImageHighlight = menuSprites.ImageFromSpriteWidthOriginPercentage("menu_blank_rec_shine.png", puzzleImageDiameter, new Vector2(0.5f, 0.5f));
                    }
                    else
                    {
                        puzzleImage = menuSprites.ImageFromSpriteWidthOriginPercentage("puzzle_locked.png", puzzleImageDiameter, new Vector2(0.5f, 0.5f));
                        puzzleImageHighlight = null;
                    }
                    // Input is off on the image layers so that touches are handled by the shine
                    // button that wraps them.
                    puzzleImage.AllowInput = false;

                    DOPShineButton shineButton = new DOPShineButton(Game, puzzleImage, puzzleImageHighlight, buttonShineTime);
                    SoundEffects.DisableButtonSoundFor(shineButton);
                    // The button passes touches through so a swipe that starts on an icon still
                    // pages the slide view.
                    shineButton.TouchPassthrough = true;
                    if (puzzleImageHighlight != null)
                    {
                        puzzleImageHighlight.AllowInput = false;
                        // Draw order 9 places the shine below the puzzle icon at 10 and the
                        // optional number label at 12.
                        puzzleImageHighlight.DrawOrder = 9;
                    }

                    puzzleImageWrapper.Subviews.Add(shineButton);
                    iconLayout.AddView(puzzleImageWrapper);

                    shineButton.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
                    if (puzzleStatus > 0)
                    {
                        Color mainColor;

                        if (puzzleStatus == 2)
                        {
                            mainColor = new Color(0.84f, 0.89f, 1.0f);

                        }
                        else
                        {
                            // Any other positive status, for example 1, gets the darker blue.
                            mainColor = new Color(0.20f, 0.33f, 0.56f);
                        }

                        DOPPuzzleIcon puzzleIcon = new DOPPuzzleIcon(Game, PuzzleHelper.ImageFileForPuzzleIndex(puzzleGlobalIndex), mainColor);
                        // Kept in a list so the icons can be reloaded after a graphics device
                        // reset.
                        puzzleIcons.Add(puzzleIcon);
                        puzzleIcon.Load();
                        puzzleIcon.DrawOrder = 10;
                        // The icon is half the circle's width, and its height follows the image's
                        // aspect ratio.
                        puzzleIcon.Width = puzzleImageDiameter * 0.5f;     
                        puzzleIcon.SetHeightFromAspectRatio();

                        // Point sampling keeps the puzzle's pixels hard-edged when the small image
                        // is scaled up.
                        puzzleIcon.SamplerState = SamplerState.PointClamp;
                        shineButton.Subviews.Add(puzzleIcon);

                        // The puzzle icon supplies its own origin fractions instead of a fixed
                        // centre.
                        Vector2 mainOrigin = puzzleIcon.PuzzleOrigin();
                        puzzleIcon.SetOriginByPercentageOfWidthHeight(mainOrigin.X, mainOrigin.Y);

                        // When enabled, each unlocked icon shows its global index counted from 1,
                        // so global index 0 is labelled "1".
                        if (shouldDrawNumbersOnIcon)
                        {
                            AMLabel iconNumber = new AMLabel(Game, Fonts.Dominican(), String.Format("{0}", puzzleGlobalIndex + 1), Color.White, 2.5f, VerticalAlign.Middle, HorizontalAlign.Center);
                            iconNumber.DrawOrder = 12;
                            shineButton.Subviews.Add(iconNumber);
                            iconNumber.Y = 2.8f;
                        }

                        // puzzleGlobalIndex is declared inside the loop body, so each handler
                        // captures its own index rather than the last one.
                        shineButton.TouchReleased += (data) =>
                        {
                            // A release that ends a swipe must not start a puzzle.
                            if (slideView.SwipeThresholdExceeded)
                            {
                                return;
                            }
                            SoundEffects.PlaySoundForEvent(SoundEvent.PlayButton);
                            // The new gameplay state is given the global index, not the position
                            // within the pack.
                            GameState newState = new PuzzleGameplay(Game, null, puzzleGlobalIndex);
                            talroDor.Transition.StartTransitionToState(newState);
                        };
                    }
                    else
                    {
                        // The lock is attached to the locked-puzzle image and centred on it
                        // through its origin.
                        AMImage puzzleLock = menuSprites.ImageFromSprite("menu_lock.png");
                        puzzleLock.AllowInput = false;
                        puzzleLock.Color = new Color(127, 161, 219);
                        puzzleLock.Width = 1.6f;
                        puzzleLock.SetHeightFromAspectRatio();
                        puzzleLock.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
                        puzzleImage.Subviews.Add(puzzleLock);
                    }

                }
                slideView.AddView(boundingView);
                boundingView.SetWidthHeightFromParent(0.98f, 0.98f);
                boundingView.SetOriginByPercentageOfWidthHeight(-0.01f, -0.01f);
                boundingView.Subviews.Add(iconLayout);
                iconLayout.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);

                // Applied after centring, so the grid sits 0.5 units below the page's middle.
                iconLayout.Y += 0.5f;
                
            }
            // The request page is always added after the puzzle pages, so it counts in the
            // indicator dots.
            bool includeEndGameView = true;

            if (includeEndGameView)
            {
                // Built with the same bounds, size and origin as the puzzle pages, so all pages
                // line up as the view slides.
                AMBoundingView boundingView = new AMBoundingView(Game, new RectangleF(0, 0, talroDor.Screen.Width, talroDor.Screen.Height));
                boundingView.AllowInput = false;
                slideView.AddView(boundingView);
                boundingView.SetWidthHeightFromParent(0.98f, 0.98f);
                boundingView.SetOriginByPercentageOfWidthHeight(-0.01f, -0.01f);

                // midY comes from the page after it is sized to 98 %, while midX uses the full
                // screen width.
                float midY = boundingView.Height / 2;
                float midX = talroDor.Screen.Width / 2;

                AMImage endGameBackground = menuImages.ImageByName("menu_end_bcg");
                boundingView.Subviews.Add(endGameBackground);
                endGameBackground.DrawOrder = -1;
                endGameBackground.Height = 24;
                endGameBackground.Width = 19;
                endGameBackground.Y = midY;
                endGameBackground.X = midX - 0.5f;
                endGameBackground.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);

                AMLabel wantMore = new AMLabel(Game, Fonts.DominicanWhiteCaps(), "Want more", Color.White, 3.0f, VerticalAlign.Middle, HorizontalAlign.Center);
                boundingView.Subviews.Add(wantMore);
                wantMore.AlignHorizontally(HorizontalAlign.Center);
                wantMore.Y = midY - 6.0f;

                AMLabel wantMore2 = AMLabel.LabelWithLabel(wantMore);
                wantMore2.Text = "PUZZLES?";
                wantMore2.FontSize = 3.2f;
                boundingView.Subviews.Add(wantMore2);
                wantMore2.AlignHorizontally(HorizontalAlign.Center);
                wantMore2.Y = wantMore.Y + 3.0f;

                AMLabel wantMore3 = AMLabel.LabelWithLabel(wantMore);
                wantMore3.Text = "Tell us about it";
                wantMore3.FontSize = 2.0f;
                boundingView.Subviews.Add(wantMore3);
                wantMore3.AlignHorizontally(HorizontalAlign.Center);
                wantMore3.Y = midY + 2.5f;

                float socialY = midY + 6.5f;

                // The three social buttons are centred and then spread on one row: this one 4.2
                // units left, Facebook in the middle and the newsletter 4.2 units right.
                AMButton twitterButton = talroDor.SocialButton("twitter", "Hey, @examplestudio, I want more Dream of Pixels puzzles!");
                boundingView.Subviews.Add(twitterButton);
                twitterButton.AlignHorizontally(HorizontalAlign.Center);
                twitterButton.Y = socialY;
                twitterButton.X = twitterButton.X - 4.2f;

                AMButton faceBookButton = talroDor.SocialButton("facebook", "Hey, Example Studio, I want more Dream of Pixels puzzles! http://studio.example/TalroDor/");
                boundingView.Subviews.Add(faceBookButton);
                faceBookButton.AlignHorizontally(HorizontalAlign.Center);
                faceBookButton.Y = socialY;

                AMButton newsLetterButton = talroDor.SocialButton("newsletter", "Hey! I want to get notified when you add more puzzles!");
                boundingView.Subviews.Add(newsLetterButton);
                newsLetterButton.AlignHorizontally(HorizontalAlign.Center);
                newsLetterButton.Y = socialY;
                newsLetterButton.X += 4.2f;
            }

            // The page is stored per pack when a swipe ends and restored on the next visit; a key
            // never saved reads as 0, the first page.
            slideView.SwipeEnd += (sender) =>
            {
                // For pack 2 the key reads "LAST_PUZZLE_VIEWPack2".
                DoP.ProgressTracking.DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(slideView.CurrentView, String.Format("{0}Pack{1}", "LAST_PUZZLE_VIEW", packIndex));
            };
            int lastViewed = DOPProgressTracker.SharedTracker.GeneralScoreForKey(String.Format("{0}Pack{1}", "LAST_PUZZLE_VIEW", packIndex));
            // The page is restored only after every page exists, so the saved index can reach the
            // request page.
            slideView.AnimateToView(lastViewed); 

            viewIndicators = new List<AMSwitch>();

            float indicatorDimensions = 0.8f;
            float indicatorPadding = 0.8f;
            // One dot per slide page, including the request page.
            int viewCount = slideView.Subviews.Count;

            progressView = new AMView(Game);
            AddSubviewToScreen(progressView);
            // n dots with gaps between them: for 3 pages, 3 × 0.8 + 2 × 0.8 = 4.0. The dot
            // positions below, 0, 1.6 and 3.2, end exactly at that width.
            progressView.Width = viewCount * indicatorDimensions + (viewCount - 1) * indicatorPadding;

            AMImage indicatorImage = menuSprites.ImageFromSprite("menu_dot.png");
            indicatorImage.Width = indicatorDimensions;
            indicatorImage.SetHeightFromAspectRatio();
            AMImage indicatorHighlightImage = menuSprites.ImageFromSprite("menu_dot_t.png");
            indicatorHighlightImage.Width = indicatorDimensions;
            indicatorHighlightImage.SetHeightFromAspectRatio();

            for (int viewIndex = 0; viewIndex < viewCount; viewIndex++)
            {
                // Each dot gets its own copies of the two template images, so the switches do not
                // share image views.
                AMImage iconImage = AMImage.ImageWithAMImage(indicatorImage);
                AMImage iconHighlightImage = AMImage.ImageWithAMImage(indicatorHighlightImage);
                AMSwitch viewIndicator = new AMSwitch(Game, iconImage, iconHighlightImage);
                viewIndicator.X = viewIndex * (indicatorDimensions + indicatorPadding);

                progressView.Subviews.Add(viewIndicator);
                // The first dot starts lit even when a different page was restored; dots sync only
                // once a swipe ends.
                if (viewIndex == 0)
                {
                    viewIndicator.State = true;
                }

                viewIndicators.Add(viewIndicator);
            }

            // The handler captures this local list, so it still reaches the dots after the field
            // is cleared on leaving the menu.
            List<AMSwitch> indicators = viewIndicators;
            // A second SwipeEnd handler. It lights only the dot whose position matches the current
            // page and turns all the others off.
            slideView.SwipeEnd += (sender) =>
            {
                int currentSlideView = slideView.CurrentView;
                int realIndex = 0;
                foreach (AMSwitch theIndicator in indicators)
                {
                    if (realIndex == currentSlideView)
                    {
                        theIndicator.State = true;
                    }
                    else
                    {
                        theIndicator.State = false;
                    }

                    realIndex++;
                }
            };
            // This subscription must be removed on leaving the menu, or this state stays
            // referenced after it closes.
            Game.GraphicsDevice.DeviceReset += RebuildPuzzleImages;
            LayoutViewsToScreen();
        }

        /// <summary>
        /// Also called at the end of Initialize, after slideView and progressView exist.
        /// </summary>
        public override void LayoutViewsToScreen()	
        {
            base.LayoutViewsToScreen();

            // Null checks allow layout to run before Initialize has built these views.
            if (slideView != null)
            {
                slideView.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
            }
            if (progressView != null)
            {
                progressView.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Bottom);
                // Raised 2.6 units above the bottom edge after bottom alignment.
                progressView.Y -= 2.6f;
            }
        }

        /// <summary>
        /// Reloads each unlocked icon's image after a device reset; locked cells have no icon to
        /// reload.
        /// </summary>
        private void RebuildPuzzleImages(Object sender, EventArgs args)
        {
            for (int i = 0; i < puzzleIcons.Count; i++)
            {
                puzzleIcons[i].Load();
            }
        }

        public override void TransitionOutWillComplete()
        {
            // References are dropped before the base call so the discarded menu's textures and
            // views can be released.
            puzzleIcons = null;
            viewIndicators = null;
            puzzleIndexes = null;
            menuSprites = null;
            // Removes the handler added in Initialize; rebuilding this menu adds a new
            // subscription each time.
            Game.GraphicsDevice.DeviceReset -= RebuildPuzzleImages;
            base.TransitionOutWillComplete();
        }

        public override void BackButtonPressed(Object sender)
        {
            // Back leads to the mode selection menu through the shared transition.
            GameState newState = new ModeSelectionMenu(talroDor);
            talroDor.Transition.StartTransitionToState(newState);
        }
    }
}
