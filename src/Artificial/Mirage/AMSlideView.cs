/*
 * Lays out a list of child views as a strip along one axis and pages through them by touch drag or
 * by call. The touch handlers wired in the constructor add up the drag in offset. On release, drag
 * distance and speed pick a target view, and AnimateToViewInTime eases viewProgress toward
 * currentView minus that target. Every Update turns viewProgress into each slide's position,
 * scale, opacity and draw order through the four transition blocks. The animating flag is set when
 * an eased move starts and cleared by its completion, and it blocks further moves until the
 * current one lands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Input.Touch;

namespace Artificial.Mirage
{
	public class AMSlideView : AMView
	{
		/// <summary>
		/// Raised on touch down, after offset is cleared and the start point is recorded.
		/// </summary>
		public event SlideViewDelegate SwipeStart 
		{
			add
			{
				this.swipeStart += value;
			}

			remove
			{
				this.swipeStart -= value;
			}
		}
		
		/// <summary>
		/// Raised only when an eased move to a view completes, after currentView is updated; a
		/// zero-time jump does not raise it.
		/// </summary>
		public event SlideViewDelegate SwipeEnd
		{
			add
			{
				this.swipeEnd += value;
			}
			
			remove
			{
				this.swipeEnd -= value;
			}
		}
		
		/// <summary>
		/// Raised before any move that passes the animating and already-there checks, zero-time
		/// jumps included.
		/// </summary>
		public event SlideViewDelegate AnimationWillStart
		{
			add
			{
				this.animationWillStart += value;
			}
			
			remove
			{
				this.animationWillStart -= value;
			}
		}

		/// <summary>
		/// Raised at most once per touch, on the first move after the drag length passes
		/// StartThreshold.
		/// </summary>
		public event SlideViewDelegate SwipeLimitExceeded
		{
			add
			{
				this.swipeLimitExceeded += value;
			}
			
			remove
			{
				this.swipeLimitExceeded -= value;
			}
		}
		protected List<AMView> slideViews;

		protected ScrollDirection direction;

		/// <summary>
		/// Movement of the tracked touch in the last move event, in local coordinates.
		/// </summary>
		protected Vector2 difference;
		/// <summary>
		/// Total drag since touch down, in local coordinates; while idle, Update divides it by
		/// Width or Height to set viewProgress.
		/// </summary>
		protected Vector2 offset;
		protected Vector2 previousPos;

		/// <summary>
		/// Index of the slide that sits at position zero when viewProgress is 0.
		/// </summary>
		protected int currentView;

		/// <summary>
		/// Upper bound on the swipe speed value, and so on how many views one fast swipe can skip.
		/// </summary>
		protected int skipLimit;

		protected float defaultAnimationTime;

		protected Boolean thresholdExceeded;
        
        public Boolean SwipeThresholdExceeded { get; set; }

		protected Boolean animating;

		/// <summary>
		/// Swipe start time in seconds from Environment.TickCount; -1 means no swipe is tracked,
		/// and move events then return early.
		/// </summary>
		protected double startTimestamp;

		/// <summary>
		/// Offset of the strip in slide units: 0 puts currentView at position zero, and -1 puts the
		/// next slide there.
		/// </summary>
		protected AnimatableFloat viewProgress;

		protected event SlideViewDelegate swipeStart;

		protected event SlideViewDelegate swipeLimitExceeded;

		protected event SlideViewDelegate swipeEnd;

		protected event SlideViewDelegate animationWillStart;
		
		private float progress;
		
		/// <summary>
		/// Multiplier on swipe speed, which is measured in strip lengths per second.
		/// </summary>
		public float SpeedSensitivity { get; set; }

		public int SkipLimit
		{
			get { return this.skipLimit; }
			set { this.skipLimit = value; }
		}

		public float StartThreshold { get; set; }

		public Boolean Disabled { get; set; }

		/// <summary>
		/// Id of the touch being followed; other touches are ignored, and -1 is set once a swipe
		/// ends.
		/// </summary>
		protected int touchID;

		/// <summary>
		/// The defaults give a flat strip at full scale and opacity: the X and Y blocks return
		/// their input, and the scale and opacity blocks return 1. TouchOut and TouchEnd both end
		/// the swipe.
		/// </summary>
		public AMSlideView(Game theGame, ScrollDirection dir) : base(theGame)
		{
			this.currentView = 0;
			this.skipLimit = 1;
			this.StartThreshold = 0.30f;
			this.defaultAnimationTime = 0.15f;
			this.SpeedSensitivity = 0.50f;
			this.slideViews = new List<AMView>();
			this.direction = dir;
			this.Disabled = false;
			this.SwipeThresholdExceeded = false;
			this.offset = new Vector2(0.0f, 0.0f);
			this.startTimestamp = -1.0f;
			this.difference = Vector2.Zero;
			this.animating = false;

			this.TouchStart += new TouchLocationDelegate(SwipeStartWithSenderTouch);
			this.TouchOver += new TouchListDelegate(SwipeMoveWithSenderTouches);
			this.TouchEnd += new TouchLocationDelegate(SwipeEndWithSender);
			this.TouchOut += new TouchDelegate(SwipeEndWithSender);

			this.HorizontalViewAlignment = HorizontalAlign.Left;
			this.VerticalViewAlignment = VerticalAlign.Top;

			this.viewProgress = new AnimatableFloat(0.0f);
			
			this.ScaleAnimationBlock = (x) => 1.0f;
			this.OpacityAnimationBlock = (x) => 1.0f;
			this.XAnimationBlock = (x) => x;
			this.YAnimationBlock = (y) => y;
		}

		public int CurrentView
		{
			get { return this.currentView; }
		}

		public float Progress
		{
			get { return this.viewProgress.Value; }
		}

		public float DefaultAnimationTime
		{
			get { return this.defaultAnimationTime; }
			set { this.defaultAnimationTime = value; }	
		}

		public HorizontalAlign HorizontalViewAlignment { get; set; }
		public VerticalAlign VerticalViewAlignment { get; set; }

		/// <summary>
		/// Each block maps a slide's position in slide units (0 for the slide in place) to a value;
		/// Update passes the X or Y block's result on to the scale and opacity blocks.
		/// </summary>
		public TransitionBlock ScaleAnimationBlock { get; set; }
		public TransitionBlock OpacityAnimationBlock { get; set; }
		public TransitionBlock XAnimationBlock { get; set; }
		public TransitionBlock YAnimationBlock { get; set; }
		
		private static TransitionBlock ScrollSpiralBlock;
		private static TransitionBlock ScrollBounceBlock;

		private static TransitionBlock ScrollBigBubbleBlock;

		private static TransitionBlock ScrollFanOutBlock;

		/// <summary>
		/// Shifts the view by one Width or Height for each slide already added, then adds it to
		/// both lists and aligns it. Update overwrites X or Y every frame unless Disabled.
		/// </summary>
		public void AddView(AMView view)
		{
			int i = this.slideViews.Count<AMView>();

			if (this.direction == ScrollDirection.Horizontal)
			{
				view.X += (i * this.Width);
			}
			else
			{
				view.Y += (i * this.Height);
			}

			this.slideViews.Add(view);
			this.Subviews.Add(view);
			view.AlignHorizontallyVertically(HorizontalViewAlignment, VerticalViewAlignment);
		}
		
		public void RemoveView(AMView view)
		{
			this.slideViews.Remove(view);
			this.Subviews.Remove(view);
		}

		private void SwipeStartWithSenderTouch(Object sender, TouchLocation touch)
		{
			this.offset.X = 0;
			this.offset.Y = 0;

			// The touch point is mapped into local space with the inverse global transform, so it
			// is in the same units as Width and Height.
			this.previousPos = Vector2.Transform(touch.Position, Matrix.Invert(this.GlobalTransform));
			this.touchID = touch.Id;

			// Math.Abs keeps the timestamp non-negative, since a negative value marks that no
			// swipe is active.
			this.startTimestamp = Math.Abs(Environment.TickCount/1000d);
			this.SwipeThresholdExceeded = false;

			if (this.swipeStart != null)
			{
				this.swipeStart(this);
			}
		}

		/// <summary>
		/// Adds the tracked touch's movement to offset. If the tracked id is missing from the list,
		/// tracking stops and later moves are ignored, but offset is kept.
		/// </summary>
		private void SwipeMoveWithSenderTouches(Object sender, List<TouchLocation> touches)
		{
			if (this.startTimestamp < 0)
			{
				return;
			}

			// This tests the offset left by earlier moves, before the current move is added, so
			// the event fires one move late, and once a swipe.
			if (this.SwipeThresholdExceeded == false && this.offset.Length() > this.StartThreshold)
			{
				if (this.swipeLimitExceeded != null)
				{
					this.swipeLimitExceeded(this);
				}

				this.SwipeThresholdExceeded = true;
			}

			foreach (TouchLocation touch in touches)
			{
				if (touch.Id == this.touchID)
				{
					Vector2 pos = Vector2.Transform(touch.Position, Matrix.Invert(this.GlobalTransform));
					this.difference = Vector2.Subtract(pos, this.previousPos);
					this.offset += this.difference;
					this.previousPos = pos;
					return;
				}
			}

			this.startTimestamp = -1f;
			this.difference = Vector2.Zero;
		}

		private void SwipeEndWithSender(Object sender, TouchLocation touch)
		{
			this.SwipeEndWithSender(null);
		}

		/// <summary>
		/// Turns the finished drag into a target view. Speed is the drag in widths or heights per
		/// second, times SpeedSensitivity, capped at SkipLimit. Example: Width 480 and offset.X
		/// -240 over 0.25 s give 240/(480*0.25)=2, times 0.5 = 1.
		/// </summary>
		private void SwipeEndWithSender(Object sender)
		{
			float speed = 0;
			double endTimestamp = Math.Abs(Environment.TickCount/1000d);
			float time = (float)(endTimestamp-this.startTimestamp);

			if (this.direction == ScrollDirection.Horizontal)
			{
				speed = Math.Abs(this.offset.X/(this.Width * time)) * this.SpeedSensitivity;
			}
			else
			{
				speed = Math.Abs(this.offset.Y/(this.Height * time)) * this.SpeedSensitivity;
			}
			
			if (speed > this.skipLimit)
			{
				speed = this.skipLimit;
			}
			
			if (this.direction == ScrollDirection.Horizontal)
			{
				// The number of whole views the drag covers, negated because dragging toward
				// negative X moves to higher indexes. Example: -Round(-0.5) is 0.
				int predictedView = (int)-Math.Round(this.offset.X/this.Width);
				float sign = -(this.offset.X/Math.Abs(this.offset.X));
				// A fast, short drag uses the rounded speed in the drag's direction; otherwise
				// distance decides. Example: predictedView 0 is less than speed 1, so skipCount is
				// Round(1*1)=1.
				int skipCount = Math.Abs(predictedView) < Math.Abs(speed) ? (int)Math.Round(speed*sign) : predictedView;

				// The default time is scaled by speed capped at 1, so the duration shrinks with
				// speed, and a speed of 0 takes the immediate-jump path.
				float animationSpeed = speed > 1 ? 1 : speed;
				this.AnimateToViewInTime(this.currentView + skipCount, this.defaultAnimationTime * Math.Abs(animationSpeed));
			}
			else
			{
				int predictedView = (int)-Math.Round(this.offset.Y/this.Height);
				float sign = -(this.offset.Y/Math.Abs(this.offset.Y));
				int skipCount = Math.Abs(predictedView) < Math.Abs(speed) ? (int)Math.Round(speed*sign) : predictedView;

				// Vertical moves always use the full default time.
				this.AnimateToViewInTime(this.currentView + skipCount, this.defaultAnimationTime);
			}
			
			// Clearing the start time makes later move events return early until the next touch
			// down.
			this.startTimestamp = -1f;
			this.difference = Vector2.Zero;
			this.touchID = -1;
			this.thresholdExceeded = false;
		}

		public void AnimateToView(int viewNumber)
		{
			this.AnimateToViewInTime(viewNumber, this.defaultAnimationTime);
		}

		/// <summary>
		/// Clamps viewNumber into the slide range and eases viewProgress to currentView -
		/// viewNumber. Example: going from currentView 2 to view 3 gives a target of -1, and Update
		/// then puts slide 3 at 3 - 2 - 1 = 0.
		/// </summary>
		protected virtual void AnimateToViewInTime(int viewNumber, float time)
		{
			// A move already under way wins; later requests are dropped, not queued.
			if (this.animating)
			{
				return;
			}

			if (0 > viewNumber)
			{
				viewNumber = 0;
			}
			else if(viewNumber >= this.slideViews.Count<AMView>())
			{
				viewNumber = this.slideViews.Count - 1;
			}

			// The requested view is already showing, so nothing fires.
			if (this.viewProgress.Value == this.currentView - viewNumber)
			{
				return;
			}

			if (this.animationWillStart != null)
			{
				this.animationWillStart(this);
			}

			// With zero time, currentView changes at once, and Update resets viewProgress from the
			// cleared offset.
			if (time == 0)
			{
				this.currentView = (int)(viewNumber+this.progress);
				this.offset.X = 0; this.offset.Y = 0;
				return;
			}

			this.animating = true;
			// The completion only fires swipeEnd and clears animating when the value reaches its end.
			this.viewProgress.AnimateToDurationTransitionCompletion(this.currentView - viewNumber, time, TransitionCurve.EaseInOutSine, (Boolean completion) => this.EndAnimationAnimateToViewCompleted(viewNumber, completion));
		}

		/// <summary>
		/// Called by viewProgress. On true, it makes the target the new currentView and clears
		/// offset, so Update's next idle value is 0 and the slides stay where they are.
		/// </summary>
		private void EndAnimationAnimateToViewCompleted(int viewNumber, Boolean completed)
		{
			if (completed)
			{
				this.currentView = (int)(viewNumber+this.progress);
				this.offset.X = 0; this.offset.Y = 0;
				if (this.swipeEnd != null)
				{
					this.swipeEnd(this);
				}
				this.animating = false;
			}
		}

		private void DistributeDrawOrder()
		{
			this.DistributeDrawOrderToCenter(currentView);
		}

		/// <summary>
		/// Gives each slide DrawOrder zIndex - |i - center|, so the center slide draws highest.
		/// Example: DrawOrder 0 with 5 slides gives zIndex Round(2.5)=2 and, for center 2, orders
		/// 0,1,2,1,0.
		/// </summary>
		private void DistributeDrawOrderToCenter(int center)
		{
			center = center < 0 ? 0 : center;
			center = center > this.slideViews.Count ? this.slideViews.Count : center;

			int zIndex = (int)Math.Round(this.DrawOrder + this.slideViews.Count/2.0d);

			for (int i = 0; i < this.slideViews.Count; i += 1)
			{
				AMView child = this.slideViews[i];
				child.DrawOrder = zIndex - Math.Abs(i-center);
			}
		}

		/// <summary>
		/// Returns before base.Update when Disabled, so the slides keep their last layout.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (this.Disabled == true)
			{
				return;
			}

			// The eased value is advanced before being read. While idle it follows the finger as
			// offset.X / Width, or offset.Y / Height in vertical mode.
			this.viewProgress.UpdateWithElapsed(gameTime.ElapsedGameTime.TotalSeconds);
			if(!this.animating)
                this.viewProgress.Value = this.direction == ScrollDirection.Horizontal ? this.offset.X / this.Width : this.offset.Y / this.Height;
			if (this.direction == ScrollDirection.Horizontal)
			{
                float progress = this.viewProgress.Value;

                for (int i = 0; i < this.slideViews.Count; i += 1)
                {
                    var slide = this.slideViews[i];
                    
                    // Slide position in slide units: 0 for the slide in place and 1 for the next,
                    // shifted by progress.
                    float val = this.XAnimationBlock(i-this.currentView+progress);
                    slide.Scale = this.ScaleAnimationBlock(val);
                    slide.Opacity = this.OpacityAnimationBlock(val);
                    if(HorizontalViewAlignment == HorizontalAlign.Center)
                    {
                        // Centered alignment adds half the width, so position 0 sits at the view's
                        // middle.
                        slide.X = (val*this.Width) + (this.Width / 2);
                    }
                    else
                    {
                        slide.X = val * this.Width;
                    }

                }
                // The 0.45 bias makes the front slide change later in a drag. Example: with
                // currentView 2 and progress -0.6, Round(2.6)=3 puts slide 3 in front, but the
                // biased Round(2.15)=2 keeps slide 2.
                progress += HorizontalViewAlignment == HorizontalAlign.Center ? 0.45f : 0f;
				DistributeDrawOrderToCenter((int)Math.Round(currentView - progress));
			}
			else
			{
        		float progress = this.viewProgress.Value;

                for (int i = 0; i < this.slideViews.Count; i += 1)
                {
                    var slide = this.slideViews[i];
                    
                    float val = this.YAnimationBlock(i-this.currentView+progress);
                    slide.Scale = this.ScaleAnimationBlock(val);
                    slide.Opacity = this.OpacityAnimationBlock(val);
                    if(VerticalViewAlignment == VerticalAlign.Middle)
                    {
                        // Vertical spacing uses each slide's own Height, while the middle offset
                        // uses this view's Height.
                        slide.Y = (val*slide.Height) + (this.Height / 2);
                    }
                    else
                    {
                        slide.Y = val * slide.Height;
                    }

                }
                progress += VerticalViewAlignment == VerticalAlign.Middle ? 0.45f : 0f;
				DistributeDrawOrderToCenter((int)Math.Round(currentView - progress));
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Removes each delegate in a snapshot of each invocation list through the public
		/// accessors, then lets the base clear its own handlers.
		/// </summary>
		public override void RemoveAllEventHandlers(Boolean recursive)
		{
			if (this.swipeStart != null)
			{
				foreach (SlideViewDelegate del in this.swipeStart.GetInvocationList())
				{
					this.SwipeStart -= del;
				}
			}

			if (this.swipeLimitExceeded != null)
			{
				foreach (SlideViewDelegate del in this.swipeLimitExceeded.GetInvocationList())
				{
					this.SwipeLimitExceeded -= del;
				}
			}

			if (this.swipeEnd != null)
			{
				foreach (SlideViewDelegate del in this.swipeEnd.GetInvocationList())
				{
					this.SwipeEnd -= del;
				}
			}

			if (this.animationWillStart != null)
			{
				foreach (SlideViewDelegate del in this.animationWillStart.GetInvocationList())
				{
					this.AnimationWillStart -= del;
				}
			}

			base.RemoveAllEventHandlers(recursive);
		}
	}
}
