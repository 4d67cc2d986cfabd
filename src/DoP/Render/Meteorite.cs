/*
 * Moves a single meteorite in a straight line at a random, power-scaled speed and gives it a
 * pulsing alpha over its lifetime.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DoP.Render
{
	public class Meteorite
	{
		Vector3 position;
		Vector3 direction;
		float rotation;
		float lifetime;
		float speed;
		float power;
		
		public float Alpha
		{
			get
			{
				// Two sine waves with weights 0.9 and 0.5, scaled by power and clamped at zero; it
				// is 0 at lifetime 0.
				return (float)Math.Max(0, (Math.Sin(lifetime * 3) * 0.9f + Math.Sin(lifetime * 9) * 0.5f) * power);
			}
			
		}
		
		public Meteorite(Vector3 thePosition, Vector3 theDirection, float thePower)
		{
			position = thePosition;
			direction = theDirection;
			// The rotation is taken from the direction before it is scaled by speed.
			rotation = (float)Math.Atan2(direction.Y, direction.X);
			power = thePower;
			
			// Speed is 25 times power, times one plus a random value.
			speed = (1.0f + Artificial.Everywhere.Random.Float()) * 25.0f * power;
			// From here on, direction is a velocity in units per second.
			direction *= speed;
		}
		
		public Vector3 Position
		{
			get
			{
				return position;
			}
		}
		
		public float Rotation
		{
			get
			{
				return rotation;
			}
		}
		
		public float Power
		{
			get
			{
				return power;
			}
		}
		
		public void Update(GameTime gameTime)
		{
			lifetime += (float)gameTime.ElapsedGameTime.TotalSeconds;
			
			// Plain Euler step; lifetime keeps growing, so the alpha keeps pulsing.
			position += direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
		}
	}
}
