/*
 * Maps animation progress to an eased fraction for each TransitionCurve, with Linear as the
 * fallback. Every curve gives 0 at input 0 and 1 at input 1; inputs are not clamped.
 */
using System;
namespace Artificial.Mirage
{
	/// <summary>
	/// TransitionFuctions.
	/// </summary>
	public static class TransitionFunctions
	{
        public static float TransitionValue(float input, TransitionCurve curve)
		{
			switch (curve)
			{
				case TransitionCurve.EaseInQuad:
					return input * input;
					
				case TransitionCurve.EaseOutQuad:
					return -input * (input - 2);
					
				case TransitionCurve.EaseInOutQuad:
					// The in-out quad works on a doubled input: below 1 it takes the rising half,
					// and above it the mirrored half, with the two meeting at 0.5.
					input *= 2; 
					if (input < 1)
					{
						return input * input * 0.5f;
					}
					return 0.5f - (input - 1f) * (input - 3f) * 0.5f;
					
				case TransitionCurve.EaseInSine:
					input *= (float)(Math.PI/2.0);
					return (1 - (float)Math.Cos(input));
					
				case TransitionCurve.EaseOutSine:
					input *= (float)(Math.PI/2.0);
					return (float)Math.Sin(input);
					
				case TransitionCurve.EaseInOutSine:
					input *= (float)Math.PI;
					return (1- (float)Math.Cos(input))*0.5f;
					
				default: 							// Linear By Default
					return input;				
			}
	}
}
}
