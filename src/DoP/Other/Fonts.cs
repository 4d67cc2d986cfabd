/*
 * Gives static access to the game's named SpriteFonts through one shared instance. That instance
 * must be created by initializeWithGame before any font accessor or Unload is called. Each
 * accessor loads the font through the content manager and then adjusts its character and line
 * spacing for the device's texture resolution.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DoP.Helpers;

namespace DoP.Other
{
	public class Fonts
	{
		protected ContentManager contentManager;
		protected Dictionary<string, Dictionary<string, float>> fontsData;

		private static Fonts instance;
		
		/// <summary>
		/// Uses the given content manager when there is one; otherwise it makes a resolution-aware
		/// one rooted where the game's own content is.
		/// </summary>
		private Fonts(Game theGame, PerformanceContentManager performanceContentManager)
		{
			instance = this;
			if (performanceContentManager != null) {
				contentManager = performanceContentManager;
			} else {
				this.contentManager = new PerformanceContentManager (theGame.Services);
				this.contentManager.RootDirectory = theGame.Content.RootDirectory;
			}

			LoadContent();
		}

		void LoadContent()
		{
		}

		/// <summary>
		/// Runs on every accessor call. ContentManager returns its cached object for a name already
		/// loaded, so these settings are written onto the same SpriteFont each time.
		/// </summary>
		private SpriteFont FontForName(string fontName)
		{
			// Fix the default character space to avoid null character size
			SpriteFont font = contentManager.Load<SpriteFont> (fontName);
			font.DefaultCharacter = ' ';

			bool isTablet = (PerformanceProfile.TextureResolution == PerformanceProfile.TEXTURE_RESOLUTION.RESOLUTION_HDPI);
			// On HDPI the spacing is -24, except -12 for DominicanBlackCapsGlow;
			// DominicanWhiteCaps keeps its loaded spacing. Line spacing is 160 for Dominican,
			// DominicanWhiteGlow and DominicanWhiteCaps. Other resolutions use half of each value.
			if (isTablet)
			{
				if (fontName.Equals ("DominicanBlackCapsGlow")) {
					font.Spacing = -12.0f;
				}
				else if (!fontName.Equals ("DominicanWhiteCaps")) {
					font.Spacing = -24.0f;
				}

				if ((fontName == "Dominican") || (fontName == "DominicanWhiteGlow"))
				{
					font.LineSpacing = 160;
				}
				else if (fontName.Equals ("DominicanWhiteCaps")) {
					font.LineSpacing = 160;
				}

			}
			else
			{
				if (fontName.Equals ("DominicanBlackCapsGlow")) {
					font.Spacing = -6.0f;
				}
				else if (!fontName.Equals ("DominicanWhiteCaps")) {
					font.Spacing = -12.0f;
				}

				if ((fontName == "Dominican") || (fontName == "DominicanWhiteGlow"))
				{
					font.LineSpacing = 80;
				}
				else if (fontName.Equals ("DominicanWhiteCaps")) {
					font.LineSpacing = 80;
				}
			}

			return font;
		}
		/// <summary>
		/// Unloads everything this instance's content manager loaded, including fonts other code
		/// still holds.
		/// </summary>
		public void Unloadi()
		{
			contentManager.Unload();
		}
		
		// Public static entry points
		public static void initializeWithGame(Game game)
		{
			if(instance == null)
			{
				// Throws if game is not a TalroDor.
				instance = new Fonts(game, ((TalroDor)game).MenuContent);
			}
		}

        public static SpriteFont Dominican() { return instance.FontForName("Dominican"); }
        public static SpriteFont DominicanNumbers() { return instance.FontForName("DominicanNumbers"); }
        public static SpriteFont DominicanWhiteGlow() { return instance.FontForName("DominicanWhiteGlow"); }
        public static SpriteFont DominicanBlackGlow() { return instance.FontForName("DominicanBlackGlow"); }
        public static SpriteFont DominicanBlackGlowSmall() { return instance.FontForName("DominicanBlackGlowSmall"); }
        public static SpriteFont DominicanWhiteCaps() { return instance.FontForName("DominicanWhiteCaps"); }
        public static SpriteFont DominicanCapsGlowBlack() { return instance.FontForName("DominicanBlackCapsGlow"); }

        public static void Unload()
        {
            instance.Unloadi();
        }
	}
}
