/*
 * A view that draws only when its transformed box overlaps a render area derived from
 * RenderRectangle. UpdateLocalTransform maps the rectangle's corners through globalTransform into
 * renderBounds, then calls UpdateDimensions. UpdateDimensions maps the view's own corners (0,0)
 * and (Width,Height) and stores the overlap result in the render flag. Setting Width or Height
 * recomputes only the flag. Draw reads the flag and skips the whole subtree when it is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Artificial.Everywhere;

namespace Artificial.Mirage
{
	/// <summary>
	/// This views only displays its region if it intersects with RenderBounds
	/// Can be used on the root view to speed up performance
	/// </summary>
	public class AMBoundingView : AMView
	{
		/// <summary>
		/// The view's own corners after transformation by globalTransform, rewritten on every
		/// UpdateDimensions call.
		/// </summary>
		protected Vector2 topLeft = new Vector2();
		protected Vector2 bottomRight = new Vector2();
		/// <summary>
		/// Area the view is tested against, rebuilt from renderRectangle in UpdateRenderBounds.
		/// </summary>
		protected RectangleF renderBounds = new RectangleF();
		protected bool render = false;

		/// <summary>
		/// Copies geometry, input settings and RenderRectangle onto a new view. The Width and
		/// Height setters run first, while RenderRectangle is still empty, so render is true until
		/// the next transform update or size change.
		/// </summary>
		public static AMBoundingView BoundingViewWithView(AMBoundingView theView)
		{
			return new AMBoundingView(theView.Game) 
			{ 
				X = theView.X, 
				Y = theView.Y, 
				XOrigin = theView.XOrigin, 
				YOrigin = theView.YOrigin, 
				Rotation = theView.Rotation, 
				Scale = theView.Scale, 
				Width = theView.Width, 
				Height = theView.Height, 
				Opacity = theView.Opacity, 
				InputBounds = theView.InputBounds, 
				AllowInput = theView.AllowInput, 
				RenderRectangle = theView.RenderRectangle         
			};
		}

		private RectangleF renderRectangle;
		public RectangleF RenderRectangle
		{
			get { return this.renderRectangle; }
			set { this.renderRectangle = value; }
		}

		/// <summary>
		/// Scratch vectors shared by every instance, overwritten on each UpdateRenderBounds call.
		/// </summary>
		private static Vector2 tLeft = new Vector2();
		private static Vector2 bRight = new Vector2();

		static AMBoundingView()
		{
		
		}

		private static bool initialized = false;
		public AMBoundingView(Game theGame)
			: this(theGame, RectangleF.Empty)
		{

		}

		public AMBoundingView(Game theGame, RectangleF theRenderRectangle)
			: base(theGame)
		{
			RenderRectangle = theRenderRectangle;
			// Bounding views start with input disabled.
			AllowInput = false;
		}

		public override float Width
		{
			get { return base.Width; }
			set 
			{ 
				base.Width = value; 
				// The bottom-right corner depends on the size, so the visibility test is redone.
				UpdateDimensions(); 
			}
		}

		public override float Height
		{
			get { return base.Height; }
			set 
			{ 
				base.Height = value;
				UpdateDimensions();      
			}
		}

		public override void UpdateLocalTransform()
		{
			base.UpdateLocalTransform();
			// The corners depend on globalTransform, so the bounds are rebuilt after each
			// transform update.
			UpdateRenderBounds();
		}

		private void UpdateDimensions()
		{
			topLeft.X = 0;
			topLeft.Y = 0;
			Vector2.Transform(ref this.topLeft, ref this.globalTransform, out this.topLeft);

			bottomRight.X = Width;
			bottomRight.Y = Height;
			// Example: corners (10,10) and (110,60) against bounds X 0, width 100 overlap because
			// 10 <= 100 and 110 >= 0. A top-left X of 150 fails the first test and sets render to
			// false.
			Vector2.Transform(ref this.bottomRight, ref this.globalTransform, out this.bottomRight);

			// An empty render rectangle means always draw. Otherwise the view draws when the
			// rectangle between its transformed top-left and bottom-right corners overlaps
			// renderBounds.
			if (this.renderRectangle.IsEmpty()
				|| (this.topLeft.X <= this.renderBounds.X + this.renderBounds.Width
					&& this.bottomRight.X >= this.renderBounds.X
					&& this.topLeft.Y <= this.renderBounds.Y + this.renderBounds.Height
					&& this.bottomRight.Y >= this.renderBounds.Y))
			{
				this.render = true;
			}
			else
			{
				this.render = false;
			}
		}

		private void UpdateRenderBounds()
		{
			tLeft.X = renderRectangle.X;
			tLeft.Y = renderRectangle.Y;
			Vector2.Transform(ref tLeft, ref this.globalTransform, out tLeft);

			bRight.X = renderRectangle.X + renderRectangle.Width;
			bRight.Y = renderRectangle.Y + renderRectangle.Height;
			Vector2.Transform(ref bRight, ref this.globalTransform, out bRight);

			this.renderBounds.X = renderRectangle.X * Scale;
			this.renderBounds.Y = renderRectangle.Y * Scale;
			// Width and height are the spans between the transformed corners.
			this.renderBounds.Width = bRight.X - tLeft.X;
			this.renderBounds.Height = bRight.Y - tLeft.Y;

			// The render flag depends on the new bounds, so it is recomputed here.
			UpdateDimensions();
		}

		public override void Draw(GameTime gameTime)
		{
			if (render)
			{
				base.Draw(gameTime);
			}
		}
	}
}
