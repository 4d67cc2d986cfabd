/*
 * A view that draws one string in a sprite font, scaled by FontSize divided by the font's
 * LineSpacing so that FontSize sets the line height in view units. Changing the font, text, size
 * or alignment measures the string again, writes Width and Height, resets the origin animations
 * for the chosen alignment and rebuilds the local transform. Draw opens its own sprite batch pass
 * with the view's GlobalTransform and blend state, and fades the color by MultipliedOpacity. The
 * sprite batch is either passed in or created in LoadContent.
 */
namespace Artificial.Mirage
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    public class AMLabel : AMView
    {
        #region Initialization
		
		protected SpriteBatch spriteBatch;
		
		protected SpriteFont font;
		
		protected float fontSize;
		
		protected string text;
		
		protected Color color;
		
		protected BlendState blendState;
		
		protected HorizontalAlign horizontalAlign;
		
		protected VerticalAlign verticalAlign;
		
		/// <summary>
		/// Scratch values shared by all labels; tempColor is overwritten at the start of each Draw,
		/// so it carries nothing between calls.
		/// </summary>
		private static Vector2 zero;
		
		private static Color tempColor;
		
		private static bool initialized = false;
		
		static AMLabel()
		{
			if (initialized) return;
			initialized = true;
			
			zero = Vector2.Zero;
			tempColor = new Color();
		}
		
		/// <summary>
		/// Copies the view and label settings into a new label. The sprite batch is not copied, so
		/// the copy creates its own in LoadContent.
		/// </summary>
		public static  AMLabel LabelWithLabel(AMLabel l)
		{
			AMLabel helper;
			helper = new AMLabel(l.Game);
			helper.X = l.X;
			helper.Y = l.Y;
			helper.Rotation = l.Rotation;
			helper.Scale = l.Scale;
			helper.Width = l.Width;
			helper.Height = l.Height;
			helper.Opacity = l.Opacity;
			helper.InputBounds = l.InputBounds;
			helper.AllowInput = l.AllowInput;
			helper.Font = l.Font;
			helper.FontSize = l.FontSize;
			helper.Text = l.Text;
			
			// Builds a color with the same value from its float components.
			helper.Color = new Color(l.Color.ToVector4());
			helper.BlendState = l.BlendState;
			helper.VerticalAlign = l.VerticalAlign;
			helper.HorizontalAlign = l.HorizontalAlign;
			
			return helper;
		}

        public AMLabel(Game theGame) : base(theGame)
        {
            // With no font or text set yet, UpdateSizeAndOrigin returns early, so Width and Height
            // stay unchanged.
            FontSize = 1;
            Color = Color.White;
            AllowInput = false;
        }
        
        public AMLabel(Game theGame, SpriteBatch theSpriteBatch) : base(theGame)
        {
            this.spriteBatch = theSpriteBatch;
            FontSize = 1;
            Color = Color.White;
            AllowInput = false;
        }
        
        public AMLabel(Game theGame, SpriteFont nfont, string ntext, Color ncolor, float nsize) : this(theGame, nfont, ntext, ncolor, nsize, VerticalAlign.Top, HorizontalAlign.Left)
		{
		}
		
	    public AMLabel(Game theGame, SpriteBatch theSpriteBatch, SpriteFont nfont, string ntext, Color ncolor, float nsize) : this(theGame, theSpriteBatch, nfont, ntext, ncolor, nsize, VerticalAlign.Top, HorizontalAlign.Left)
		{
		}
		
		/// <summary>
		/// Passes a null sprite batch, which LoadContent later replaces with a new one.
		/// </summary>
		public AMLabel(Game theGame, SpriteFont nfont, string ntext, Color ncolor, float size, VerticalAlign vAlign, HorizontalAlign hAlign)
            : this(theGame, null, nfont, ntext, ncolor, size, vAlign, hAlign)
        {
        }
        
        public AMLabel(Game theGame, SpriteBatch spriteBatch, SpriteFont nfont, string ntext, Color ncolor, float size, VerticalAlign vAlign, HorizontalAlign hAlign) : base(theGame)
        {
            this.spriteBatch = spriteBatch;
            // Each of these setters measures again. Alignment is set last, so the final origin
            // reflects the complete font, text and size.
            Font = nfont;
            Text = ntext;
            Color = ncolor;
            FontSize = size;
            
            VerticalAlign = vAlign;
            HorizontalAlign = hAlign;
        }
        
        
        #endregion
        
        #region Properties.
        
        public SpriteFont Font {
        	get { return font; }
        	set
        	{
        		font = value;
        		UpdateLocalTransform();
        	}
        }
        
        public float FontSize {
        	get { return fontSize; }
        	set { fontSize = value; UpdateLocalTransform();}
        }
        
        public string Text {
        	get { return text; }
        	set
        	{
        		text = value;
        		UpdateLocalTransform();
        	}
        }
        
        /// <summary>
        /// Color and blend state do not change the measured size, so these setters skip the
        /// transform update.
        /// </summary>
        public Color Color {
            get { return color; }
            set { color = value; }
        }
        
       	public BlendState BlendState {
        	get { return blendState; }
        	set { blendState = value; }
        }
        
        public HorizontalAlign HorizontalAlign {
        	get { return horizontalAlign; }
        	set { horizontalAlign = value; UpdateLocalTransform();}
        }
        
        public VerticalAlign VerticalAlign {
        	get { return verticalAlign; }
        	set {verticalAlign = value; UpdateLocalTransform(); }
        }
        
        public override void UpdateLocalTransform()
        {
        	// The size and origin are set first, so the base class rebuilds the transform from the
        	// new values.
        	UpdateSizeAndOrigin();
        	base.UpdateLocalTransform();
        }
        
        // Updates Width, Height and the origin from the measured text.
        private void UpdateSizeAndOrigin()
        {
        	if (font == null || text == null)
        		return;
        	// For example, a string measuring 200 by 40 in a font with LineSpacing 40 and FontSize
        	// 20 is scaled by 0.5 to 100 by 20. Center and Middle alignment then put the origin at
        	// (50, 10).
        	Vector2 size = font.MeasureString(text) * (fontSize / font.LineSpacing);
        	Width = size.X;
        	Height = size.Y;
        	
        	switch (horizontalAlign)
			{
				case HorizontalAlign.Left :
					XOriginAnimation.ResetValueTo(0);
					break;
					
				case HorizontalAlign.Center :
					XOriginAnimation.ResetValueTo(size.X / 2);
					break;
				
				case HorizontalAlign.Right :
					XOriginAnimation.ResetValueTo(size.X);
					break;
				// Custom leaves the current X origin as it is, so it can be set directly.
				case HorizontalAlign.Custom :
					break;
			}
			
			switch (verticalAlign)
			{
				case VerticalAlign.Top:
					YOriginAnimation.ResetValueTo(0);
					break;
			
				case VerticalAlign.Middle:
					YOriginAnimation.ResetValueTo(size.Y / 2);
					break;
			
				case VerticalAlign.Bottom:
					YOriginAnimation.ResetValueTo(size.Y);
					break;
				
				case VerticalAlign.Custom :
					break;
			}
			
        }
        #endregion
        
        #region Functions
        protected override void LoadContent()
        {
            // Created only when no batch was supplied to the constructor.
            if (spriteBatch == null)
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
            }
        }
        
        public override void Draw(GameTime gameTime)
        {
            if (font != null && text != null)
            {
                // Position, rotation and scale all come from GlobalTransform, so the string is
                // drawn at zero with no rotation. A null blend state gives the SpriteBatch
                // default.
                spriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null, null, null, GlobalTransform);
                tempColor = color;
                // Multiplying a Color by a float scales all four channels, which fades the text as
                // opacity falls.
                tempColor *= MultipliedOpacity;
                // Uses the same scale as UpdateSizeAndOrigin, so the drawn text matches Width and
                // Height.
                spriteBatch.DrawString(font, text, zero, tempColor, 0, zero, fontSize / font.LineSpacing, SpriteEffects.None, 0f);
                spriteBatch.End();
            }
            base.Draw(gameTime);
        }
        
        public override void Unload()
        {
            // After this call, Draw does nothing until a font is set again, because font is null.
            spriteBatch = null;
            font = null;
            blendState = null;
            base.Unload();
        }
        
        #endregion
        
    }
}
