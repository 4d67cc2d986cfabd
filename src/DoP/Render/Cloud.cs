/*
 * Models a cloud as five Spinner objects scattered in a 4 by 3 box around a start point. The
 * spinners share one velocity, turn against the horizontal direction of travel and each take a
 * colour from a palette. UpdateWithGameTimeGrid advances the spinners and drops any that leave the
 * grid. PaintToFluid paints each remaining spinner as a blob into a Fluid, dimmed by a fade-in
 * based on the cloud's age. ResetCloud refills the same instance so it can be reused.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DoP.GameplayElements;
using Random = Artificial.Everywhere.Random;

namespace DoP.Render
{
    public class Cloud
    {
        float width = 4;
        float height = 3;

        List<Spinner> spinners;
        double age;
        
        /// <summary>
        /// Scratch vector reused by PaintToFluid so painting does not create a new Vector2 for each
        /// spinner.
        /// </summary>
        Vector2 tempVector2;
        
        public Cloud(Vector2 thePosition, Vector2 theVelocity, Color[] theColors)
        {
            width = 4;
            height= 3;
            
            this.spinners = new List<Spinner>();
            
            // A zero X velocity counts as negative and gives -1.
            int velocitySign = (theVelocity.X > 0) ? 1 : -1;
            
            for(int i = 0; i < 5; i++)
            {
                var randomPosition = new Vector2(
                    thePosition.X + ( Random.Float() - 0.5f ) * width,
                    thePosition.Y + ( Random.Float() - 0.5f ) * height ); 
                // Angular speed has the opposite sign to velocitySign, so a cloud moving right
                // (sign 1) turns with negative speed; the palette must hold at least one colour
                // for the index pick.
                this.spinners.Add(
                new Spinner(
                    randomPosition,
                    theVelocity,
                    0.5f,
                    -velocitySign * (0.5f + Random.Float() * 0.5f),
                    theColors[Random.IntLessThan(theColors.Length)]));
            }
            
            tempVector2 = new Vector2();
        }
        
        public List<Spinner> Spinners
        {
        	get { return this.spinners; }
        }
        
        /// <summary>
        /// Replaces the spinners with five new ones and restarts the age, so the cloud fades in
        /// again as a new one does.
        /// </summary>
        public void ResetCloud(Vector2 thePosition, Vector2 theVelocity, Color[] theColors)
        {
            // Uses the same scatter and spin rules as the constructor but sets fields on a blank
            // Spinner; age is reset so the fade-in starts again.
            int velocitySign = (theVelocity.X > 0) ? 1 : -1;
            this.spinners.Clear();
            this.age = 0;
            
            for(int i = 0; i < 5; i++)
            {
                Spinner spinner = new Spinner();
                spinner.center.X = thePosition.X + ( Random.Float() - 0.5f ) * width;
                spinner.center.Y = thePosition.Y + ( Random.Float() - 0.5f ) * height ; 
                spinner.velocity.X = theVelocity.X;
                spinner.velocity.Y = theVelocity.Y;
                spinner.radius = 0.5f;
                spinner.angularSpeed = -velocitySign * (0.5f + Random.Float() * 0.5f);
                spinner.color = theColors[Random.IntLessThan(theColors.Length)];
                this.spinners.Add(spinner);
            }
        }
        
        public void UpdateColors(Color[] theColors)
        {
            for(int i = 0; i < this.spinners.Count; i++)
            {
                // Each spinner picks its colour independently, so neighbours may end up with the
                // same palette entry or different ones.
                this.spinners[i].Color = theColors[Random.IntLessThan(theColors.Length)];
            }
        }
        
        public void UpdateWithGameTimeGrid(GameTime gameTime, Grid grid)
        {
            this.age += gameTime.ElapsedGameTime.TotalSeconds;
            
            var i = 0;
            while(i < this.spinners.Count)
            {
                var spinner = this.spinners[i];
                spinner.Update(gameTime); 
                
                // Remove the spinner if it's off grid
                if(spinner.Position.X < 1
                    || spinner.Position.X > grid.Width - 1
                    || spinner.Position.Y < 1 )
                {
                    // The index is not advanced after a removal because the next spinner has
                    // shifted into slot i; there is no upper Y bound, so spinners above the grid
                    // are kept.
                    this.spinners.RemoveAt(i);
                    continue;
                }
                
                i++;
            }
        }

        public void PaintToFluid(Fluid fluid)
        {
            // Intensity ranges from 0 to 1 over the first 3 seconds alive
            var intensity = (float)Math.Min(this.age / 3, 1);
            
            for(int i = 0; i < this.spinners.Count; i++)
            {
                var spinner = this.spinners[i];
                // Grid coordinates are shifted down by one and scaled by 4: a spinner at (3, 2)
                // paints at (8, 4).
                tempVector2.X = (spinner.Position.X - 1) * 4; 
                tempVector2.Y = (spinner.Position.Y - 1) * 4; 
                // Both stroke and colour are scaled by the fade-in; at an age of 1.5 seconds the
                // intensity is 0.5, so a stroke of 2 paints as 1.
                Painter.PainterPaintBlobToFluid(fluid, tempVector2, spinner.Stroke * intensity, 4, Color.Multiply(spinner.Color, intensity));
            }
        }
    }
}
