/*
 * Reads a sprite-sheet JSON of named frames and stores each frame as a rectangle relative to the
 * atlas size. It loads the sheet texture lazily on the first sprite request. Each frame is rebuilt
 * in pixels of the texture actually loaded, cached as a Sprite, and wrapped in sized AMImage
 * objects.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Artificial.Mirage;
using Artificial.Everywhere;

namespace DoP.Other
{
	public class SpriteLoader
	{
        private TalroDor game;
		ContentManager content;
		Microsoft.Xna.Framework.Graphics.Texture2D      texture;
		Dictionary<string, RectangleF>                   data;
        String sheetFilename; 
        Dictionary<string, Render.Sprite>                sprites;

        public SpriteLoader(Game theGame, ContentManager contentManager, String theSheetFilename)
        {
            game = (TalroDor)theGame;
            content = contentManager;
            sheetFilename = theSheetFilename;

			Dictionary<string, RectangleF> theData = new Dictionary<string, RectangleF> ();
			// The sheet name is used both for this JSON file and, unchanged, as the texture asset
			// name.
			string dataFile = "Content/"+sheetFilename + "-data.json";
			string text;
			using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(dataFile))) { text = reader.ReadToEnd(); }
			JObject json = (JObject)JsonConvert.DeserializeObject(text);
			JObject frames = (JObject)json["frames"];
			float atlasWidth = json["meta"]["size"]["w"].Value<float>();
			float atlasHeight = json["meta"]["size"]["h"].Value<float>();

			foreach (JProperty prop in frames.Properties())
			{
				JObject frame = (JObject)frames[prop.Name]["frame"];
				// Coordinates are divided by the atlas size so they are fractions of it. For
				// example, x 100 in a 1024-wide atlas becomes 0.09765625, which fits whichever
				// texture size is loaded later.
				RectangleF rect = new RectangleF((int)frame["x"] / atlasWidth,
					                              (int)frame["y"] / atlasHeight,
					                              (int)frame["w"] / atlasWidth,
					                              (int)frame["h"] / atlasHeight);
				theData.Add(prop.Name, rect); 
			}

            data = theData;

            sprites = new Dictionary<string, Render.Sprite>();
        }

        void LoadTexture()
        {
            if (texture == null)
            {
                texture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(sheetFilename);
            }
        }

        public DoP.Render.Sprite Load(string spriteName)
        {
            // The texture is loaded on the first Load call, not when the sheet is built.
            if (texture == null)
            {
                LoadTexture();
            }

            Render.Sprite ret = sprites.ContainsKey(spriteName) ? sprites[spriteName] : null;
            if (ret != null)
            {
                return ret;
            }

            ret = new Render.Sprite();
            ret.Texture = this.texture;

            if( !data.ContainsKey( spriteName ) )
            {
                // The message is only logged; the dictionary lookup below still throws
                // KeyNotFoundException for an unknown name.
                Console.WriteLine("Cannot find sprite:" + spriteName + " in sheet:" + sheetFilename);
            }

			RectangleF cc = data [spriteName];

            // Fractions are scaled back by the loaded texture's size. With a 512-wide texture,
            // 0.09765625 gives x 50.
            ret.SourceRectangle.X = (int)(cc.X * texture.Width);
            ret.SourceRectangle.Y = (int)(cc.Y * texture.Height);
            ret.SourceRectangle.Width = (int)(cc.Width * texture.Width);
            ret.SourceRectangle.Height = (int)(cc.Height * texture.Height);

            // Cached, so later calls for the same name return this same Sprite object.
            sprites.Add(spriteName, ret);

            return ret;
        }

        public AMImage ImageFromSprite(String spriteName)
        {
            return ImageFromSpriteWidthHeightOriginPercentage(spriteName, 0, 0, Vector2.Zero);
        }

        public AMImage ImageFromSpriteWidthOriginPercentage(String spriteName, float width, Vector2 origin)
        {
            // Passes the width as a provisional height, then applies the origin again after
            // SetHeightFromAspectRatio, because the height may have changed.
            AMImage ret = ImageFromSpriteWidthHeightOriginPercentage(spriteName, width, width, origin);
            ret.SetHeightFromAspectRatio();
            ret.SetOriginByPercentageWidthHeight(origin.X, origin.Y);
            return ret;
        }

        public AMImage ImageFromSpriteWidthHeightOriginPercentage(String spriteName, float width, float height, Vector2 origin)
        {
            // Throws, as Load does, when the sprite name is not in the sheet data.
            Render.Sprite sp = Load(spriteName);
			Artificial.Mirage.AMImage theImage = new AMImage(game, game.SpriteBatch)
					                                            {
																	Texture = sp.Texture,
																	SourceRectangle = sp.SourceRectangle
																};
            theImage.Width = width;
            theImage.Height = height;
            theImage.SetOriginByPercentageWidthHeight(origin.X, origin.Y);
            return theImage;
        }

    }
}
