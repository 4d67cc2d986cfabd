/*
 * Creates AMImage objects for whole textures, loaded by asset name through a content manager. If
 * no manager is given, it makes a resolution-aware one rooted at the game's content directory.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Artificial.Mirage;

namespace DoP.Other
{
	public class ImageLoader
	{
		protected Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D> textures;
		protected Microsoft.Xna.Framework.Content.ContentManager contentManager;
		protected TalroDor game;

		public ImageLoader (Game theGame) : this(theGame, null)
		{
		}

		public ImageLoader (Game theGame, Microsoft.Xna.Framework.Content.ContentManager theContentManager)
		{
			// The cast throws if the game is not a TalroDor, whose SpriteBatch the images need.
			this.game = (TalroDor)theGame;
			textures = new Dictionary<string, Texture2D>();

			if (theContentManager == null) {
				this.contentManager = new PerformanceContentManager (game.Services);
				this.contentManager.RootDirectory = game.Content.RootDirectory;
			} else {
				this.contentManager = theContentManager;
			}
		}

		public AMImage ImageByName(String name)
		{
            Texture2D tex = GetTexture(name);
			if (tex == null) 
			{
				return null;
			}

            // The source rectangle covers the whole texture.
            return new AMImage(game, game.SpriteBatch) { Texture = tex, SourceRectangle = new Microsoft.Xna.Framework.Rectangle(0, 0, tex.Width, tex.Height) };
		}

		Texture2D GetTexture(String texture)
		{

			// Checks the textures dictionary first and falls back to the content manager when the
			// name is absent.
			Texture2D asset = textures.ContainsKey(texture) ? textures[texture] : null;
			if(asset != null)
			{
				return asset;
			}

			asset = contentManager.Load<Texture2D>(texture);
			return asset;
		}
	}
}
