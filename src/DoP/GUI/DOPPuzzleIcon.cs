using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Artificial.Mirage;

namespace DoP.GUI
{
	/// <summary>
	/// A puzzle's picture (Content/Puzzles/&lt;file&gt;.png, one pixel per block) drawn in the tint
	/// mainColor.
	/// </summary>
	public class DOPPuzzleIcon : AMImage
	{
		protected string puzzleFile;
		/// <summary>
		/// The pixels holding blocks (alpha above zero), in source pixels.
		/// </summary>
		protected Rectangle blockBounds;

		public DOPPuzzleIcon(Game theGame, string thePuzzleFile, Color mainColor) : base(theGame)
		{
			puzzleFile = thePuzzleFile;
			Color = mainColor;
		}

		/// <summary>
		/// Point sampling keeps the blocks sharp when the few pixels are scaled up.
		/// </summary>
		public SamplerState SamplerState { get; set; }

		/// <summary>
		/// (Re)builds the texture from the file; called again after a graphics device reset.
		/// </summary>
		public void Load()
		{
			using (Stream stream = TitleContainer.OpenStream("Content/Puzzles/" + puzzleFile + ".png"))
			{
				Texture = Texture2D.FromStream(Game.GraphicsDevice, stream);
			}
			Color[] pixels = new Color[Texture.Width * Texture.Height];
			Texture.GetData(pixels);
			int left = Texture.Width, top = Texture.Height, right = 0, bottom = 0;
			for (int i = 0; i < pixels.Length; i++)
			{
				if (pixels[i].A == 0) continue;
				int x = i % Texture.Width, y = i / Texture.Width;
				left = MathHelper.Min(left, x);
				top = MathHelper.Min(top, y);
				right = MathHelper.Max(right, x + 1);
				bottom = MathHelper.Max(bottom, y + 1);
			}
			blockBounds = right > left ? new Rectangle(left, top, right - left, bottom - top) : Texture.Bounds;
		}

		/// <summary>
		/// The origin, as fractions of width and height, that puts the middle of the blocks (not of
		/// the whole image) on the icon's position.
		/// </summary>
		public Vector2 PuzzleOrigin()
		{
			return new Vector2((blockBounds.X + blockBounds.Width * 0.5f) / SourceWidth, (blockBounds.Y + blockBounds.Height * 0.5f) / SourceHeight);
		}

		/// <summary>
		/// AMImage's drawing with SamplerState. The icon has no subviews to draw.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			spriteBatch.Begin(SpriteSortMode.Deferred, blendState, SamplerState, null, null, null, GlobalTransform);
			spriteBatch.Draw(texture, Vector2.Zero, sourceRectangle, color * MultipliedOpacity, 0, origin,
				new Vector2(Width / SourceWidth, Height / SourceHeight), spriteEffect, 0f);
			spriteBatch.End();
		}
	}
}
