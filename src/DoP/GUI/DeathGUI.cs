/*
 * Shows the danger and death feedback during gameplay as a full-screen white overlay and a pulsing
 * shine sprite along the bottom of the screen. Each Update derives a danger offset from how far
 * the grid has risen, then maps it to overlay opacity, shine alpha and death-sound intensity.
 * GameEnd switches to Dead, jumps to full white and fades out after a delay, raising
 * WhiteScreenAppeared and then WhiteScreenDisappeared. GameReset returns to Alive, hides the view
 * and raises WhiteScreenDisappeared. While the board is clearing, both effects ease back to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Artificial;
using Artificial.Everywhere;
using Artificial.Mirage;
using Artificial.Spectrum;
using DoP.Other;
using DoP.Sound;
using DoP.States;

namespace DoP.GUI
{
	public class DeathGUI : AMView
	{	
		protected PrimitiveBatch primitiveBatch;
		protected Rectangle fullScreenRectangle;

		protected Texture2D shineTexture;
		
		protected Gameplay gameplay;
		protected DeathMode mode;
		
		
		public static float deadWhiteDelayEnd = 1f;
		public static float deadEndFadeOutTime = 1.5f;
		
		protected AnimatableFloat shineAlpha;

		protected float pulseTime = 0f;
		protected float pulsesLeft = 0f;
		protected float pulseFactor = 0f;
		protected int pulseStage = 0;
		
		protected float previousOffset = 0f;
		
		protected event DeathGUIDelegate whiteScreenAppeared;
		public event DeathGUIDelegate WhiteScreenAppeared
		{
			add
			{
				whiteScreenAppeared += value;
			}
			remove
			{
				whiteScreenAppeared -= value;
			}
		}
		
		protected event DeathGUIDelegate whiteScreenDisappeared;
		public event DeathGUIDelegate WhiteScreenDisappeared
		{
			add
			{
				whiteScreenDisappeared += value;
			}
			remove
			{
				whiteScreenDisappeared -= value;
			}
		}
		
		public DeathGUI(Gameplay gp)
			:base(gp.Game)
		{
			gameplay = gp;
			shineAlpha = new AnimatableFloat();
			
			DrawOrder = 900;
			
			Opacity = 0f;
			
			IsVisible = false;
			
			gp.GameReset += GameReset;
			gp.GameEnd += GameEnd;
		}

		public DeathMode Mode
		{
			get{return mode;}
		}
		
		/// <summary>
		/// These are static, so every instance shares the shine geometry set up in Initialize.
		/// </summary>
		private static Vector3 position;
		private static Vector3 height;
		private static Vector3 width;
		private static Color tempColor = new Color();
		public override void Initialize()
		{
			base.Initialize();

			fullScreenRectangle = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
			
			width.X = GraphicsDevice.Viewport.Width;
			height.Y = GraphicsDevice.Viewport.Height*0.8f;
			
			position.X = width.X/2;
			// The shine sprite spans the full viewport width and 0.8 of its height, anchored at
			// horizontal centre and 1.05 of the height, just below the bottom edge.
			position.Y = GraphicsDevice.Viewport.Height*1.05f;
		}
		
		public bool IsVisible{get;set;}
		
		protected override void LoadContent()
		{
			TalroDor game = (TalroDor)Game;
			primitiveBatch = new PrimitiveBatch(GraphicsDevice);
			
			shineTexture = game.RetainedContent.Load<Texture2D>("explosion-shine");
		}
		
		
		
		private void GameReset(object sender)
		{
			mode = DeathMode.Alive;
			
			if(whiteScreenDisappeared != null)
				whiteScreenDisappeared(this);
			
			IsVisible = false;
		}

		private void GameEnd(object sender)
		{

			mode = DeathMode.Dead;

			Opacity = 1f;
			SoundEffects.UpdateDeathSoundIntensity(0);

			if(whiteScreenAppeared != null)
				whiteScreenAppeared(this);
			
			IsVisible = true;
			// Holds full white for deadWhiteDelayEnd (1 s), then fades to 0 over
			// deadEndFadeOutTime (1.5 s), hiding the view and raising the disappeared event when
			// the fade completes.
			OpacityAnimation.AnimateToDurationDelayTransitionCompletion(0f, deadEndFadeOutTime, deadWhiteDelayEnd, TransitionCurve.EaseInOutSine,
				delegate(bool completed)
			    {
					IsVisible = false;
					
					if(whiteScreenDisappeared != null)
						whiteScreenDisappeared(this);
				});
			
			
			shineAlpha.Value = 0;
		}
		
		public override void Update(GameTime gameTime)
		{
			
			base.Update(gameTime);
			
			// The shine animation advances before the pause check, so its timing still runs while
			// the game is paused.
			shineAlpha.UpdateWithElapsed(gameTime.ElapsedGameTime.TotalSeconds);
			
			if(gameplay.Paused)
			{
				SoundEffects.UpdateDeathSoundIntensity(0f);
				return;
			}
			
			if(mode == DeathMode.Dead)
			{
				// While Dead, the fade started by GameEnd is left to run undisturbed.
				return;
			}
			
			float newOffset = -(gameplay.VerticalOffset + gameplay.Playfield.Grid.Rows[0].VerticalOffset);
			
			
			if(gameplay.ClearingState != DoP.GameplayElements.GameplayClearingState.Normal)
			{
				
				if(gameplay.RecordScores)	
				{
					if(newOffset > 1.75f)
					{
						TalroDor.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
					}
				}
				
				
				if(!OpacityAnimation.Animating)
				{
					// The fade duration equals the current opacity in seconds: an overlay at 0.5
					// clears in 0.5 s. The shine fade below works the same way.
					OpacityAnimation.AnimateToDurationDelayTransitionCompletion(0f, Opacity, 0, TransitionCurve.EaseOutSine, null);
				}
				
				if(!shineAlpha.Animating)
				{
					shineAlpha.AnimateToDurationDelayTransitionCompletion(0f, shineAlpha.Value, 0, TransitionCurve.EaseOutSine, null);
				}
				
				pulseStage = 0;
				pulseFactor = 0.6f;
				
				
				SoundEffects.UpdateDeathSoundIntensity(0);
				
				return;
			
			}
			
			
			
			
			
			float opacity = 0f;
			float shine = 0f;
			
			// Sound intensity rises linearly with the offset and reaches 1 at an offset of 2.
			SoundEffects.UpdateDeathSoundIntensity(newOffset/2f);
			
			opacity = 0;
			shine = 0f;
			
			if(newOffset > 1 && newOffset < 2)
			{
				// White grows quadratically from an offset of 1 and is full by 1.9. For example,
				// an offset of 1.45 gives ((0.45)/0.9)² = 0.25.
				float a = Math.Min(1f, (float)Math.Pow((newOffset - 1)/0.9f, 2));
				
				opacity = Math.Max(opacity, a);
				
			}
			
			if(newOffset > 0 && newOffset < 2)
			{
				
				int t = (int) Math.Floor(newOffset);
				
				
				// Lower levels pulse faster: level 0 gives a rate of 2, and level 9 gives a rate
				// of 1.
				float rate = (9f-gameplay.Level)/9f+1f;
				
				// At level 0 with t = 0 this is 2·floor(4) = 8, so sin(8π·offset) completes four
				// full cycles per unit of offset. The power of 8 (4 once t is 1) narrows each peak
				// into a short flash.
				float pulsesPerSecond = 2*(float)Math.Floor((2 + t)*rate);
				
				float power = t == 0 ? 8 : 4;
				
				var s = (float)Math.Pow(Math.Sin(pulsesPerSecond*Math.PI*newOffset), power);			
				
				var factor = t == 0 ? 0.6f : 0.8f;
				
				shine = s*factor;				
			}
			
			
			
			
			if(newOffset >= 2)
			{
				opacity = 1;
				shine = 0;
			}
			
			
			
			// Computed values replace a running fade only when they are higher, so rising danger
			// interrupts a fade-out but falling danger does not cut it short.
			if(!OpacityAnimation.Animating || OpacityAnimation.Value < opacity)
				Opacity = opacity;
			
			if(!shineAlpha.Animating || shineAlpha.Value < shine)
				shineAlpha.Value = shine;
		}
		
		public override void Draw(GameTime gameTime)
		{
			
			if(Opacity == 0 && shineAlpha.Value == 0)
			{
				return;		
			}
			
			primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerState(BlendState.AlphaBlend, null, RasterizerState.CullNone);

			// Scaling opaque white by a float scales every channel, giving a premultiplied white
			// at that opacity.
			tempColor.PackedValue = 0xffffffff;
			tempColor = tempColor*Opacity;
			primitiveBatch.FillRectangleColor(fullScreenRectangle, tempColor);
			
			
			tempColor.PackedValue = 0xffffffff;
			tempColor = tempColor*shineAlpha.Value;
			
			primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(position, width, height, shineTexture, null, tempColor);
			
			primitiveBatch.End();
		}
		
		public override void Unload()
		{
			primitiveBatch = null;
			
			shineTexture = null;
			
			gameplay = null;
			
			shineAlpha = null;
			
			base.Unload();
		}
	}
}
