using System;
using System.Collections.Generic;
using Artificial.Everywhere;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Artificial.Mirage
{
    /// <summary>
    /// A slider built from a background view with the handle as its subview. The value is the
    /// handle's X offset within the track of width (background.Width - handle.Width).
    /// </summary>
    public class AMSlider : AMView
    {
        #region Fields

        protected AMView background;
        protected AMView handle;
        protected bool moving;

        /// <summary>
        /// Event invoked when slider value changes.
        /// </summary>
        protected EventHandler sliderValueChanged;

        protected int snapCount;

        protected float snapTime;

        /// <summary>
        /// Occurs when slider value changes.
        /// </summary>
        public event EventHandler SliderValueChanged
        {
            add { sliderValueChanged += value; }
            remove { sliderValueChanged -= value; }
        }

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the slider value.
        /// </summary>
        /// <value>Slider value in range [0.0, 1.0].</value>
        public float SliderValue
        {
            // The value is read back from the handle position. For example, with a background of
            // 200, a handle of 40 and handle.X of 80, the value is 80 / 160 = 0.5.
            get { return handle.X / (background.Width - handle.Width); }
            set { SetSliderValue(value, true); }
        }

        /// <summary>
        /// Gets or sets the snap count resulting in a total of (SnapCount + 1) number of positions.
        /// </summary>
        /// <remarks>Set this to -1 to disable snapping.</remarks>
        public int SnapCount
        {
            get { return snapCount; }
            set { snapCount = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the slider value.
        /// </summary>
        /// <param name="val">The new slider value.</param>
        /// <param name="sendEvent">Determines if the SliderValueChanged event is triggered.</param>
        public void SetSliderValue(float val, bool sendEvent)
        {
            // Values outside [0, 1] are pinned, so the handle never leaves the track.
            float sliderValue = MathHelper.Clamp(val, 0f, 1f);
            handle.X = sliderValue * (background.Width - handle.Width);

            if (sendEvent && sliderValueChanged != null)
            {
                sliderValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the snap value.
        /// </summary>
        public int SnapValue
        {
            // Rounds to the nearest step. For example, with SnapCount 4 and a value of 0.6, 2.4
            // becomes 2. Math.Round rounds halves to even, so 2.5 also gives 2.
            get { return (int) Math.Round((handle.X / (background.Width - handle.Width)) * snapCount); }
            set
            {
                int snapValue = MathHelper.Clamp(value, 0, snapCount);
                float targetX = (snapValue/(float)snapCount)*(background.Width - handle.Width);
                // The target fraction is captured before the animation starts, so the completion
                // callback commits that exact step.
                float percentage = targetX / (background.Width - handle.Width);

                // Slides the handle to the step over SnapAnimationTime seconds. The change event
                // fires only when the animation completes, not when it is interrupted.
                handle.XAnimation.AnimateToDurationDelayTransitionCompletion(
                    targetX, 
                    snapTime, 
                    0, 
                    TransitionCurve.EaseInOutSine, 
                    delegate(bool completed)
                    {
                        if (completed)
                        {
                            SetSliderValue(percentage, true);
                        }
                    });
            }
        }

        /// <summary>
        /// Gets/Sets the snap duration in seconds.
        /// </summary>
        public float SnapAnimationTime
        {
            get { return snapTime; }
            set { snapTime = value; }
        }

        #endregion Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AMSlider"/> class.
        /// </summary>
        public AMSlider(Game game, AMView background, AMView handle)
            : this(game, background, handle, 1.5f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AMSlider"/> class.
        /// </summary>
        /// <param name="inputEnlargement">
        /// The enlargement factor used for setting up the slider
        /// input bounds relative to the current handle and background sizes.
        /// </param>
        public AMSlider(Game game, AMView background, AMView handle, float inputEnlargement)
            : base(game)
        {
            this.background = background;
            this.handle = handle;
            // Snapping starts disabled, and a snap takes 0.25 seconds.
            snapCount = -1;
            moving = false;
            snapTime = 0.25f;

            Subviews.Add(background);
            // Because the handle is a child of the background, handle.X is measured from the
            // background's left edge.
            background.Subviews.Add(handle);

            // set input on handle
            handle.AllowInput = true;
            handle.TouchPassthrough = true;
            background.AllowInput = true;

            // setup input bounds
            handle.InputBounds = new RectangleF(
                -(handle.Width*inputEnlargement - handle.Width)*0.5f,
                -(handle.Height*inputEnlargement - handle.Height)*0.5f,
                handle.Width*inputEnlargement,
                handle.Height*inputEnlargement);

            //set background origin
            background.SetOriginByPercentageOfWidthHeight(0, 0.5f);

            //set background input bounds
            float maxSliderHeight = Math.Max(handle.Height, background.Height)*inputEnlargement;
            // The hit area is centred vertically and scaled from the taller of the two views. For
            // example, with a handle of 40, a background of 20 and a factor of 1.5, it is 60 high
            // and starts 20 above the background.
            background.InputBounds = new RectangleF(0, -(maxSliderHeight - background.Height)*0.5f,
                                                    background.Width,
                                                    maxSliderHeight);

            //set handle alignment
            handle.AlignVertically(VerticalAlign.Middle);

            //register input on handle and background
            handle.TouchStart += StartMoving;
            // A drag can only begin on the handle. It is then tracked over the background and ends
            // when the touch leaves the background, lifts or is released.
            background.TouchOver += Move;
            background.TouchOut += EndMoving;
            background.TouchEnd += EndMoving;
            background.TouchReleased += EndMoving;

            //set slider size
            Width = background.Width;
            Height = background.Height;
        }

        #endregion Constructors

        #region Methods

        protected void StartMoving(object sender, TouchLocation touch)
        {
            moving = true;
        }

        /// <summary>
        /// Only the last touch in the list moves the handle. The shift is the difference between
        /// its previous and current positions.
        /// </summary>
        protected void Move(object sender, List<TouchLocation> touches)
        {
            if (!moving)
            {
                return;
            }

            TouchLocation? lastTouch = null;

            for (int i = 0; i < touches.Count; i++)
            {
                lastTouch = touches[i];
            }

            if (lastTouch != null)
            {
                //transform sliderview space -> world space ->  sliderview space
                TouchLocation currentTouch = lastTouch.Value;
                TouchLocation previousTouch;
                // A touch with no previous location, such as its first frame, moves nothing.
                if (currentTouch.TryGetPreviousLocation(out previousTouch))
                {
                    // Both points go through the inverse global transform, so the difference is in
                    // the slider's own units even when a parent is scaled or moved.
                    Matrix worldInverse = Matrix.Invert(GlobalTransform);

                    Vector2 moveDirection =
                        Vector2.Transform(lastTouch.Value.Position, worldInverse) -
                        Vector2.Transform(previousTouch.Position, worldInverse);

                    float sliderValue = (handle.X + moveDirection.X)/(background.Width - handle.Width);

                    // While snapping is on, dragging moves the handle silently. The event is
                    // raised once, after the snap that follows release.
                    if (snapCount <= 0)
                    {
                        SetSliderValue(sliderValue, true);
                    }
                    else
                    {
                        SetSliderValue(sliderValue, false);
                    }
                }
            }
        }

        protected void EndMoving(object sender, TouchLocation touch)
        {
            EndMoving(null);
        }

        protected void EndMoving(object sender)
        {
            moving = false;

            // Only a positive SnapCount snaps, so 0 and -1 leave the handle where it was dropped.
            if (snapCount > 0)
            {
                // The getter rounds to the nearest step and the setter animates there.
                SnapValue = SnapValue;
            }
        }

        /// <summary>
        /// Releases the references held by the <see cref="AMSlider"/>.
        /// </summary>
        public override void Unload()
        {
            // After this the slider must not be used, because the value properties read handle and
            // background.
            background = null;
            handle = null;
            sliderValueChanged = null;
        }

        #endregion Methods
    }
}
