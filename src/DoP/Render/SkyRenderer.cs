/*
 * Draws the game's backdrop: a sky quad (or a wavy grid when the theme has heat haze), an additive
 * flash, an optional meteor, and three depth layers of drifting cubicles interleaved with up to
 * two cloud textures. LoadContent sizes the layers from the playfield and viewport and loads what
 * the theme and performance profile enable. While gameplay is unpaused, Update runs a cubicle
 * spawn timer and a glitch timer that fires either the flash or a meteor. DrawSkyWithGameTime
 * reads that state each frame. Collision and gold-mined events zero the glitch timer and set
 * userInitiatedThunder, so the next Update fires a full-strength flash or meteor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Artificial.Structure;
using Artificial.Spectrum;
using Artificial.Everywhere;
using DoP.GameplayElements;
using DoP.Other;
using Random = Artificial.Everywhere.Random;


namespace DoP.Render
{
	public class SkyRenderer : GameRendererComponent
	{
		// MARK: Fields
		PrimitiveBatch primitiveBatch;
		SpriteBatch spriteBatch;
		BasicEffect effect;
		Texture2D[] cloudTextures = new Texture2D[2];
		SpriteFont levelFont;
		/// <summary>
		/// unit is the playfield width divided by the viewport aspect ratio. unitZ is minus half
		/// the playfield width and spaces everything in depth. Both are set in LoadContent.
		/// </summary>
		float unit=1f, unitZ;
		
		Texture2D skyTexture, cubiclesTexture, skyBlast;
		
		float cubicleArrivalRate;
		float cubicleArrivalTime;
		/// <summary>
		/// glitchRate is the rate passed to ScheduleGlitchTime. glitchTime counts down to the next
		/// flash or meteor. glitchSeparation counts down the flash that is showing, and its square
		/// root also sets the flash brightness.
		/// </summary>
		float glitchRate;
		float glitchTime;
		float glitchSeparation;
		/// <summary>
		/// Set only by ManualGlitch. It gives a full-strength, silent flash or a power-1 meteor. It
		/// is cleared when the flash runs out or the meteor fades.
		/// </summary>
		bool userInitiatedThunder;

		Texture2D meteorTexture;
		Meteorite meteor;
		
		/// <summary>
		/// Index 0 is the nearest and smallest layer and index 2 the deepest and largest.
		/// </summary>
		CubicleLayer[] cubicleLayers = new CubicleLayer[3];
		// MARK: Temporary fields
		DynamicArray<VertexPositionColorTexture> skyGridVertices;
		short[] skyGridIndices;
		/// <summary>
		/// Scratch vectors reused by every draw in DrawSkyWithGameTime; each block sets the
		/// components it uses before drawing.
		/// </summary>
		Vector3 tempPosition, tempWidth, tempHeight;
		/// <summary>
		/// white is scaled down for the flash and the meteor and restored to opaque right after
		/// each.
		/// </summary>
		Color white, levelColor;
		int widthCells, heightCells, widthPoints, heightPoints;
		float heatScale;
		
		// MARK: Constructors
		
		public SkyRenderer (Game theGame) : base (theGame)
		{
			// XNA calls Update on components in ascending UpdateOrder.
			UpdateOrder = 1;
			// Shares the game's batch; LoadContent creates its own only if this is null.
			primitiveBatch = ((TalroDor)theGame).PrimitiveBatch;
		}
		
		// MARK: GameRendererComponent
		
		public override void Initialize ()
		{
			base.Initialize();

			if (renderer.Theme.Glitching)
			{
				Gameplay.Playfield.CollisionEvent += ManualGlitch;
			}
			
			if (renderer.Theme.Meteors)
			{
				Gameplay.GoldTetrominoMined += ManualGlitch;
			}
			
			
			// Unload removes these two handlers.
			camera.ViewUpdated += CameraViewUpdated;
			camera.ProjectionUpdated += CameraProjectionUpdated;
		}
		
		void CameraViewUpdated (Camera camera)
		{
			effect.View = camera.View;
		}
		
		void CameraProjectionUpdated (Camera camera)
		{
			effect.Projection = camera.Projection;
		}

		protected override void LoadContent()
		{
			if (primitiveBatch == null)
			{
				primitiveBatch = new PrimitiveBatch(GraphicsDevice);
			}
			
			
			effect = new BasicEffect(GraphicsDevice);
			effect.VertexColorEnabled=true;
			effect.View = camera.View;
			effect.Projection = camera.Projection;
			effect.TextureEnabled = true;
			
			// Example with playfield width 10 and aspect 1.6: unit 6.25, halfWidth 5, halfHeight
			// 4.375, safetyMargin 5.25.
			float aspectRatio = GraphicsDevice.Viewport.AspectRatio;
			unit = gameplay.Playfield.Width / aspectRatio;
			float halfWidth = gameplay.Playfield.Width/2;
			float halfHeight = halfWidth / aspectRatio * 1.4f;
			float safetyMargin = halfHeight * 1.2f;
			
			// With width 10, unitZ is -5, so the layers sit at z -7.5, -12.5 and -17.5. Layer 0's
			// rectangle is then (-5, -9, 20, 28), and each deeper layer's rectangle is larger.
			unitZ = -gameplay.Playfield.Width / 2;
			cubicleLayers[0] = new CubicleLayer (new Rectangle((int)(-halfWidth),(int)(-halfHeight - safetyMargin),
															   (int)(halfWidth*4),(int)(halfHeight*4 + 2*safetyMargin)),
												 unitZ*1.5f,0,64);
			
			cubicleLayers[1] = new CubicleLayer (new Rectangle((int)(-halfWidth*2),(int)(-halfHeight*2 - safetyMargin),
															   (int)(halfWidth*6),(int)(halfHeight*6 + 2*safetyMargin)),
												 unitZ*2.5f,256,32);
			
			cubicleLayers[2] = new CubicleLayer (new Rectangle((int)(-halfWidth*3),(int)(-halfHeight*3 - safetyMargin),
															   (int)(halfWidth*8),(int)(halfHeight*8 + 2*safetyMargin)),
												 unitZ*3.5f,384,16);
			
			
			cubicleArrivalRate = 0.5f;
			// Draws the first random delay before a cubicle arrives.
			ScheduleCubicleArrivalTime();
			
			glitchRate = 0.2f;
			// The first flash or meteor comes after 1.5 seconds; Reset restores this delay.
			glitchTime = 1.5f;
			
			tempPosition = new Vector3();
			tempWidth = new Vector3();
			tempHeight = new Vector3();
			white = Color.White;
			// Under XNA's premultiplied AlphaBlend, alpha 0 makes this grey add onto whatever is
			// behind the text.
			levelColor = new Color(50,50,50,0);

			TalroDor game = (TalroDor)Game;
			spriteBatch = game.SpriteBatch;
			
			skyTexture = game.GameContent.Load<Texture2D>(renderer.Theme.SkyTextureName);
			// Cloud textures load only when the profile allows that many layers and the theme
			// names a texture; a null slot is skipped at draw time.
			if (Helpers.PerformanceProfile.SkyLayers > 0 && renderer.Theme.CloudLayer1TextureName!=null)
			{
				cloudTextures[0] = game.GameContent.Load<Texture2D>(renderer.Theme.CloudLayer1TextureName);
			}
			if (Helpers.PerformanceProfile.SkyLayers > 1 && renderer.Theme.CloudLayer2TextureName!=null)
			{
				cloudTextures[1] = game.GameContent.Load<Texture2D>(renderer.Theme.CloudLayer2TextureName);
			}
			levelFont = Fonts.Dominican();
			
			if (Helpers.PerformanceProfile.RenderCubicles  &&  renderer.Theme.Cubicles)
			{
				cubiclesTexture = game.GameContent.Load<Texture2D>("cubicles");
			}
			

			if (renderer.Theme.Meteors)
			{
				meteorTexture = game.GameContent.Load<Texture2D>("utrinek");
			}
			
			skyBlast = game.RetainedContent.Load<Texture2D>("explosion-shine");
			
			// The haze mesh has 64 or 128 columns and 12 rows of cells. With 128 columns that is
			// 129 × 13 = 1677 vertices and 9216 indices, which fits short indices.
			if (renderer.Theme.HeatHaze)
			{
				widthCells = Helpers.PerformanceProfile.AnimateDetailedHeatHaze?128:64;
				heightCells = 12;
				heatScale = 0.5f;
				widthPoints = widthCells + 1;
				heightPoints = heightCells + 1;
					
				skyGridVertices = new DynamicArray<VertexPositionColorTexture>(widthPoints*heightPoints);
				for (int y = 0; y < heightPoints; y++)
				{
					for (int x = 0; x < widthPoints; x++)
					{
						VertexPositionColorTexture v = new VertexPositionColorTexture();
						// Positions run from -0.5 to 0.5 on both axes, centring the grid on the
						// origin; the World matrix in DrawSkyWithGameTime scales it to the sky's
						// size.
						v.Position = new Vector3((float)x/widthCells-0.5f, (float)y/heightCells-0.5f, 0f);
						v.Color.PackedValue = 0xffffffff;
						skyGridVertices.Add(v);
					}
				}
				
				skyGridIndices = new short[widthCells*heightCells*2*3];
				int indicesIndex = 0;
				for (int x = 0; x < widthCells; x++)
				{
					for (int y = 0; y < heightCells; y++)
					{
						// Each cell becomes two triangles: (x,y),(x+1,y+1),(x+1,y) and
						// (x,y+1),(x+1,y+1),(x,y).
						skyGridIndices[indicesIndex++] = (short)( x   +   y  *widthPoints);
						skyGridIndices[indicesIndex++] = (short)(x+1 + (y+1)*widthPoints);
						skyGridIndices[indicesIndex++] = (short)(x+1 +   y  *widthPoints);
						
						skyGridIndices[indicesIndex++] = (short)( x   + (y+1)*widthPoints);
						skyGridIndices[indicesIndex++] = (short)(x+1 + (y+1)*widthPoints);
						skyGridIndices[indicesIndex++] = (short)( x   +   y  *widthPoints);
					}
				}
			}
		}

		/// <summary>
		/// Empties every layer and restores the first-flash delay. The meteor and the cubicle timer
		/// are left as they are.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < 3; i++)
			{
				cubicleLayers[i].Clear();
			}
			
			glitchTime = 1.5f;
		}

		/// <summary>
		/// Adds the text cubicle to the nearest layer, e.g. "LEVEL 3".
		/// </summary>
		public void LevelUp()
		{
			cubicleLayers[0].AddCubicleWithTextFont(string.Format("LEVEL {0}",gameplay.Level),levelFont);
		}
		
		public void SpawnTitle(string text)
		{
			cubicleLayers[0].AddCubicleWithTextFont(text,levelFont);
		}
		
		void ManualGlitch(object sender, PlayfieldCollisionEventArgs args)
		{
			ManualGlitch();
		}
		
		void ManualGlitch(object sender)
		{
			ManualGlitch();
		}

		/// <summary>
		/// With glitchTime at 0, the next unpaused Update with sky animations on drops it below
		/// zero and fires at once.
		/// </summary>
		void ManualGlitch()
		{
			glitchTime = 0;
			userInitiatedThunder = true;
		}

		public override void Update (GameTime gameTime)
		{
			if (gameplay == null)
			{
				return;
			}
			
			if (!gameplay.Paused)
			{
				// The timer runs only when cubicles are enabled, matching the condition under
				// which their texture is loaded.
				if (Helpers.PerformanceProfile.RenderCubicles  &&  renderer.Theme.Cubicles)
				{
					cubicleArrivalTime-=(float)gameTime.ElapsedGameTime.TotalSeconds;
					if (cubicleArrivalTime < 0)
					{
						int random = Random.IntLessThan (3);
						// Each arrival goes to a randomly chosen layer out of the three.
						cubicleLayers[random].AddCubicle();
						ScheduleCubicleArrivalTime();
					}
				}
				
				if (meteor!=null)
				{
					meteor.Update(gameTime);
					// The meteor is dropped once its Alpha reaches exactly 0.
					if (meteor.Alpha == 0)
					{
						meteor = null;
						userInitiatedThunder = false;
					}
				}
				
				if (Helpers.PerformanceProfile.RenderSkyAnimations)
				{
					if (renderer.Theme.Glitching || renderer.Theme.Meteors)
					{
						glitchTime-=(float)gameTime.ElapsedGameTime.TotalSeconds;
						if (glitchTime < 0)
						{
							// Glitching wins: when a theme has both Glitching and Meteors, only
							// the flash ever fires.
							if (renderer.Theme.Glitching)
							{
								// A random flash lasts between 0.3 and 1 second and plays a sound
								// at 0.2 × that volume, e.g. 0.13 for 0.65. An event-triggered
								// flash lasts 1 second and plays no sound here.
								glitchSeparation = userInitiatedThunder?1:(0.3f + Random.Float()*0.7f);
								
								if (!userInitiatedThunder)
								{
									Sound.SoundEffects.PlaySoundForEventVolume(Sound.SoundEvent.Collision, 0.2f*glitchSeparation);
								}
							}
							else if (renderer.Theme.Meteors  &&  meteor == null)
							{
								// Starts at the deepest layer's depth, up to 0.6 of that layer's
								// width to the left and up to 0.15 of its height below the centre.
								Vector3 highMeteorPosition = new Vector3(- cubicleLayers[2].Bounds.Width*0.6f*Random.Float(), - cubicleLayers[2].Bounds.Height*0.15f*Random.Float(), cubicleLayers[2].Z);
								
								
								// Before normalising, x is 1.5 to 3 and y is -0.5 to -1, so the
								// meteor always heads right and down. For example, (1.5, -0.5)
								// normalises to about (0.949, -0.316).
								Vector3 meteorVelocity = new Vector3(1.5f*(1 + Random.Float()), - 0.5f*(1 + Random.Float()), 0);
								meteorVelocity.Normalize();
								
								// A random meteor gets power 0.2 to 0.9, and an event-triggered
								// one gets 1. Power sets its drawn width.
								float power = 0.2f + Random.Float()*0.7f;
								if (userInitiatedThunder)
								{
									power = 1;
								}
								
								meteor = new Meteorite(highMeteorPosition,meteorVelocity,power);
							}
							// The next interval is drawn whether or not a meteor was spawned.
							ScheduleGlitchTime();
						}
					}
				}
			}

			// Layers update even while paused, with the move flag false.
			for (int i = 0; i < 3; i++)
			{
				cubicleLayers[i].UpdateWithGameTimeMove (gameTime, !gameplay.Paused);
			}
			
			// The flash also counts down while paused. When it ends, the user flag is cleared.
			if (glitchSeparation > 0)
			{
				glitchSeparation-=(float)gameTime.ElapsedGameTime.TotalSeconds;
				
				if (glitchSeparation < 0)
				{
					userInitiatedThunder = false;
				}
			}
		}
		
		public void DrawSkyWithGameTime (GameTime gameTime)
		{
			const float safetyMargin = 0.5f;
			
			tempPosition.X = camera.Origin.X;
			// Half a unit is added above the camera origin, and the sky is placed at unitZ × 4,
			// behind the deepest cubicle layer at unitZ × 3.5.
			tempPosition.Y = camera.Origin.Y+unit*safetyMargin;
			tempPosition.Z = unitZ*4;
			
			// With unit 6.25 the sky is 6.5 units (40.6) wide and 7 units (43.75) tall.
			tempWidth.X = unit*(5.5f+2*safetyMargin);
			tempWidth.Y = 0;
			tempWidth.Z = 0;
			
			tempHeight.X = 0;
			tempHeight.Y = -unit*(6+2*safetyMargin);
			tempHeight.Z = 0;
			
			// Draw sky
			if (Helpers.PerformanceProfile.RenderSkyAnimations && renderer.Theme.HeatHaze)
			{
				VertexPositionColorTexture v;
				for (int y = 0; y < heightPoints; y++)
				{
					for (int x = 0; x < widthPoints; x++)
					{
						v = skyGridVertices[x+y*widthPoints];
						float tOffset = GameTimer.TimerSin(1, x*0.1f+y*10)*0.002f*GameTimer.TimerSin(6, x*0.1f+y*0.25f)*heatScale;
						// (int)(x × 0.25) truncates, so columns 0–3 share one xOffset and 4–7 the
						// next, giving a coarser horizontal ripple.
						float xOffset = GameTimer.TimerSin(4, (int)(x*0.25f)+y)*0.005f*heatScale;
						v.TextureCoordinate = new Vector2((float)x/widthCells + tOffset*0.3f+xOffset,
							(float)y/heightCells + tOffset);
						// The vertex is a struct copy, so it must be written back for the change
						// to reach the buffer.
						skyGridVertices[x+y*widthPoints] = v;
					}
				}
			
				// The negative Y scale puts grid row 0, which has texture v near 0, at the top. Z
				// is scaled to 0 to keep the grid flat.
				effect.World = Matrix.CreateScale(tempWidth.X,tempHeight.Y,0)*Matrix.CreateTranslation(tempPosition);
				effect.CurrentTechnique.Passes[0].Apply();
				
				GraphicsDevice.Textures[0] = skyTexture;
				
				GraphicsDevice.DrawUserIndexedPrimitives <VertexPositionColorTexture> (PrimitiveType.TriangleList, skyGridVertices.data, 0, skyGridVertices.count, skyGridIndices,0,skyGridIndices.Length/3);
			}
			else
			{
				primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.AlphaBlend,DepthStencilState.DepthRead,null,effect);
				
				primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(
					tempPosition,
					tempWidth,
					tempHeight,
					skyTexture,
					null,
					white);
				
				primitiveBatch.End();
			}
			
			if (renderer.Theme.Glitching && glitchSeparation>0)
			{
				float alpha = userInitiatedThunder?0.8f:0.3f;
				// Example: a random flash with 0.25 s left gives √0.25 × 0.3 = 0.15. An event
				// flash starting at 1 gives 0.8.
				float glitchIntensity = (float)Math.Min (Math.Sqrt(glitchSeparation)*alpha,1);
				white *= glitchIntensity;
				primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.Additive,DepthStencilState.DepthRead,null,effect);
				
				primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(
					tempPosition,
					tempWidth,
					tempHeight,
					skyBlast,
					null,
					white);
				
				primitiveBatch.End();
				white.PackedValue = 0xffffffff;
			}
			
			if (meteor!=null)
			{
				// The meteor is 0.08 × power world units per texel, rotated by meteor.Rotation.
				// The width and height vectors stay perpendicular.
				float meteorWidth = 0.08f*meteor.Power;
				float rotationCos = (float)Math.Cos (meteor.Rotation)*meteorWidth;
				float rotationSin = (float)Math.Sin (meteor.Rotation)*meteorWidth;
				
				tempWidth.X = meteorTexture.Width*rotationCos;
				tempWidth.Y = meteorTexture.Width*rotationSin;
				tempWidth.Z = 0;
				
				tempHeight.X = meteorTexture.Height*rotationSin;
				tempHeight.Y = -meteorTexture.Height*rotationCos;
				tempHeight.Z = 0;
				
				white *= meteor.Alpha;
				
				primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.AlphaBlend, DepthStencilState.DepthRead,null,effect);
				
					primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(
						meteor.Position,
						tempWidth,
						tempHeight,
						meteorTexture,
						null,
						white);
				
				primitiveBatch.End();
				white.PackedValue = 0xffffffff;
			}
			
			int clouds = Helpers.PerformanceProfile.SkyLayers;
			// hasBegunPrimitive records whether the open batch is in primitive mode. Switching to
			// or from cloud drawing restarts the batch.
			bool hasBegunPrimitive = Helpers.PerformanceProfile.RenderCubicles;
			
			// The loop goes from the deepest layer inward. i = 4, 3, 2 draws layers 2, 1, 0. The
			// clouds for i = 3 and 2 are placed at z unitZ × 2 and unitZ × 1, so each falls just
			// in front of the layer drawn before it.
			primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.AlphaBlend,DepthStencilState.DepthRead,null,effect);
			// Draw cubicle layers
			for (int i = 4; i >= 2; i--)
			{
				// Draw layer 4
				// Draw layer 3
				// Draw layer 2
				List<Cubicle> theCubicles = cubicleLayers[i-2].Cubicles;
				if (theCubicles.Count > 0)
				{
					if (!hasBegunPrimitive)
					{
						// End text drawing
						primitiveBatch.End();
						// Begin primitive drawing
						primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.AlphaBlend,DepthStencilState.DepthRead,null,effect);
						hasBegunPrimitive = true;
					}
					
					foreach (Cubicle cubicle in theCubicles)
					{
						float rotationCos = (float)Math.Cos (cubicle.Rotation);
						float rotationSin = (float)Math.Sin (cubicle.Rotation);
						// Draw cubicle as bitmap
						if (cubicle.Text == null)
						{
							// Bitmap cubicles are 3 world units square, rotated by
							// cubicle.Rotation.
							tempWidth.X = 3*rotationCos;
							tempWidth.Y = 3*rotationSin;
							tempWidth.Z = 0;
							
							tempHeight.X = 3*rotationSin;
							tempHeight.Y = -3*rotationCos;
							tempHeight.Z = 0;
							
							primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(
								cubicle.Position,
								tempWidth,
								tempHeight,
								cubiclesTexture,
								cubicle.SourceRectangle,
								white);
						}
						else
						{
							// Draw cubicle as text
							float textScale = 3.5f/(float)levelFont.LineSpacing;
							
							tempWidth.X = textScale*rotationCos;
							tempWidth.Y = 0;
							tempWidth.Z = 0;
							
							tempHeight.X = 0;
							tempHeight.Y = -textScale*rotationCos;
							tempHeight.Z = 0;
							
							spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend,SamplerState.LinearClamp,DepthStencilState.DepthRead,RasterizerState.CullNone,effect);
							
							// The line is 3.5 world units tall, e.g. scale 0.07 for a LineSpacing
							// of 50. The negative Y scale keeps text upright with Y pointing up.
							// Each text cubicle gets its own SpriteBatch Begin and End through the
							// shared effect.
							spriteBatch.DrawString (levelFont, cubicle.Text, new Vector2 (cubicle.Position.X, cubicle.Position.Y), levelColor,
							                        cubicle.Rotation*0.5f, cubicle.Origin, new Vector2 (textScale, -textScale),
							                        SpriteEffects.None, cubicle.Position.Z);
							
							spriteBatch.End();
						}
					}
				}
				
				// Draw cubicles parallax layers
				if (i < 4 && 3-i < clouds)
				{
					// i = 3 and 2 map to cloud textures 0 and 1, so one layer draws texture 0 and
					// two layers draw both.
					Texture2D layerTexture = cloudTextures[3-i];
					if (layerTexture != null)
					{
						if (hasBegunPrimitive)
						{
							primitiveBatch.End();
							
							primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.AlphaBlend,DepthStencilState.DepthRead,null,effect);
							
							hasBegunPrimitive = false;
						}
						
						// Shake cycles are 30 for i = 3 and 35 for i = 2. X and Y take the same
						// TimerStatic value, so the shake is diagonal.
						int shakeCycle = 20 + 5*(5-i);
						
						tempPosition.X = camera.Origin.X + GameTimer.TimerStatic(shakeCycle,i*2)*0.5f;
						tempPosition.Y = camera.Origin.Y + GameTimer.TimerStatic(shakeCycle,i*2)*0.5f;
						tempPosition.Z = unitZ*(i-1);
						
						// The nearer cloud (i = 2) is 2.4 × 2.2 units and the farther one (i = 3)
						// is 3.6 × 3.3.
						tempWidth.X = unit*i*1.2f;
						tempWidth.Y = 0;
						tempWidth.Z = 0;
						
						tempHeight.X = 0;
						tempHeight.Z = 0;
						tempHeight.Y = -unit*i*1.1f;
						
						primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(
							tempPosition,
							tempWidth,
							tempHeight,
							layerTexture,
							null,
							white);
					}
				}
			}
			// Closes whichever batch mode is still open.
			primitiveBatch.End();
			
		}
		
		// MARK: GameRenderer-specific Methods
		
		void ScheduleCubicleArrivalTime()
		{
			// With u from Random.Float between 0 and 1, -ln u is non-negative, so the delay is at
			// least 1/rate. At rate 0.5, u = 0.5 gives (1 + 0.693)/0.5 ≈ 3.39 seconds.
			cubicleArrivalTime = (float)((1-Math.Log (Random.Float()))/cubicleArrivalRate);
		}
		
		void ScheduleGlitchTime()
		{
			// The same formula at rate 0.2 gives at least 5 seconds between flashes or meteors.
			glitchTime = (float)((1-Math.Log (Random.Float()))/glitchRate);
		}
		
		// MARK: Deallocation
		
		public override void Unload()
		{
			// Only the effect is disposed; the batches, textures and font references are just
			// dropped.
			if (camera!=null)
			{
				camera.ViewUpdated -= CameraViewUpdated;
				camera.ProjectionUpdated -= CameraProjectionUpdated;
			}
			
			primitiveBatch = null;
			spriteBatch = null;
			if (effect != null)
			{
				effect.Dispose();
			}
			effect = null;
			
			cloudTextures = null;
			
			skyTexture = null;
			cubiclesTexture = null;
			skyBlast = null;
			meteorTexture = null;
			levelFont = null;
			
			cubicleLayers = null;
			skyGridIndices = null;
			skyGridVertices = null;
			base.Unload();
		}

		void Dealloc()
		{
		}
	}
}
