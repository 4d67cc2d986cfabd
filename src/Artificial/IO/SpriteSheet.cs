/*
 * Maps names to Rectangle regions. The copying constructor adds each source entry, so later
 * changes to the source are not seen here.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Artificial.IO
{
    public class SpriteSheet : Dictionary<string, Rectangle>
    {
        public SpriteSheet()
        {
        }

        public SpriteSheet(Dictionary<string, Rectangle> data) 
        {
            foreach (KeyValuePair<string, Rectangle> kvp in data) 
            {
                this.Add(kvp.Key, kvp.Value);
            }
        }
    }
}
