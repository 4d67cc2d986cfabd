using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Artificial;
using Artificial.Mirage;
using DoP.Other;

namespace DoP.GUI
{
	/// <summary>
	/// Brings a hidden view in with a blast: after the delay the view fades in and swells to
	/// maxScale and back, while a shine sprite flares up and dies out over it.
	/// </summary>
	public static class DOPBlast
	{
		public static string ShineSpriteName = "blast.png";
		public static float DefaultMaxScale = 1.4f;

		public static void BlastWithSpriteLoaderOnViewDurationDelayXOriginYOrigin(SpriteLoader spriteLoader, AMView view, float duration, float delay, float xOrigin, float yOrigin)
		{
			BlastWithSpriteLoaderOnViewDurationDelayMaxScaleXOriginYOrigin(spriteLoader, view, duration, delay, DefaultMaxScale, xOrigin, yOrigin);
		}

		/// <summary>
		/// The shine is centred on the point xOrigin, yOrigin (fractions of the view's size) and
		/// removed when it has died out.
		/// </summary>
		public static void BlastWithSpriteLoaderOnViewDurationDelayMaxScaleXOriginYOrigin(SpriteLoader spriteLoader, AMView view, float duration, float delay, float maxScale, float xOrigin, float yOrigin)
		{
			float half = duration * 0.5f;
			float scale = view.Scale;

			AMImage shine = spriteLoader.ImageFromSpriteWidthOriginPercentage(ShineSpriteName, view.Width, new Vector2(0.5f, 0.5f));
			shine.BlendState = BlendState.Additive;
			shine.AllowInput = false;
			shine.Opacity = 0;
			shine.Scale = 0.5f;
			view.Subviews.Add(shine);
			shine.X = view.Width * xOrigin;
			shine.Y = view.Height * yOrigin;

			view.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, half, delay, TransitionCurve.EaseInOutSine);
			view.ScaleAnimation.AnimateToDurationDelayTransitionCompletion(scale * maxScale, half, delay, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				view.ScaleAnimation.AnimateToDurationTransitionCompletion(scale, half, TransitionCurve.EaseInOutSine);
			});
			shine.ScaleAnimation.AnimateToDurationDelayTransitionCompletion(maxScale, duration, delay, TransitionCurve.EaseInOutSine);
			shine.OpacityAnimation.AnimateToDurationDelayTransitionCompletion(1f, half, delay, TransitionCurve.EaseInOutSine, delegate(bool completed) {
				shine.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, half, TransitionCurve.EaseInOutSine, delegate(bool done) {
					view.Subviews.Remove(shine);
				});
			});
		}
	}
}
