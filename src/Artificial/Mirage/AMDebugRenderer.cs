/*
 * A debug overlay that walks a root view's tree and outlines each view in the view's own
 * coordinate space. It marks each view's origin, shades local input bounds in lime and outlines
 * global input bounds in screen space. LoadContent must run before Draw because Draw uses the
 * PrimitiveBatch it creates. The root itself is not drawn, only its descendants.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Artificial.Spectrum;

namespace Artificial.Mirage
{
	public class AMDebugRenderer : AMView
	{
		public AMView RootView { get; set; }
		protected PrimitiveBatch primitiveBatch;

		public AMDebugRenderer(Game theGame, AMView root)
			: base(theGame)
		{
			this.RootView = root;
			// The high draw order puts the overlay after ordinary components.
			DrawOrder = 999999;
		} 
		
		protected override void LoadContent()
		{
			primitiveBatch = new PrimitiveBatch(this.GraphicsDevice);
		}
		
		public override void Draw(GameTime gameTime)
		{
			if (RootView == null)
			{
				return;
			}
			List<AMView> views = RootView.OrderedSubviews;
			// Views are visited from last to first in OrderedSubviews, and each subtree is
			// finished before its earlier sibling.
			for (int i = views.Count - 1; i >= 0; i--)
			{
				DrawView(views[i]);
            }
		}
		
		private void DrawView(AMView view)
		{
			AMImage image = view as AMImage;
		
			primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffectTransformMatrix(BlendState.AlphaBlend, null, RasterizerState.CullNone, null,
				view.GlobalTransform);
		
			Color color = Color.White;
			float width = view.Width;
			float height = view.Height;
			Vector2 center = new Vector2(width * 0.5f, height * 0.5f);
			Vector2 origin = new Vector2(view.XOrigin, view.YOrigin);
			if (image != null)
			{
				// Images shift the box by their origin as a fraction of source size. Example:
				// Origin.X 32, SourceWidth 64 and Width 100 move the center left by 50.
				center.X -= image.Origin.X / (image.SourceWidth) * image.Width;
				center.Y -= image.Origin.Y / (image.SourceHeight) * image.Height;
			}
			primitiveBatch.FillRectangleAtWidthHeightColor(center, width, height, Color.Multiply(color, 0.03f));
			primitiveBatch.DrawRectangleAtWidthHeightColor(center, width, height, Color.Multiply(color, 0.5f));
			
			// A small four-segment circle marks the view's origin.
			primitiveBatch.DrawCircleAtRadiusDivisionsColor(origin, 1, 4, Color.Gray);
	
			if (!view.InputBounds.IsEmpty())
			{
				center.X = view.InputBounds.X + view.InputBounds.Width * 0.5f;
				center.Y = view.InputBounds.Y + view.InputBounds.Height * 0.5f;
				width = view.InputBounds.Width;
				height = view.InputBounds.Height;
			
				primitiveBatch.FillRectangleAtWidthHeightColor(center, width, height, Color.Lime * 0.1f);
			}
	
			primitiveBatch.End();
	
			if (!view.GlobalInputBounds.IsEmpty())
			{
				// No transform matrix is passed here, because global input bounds are already in
				// screen space.
				primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerState(BlendState.AlphaBlend, null, RasterizerState.CullNone);
			
				center.X = view.GlobalInputBounds.X + view.GlobalInputBounds.Width * 0.5f;
				center.Y = view.GlobalInputBounds.Y + view.GlobalInputBounds.Height * 0.5f;
				width = view.GlobalInputBounds.Width;
				height = view.GlobalInputBounds.Height;
				
				primitiveBatch.DrawRectangleAtWidthHeightColor(center, width, height, Color.Lime * 0.1f);
				primitiveBatch.End();
			}
	
			List<AMView> subviews = view.OrderedSubviews;
			for (int i = subviews.Count - 1; i >= 0; i--)
			{
				DrawView(subviews[i]);
			}
		}
	}
}
