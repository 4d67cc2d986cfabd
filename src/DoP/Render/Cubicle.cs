/*
 * Represents a single floating item, either a sprite tile picked by a source rectangle or a
 * centred text string, that moves relative to its starting position. Its speed comes from its
 * depth. UpdateWithGameTimeMove advances Y by that speed, then recomputes X, Z and rotation from
 * GameTimer values whose periods shrink as speed grows.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoP.Render
{
    /// <summary>
    /// Single cubicle
    /// </summary>
    public class Cubicle
    {
        Vector3 position;
        Rectangle sourceRectangle;
        string text; 
        
        Vector3 basePosition;

        float rotation;

        Vector2 origin;
        
        float speed;
        
		public Cubicle (Vector3 thePosition, Rectangle theSourceRectangle)
		{
		
		    this.position = thePosition;
		    this.sourceRectangle = theSourceRectangle;
		    this.basePosition = thePosition;
		
            this.origin = Vector2.Zero;

            // Depth sets the speed: a Z of -10 gives z = 0.5, so the speed falls between 0.5 and 1
            // if Float returns values from 0 to 1; farther layers move more slowly.
            var z = (-5) / this.position.Z;
            
            this.speed = (1 + Artificial.Everywhere.Random.Float()) * z;
		}
		
		public Cubicle (Vector3 thePosition, String theText, SpriteFont font)
		{
		
		    this.position = thePosition;
		    
		    this.text = theText;
		    this.basePosition = thePosition;
		    
		    // Half the measured string size, so the text is drawn centred on its position; sprite
		    // cubicles keep a zero origin and a default source rectangle.
		    this.origin = font.MeasureString(text) * 0.5f;
			
            var z = (-5) / this.position.Z;
            
            this.speed = (1 + Artificial.Everywhere.Random.Float()) * z;
		}
		
		public Vector3 Position
		{
			get { return this.position; }
		}
		
		public Rectangle SourceRectangle
		{
		    get { return this.sourceRectangle; }
		}
		
		public String Text
		{
		    get { return this.text; }
		}

        public float Rotation
        {
            get { return this.rotation; }
        }

        public Vector2 Origin
        {
            get { return this.origin; }
        }

        public void UpdateWithGameTimeMove(GameTime gameTime, Boolean move)
        {
            // Y advances only while move is true; X and Z are rebuilt from basePosition on every
            // call rather than accumulated.
            var cycleTime = 30 / speed;
            this.position.Y += (move ? (float) (gameTime.ElapsedGameTime.TotalSeconds * speed) : 0);
            this.position.X = basePosition.X + DoP.Other.GameTimer.TimerStatic
                (cycleTime, this.sourceRectangle.X + 512);
            this.position.Z = basePosition.Z + DoP.Other.GameTimer.TimerStatic
                (cycleTime, this.sourceRectangle.X);

            this.rotation = DoP.Other.GameTimer.TimerSin(6 / speed, this.sourceRectangle.Y) * 0.15f;
        }
    }
}
