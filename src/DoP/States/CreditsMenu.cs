/*
 * Builds a credits screen from Content/credits.txt. Initialize reads the file, splits it into
 * lines and turns each one into a label or button inside a vertical scroll view, stacking them
 * downward by a running Y position. Lines starting with '{' are JSON directives that add a song
 * button, a link or a thanks block, or that change the template label whose font, size and colour
 * later labels copy. All other lines become plain text. The view scrolls on its own until the
 * player touches it or it reaches the end, and the back button leads to the settings menu.
 */
using System;
using Microsoft.Xna.Framework;
using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;
using DoP.Other;
using Microsoft.Xna.Framework.Graphics;
using DoP.Analytics;
using DoP.Sound;
using DoP.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace DoP.States
{
	public class CreditsMenu : Menu
	{
		#region variables 

		#endregion

		#region properties

		#region protected properties 
		protected Artificial.Mirage.AMScrollView scrollView; 
		#endregion

		#region public properties 
		public Artificial.Mirage.AMLabel CurrentSongLabel{ get; set; }
		public Artificial.Mirage.AMLabel CurrentTimeLabel{ get; set; }
		#endregion

		#endregion

		#region constructors 
		public CreditsMenu (Game theGame) : base (theGame)
		{
		}
		#endregion

		#region methods

		#region public methods
		public override void Initialize()
		{
			base.Initialize();
			TalroDor.ShowInterstitial ("creditsmenu");
			DOATracker.SharedTracker.EnterState("CreditsMenu");
			LoadContentWithStarsBackground ();
			AddBackButtonAndTitle("Credits");

			backButton.DrawOrder = 100;

			scrollView = new Artificial.Mirage.AMScrollView (Game, Artificial.ScrollDirection.Vertical);
			AddSubviewToScreen (scrollView);
			scrollView.TouchThreshold = 1;
			scrollView.SpeedSensitivity = 2;
			scrollView.Y = 20;
			scrollView.SetWidthHeightFromParent(1, 1);
			scrollView.SetInputBoundsFromDimensions ();
			// The title is added to the scroll view, so it scrolls away together with the credits.
			scrollView.AddView (menuTitle);	

			// scrolled is shared by the release handler and the intro completion; once either has
			// set it, later releases only stop the drift and no longer snap the view back.
			bool scrolled = false;
			// Each release stops the automatic drift; only a release while scrolled is still false
			// also animates Y to 0 over 0.5 with an ease curve.
			scrollView.TouchReleased += delegate(object sender) {
				scrollView.ConstantVelocity = Vector2.Zero;
				if(scrolled){ 
					return;
				}
				scrollView.YAnimation.AnimateToDurationTransitionCompletion(0, 0.5, Artificial.TransitionCurve.EaseInOutSine, null);
				scrolled = true;
			};

			scrollView.ReachedEnd += delegate(object data) {
				scrollView.ConstantVelocity = Vector2.Zero;
			};

			// Intro animation of Y toward 0, called with 0, 13 and 0 on a linear curve; only a
			// completed run starts the constant velocity of (0, -0.025), but scrolled is set
			// either way.
			scrollView.YAnimation.AnimateToDurationDelayTransitionCompletion(0, 13, 0, Artificial.TransitionCurve.Linear, delegate(bool completed) {             
				if(completed){
					scrollView.ConstantVelocity = new Vector2(0, -0.025f);
				}
				scrolled = true;
			 });


			string filepath = "Content/credits.txt";
			string output;
			// The whole file is read at once through TitleContainer, so it must ship as part of
			// the app's content.
			using (System.IO.StreamReader reader = new System.IO.StreamReader(TitleContainer.OpenStream(filepath))) { output = reader.ReadToEnd(); }
			// Vertical step between lines: 1.8 on small devices, otherwise 1.5.
			float lineSpacing = GUIHelper.IsDeviceSmall ? 1.8f : 1.5f;


			// Splits on "\n" only and keeps empty entries, so each empty line still advances yPos
			// by one step and acts as a spacer.
			string[] splittedArr = output.Split(new string[]{"\n"}, System.StringSplitOptions.None);


			// The flipped back image is added with opacity 0, so as set up here it sits in the
			// scroll view without being visible.
			AMImage wildboar = new AMImage(Game);
			wildboar.Texture = talroDor.MenuContent.Load<Texture2D>("menu_back");
			wildboar.SourceRectangle = new Rectangle (0, 0, wildboar.Texture.Width, wildboar.Texture.Height);
			wildboar.SpriteEffect = SpriteEffects.FlipHorizontally;
			wildboar.Y = -4;
			wildboar.Width = 1.5f;
			wildboar.SetHeightFromAspectRatio ();
			wildboar.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
			wildboar.Opacity = 0;
			scrollView.AddView(wildboar);

			// Template label that is never added to the view; labels created below take its font,
			// size, colour and alignment, so a fontSettings line changes every label after it.
			AMLabel normalFontLabel = new AMLabel (Game);
			normalFontLabel.Font = DoP.Other.Fonts.DominicanCapsGlowBlack ();
			normalFontLabel.X = 15;
			normalFontLabel.FontSize = 1.8f;

			normalFontLabel.HorizontalAlign = HorizontalAlign.Center;
			normalFontLabel.VerticalAlign = VerticalAlign.Middle;

			// Holds the last plain or thanks label created; a link takes its X from it, so in the
			// file a link must come after at least one such line.
			AMLabel labelInPipeline = null;

			// Content starts four line steps below the title, for example 6 units lower with a
			// spacing of 1.5.
			float yPos = titlePosition + 4 * lineSpacing;

			for (int i = 0; i < splittedArr.Length; i++) { 
				JObject attributeObj = null;
				// Only lines whose first character is '{' are parsed, and the result is cast to
				// JObject, so each directive must be a complete JSON object on one line.
				if(splittedArr[i].Length > 0 && splittedArr[i][0] == '{'){ 
					attributeObj = (JObject)JsonConvert.DeserializeObject(splittedArr[i]);
				}
				if(attributeObj != null){
					
					string attributeType = attributeObj ["type"].Value<string>();
					// playButton shows the title as a touch-through button at X 15, stores the
					// song name in the label's Data and takes one line step.
					if(attributeType == "playButton"){
						
						string songName = attributeObj ["song"].Value<string>();

						float titleXOffset = (attributeObj ["titleXOffset"] != null) ? attributeObj ["titleXOffset"].Value<float>() : 15;
						titleXOffset =  GUIHelper.IsDeviceSmall ? titleXOffset * 1.3f : titleXOffset;

						float timeXOffset = (attributeObj ["timeXOffset"] != null) ? attributeObj ["timeXOffset"].Value<float>() : 15;
						timeXOffset =  GUIHelper.IsDeviceSmall ? 1.3f * timeXOffset : timeXOffset;

						AMLabel songTitleLabel = new AMLabel(Game, normalFontLabel.Font, attributeObj ["title"].Value<string>(), normalFontLabel.Color, normalFontLabel.FontSize, normalFontLabel.VerticalAlign, HorizontalAlign.Center);
						songTitleLabel.Data = songName;

						AMButton playCurrentSong = new AMButton(Game, songTitleLabel);
						playCurrentSong.TouchPassthrough = true;
						playCurrentSong.X = 15;
						playCurrentSong.Y = yPos;

						// The touch area grows with the title: a 10-character title gives a box 8
						// wide and 1.2 high, starting 0.6 left of and above the button's origin.
						playCurrentSong.InputBounds = new RectangleF(-0.6f, -0.6f, songTitleLabel.Text.Length * 0.8f, 1.2f );
						double songLength = DoP.Sound.Music.SongDuration(songName);
						scrollView.AddView(playCurrentSong); 
					
						yPos += lineSpacing;    
					} else if(attributeType == "fontSettings"){
						// fontSettings adds no view and leaves yPos unchanged; it only alters the
						// template, and an unrecognised fontType keeps the current font.
						if(attributeObj ["size"] != null){
							normalFontLabel.FontSize = DoP.Helpers.GUIHelper.FontSizeForString(attributeObj ["size"].Value<string>());
						}

						if(attributeObj ["color"] != null){
							// The colour is read as an array of red, green and blue integers at
							// indices 0 to 2.
							int red = attributeObj ["color"][0].Value<int>();
							int green = attributeObj ["color"][1].Value<int>();
							int blue = attributeObj ["color"][2].Value<int>();
							normalFontLabel.Color = new Color(red, green, blue);

						}

						if(attributeObj ["fontType"] != null){
							string fonttype = attributeObj ["fontType"].Value<string>();
							if(fonttype == "dominican"){
								normalFontLabel.Font = DoP.Other.Fonts.Dominican();
							}else if( fonttype == "dominicanCapsGlowBlack"){
								normalFontLabel.Font = DoP.Other.Fonts.DominicanCapsGlowBlack();
							}else if(fonttype == "dominicanCapsWhite"){
								normalFontLabel.Font = DoP.Other.Fonts.DominicanWhiteCaps();
							}else if(fonttype == "dominicanWhiteGlow"){
								normalFontLabel.Font = DoP.Other.Fonts.DominicanWhiteGlow();
							}
						}
					} else if(attributeType == "link"){
						var text = attributeObj ["text"].Value<string>();
						var link = attributeObj ["link"].Value<string>();

						// Without underlineWidth the count is the text length times 0.52,
						// truncated, and the loop adds that many underscores to the one already
						// present: a 20-character text gives (int)10.4 = 10, so 11 underscores.
						int underlineWidth = (attributeObj ["underlineWidth"] != null) ? attributeObj ["underlineWidth"].Value<int>() : (int)(text.Length * 0.52f);

						string textUnderscore = "_";
						for(int j = 0; j < underlineWidth; j++){
							textUnderscore += "_";
						}
					
						Color normalColor = normalFontLabel.Color;
						Color linkColor = new Color(1, 129, 221);

						AMLabel textLabel = new AMLabel (Game, normalFontLabel.Font, text, normalColor , normalFontLabel.FontSize, normalFontLabel.VerticalAlign, HorizontalAlign.Center);
						AMLabel underlineLabel = AMLabel.LabelWithLabel(textLabel);
						underlineLabel.VerticalAlign = VerticalAlign.Top;
						underlineLabel.HorizontalAlign = HorizontalAlign.Left;
						underlineLabel.Text = textUnderscore;

						// The underline is a subview of the text label, aligned top-left, so it
						// travels with the button and is recoloured by the handlers below.
						textLabel.Subviews.Add(underlineLabel);

						AMButton linkButton = new AMButton(Game, textLabel);

						linkButton.TouchPassthrough = true;
						// Touching turns the text and underline to the link colour; TouchOff
						// restores the template colour that was current when this link was built.
						linkButton.TouchOn += delegate(object sender) {
							textLabel.Color = linkColor;
							underlineLabel.Color =linkColor;
						};

						linkButton.TouchOff += delegate(object sender) {
							textLabel.Color = normalColor;
							underlineLabel.Color = normalColor;
						};

						linkButton.TouchReleased += delegate(object sender) {	
							// A release that ends a swipe is ignored, so dragging the list across
							// a link does not open it; a tap tracks the event and then opens the
							// URL.
							if(scrollView.SwipeThresholdExceeded){ 
								return;
							}
							DOATracker.SharedTracker.TrackEvent ("MusicArtistWebsiteButton", new string[]{"Website", link});
							talroDor.OpenUrl (link);
						};

						// The hit box is centred on the button: for a 20-character text it is 14
						// wide, running from -7 to 7, and 1.8 high from -0.9.
						linkButton.InputBounds = new RectangleF(text.Length * 0.7f / -2.0f, -0.9f, text.Length * 0.7f, 1.8f);
						linkButton.Y = yPos;
						linkButton.X = labelInPipeline.X;
					
						scrollView.AddView(linkButton);
						yPos += lineSpacing;    
	
					} else if(attributeType == "gamecenterPlayer"){

						// The name is the fixed text "You", so the length check passes and the
						// thanks block is always added.
						string playerName = "You";
			  
						if(playerName.Length > 0){
							labelInPipeline = AMLabel.LabelWithLabel (normalFontLabel);
							labelInPipeline.Color = Color.White;
							labelInPipeline.Text = "And a very special thanks to";
							labelInPipeline.Y = yPos;
							scrollView.AddView(labelInPipeline);
							// The heading is white and followed by a double step; the name uses
							// the template colour and a single step.
							yPos += 2 * lineSpacing;

							labelInPipeline = AMLabel.LabelWithLabel (normalFontLabel);
							labelInPipeline.Text = playerName;
							labelInPipeline.Y = yPos;
							scrollView.AddView(labelInPipeline);
							yPos += lineSpacing;
						}
					}
				} else {
					// Plain lines pass through StringUtils.ConvertToLatin; an empty result adds no
					// label, but yPos still advances.
					string convertedSplit = DoP.Helpers.StringUtils.ConvertToLatin(splittedArr[i]);
					if (convertedSplit.Length > 0) {
						
						labelInPipeline = AMLabel.LabelWithLabel (normalFontLabel);
						labelInPipeline.Text = convertedSplit;
						labelInPipeline.Y = yPos;
						scrollView.AddView (labelInPipeline);
					}
					yPos += lineSpacing;
				}
			}              
			LayoutViewsToScreen ();
		}  

		/// <summary>
		/// Formats seconds as minutes and two-digit seconds. For 125, minutes is 2.08 and shows as
		/// 2, and the cast applies before the modulo, so (int)125 % 60 = 5 and the result is
		/// "2:05".
		/// </summary>
		string TimeFromSeconds(float seconds)
		{
			float minutes = seconds / 60;
			return String.Format ("{0}:{1:00}", (int)minutes, (int) seconds % 60);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		public override void LayoutViewsToScreen ()
		{
			base.LayoutViewsToScreen ();

			// scrollView is created only in Initialize, so a layout pass before that skips the
			// resize.
			if (scrollView != null) {
				scrollView.SetWidthHeightFromParent (1, 1);
			}
		}

		public override void BackButtonPressed (object sender)
		{    
			// The song and time labels are cleared before moving to the settings menu.
			CurrentTimeLabel = null;
			CurrentSongLabel = null;
			TransitionToState (DOPGameState.SettingsMenu); 
		}
		#endregion
		
		#region private methods

		#endregion

		#endregion
		}
}
