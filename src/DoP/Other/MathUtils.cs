/*
 * Clamps a float into a range.
 */
using Microsoft.Xna.Framework;
using Artificial.Everywhere;

namespace DoP.Other
{
    class MathUtils
    {
        public static float ClampF(float x, float min, float max)
        {
            // The lower bound is tested first, so with min above max a value below min returns
            // min: min 5, max 1 and x 3 give 5.
            if (x < min)
            {
                return min;
            }
            else if (x > max)
            {
                return max;
            }
            else
            {
                return x;
            }
        }

    }
}
