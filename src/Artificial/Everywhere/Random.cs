/*
 * Wraps one shared System.Random made in the static constructor, so every caller draws from the
 * same sequence. Integer ranges come from reducing Next() with modulo.
 */
using System;
using Microsoft.Xna.Framework;
using Artificial.IO;
namespace Artificial.Everywhere
{
    public class Random
    {
        private static System.Random rnd;
        static Random()
        {
            rnd = new System.Random();
        }
        public static int Int()
        {
            return rnd.Next();
        }
        public static int IntLessThan(int maxValue)
        {
            return rnd.Next() % maxValue;
        }
        public static int IntGreaterThanOrEqualLessThan(int minValue, int maxValue)
        {
            // Example: minValue 5 and maxValue 8 give 5 + Next() % 3, so 5 to 7, with maxValue
            // excluded.
            return minValue + rnd.Next() % (maxValue - minValue);
        }
        public static float Float()
        {
            return (float)rnd.NextDouble();
        }
        private static double Double()
        {
            return rnd.NextDouble();
        }
        public static Color RandomColor()
        {
            // Each channel comes from NextDouble, so it lies in [0, 1).
            return new Color(Float(), Float(), Float());
        }
    }
}
