/*
 * Draws a white rectangle over this view's area whose opacity is animated to fade to and from
 * white. StartWithCompletion ramps the opacity to 1 over FadeDuration and calls the completion
 * when the ramp ends. The transitioning flag ignores repeated starts until one of the End methods
 * fades back to 0 and clears it. Draw does nothing while the opacity is 0.
 */
using Artificial;
using Artificial.Mirage;
using Artificial.Spectrum;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace DoP.GUI
{
	public class Fade : AMView
	{
		
		private PrimitiveBatch primitiveBatch;
		
		public Fade (Game theGame) : base (theGame)
		{
			Opacity = 0;
			transitioning = false;

			FadeDuration = 1f;
		}

		public float FadeDuration{get;set;}
		
		private bool transitioning = false;
		
		
		protected override void LoadContent ()
		{
			primitiveBatch = new PrimitiveBatch(GraphicsDevice);
		}
		
		public void StartWithCompletion(CompletionDelegate completion)
		{
			if(transitioning)
				return;
			
			OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1, FadeDuration, 0, TransitionCurve.EaseInQuad, completion);
			transitioning = true;
		}
		
		
		
		private static Color white = Color.White;
		
		public override void Draw (GameTime gameTime)
		{
			
			float opacity = Opacity;
			
			if(opacity == 0)
				return;
			
			
			primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffectTransformMatrix(BlendState.AlphaBlend, null, RasterizerState.CullClockwise, null, GlobalTransform);
			
			white.PackedValue = 0xffffffff;			
			white= white*opacity;
			
			primitiveBatch.FillRectangleAtWidthHeightColor(new Vector2(Width*0.5f, Height*0.5f), Width, Height, white);
			
			primitiveBatch.End();
		}
		
		/// <summary>
		/// Sets the opacity to 1 first, so the fade-out begins from full white even if the fade-in
		/// was still running.
		/// </summary>
		public void EndFromFull()
		{
			Opacity = 1;
			End();
		}
		
		public void End()
		{
			EndWithDelay(0);
		}
		
		public void EndWithDelay(float delay)
		{
			OpacityAnimation.AnimateToDurationDelayTransitionCompletion(0, FadeDuration, delay, TransitionCurve.EaseOutQuad, null);
			// The flag clears as soon as the fade-out starts, so a new StartWithCompletion may
			// interrupt it.
			transitioning = false;
		}
		
		public override void Unload ()
		{
			primitiveBatch = null;
			
			base.Unload ();
		}
	}

}
