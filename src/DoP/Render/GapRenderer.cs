/*
 * Draws the glowing sky-grid rows behind the board and the flash and shine effects that play when
 * rows are cleared, and reports a combined strength and a strength-weighted height for those
 * flashes. Initialize builds one fixed Gap per playfield row and subscribes to grid, playfield,
 * camera and gameplay events. Clearing a row adds a short-lived Gap, and floating rows shift every
 * live Gap down. Update advances and removes live gaps each frame. The two Draw methods render
 * behind and in front of the board, and Unload unsubscribes the handlers.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Artificial.Spectrum;

using DoP.Render;
using DoP.States;
using DoP.GameplayElements;
#endregion

namespace DoP.Render
{
	public class GapRenderer : GameRendererComponent
	{
		#region Variables
		
		/// <summary>
		/// Loaded in LoadContent and used as the shine texture in both Draw methods.
		/// </summary>
		Sprite shineSprite;
		/// <summary>
		/// Stays null when the theme names no sky-grid texture, and then the row and gap grid pass
		/// is skipped.
		/// </summary>
		Texture2D rowTexture;
		
		PrimitiveBatch primitiveBatch;
		BasicEffect effect;
		
		/// <summary>
		/// One Gap per playfield row in ascending Y order from 1, never added to or removed after
		/// Initialize; the top-row loop relies on this order to stop early.
		/// </summary>
		List<Gap> rows;
		/// <summary>
		/// Live clear effects: added by RowClearedOnPlayfieldEventArgs and removed in Update once
		/// their Time passes 1.
		/// </summary>
		List<Gap> gaps;
		
		float power;
		/// <summary>
		/// Gap Y weighted by each gap's Power; it stays 0 while no gap has any power.
		/// </summary>
		float averageY;
		
		#endregion
		
		#region Properties
		
		public float Power
		{
			get
			{
				return this.power;
			}
		}
		
		public float AverageY
		{
			get
			{
				return this.averageY;
			}
		}
		
		#endregion
		
		#region Construction
		
		public GapRenderer(Game theGame) : base(theGame)
		{
			this.rows = new List<Gap>();
			this.gaps = new List<Gap>();
		}
		
		#endregion
		
		#region Initialization
		
		public override void Initialize()
		{
			base.Initialize();
			
			this.primitiveBatch = new PrimitiveBatch(this.GraphicsDevice);
			// VertexColorEnabled lets the per-sprite tint colours take effect, and TextureEnabled
			// lets the sprite textures show.
			this.effect = new BasicEffect(this.GraphicsDevice);
			
			this.effect.VertexColorEnabled = true;
            // The current matrices are copied here because the camera and gameplay events below
            // only report later changes.
            this.effect.View = camera.View;
            this.effect.Projection = camera.Projection;
			this.effect.World = gameplay.PlayfieldWorld;
			
			this.effect.TextureEnabled = true;
						
			// The static position's X is set once here to half the grid width, and no Draw method
			// changes it.
			tempPosition.X = gameplay.Playfield.Grid.Width * 0.5f;
			
			gameplay.Playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
			gameplay.Playfield.rowCleared += RowClearedOnPlayfieldEventArgs;

            this.camera.ViewUpdated += CameraViewUpdated;
            this.camera.ProjectionUpdated += CameraProjectionUpdated;

            this.gameplay.VerticalOffsetChanged += CameraWorldUpdated;
			
			//initialize rows
			for (int i = 1; i <= gameplay.Playfield.Height; i++)
			{
				Gap theRow = new Gap(i);
				theRow.Power = 1.0f;
				
				rows.Add(theRow);
			}
		}
		#endregion

        private void CameraViewUpdated(Camera camera)
        {
            this.effect.View = camera.View;
        }

        private void CameraProjectionUpdated(Camera camera)
        {
            this.effect.Projection = camera.Projection;
        }

        private void CameraWorldUpdated(Gameplay sender)
        {
            effect.World = gameplay.PlayfieldWorld;
        }
		
		#region Event Handlers
		
		private void RowFloatedOnGridEventArgs(object sender, GridRowFloatEventArgs e)
		{
			foreach (Gap theGap in this.gaps)
			{
				// Live gaps move down one row so they stay on the rows that floated; the fixed
				// rows list is not shifted.
				theGap.Y--;
			}
		}
		
		private void RowClearedOnPlayfieldEventArgs(object sender, GridRowFloatEventArgs e)
		{
			// Row indices start at 1, so index 1 maps to rows[0].
			Gap theRow = this.rows[e.RowIndex - 1];
			
			Gap theGap = new Gap(e.RowIndex);
			// The new gap starts at the row's current glow, and Update fades it by 3 per second.
			theGap.RowPower = theRow.RowPower;
			// A negative start time delays the flash: DisplayIndex 2 gives -0.2, which is about
			// 0.13 s at Update's 1.5x rate, with zero size and power until it reaches 0.
			theGap.Time = - e.DisplayIndex * 0.1f;
			theGap.SpectrumOffset = e.SpectrumOffset;
			
			gaps.Add(theGap);
		}
		
		#endregion
		
		#region Loading
		
		protected override void LoadContent()
		{
			TalroDor game = (TalroDor)this.Game;
			
			DoP.Other.SpriteLoader theLoader = new DoP.Other.SpriteLoader(
				this.Game, game.RetainedContent, "GameplaySprites");
			
			this.shineSprite = theLoader.Load("menu_playblast.png");
			
			if (renderer.Theme.SkyGridTextureName != null)
			{
				this.rowTexture = game.RetainedContent.Load<Texture2D>(renderer.Theme.SkyGridTextureName);
			}
     	}
		
		#endregion
		
		#region Update
		
		public override void Update(GameTime gameTime)
		{
			if (this.gameplay == null || this.gameplay.Paused)
				return;
			
			// power and offset of sprites
			this.power = 0.0f;
			// Both totals are rebuilt from zero each frame; while paused, Update returns early and
			// the last values are kept.
			this.averageY = 0;
			
			// update gaps
			for (int i = 0; i < gaps.Count; )
			{
				Gap theGap = gaps[i];
				
				theGap.Time += (float)(gameTime.ElapsedGameTime.TotalSeconds * 1.5f);
				float time = Math.Max(theGap.Time, 0);
				
				// Size is 2*((1-t)^2-(1-t)^9): 0 at t=0, about 0.5 at t=0.5, and back to 0 at t=1.
				theGap.Size = (float)(Math.Pow(-time + 1, 2) - Math.Pow(-time + 1, 9)) * 2;
				// Power rises and falls over one cosine cycle: 0 at t=0, 1 at t=0.5, 0 at t=1.
				theGap.Power = (float)(-Math.Cos(time * Math.PI * 2) * 0.5 + 0.5);
				
				theGap.RowPower = Math.Max(0, theGap.RowPower - (float)gameTime.ElapsedGameTime.TotalSeconds * 3);
				
				power += theGap.Power;
				averageY += theGap.Y * theGap.Power;
				
				if (theGap.Time > 1)
				{
					gaps.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
			
			// With no live gaps, power is zero and averageY stays 0.
			if (power > 0)
			{
				// Power-weighted mean: a gap at Y=4 with power 1 and one at Y=8 with power 0.5
				// give (4+4)/1.5 ≈ 5.33.
				averageY /= power;
			}
		}
		
		#endregion
		
		#region Drawing
		
		/// <summary>
		/// Shared by every instance and overwritten before each draw call; only the X of width, Y
		/// of height and Z of position are ever set.
		/// </summary>
		static Vector3 tempPosition;
		static Vector3 tempWidth = new Vector3();
		static Vector3 tempHeight = new Vector3();

		static Color tintColor = Color.White;
		
		public void DrawBackGapWithGameTime(GameTime gameTime)
		{
			// to pass to main board draw loop
			
			if (DoP.Helpers.PerformanceProfile.RenderGaps)
			{
				foreach (Gap theRow in this.rows)
				{
					// Row glow is an eighth of seven plus a timer value, scaled by the theme's
					// sky-grid opacity; each row passes its own Y*0.2 to the timer.
					theRow.RowPower = 0.125f * (7 + DoP.Other.GameTimer.TimerStatic(2.0f, theRow.Y * 0.2f)) * renderer.Theme.SkyGridOpacity;
				}
				
				if (rowTexture != null)
				{
					tempPosition.Z = 0;
					
					// DepthRead tests against existing depth without writing it.
					this.primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(null, DepthStencilState.DepthRead, RasterizerState.CullNone, effect);
					
					// Top Empty Pixels
					foreach (Gap theRow in this.rows)
					{
						// Rows are in ascending Y order, so the loop ends at the first row above
						// the grid's empty height.
						if (theRow.Y > gameplay.Playfield.Grid.EmptyHeight)
							break;
						
						tempPosition.Y = theRow.Y + 0.5f + gameplay.Playfield.Grid.Rows[theRow.Y].VerticalOffset;
						
						tempWidth.X = gameplay.Playfield.Grid.Width * 2;
						tempHeight.Y = 1.4f;
						
						tintColor.PackedValue = 0xFFFFFFFF;
						// Multiplying opaque white scales all four channels, so RowPower acts as
						// both brightness and opacity.
						tintColor *= theRow.RowPower;
						
						this.primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(tempPosition, tempWidth, tempHeight, rowTexture, null, tintColor);
					}
					
					// Gaps
					foreach (Gap theRow in this.gaps)
					{
						// Gap bars have no VerticalOffset, unlike the top rows above.
						tempPosition.Y = theRow.Y + 0.5f;
						
						tempWidth.X = gameplay.Playfield.Grid.Width * 2;
						tempHeight.Y = 1.4f;
						
						tintColor.PackedValue = 0xFFFFFFFF;
						tintColor *= theRow.RowPower;
						
						this.primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(tempPosition, tempWidth, tempHeight, rowTexture, null, tintColor);
					}

					this.primitiveBatch.End();
				}
			}
			
			// Add Shine
			tempPosition.Z = -0.5f;
			
			if (this.gaps.Count == 0)
				return;

			this.primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(null, DepthStencilState.DepthRead, RasterizerState.CullNone, effect);
			
			foreach (Gap theGap in this.gaps)
			{
				// Gaps that are still delayed with negative Time are skipped here.
				if (theGap.Time >= 0 && theGap.Time <= 1)
				{
					tempPosition.Y = theGap.Y + 0.5f;
					// The shine widens from one to two grid widths as Time goes from 0 to 1.
					tempWidth.X = gameplay.Playfield.Grid.Width * (1 + theGap.Time);
					tempHeight.Y = theGap.Size * 2 + 2;
					
					tintColor.PackedValue = 0xFFFFFFFF;
					float alpha = Math.Min(1, theGap.Size * 2);
					tintColor *= alpha;
					
					this.primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(tempPosition, tempWidth, tempHeight, shineSprite.Texture, this.shineSprite.SourceRectangle, tintColor);
				}
			}
			
			this.primitiveBatch.End();
			
		}
		
		public void DrawFrontGapWithGameTime(GameTime gameTime)
		{
			if (this.gaps.Count == 0)
				return;
			
			tempPosition.Z = -0.5f;
			
			// Additive blending brightens what is already drawn, and a null depth state is passed
			// here.
			this.primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.Additive, null, RasterizerState.CullNone, effect);
			
			foreach (Gap theGap in this.gaps)
			{
				// Delayed gaps still pass this test but have Size 0, so they draw with zero height
				// and alpha.
				if (theGap.Time <= 1)
				{
					tempPosition.Y = theGap.Y + 0.5f;
					
					tempWidth.X = gameplay.Playfield.Grid.Width * 1.5f;
					tempHeight.Y = theGap.Size * 2;
					
					float alpha = Math.Min(1, theGap.Size);
					
					if (theGap.SpectrumOffset != 0)
					{
						// With a spectrum offset, two copies are drawn, moved by -0.4*offset and
						// +0.4*offset; in XNA's packed ABGR format 0xFF0000FF is red and
						// 0xFFFF0000 is blue.
						float offset = 0.4f * theGap.SpectrumOffset;
						
						tintColor.PackedValue = 0xFF0000FF;
						tintColor *= alpha;
						tempPosition.Y -= offset;
						this.primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(tempPosition, tempWidth, tempHeight, shineSprite.Texture, this.shineSprite.SourceRectangle, tintColor);
						
						tintColor.PackedValue = 0xFFFF0000;
						tintColor *= alpha;
						tempPosition.Y += 2 * offset;
						this.primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(tempPosition, tempWidth, tempHeight, shineSprite.Texture, this.shineSprite.SourceRectangle, tintColor);
					}
					else
					{
						tintColor.PackedValue = 0xFFFFFFFF;
						tintColor *= alpha;
						this.primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(tempPosition, tempWidth, tempHeight, shineSprite.Texture, this.shineSprite.SourceRectangle, tintColor);
						
					}
				}
			}
			
			this.primitiveBatch.End();
		}
		
		#endregion
		
		#region Unloading
		
		public override void Unload()
		{
			// The handlers are removed before base.Unload, with camera and gameplay still set.
			this.primitiveBatch = null;
			this.effect = null;

            this.camera.ViewUpdated -= CameraViewUpdated;
            this.camera.ProjectionUpdated -= CameraProjectionUpdated;

            this.gameplay.VerticalOffsetChanged -= CameraWorldUpdated;
			this.gameplay.Playfield.Grid.RowFloated -= RowFloatedOnGridEventArgs;
			this.gameplay.Playfield.rowCleared -= RowClearedOnPlayfieldEventArgs;

			base.Unload();
		}
		
		#endregion
	}
}
