/*
 * Counts Update calls and, once more than a second of Environment.TickCount time has passed since
 * the last sample, publishes that window's count as Fps. It also adds the count to a running total
 * and updates the Min and Max extremes. The constructor calls ResetStatistics to restart the clock
 * and the extremes.
 */
using System;
using Microsoft.Xna.Framework;
namespace Artificial.Everywhere
{
    public class FPSCounter : GameComponent
    {
        private int currentFrameCount;
        private int startTicks;
        private int framesSinceStart;
        private int previousTick;
        private int fps;
        private float min;
        private float max;

        public float Fps
        {
            get { return fps; }
        }

        public float Average
        {
            // Covers only completed windows up to the last sample, e.g. 300 frames with the last
            // sample 5000 ms after start gives 60.
            get { return this.framesSinceStart / ((this.previousTick - this.startTicks) / 1000.0f); }
        }

        public float Min
        {
            get { return min; }
        }

        public float Max
        {
            get { return max; }
        }

        public float TotalTime
        {
            get { return (Environment.TickCount - this.startTicks) / 1000.0f; }
        }

        public FPSCounter(Game theGame)
            : base(theGame)
        {
            this.ResetStatistics();
        }

        public override void Update(GameTime gameTime)
        {
            this.currentFrameCount++;
            int tc = Environment.TickCount;
            // Example: previousTick 1000 and tc 2016 give delta 1.016, so a sample is taken; a
            // window can therefore run somewhat past one second.
            double delta = (tc - this.previousTick) / 1000.0;

            if (delta > 1)
            {
                this.framesSinceStart += this.currentFrameCount;
                // Fps is the raw frame count of the window, not divided by its actual length.
                fps = this.currentFrameCount;
                this.currentFrameCount = 0;
                this.previousTick = tc;

                if (fps > max)
                {
                    max = fps;
                }

                if (fps < min)
                {
                    min = fps;
                }
            }

            base.Update(gameTime);
        }

        public void ResetStatistics()
        {
            this.startTicks = Environment.TickCount;
            this.previousTick = this.startTicks;
            this.framesSinceStart = 0;
            fps = 0;
            // Opposite extremes let the first sample set both Min and Max; until then they keep
            // these values.
            this.min = float.MaxValue;
            this.max = float.MinValue;
        }
    }
}
