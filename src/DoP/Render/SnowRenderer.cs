/*
 * Animates 150 snowflakes that sway, fall at one unit per second and wrap from below the view back
 * to the top. Flakes are drawn in two passes split by index, so the nearest ones can go in front
 * of other scenery. The constructor gives each flake a random phase, a size factor and a
 * brightness that rises with index. Initialize places the flakes so that depth grows with index.
 * The static constructor cuts a 4 by 4 brush atlas into 16 source rectangles. Camera events keep
 * the effect's view and projection current.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Artificial.Spectrum;
using Artificial.Everywhere;
using DoP.Other;
using Random = Artificial.Everywhere.Random;

namespace DoP.Render
{

	public class SnowRenderer : GameRendererComponent
	{
		// MARK: Fields
		protected Texture2D particleTexture;
		protected Vector2 particleOrigin;
		protected PrimitiveBatch primitiveBatch;
		protected BasicEffect effect;
		protected SnowParticle[] particles;
		/// <summary>
		/// Update walks activeCount flakes from startParticle with wraparound; the constructor sets
		/// these to 0 and the full count.
		/// </summary>
		protected int startParticle, activeCount;
		protected Vector3 tempWidth, tempHeight;
		protected float bottomWrapY;
		
		static int particlesCount = 150;
		
		// MARK: Constructors
		public SnowRenderer (Game theGame) : base (theGame)
		{
			particles = new SnowParticle[particlesCount];
			for (int i = 0; i < particlesCount; i++)
			{
				particles[i].Position = new Vector3();
				particles[i].Lifetime = Random.Float()*Math.PI*2;
				particles[i].Unique = Random.Float()*.4f + .6f;
				// Brightness is 0.1 + 0.3·random + 0.6·i/150, so it rises from about 0.1 for the
				// first flakes to up to 1.0 for the last.
				particles[i].Color = Color.White*(Random.Float()*0.3f + .1f + 0.6f*(i/(float)particlesCount));
			}
			
			startParticle = 0;
			activeCount = particlesCount;
			tempWidth = new Vector3();
			tempHeight = new Vector3();
		}

		// MARK: GameRendererComponent
		public override void Initialize ()
		{
			base.Initialize();
			
			primitiveBatch = new PrimitiveBatch (GraphicsDevice);
			
			effect = new BasicEffect (GraphicsDevice);
			effect.VertexColorEnabled=true;
			effect.View = camera.View;
			effect.Projection = camera.Projection;
			effect.TextureEnabled = true;
			
			float aspectRatio = GraphicsDevice.Viewport.AspectRatio;
			float halfWidth = (gameplay.Playfield.Width)/2;
			float halfHeight = halfWidth / aspectRatio * 1.4f;
			float safetyMargin = halfHeight*1.2f;
			bottomWrapY = -halfHeight-safetyMargin;
			
			for (int i = 0; i < particlesCount; i++)
			{
				// i = 0 sits at -7.5 × halfWidth and i = 149 at about +0.45 × halfWidth, so higher
				// indices are nearer.
				float theZ = -7.5f*halfWidth + (float)i/(float)particlesCount*halfWidth*8;
				particles[i].Position.Z=theZ;
				// The sideways spread is ±1.5 × |z| around halfWidth, so deeper flakes spread
				// wider.
				particles[i].Position.X=(-1.0f + 2.0f*Random.Float())*theZ*1.5f + halfWidth;
				particles[i].Position.Y=bottomWrapY + Random.Float()*(halfHeight*4 + 2*safetyMargin);
			}
			
			particleOrigin = new Vector2 (32, 32);
			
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
		
		public override void Update (GameTime gameTime)
		{
			if (gameplay == null || gameplay.Paused)
			{
				return;
			}
			
			float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
			
			for (int i = 0; i < activeCount; i++)
			{
	            int index = (startParticle + i) % particlesCount;
				
				particles[index].Position.X += 0.4f*(float)Math.Sin (particles[index].Lifetime*0.5)*deltaTime;
				// The flake sways by 0.4 × sin(Lifetime/2) per second while falling one unit per
				// second.
				particles[index].Position.Y -= 1*deltaTime;
	
				particles[index].Lifetime+=deltaTime;
				 
				if (particles[index].Position.Y < bottomWrapY)
				{
					// The flake reappears at the mirrored top edge, e.g. bottomWrapY -9.625 wraps
					// it to +9.625.
					particles[index].Position.Y = -bottomWrapY;
				}
			}
		}
		
		static Rectangle[] smallBrushSourceRectanglesParticle = new Rectangle[16];
		
		static SnowRenderer()
		{
			int size = 64;
			for (int x = 0; x < 4; x++)
			{
				for (int y = 0; y < 4; y++)
				{
					smallBrushSourceRectanglesParticle [x+y*4]=new Rectangle(x*size, y*size, size, size);
				}
			}
		}
		
		public void DrawBackSnowWithGameTime(GameTime gameTime)
		{
			// 150 × 0.9375 = 140.625, so the back pass draws indices 0–139 and the front pass
			// draws 140–149.
			DrawSnowWithGameTimeStartIndexEndIndex (gameTime, 0, (int)(particlesCount*0.9375f-1));
		}
		
		public void DrawFrontSnowWithGameTime(GameTime gameTime)
		{
			DrawSnowWithGameTimeStartIndexEndIndex (gameTime, (int)(particlesCount*0.9375f), particlesCount-1);
		}
		
		static Color tempColor = new Color();
		
		private void DrawSnowWithGameTimeStartIndexEndIndex(GameTime gameTime, int start, int end)
		{
			primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState.AlphaBlend,null,null,effect);
			
			for (int i=start; i <= end; i++)
			{
	            int index = (startParticle + i) % particlesCount;
				
				tempColor = particles[index].Color;
				// Flakes within one unit of the wrap line fade out, so they vanish gradually
				// instead of popping.
				float depthFade = Math.Abs (particles[index].Position.Y - bottomWrapY);
				float depthAlpha = Math.Min (1,depthFade);
				tempColor *=depthAlpha;
				
				// Unique ranges from 0.6 to 1.0, giving a scale of 0.4 to 0.56.
				float scale = 0.4f + 0.4f*(particles[index].Unique-0.6f);
				// Example: Unique 0.73 gives 73 % 16 = brush 9.
				int brushNumber = (int)(particles[index].Unique*100)%16;
				
				float rotation = GameTimer.TimerSin (6,smallBrushSourceRectanglesParticle[brushNumber].Y+particles[index].Unique);
				
				float rotationSin = (float)Math.Sin (rotation);
				float rotationCos = (float)Math.Cos (rotation);
				
				tempWidth.X = scale*rotationCos;
				tempWidth.Y = scale*rotationSin;
				tempHeight.X = scale*rotationSin;
				tempHeight.Y = -scale*rotationCos;
				
				primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColor(
					particles[index].Position,
				    tempWidth,
					tempHeight,
				    particleTexture,
				    smallBrushSourceRectanglesParticle[brushNumber],
				    tempColor);
			}
			 
			primitiveBatch.End();
		}

		protected override void LoadContent()
		{
			TalroDor game = (TalroDor)Game;
			 
			// The source rectangles assume 64-pixel cells in a 4 by 4 grid.
			particleTexture = game.RetainedContent.Load <Texture2D>("Brushes256");
		}
		
		// MARK: Deallocation
		public override void Unload()
		{
			if (camera != null)
			{
				camera.ViewUpdated -= CameraViewUpdated;
				camera.ProjectionUpdated -= CameraProjectionUpdated;
			}
			primitiveBatch = null;
			if (effect != null)
			{
				effect.Dispose();
			}
			effect = null;
			base.Unload();
		}
		
		void Dealloc()
		{
		}
	}
}
