/*
 * Two small holders used for rendering. Spinner moves its center by velocity each update, orbits
 * position around that center at radius, and derives a pulsing tail vector. Sprite just pairs a
 * texture with a source rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Artificial.Spectrum;

namespace DoP.Render
{
	#region Spinner
	public class Spinner
	{
		public Vector2 center, position, velocity;
		private Vector2 stroke;
		public float radius, angularSpeed;
		private float angle;
		public Color color;
		
		public Spinner ()
		{
			center = new Vector2();
			position = new Vector2();
			velocity = new Vector2();
			stroke = new Vector2();
			radius = 0;
			// The random start angle keeps spinners created together out of phase.
			angle =  (float)(Artificial.Everywhere.Random.Float()*2*Math.PI);
			angularSpeed = 0;
			color = new Color();
		}
		
		public Spinner (Vector2 theCenter, Vector2 theVelocity, float theRadius, float theAngularSpeed, Color theColor)
		{
			center = theCenter;
			position = new Vector2();
			velocity = theVelocity;
			stroke = new Vector2();
			radius = theRadius;
			angle = (float)(Artificial.Everywhere.Random.Float()*2*Math.PI);
			angularSpeed = theAngularSpeed;
			color = theColor;
		}
		
		public Vector2 Center
		{
			get { return center; }
			set { center = value; }
		}
		
		public Vector2 Position { get { return position; } }
		public Vector2 Stroke { get { return stroke; } }
		
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}
		
		public void Update (GameTime gameTime)
		{
			center = center+velocity*(float)gameTime.ElapsedGameTime.TotalSeconds;
			angle += angularSpeed*(float)gameTime.ElapsedGameTime.TotalSeconds;
			float cos = (float)Math.Cos (angle)*radius;
			float sin = (float)Math.Sin (angle)*radius;
			position.X = center.X + cos;
			position.Y = center.Y + sin;
			// The multiplier swings between 0 and 5 over time. The colour's red channel shifts the
			// phase, so differently coloured spinners pulse apart.
			float radiusMultiplier = 5*(float)(Math.Sin ((float)gameTime.TotalGameTime.TotalSeconds+color.R)*0.5+0.5);
			if (radiusMultiplier<0) radiusMultiplier=0;
			
			// In both branches the stroke points against the direction of travel. Example: angle
			// 0, radius 1 and positive speed puts position at center + (1, 0) moving toward +y,
			// and the stroke is (0, -multiplier).
			if (angularSpeed > 0)
			{
				stroke.X = sin*radiusMultiplier;
				stroke.Y = -cos*radiusMultiplier;
			}
			else
			{
				stroke.X = -sin*radiusMultiplier;
				stroke.Y = cos*radiusMultiplier;
			}
		}
	}
	#endregion
	#region Sprite
	public  class Sprite
	{
		public Texture2D Texture;
		public Rectangle SourceRectangle;
		
		public Sprite ()
		{
			SourceRectangle = new Rectangle();
		}
	}
	#endregion
}
