/*
 * Draws a label-based button that crossfades to a glowing copy of its label while touched,
 * optionally over a resting background image with a touched image faded in on top. The constructor
 * stacks the views as subviews and hooks touch events. FadeIn runs on TouchOn and FadeOut on
 * TouchOff; both animate over the same timeInterval. FadeIn shrinks the button from maxScale to
 * minScale when ScaleOnTouch is set, and FadeOut always animates back to maxScale. The Scale
 * override keeps that pair in step with the scale set by callers. Releasing the button logs its
 * label text.
 */
using System;
using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using DoP.Other;
using DoP.Sound;

namespace DoP.GUI
{

	public class DOPShineButton : AMButton
	{

		protected AMView defaultView;
		protected AMView touchOnView;
		
		protected AMImage backgroundDefault;
		protected AMImage backgroundOn;

		protected float timeInterval = 0f;
		
		protected float minScale = 0.95f;
		protected float maxScale = 1f;
		
		protected float maxBackgroundOpacity = 0.3f;
		
		/// <summary>
		/// With background, the "_t" texture is the touched image and the other the resting one;
		/// only that variant scales on touch.
		/// </summary>
		public static DOPShineButton Button(TalroDor game, string name, Color fontColor, float fontSize, bool background)
		{
			// The second label copies the first and only swaps in the glowing font, so it serves
			// as the touchOnView that FadeIn brings from opacity 0 to 1.
			var label = new AMLabel(game, game.SpriteBatch, Fonts.Dominican(), name, fontColor, fontSize, VerticalAlign.Middle, HorizontalAlign.Center);
			var label2 = AMLabel.LabelWithLabel(label);
			label2.Font = Fonts.DominicanWhiteGlow();
			
			// Passed as the constructor's time, so every fade and scale animation on this button
			// lasts 0.15 seconds.
			float shineTime = 0.15f;
			
			DOPShineButton button = null;
			
			if(background)
			{
				var offTexture = game.MenuContent.Load<Texture2D>("more-games-btn"); 
				var onTexture = game.MenuContent.Load<Texture2D>("more-games-btn_t"); 
				
				button = new DOPShineButton(game, label, label2, onTexture, offTexture, shineTime);
				button.ScaleOnTouch = true;
			}
			else
			{
				button = new DOPShineButton(game, label, label2, shineTime);
			}
			
			return button;
		}
		
		
		public DOPShineButton(Game theGame, AMView defView, AMView onView, float time)
			:this(theGame, defView, onView, null, null, time)
		{
		}		
		
		/// <summary>
		/// defView must be non-null, because its size sets the initial InputBounds below; onView
		/// and either texture may be null.
		/// </summary>
		public DOPShineButton(Game theGame, AMView defView, AMView onView, Texture2D onTexture, Texture2D offTexture, float time) : base(theGame)
		{
			defaultView = defView;
			touchOnView = onView;
			
			
			Subviews.Add(defaultView);
			if(touchOnView != null)
				Subviews.Add(touchOnView);
			
			
			maxBackgroundOpacity = 0.3f;
			
			// The backing fields are set directly instead of through the properties, whose setters
			// need both background images to exist. A height of -1 marks the height as derived
			// from the texture's aspect ratio.
			backgroundWidth = 10f;
			backgroundHeight = -1;
			
			
			TalroDor game = (TalroDor) theGame;
			if(offTexture != null)
			{
				backgroundDefault = new AMImage(Game, game.SpriteBatch);
				backgroundDefault.Texture = offTexture;
				backgroundDefault.SourceRectangle = new Rectangle(0, 0, backgroundDefault.Texture.Width, backgroundDefault.Texture.Height);
				backgroundDefault.Width = BackgroundWidth; 
				backgroundDefault.SetHeightFromAspectRatio();
				backgroundDefault.SetOriginByPercentageWidthHeight(0.5f, 0.5f);

				Subviews.Add(backgroundDefault);
				// DrawOrder ascends from the resting background (-2) and the touched background
				// (-1) to the glow label (1) and the default label (2).
				backgroundDefault.DrawOrder = -2;
				
				
				// The resting image stays fully opaque; only backgroundOn's opacity is animated,
				// up to maxBackgroundOpacity.
				backgroundDefault.Opacity = 1f;
				
				backgroundDefault.AllowInput = false;
				
			}
			
			
			if(onTexture != null)
			{
				backgroundOn = new AMImage(Game, game.SpriteBatch);
				backgroundOn.Texture = onTexture;
				backgroundOn.SourceRectangle = new Rectangle(0, 0, backgroundOn.Texture.Width, backgroundOn.Texture.Height);
				backgroundOn.Width = BackgroundWidth; 
				backgroundOn.SetHeightFromAspectRatio();
				backgroundOn.SetOriginByPercentageWidthHeight(0.5f, 0.5f);

				Subviews.Add(backgroundOn);
				backgroundOn.DrawOrder = -1;
				
				
				backgroundOn.Opacity = 0f;
				
				backgroundOn.AllowInput = false;
			}
			
			
			ScaleOnTouch = false;
			
			minScale = 0.95f;
			maxScale = 1f;
			
			if(touchOnView != null)
			{
				touchOnView.Opacity = 0f;
				touchOnView.DrawOrder = 1;
			}

			if(defaultView != null)
				defaultView.DrawOrder = 2;
			
			AllowInput = true;
			
			timeInterval = time;
			
			// The bounds are centred on the origin, matching the centred origin used by the
			// backgrounds. For example, a 100×40 label gives a rectangle from (-50,-20) of size
			// 100×40. The BackgroundWidth and BackgroundHeight setters later replace these with
			// the background's size.
			InputBounds = new RectangleF(-defaultView.Width/2, -defaultView.Height/2, defaultView.Width, defaultView.Height);
			
			TouchOn += FadeIn;
			
			TouchOff += FadeOut;
			
			TouchReleased += ButtonPressed;
			
			SoundEffects.EnableButtonSoundFor(this);
		}
		

		public string Text
		{
			// Returns null when the default view is not a label.
			get
			{
				if(defaultView is AMLabel)
				{
					var tempLabel = (AMLabel)defaultView;
					return tempLabel.Text;
				}
				
				return null;
			}
			
			// Both labels get the same text so the glow copy stays aligned with the resting one.
			set
			{
				if(defaultView is AMLabel)
				{
					var tempLabel = (AMLabel)defaultView;
					tempLabel.Text = value;
				}
				
				if(touchOnView is AMLabel)
				{
					var tempLabel = (AMLabel)touchOnView;
					tempLabel.Text = value;
				}
			}
		}

		
		public override float Scale
		{
			get
			{
				return base.Scale;
			}
			
			// Touch shrinks the button by 0.05 from whatever scale is set: a value of 1.2 makes
			// FadeIn animate to 1.15 and FadeOut back to 1.2.
			set
			{
				base.Scale = value;
				minScale = value - 0.05f;
				maxScale = value;
			}
			
		}

		public AMView DefaultView
		{
			get{return defaultView;}
		}
		
		public AMView TouchOnView
		{
			get{return touchOnView;}
		}
		
		public bool ScaleOnTouch{get;set;}
		
		
		private float backgroundWidth;
		public float BackgroundWidth
		{
			get{return backgroundWidth;}
			// Needs both background images. When no positive height is set, the height follows
			// each texture's aspect ratio; otherwise both images get the fixed height. Input
			// bounds are then rebuilt from backgroundOn's size.
			set
			{
				backgroundWidth = value;
				backgroundOn.Width  = backgroundDefault.Width = value;
				if(backgroundHeight<=0)
				{
					backgroundOn.SetHeightFromAspectRatio();
					backgroundDefault.SetHeightFromAspectRatio();
				}
				else
				{
					backgroundOn.Height = backgroundDefault.Height = backgroundHeight;
				}
				InputBounds = new RectangleF(-backgroundOn.Width/2, -backgroundOn.Height/2, backgroundOn.Width, backgroundOn.Height);
			}
		}
		
		private float backgroundHeight;
		public float BackgroundHeight
		{
			get{return backgroundHeight;}
			// The mirror of BackgroundWidth: a width of 0 or less lets each image derive its width
			// from its aspect ratio, and otherwise the stored width is reapplied.
			set
			{
				backgroundHeight = value;
				backgroundOn.Height = backgroundDefault.Height = value;
				if(backgroundWidth<=0)
				{
					backgroundOn.SetWidthFromAspectRatio();
					backgroundDefault.SetWidthFromAspectRatio();
				}
				else
				{
					backgroundOn.Width = backgroundDefault.Width = backgroundWidth;
				}
				InputBounds = new RectangleF(-backgroundOn.Width/2, -backgroundOn.Height/2, backgroundOn.Width, backgroundOn.Height);
			}
		}
		
		public float MaxBackgroundOpacity
		{			
			get{return maxBackgroundOpacity;}
			set{maxBackgroundOpacity = value;}
		}
		
		
		/// <summary>
		/// Runs on TouchReleased and writes the label text to the crash-report log; it does nothing
		/// for non-label views.
		/// </summary>
		private void ButtonPressed(object sender)
		{
			if(defaultView != null && defaultView is AMLabel)
			{
				var label = (AMLabel)defaultView;
				Com.Crashlytics.Android.Crashlytics.Log("Pressed button: " + label.Text);
			}
		}
		
		private void FadeIn(object sender)
		{
			if (touchOnView != null)
			{
				touchOnView.OpacityAnimation.AnimateToDurationTransitionCompletion(1f, timeInterval, TransitionCurve.EaseInOutSine, null);
			}

			if (ScaleOnTouch)
			{
				ScaleAnimation.AnimateToDurationTransitionCompletion(minScale, timeInterval, TransitionCurve.EaseInOutSine, null);
			}
			// The touched background only fades in when both images exist, and then only up to
			// maxBackgroundOpacity rather than to full opacity.
			if (backgroundDefault != null && backgroundOn != null)
			{
				backgroundOn.OpacityAnimation.AnimateToDurationTransitionCompletion(maxBackgroundOpacity, timeInterval, TransitionCurve.EaseInOutSine, null);
			}
			
		}
		
		private void FadeOut(object sender)
		{
			// If the glow fade-in has not finished, it is first completed over the remaining share
			// of the interval, and only then faded out. For example, with an interval of 0.15 and
			// a progress of 0.4, it spends 0.09 s reaching 1 and then 0.15 s fading to 0. This way
			// even a quick tap shows the full glow.
			if (touchOnView != null && touchOnView.OpacityAnimation.Percentage != 1f)
			{
				
				var time = Math.Abs(timeInterval * (1-touchOnView.OpacityAnimation.Percentage));
				// Locals are captured so the completion callback does not read the fields, which
				// Unload sets to null.
				var on = touchOnView;
				var fadeOutTime = timeInterval;
				touchOnView.OpacityAnimation.AnimateToDurationTransitionCompletion(1f, time, TransitionCurve.EaseInOutSine, 
					delegate(bool completion)
					{
						if(completion)
						{
							on.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, fadeOutTime, TransitionCurve.EaseInOutSine, null);
						}
					});
			}
			else if (touchOnView != null)
			{
				touchOnView.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, timeInterval, TransitionCurve.EaseInOutSine, null);
			}
			
			// Runs whether or not ScaleOnTouch is set; with no shrink this animates toward the
			// scale the button already has.
			ScaleAnimation.AnimateToDurationTransitionCompletion(maxScale, timeInterval, TransitionCurve.EaseInOutSine, null);
			
			if (backgroundDefault != null && backgroundOn != null)
			{
				backgroundOn.OpacityAnimation.AnimateToDurationTransitionCompletion(0f, timeInterval, TransitionCurve.EaseInOutSine, null);
			}
			
		}
		
		/// <summary>
		/// References are cleared before the base unload.
		/// </summary>
		public override void Unload()
		{
			defaultView = null;
			touchOnView = null;
			backgroundDefault = null;
			backgroundOn = null;
			
			
			base.Unload();
		}
	}
}
