namespace Artificial.Mirage
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A view that draws SourceRectangle of Texture stretched over its Width and Height.
    /// </summary>
    public class AMImage : AMView
    {
        protected SpriteBatch spriteBatch;

        protected Texture2D texture;

        protected Rectangle sourceRectangle;

        /// <summary>
        /// Extra drawing origin in source pixels, on top of the view's own XOrigin and YOrigin.
        /// </summary>
        protected Vector2 origin;

        protected Color color;

        protected BlendState blendState;

        protected SpriteEffects spriteEffect;

        private static Color tempColor;

        /// <summary>
        /// The copy keeps DrawOrder and shares the texture and the SpriteBatch.
        /// </summary>
        public static AMImage ImageWithAMImage(AMImage i)
        {
            AMImage helper = new AMImage(i.Game, i.spriteBatch);
            helper.Texture = i.Texture;
            helper.SourceRectangle = i.SourceRectangle;
            helper.origin = i.origin;
            helper.Color = i.Color;
            helper.BlendState = i.BlendState;
            helper.SpriteEffect = i.spriteEffect;
            helper.X = i.X;
            helper.Y = i.Y;
            helper.Width = i.Width;
            helper.Height = i.Height;
            helper.XOrigin = i.XOrigin;
            helper.YOrigin = i.YOrigin;
            helper.Rotation = i.Rotation;
            helper.Scale = i.Scale;
            helper.Opacity = i.Opacity;
            helper.InputBounds = i.InputBounds;
            helper.AllowInput = i.AllowInput;
            helper.DrawOrder = i.DrawOrder;
            return helper;
        }

        public AMImage(Game theGame) : this(theGame, null)
        {
        }

        public AMImage(Game theGame, SpriteBatch theSpriteBatch) : base(theGame)
        {
            spriteBatch = theSpriteBatch;
            color = Color.White;
        }

        /// <summary>
        /// Setting a texture also sets SourceRectangle to the whole texture.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                if (texture != null)
                {
                    sourceRectangle = texture.Bounds;
                }
            }
        }

        public Rectangle SourceRectangle
        {
            get { return sourceRectangle; }
            set { sourceRectangle = value; }
        }

        public float SourceWidth
        {
            get { return sourceRectangle.Width; }
        }

        public float SourceHeight
        {
            get { return sourceRectangle.Height; }
        }

        public Vector2 Origin
        {
            get { return origin; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public BlendState BlendState
        {
            get { return blendState; }
            set { blendState = value; }
        }

        public SpriteEffects SpriteEffect
        {
            get { return spriteEffect; }
            set { spriteEffect = value; }
        }

        /// <summary>
        /// Keeps Width and sets Height so the image has the source rectangle's proportions.
        /// </summary>
        public void SetHeightFromAspectRatio()
        {
            Height = Width * SourceHeight / SourceWidth;
        }

        /// <summary>
        /// Keeps Height and sets Width so the image has the source rectangle's proportions.
        /// </summary>
        public void SetWidthFromAspectRatio()
        {
            Width = Height * SourceWidth / SourceHeight;
        }

        protected override void LoadContent()
        {
            // Images built without a SpriteBatch get their own here, which Draw needs.
            if (spriteBatch == null)
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (texture != null && sourceRectangle.Width > 0 && sourceRectangle.Height > 0)
            {
                // Drawn at zero in local space, so GlobalTransform supplies position, rotation,
                // scale and the view origin; the scale maps source pixels onto Width and Height.
                spriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null, null, null, GlobalTransform);
                tempColor = color * MultipliedOpacity;
                spriteBatch.Draw(texture, Vector2.Zero, sourceRectangle, tempColor, 0, origin,
                    new Vector2(Width / SourceWidth, Height / SourceHeight), spriteEffect, 0f);
                spriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}
