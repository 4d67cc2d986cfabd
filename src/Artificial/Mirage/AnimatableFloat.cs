/*
 * Tweens one float from its current value to a target over a duration, after an optional delay;
 * the owner advances it through UpdateWithElapsed with elapsed seconds. Each step adds rate times
 * elapsed to percentage, eases it with TransitionFunctions and sets the value between start and
 * target; past 1, the value snaps to target. A pending completion is called with true at the end,
 * and with false when a new animation replaces a running one. Stop and ResetValueTo drop it
 * without a call. valueChanged fires on each step and at the end, and animationEnded fires only at
 * the end.
 */
using System;
namespace Artificial.Mirage
{
	/// <summary>
	/// AnimatableProperty.
	/// </summary>
	public class AnimatableFloat
	{
        public event AnimatableDelegate ValueChanged
        {
            add
            {
                this.valueChanged += value;
            }

            remove
            {
                this.valueChanged -= value;
            }
        }

        public event AnimatableDelegate AnimationEnded
        {
            add
            {
                this.animationEnded += value;
            }

            remove
            {
                this.animationEnded -= value;
            }
        }

		/// <summary>
		/// The current value, which is also the start point that change is measured from when an
		/// animation begins.
		/// </summary>
		protected float val;

		protected Double defaultDuration;
		protected Double defaultDelay;
		protected TransitionCurve defaultTransition;

		public event AnimatableDelegate valueChanged;
		public event AnimatableDelegate animationEnded;

		protected bool stopped;
		
		/// <summary>
		/// Progress from 0 upward; the animation ends on the first update that takes it past 1.
		/// </summary>
		protected float percentage;
		
		protected float target;
		/// <summary>
		/// Target minus the value at start, so each step computes target - change * (1 - eased).
		/// </summary>
		protected float change;
        protected float delay;
		/// <summary>
		/// 1 / duration in seconds; 0 stands for a zero duration, where each update adds a whole 1
		/// to percentage.
		/// </summary>
		protected float rate;
        protected TransitionCurve transition;
		
        protected CompletionDelegate completionDelegate;

        /// <summary>
        /// The Duration the animation will take
        /// </summary>
        public float Duration
		{
			get { return 1.0f/rate; }
		}


        /// <summary>
        /// The animatable float is animating.
        /// </summary>
        public bool Animating
		{
			get { return !this.stopped; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimatableFloat"/> class.
        /// </summary>
        public AnimatableFloat()
		{
			this.stopped = true;
			this.val = 0.0f;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimatableFloat"/> class.
        /// </summary>
        /// <param name="theValue">The value.</param>
        public AnimatableFloat(float theValue) : this()
        {
            this.val = theValue;
        }
	
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public float Value
		{
			get { return this.val; }
			// The default duration and delay are 0 until set, so assigning Value then jumps to it
			// at once and fires the end events.
			set { this.AnimateToDurationDelayTransitionCompletion(value, this.defaultDuration, this.defaultDelay, this.defaultTransition, null); }
		}

		public float Target
		{
			get { return this.target; }
			set { this.AnimateToDurationDelayTransitionCompletion(value, this.defaultDuration, this.defaultDelay, this.defaultTransition, null); }
		}

		
		public float Percentage
		{
			get { return percentage; }
		}
        
		public Double DefaultDuration
		{
			get { return this.defaultDuration; }
			set { this.defaultDuration = value; }
		}
	
		public Double DefaultDelay
		{
			get { return this.defaultDelay; }
			set { this.defaultDelay = value; }
		}
	
        public TransitionCurve DefaultTransition
		{
			get { return this.defaultTransition; }
			set { this.defaultTransition = value; }
		}

		/// <summary>
		/// This stops a running animation and clears a pending completion without calling it; a
		/// given completion then becomes the pending one.
		/// </summary>
		public void ResetValueTo(float theValue, CompletionDelegate completion = null)
		{
			this.val = theValue;
			this.stopped = true;
			if (this.completionDelegate != null)
			{
				this.completionDelegate = null;
			}
			this.completionDelegate = completion;
		}
				
		/// <summary>
		/// Copies value, defaults and animation progress from source, but not its event handlers;
		/// the given completion replaces any pending one without calling it.
		/// </summary>
		public void ResetStateToCompletion(AnimatableFloat source, CompletionDelegate completion)
		{
			this.val = source.Value;
			
			this.defaultDuration = source.DefaultDuration;
			this.defaultDelay = source.DefaultDelay;
			this.defaultTransition = source.DefaultTransition;
			
			this.stopped = source.stopped;
			this.percentage = source.percentage;
			
			this.target = source.target;
			this.change = source.change;
			this.delay = source.delay;
			this.rate = source.rate;
			this.transition = source.transition;
			
			this.completionDelegate = completion;
		}
		
		public void AnimateToDurationTransitionCompletion(float theTarget, Double duration, TransitionCurve theTransition = TransitionCurve.Linear, CompletionDelegate completion = null)
		{
			this.AnimateToDurationDelayTransitionCompletion(theTarget, duration, this.defaultDelay, theTransition, completion);
		}
		
		
		public void AnimateToCompletion(float theTarget, CompletionDelegate completion)
		{
			this.AnimateToDurationDelayTransitionCompletion(theTarget, defaultDuration, defaultDelay, defaultTransition, completion);
		}


		/// <summary>
		/// A running animation that has a completion gets false first. If duration and delay are
		/// both 0, the target applies at once. Example: from 0 to 10 over 0.25 s, rate is 4, so a
		/// 0.1 s update gives percentage 0.4 and, with the linear curve, a value of 10 - 10*0.6 =
		/// 4.
		/// </summary>
		public void AnimateToDurationDelayTransitionCompletion(float theTarget, Double duration, Double theDelay = 0, TransitionCurve theTransition = TransitionCurve.Linear, CompletionDelegate completion = null)
		{
			if (!this.stopped && this.completionDelegate != null)
			{
				this.ExecuteComplete(false);
			}

			this.target = theTarget;
			this.transition = theTransition;
			this.completionDelegate = completion;

			if (duration != 0 || theDelay != 0)
			{
				this.change = target - this.val;
				this.delay = (float)theDelay;

				if (duration != 0)
				{
					this.rate = 1.0f/(float)duration;
				}
				else
				{
					this.rate = 0;
				}

				this.percentage = 0.0f;
				this.stopped = false;
				return;
			}

			this.FinishAnimation();

		}
		/// <summary>
		/// Leaves the value where it is and drops any completion without calling it.
		/// </summary>
		public void Stop()
		{
			this.stopped = true;
			if (this.completionDelegate != null)
			{
				this.completionDelegate = null;
			}
		}

		private void raiseAnimationEndedEvent()
		{
			if (this.animationEnded != null)
			{
				this.animationEnded(this);
			}
		}
		
		private void raiseValueChangedEvent()
		{
			if (this.valueChanged != null)
			{
				this.valueChanged(this);
			}
		}
		
		public void UpdateWithElapsed(Double elapsed)
		{
			if (this.stopped)
			{
				return;
			}
			
			// The update that takes delay below zero goes on to animate in the same call, with the
			// overshoot discarded; an update that lands exactly on 0 waits one more frame.
			if (this.delay != 0)
			{
				this.delay -= (float)elapsed;
				if (this.delay < 0)
				{
					this.delay = 0;
				}
				else
				{
					return;
				}
			}
			
			float interval = this.rate != 0 ? this.rate * (float)elapsed : 1;
			this.percentage += interval;
			
			float step = TransitionFunctions.TransitionValue(this.percentage, this.transition);
			this.val = this.target - (this.change * (1f - step));

			// A percentage of exactly 1 still needs one more update to finish.
			if (this.percentage > 1)
			{
				this.FinishAnimation();
				return;
			}
			this.raiseValueChangedEvent();
		}

		/// <summary>
		/// stopped is set before the completion runs, so a new animation started from the
		/// completion does not treat this one as still running.
		/// </summary>
		private void FinishAnimation()
		{
			this.val = this.target;

			this.stopped = true;
			if (this.completionDelegate != null)
			{
				this.ExecuteComplete(true);
			}
		
			this.raiseValueChangedEvent();
			this.raiseAnimationEndedEvent();			
		}
		
		/// <summary>
		/// The field is cleared before the call, so a completion set during the call is kept.
		/// </summary>
		private void ExecuteComplete(Boolean reachedEnd)
		{
			var dele = this.completionDelegate;
			this.completionDelegate = null;
			dele(reachedEnd);
		}
	}
}
