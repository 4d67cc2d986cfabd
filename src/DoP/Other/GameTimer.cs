/*
 * Provides sine-based animation values from a 1024-sample lookup table, driven by a static game
 * time. That time is updated only while a GameTimer component is running its Update. A screenshot
 * mode swaps the clock for a fixed sample set by StartScreenshotFrameOf, so repeated captures see
 * the same frame.
 */
using System;
using Microsoft.Xna.Framework;
using Artificial.Everywhere;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Artificial.Mirage;
using DoP.Render;

namespace DoP.Other
{
	public class Constants
	{
        public const int TimerTotalSamples = 1024;
        /// <summary>
        /// A quarter of the table, 256 samples, which shifts a sine lookup by a quarter period to
        /// give cosine.
        /// </summary>
        public const int TimerCosOffset = TimerTotalSamples / 4;
	}

    public class GameTimer : GameComponent
    {
        /// <summary>
        /// Stands in for the clock while screenshot mode is on.
        /// </summary>
        static int                                  TimerScreenshotSample = 0;
        static float                                TimerGameTime = 0;

        static float[]								TimerSinTable;
        static GameTimer instance;
        public static bool                          TimerScreenshotMode = false;

        //************************************************************

        public GameTimer( Game theGame ) : base(theGame)
        {
            // The static screenshot methods go through this last-constructed instance, so one must
            // exist before they are called.
            instance = this; 
        }

		static GameTimer()
		{
            TimerSinTable = new float[Constants.TimerTotalSamples];
			TimerInitialize();
		}

        //************************************************************
		// Private methods
        //************************************************************

		static void TimerInitialize()
		{
			// 360 degrees = 2 * pi (rad)
			// 2*pi (rad) = 1024 = 1024/1024 period = 2 * pi
			// X (rad) = 1024/period
			
			float t = 2.0f * (float)Math.PI / ((float)Constants.TimerTotalSamples);

			for( int i = 0 ; i < Constants.TimerTotalSamples ; i ++ ) 
			{
				// Sample i holds sin(2πi/1024); sample 256 is 1 and sample 768 is -1.
				TimerSinTable[i]= (float)Math.Sin( t * i );
			}
		}

        //************************************************************
		// Public static methods
        //************************************************************

		public static float TimerStatic( float duration, float phase )
		{
			if( GameTimer.TimerScreenshotMode )
			{
                // In screenshot mode only the phase picks the sample; time and duration are
                // ignored.
                int sample = (int)Math.Abs(phase);

				return TimerSinTable[ sample % Constants.TimerTotalSamples ];
			}
			
			// Timed index: at duration 2 s and time 0.5 s, 0.5*1024/2 gives sample 256, value 1. A
			// negative sum gives a negative index, which the modulo wraps back into the table.
			int iPercent = (int)((GameTimer.TimerGameTime + phase) * Constants.TimerTotalSamples / duration );
			
			return TimerSinTable[ (iPercent % Constants.TimerTotalSamples + Constants.TimerTotalSamples) % Constants.TimerTotalSamples ];
		}
        /// <summary>
        /// Like TimerStatic, but a false direction negates the index, so the wave runs backwards in
        /// time.
        /// </summary>
        public static float TimerCyclic(float duration, float phase, bool directionIncreasing)
        {
            if (GameTimer.TimerScreenshotMode)
            {
                float sample;
                if (directionIncreasing){
                    sample = GameTimer.TimerScreenshotSample + phase;
                }
                else{
                    sample = -GameTimer.TimerScreenshotSample - phase;
                }

                // Returns the sine value for the sample, as the timed path does.
                return TimerSinTable[((int)sample % Constants.TimerTotalSamples + Constants.TimerTotalSamples) % Constants.TimerTotalSamples];
            }

            int iPercent = (int)((GameTimer.TimerGameTime + phase) * Constants.TimerTotalSamples / duration);
            if (!directionIncreasing) {
                iPercent = -iPercent;
            }

            return TimerSinTable[(iPercent % Constants.TimerTotalSamples + Constants.TimerTotalSamples) % Constants.TimerTotalSamples];
        }
		public static float TimerCos( float duration, float phase )
		{
            return TimerPeriod( duration, phase, Constants.TimerCosOffset );
		}

        public static float TimerSin(float duration, float phase)
		{
            return TimerPeriod(duration, phase, 0);
        }

        public static float TimerPeriod ( float duration, float phase, int offset )
        {
            if( GameTimer.TimerScreenshotMode ) 
            {
                // Here phase is scaled by half the table, so a phase of 1 moves 512 samples, half
                // a cycle.
                int sample = (int)(GameTimer.TimerScreenshotSample + Math.Abs(phase) * Constants.TimerTotalSamples * 0.5f + offset);

                return TimerSinTable[ sample % Constants.TimerTotalSamples ];
            }
            
            // Math.Abs mirrors negative positions, so no index goes below zero. With duration 4,
            // phase 0, offset 256 and time 1, the index is 1*1024/4+256 = 512, giving sin(π) = 0.
            int iPercent = (int)Math.Abs((GameTimer.TimerGameTime + phase) * Constants.TimerTotalSamples / duration  + offset);

            return TimerSinTable[ iPercent % Constants.TimerTotalSamples ];
        }

        // Screenshot
        public static void EndScreenshots()
        {
            GameTimer.instance.EndScreenshotsi();
        }

        public void EndScreenshotsi()
        {
            TimerScreenshotMode = false;
        }
        public static void StartScreenshotFrameOf(int frame, int totalFrames)
        {
            GameTimer.instance.StartScreenshotFrameOfi(frame, totalFrames);
        }

        public void StartScreenshotFrameOfi(int frame, int totalFrames){
            GameTimer.TimerScreenshotMode = true;
            // Integer division comes first: for 30 frames, 1024/30 = 34, so frame 15 gives sample
            // 510.
            TimerScreenshotSample = Constants.TimerTotalSamples / totalFrames * frame;
        }

		// Update methods
		
		public override void Update(GameTime gameTime)
		{
            // Stores total elapsed seconds; every timer method reads this shared value.
            GameTimer.TimerGameTime = (float)gameTime.TotalGameTime.TotalSeconds;
		}
    }
}
