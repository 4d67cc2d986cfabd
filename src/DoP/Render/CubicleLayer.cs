/*
 * Keeps the cubicles that share one depth and one bounding rectangle. AddCubicle spawns a sprite
 * cubicle at a random X along the top edge of the bounds, with a random square tile from a 4 by 4
 * block of the sheet. AddCubicleWithTextFont spawns text centred across the bounds.
 * UpdateWithGameTimeMove moves every cubicle and drops those that pass the bottom edge.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace DoP.Render
{
    /// <summary>
    /// Single cubicle layer
    /// </summary>
    public class CubicleLayer
    {
        Rectangle bounds;
        float z;
        float sourceOffset;
        float sourceSize;

        List<Cubicle> cubicles;
        
		public CubicleLayer (Rectangle theBounds, float depth, float sourceRectangleOffset, float sourceRectangleSize)
		{
		    this.bounds = theBounds;
		    this.z = depth;
		    this.sourceOffset = sourceRectangleOffset;
		    this.sourceSize = sourceRectangleSize;
		
		    this.cubicles = new List<Cubicle>();
		}
		
		public List<Cubicle> Cubicles
		{
			get { return this.cubicles; }
		}
		
		public Rectangle Bounds
		{
			get { return this.bounds; }
		}
		
		public float Z
		{
		    get { return this.z; }
		}
		
		public void Clear()
		{
		    this.cubicles.Clear();
		}
		
		public void UpdateWithGameTimeMove(GameTime gameTime, Boolean move)
		{
            var i = 0;
		    while( i < this.cubicles.Count )
		    {
                var cubicle = this.cubicles[i];
                cubicle.UpdateWithGameTimeMove( gameTime, move );

                // Removal leaves i unchanged because the next cubicle shifts into slot i.
                if( cubicle.Position.Y > this.bounds.Y + this.bounds.Height )
                {
                    this.cubicles.RemoveAt( i );
                }
                else
                {
                    i++;
                }
		    }
		}
		
		public void AddCubicle()
		{
            var x = this.bounds.X + this.bounds.Width * Artificial.Everywhere.Random.Float();
            
            // Tile columns start at sourceOffset and rows at 0. Example: an offset of 256, a size
            // of 64 and a draw of 2 give srcX 384; the Rectangle casts truncate any fractional
            // values.
            float srcX = this.sourceOffset + Artificial.Everywhere.Random.IntLessThan(4) * this.sourceSize;
            float srcY = Artificial.Everywhere.Random.IntLessThan(4) * this.sourceSize;
            
		    var cubicle = new Cubicle
                (new Vector3(x, this.bounds.Y, this.z),
                    new Rectangle((int)srcX, (int)srcY, (int)this.sourceSize, (int)this.sourceSize));
            
            this.cubicles.Add( cubicle );
		}
		
		public void AddCubicleWithTextFont(String text, SpriteFont font)
		{
            var centerX = this.bounds.X + this.bounds.Width * 0.5f;
		    // Text is placed 5 units below the top edge rather than on it.
		    var cubicle = new Cubicle
                (new Vector3(centerX, this.bounds.Y + 5, this.z),
                 text, font);
            
            this.cubicles.Add( cubicle );
		}
    }
}
