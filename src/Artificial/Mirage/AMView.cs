using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Artificial.Everywhere;
using Artificial.Control;

namespace Artificial.Mirage
{
	/// <summary>
	/// Mirage view.
	/// </summary>
#if ANDROID || WINDOWS_PHONE || IOS || WEB
	public class AMView : DrawableGameComponent
#else
	public class AMView : DrawableGameComponent
#endif
	{
		/// <summary>
		/// Occurs when touch start.
		/// </summary>
		protected event TouchLocationDelegate touchStart;
		/// <summary>
		/// Occurs when touch end.
		/// </summary>
		protected event TouchLocationDelegate touchEnd;
		/// <summary>
		/// Touch when over.
		/// </summary>
		protected event TouchListDelegate touchOver;
		/// <summary>
		/// Occurs when touch released.
		/// </summary>
		protected event TouchDelegate touchReleased;
		/// <summary>
		/// Occurs when touch out.
		/// </summary>
		protected event TouchDelegate touchOut;		
		
		/// <summary>
		/// Allows this view to accept or reject input.
		/// </summary>
		protected bool allowInput;
		
		/// <summary>
		/// The x animation.
		/// </summary>
		protected AnimatableFloat xAnimation;
		/// <summary>
		/// The y animation.
		/// </summary>
		protected AnimatableFloat yAnimation;
		/// <summary>
		/// The x-origin animation.
		/// </summary>
		protected AnimatableFloat xOriginAnimation;
		/// <summary>
		/// The y-origin animation.
		/// </summary>
		protected AnimatableFloat yOriginAnimation;
		/// <summary>
		/// The rotation animation.
		/// </summary>
		protected AnimatableFloat rotationAnimation;
		/// <summary>
		/// The scale animation.
		/// </summary>
		protected AnimatableFloat scaleAnimation;
		/// <summary>
		/// The width animation.
		/// </summary>
		protected AnimatableFloat widthAnimation;
		/// <summary>
		/// The height animation.
		/// </summary>
		protected AnimatableFloat heightAnimation;
		/// <summary>
		/// The opacity animation.
		/// </summary>
		protected AnimatableFloat opacityAnimation;
		/// <summary>
		/// Stores all animatable properties.
		/// </summary>
		protected List<AnimatableFloat> animatableProperties;
		
		/// <summary>
		/// Stores the input bounds.
		/// </summary>
		protected RectangleF inputBounds;
		/// <summary>
		/// The local transform.
		/// </summary>
		protected Matrix localTransform;
		/// <summary>
		/// Stores the global input bounds.
		/// </summary>
		protected RectangleF globalInputBounds;
		/// <summary>
		/// The global transform.
		/// </summary>
		protected Matrix globalTransform;
		
		/// <summary>
		/// The parent view.
		/// </summary>
		protected AMView parent;
		/// <summary>
		/// The subviews.
		/// </summary>
		protected GameComponentCollection subviews;
		/// <summary>
		/// The ordered subviews.
		/// </summary>
		protected List<AMView> orderedSubviews;
		/// <summary>
		/// The subview list.
		/// </summary>
		protected List<AMView> subviewList;
		/// <summary>
		/// Stores the enabled subviews.
		/// </summary>
		protected List<AMView> enabledSubviews;
		/// <summary>
		/// Stores the visible subviews.
		/// </summary>
		protected List<AMView> visibleSubviews;
		
		/// <summary>
		/// Touch State.
		/// </summary>
		protected object touchState;
		
		/// <summary>
		/// Has initialize been called?
		/// </summary>		
		protected bool initializeDone;
		
		/// <summary>
		/// Calculation variable; bottom right.
		/// </summary>
		private static Vector2 bottomRight;
		/// <summary>
		/// Calculation variable; bottom left.
		/// </summary>
		private static Vector2 bottomLeft;
		/// <summary>
		/// Calculation variable; top right.
		/// </summary>
		private static Vector2 topRight;
		/// <summary>
		/// Calculation variable; top left.
		/// </summary>
		private static Vector2 topLeft;		
		
		/// <summary>
		/// Calculation variable; multipled opacity.
		/// </summary>
		private float multipliedOpacity;

		/// <summary>
		/// Returns true when view has initialized; otherwise false.
		/// </summary>
		private static bool viewInitialized = false;

		/// <summary>
		/// Initializes Mirage;
		/// </summary>
		static AMView()
		{
			if(viewInitialized == true)
			{
				return;
			}
			
			topLeft = new Vector2();
			topRight = new Vector2();
			bottomLeft = new Vector2();
			bottomRight = new Vector2();
			
			viewInitialized = true;
		}

		public static AMView ViewWithView(AMView v)
		{
            return new AMView(v.Game)
			{
				X = v.X,
				Y = v.Y,
				XOrigin = v.XOrigin,
				YOrigin = v.YOrigin,
				Rotation = v.Rotation,
				Scale = v.Scale,
				Width = v.Width,
				Height = v.Height,
				Opacity = v.Opacity,
				InputBounds = v.InputBounds,
				AllowInput = v.AllowInput
			};
		}

		#region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="Artificial.Mirage.AMView"/> class.
        /// </summary>
        /// <param name="theGame">The game.</param>
        public AMView(Game theGame)
            : base(theGame)
		{
            //allow input by default
            allowInput = true;
            subviews = new GameComponentCollection();
            orderedSubviews = new List<AMView>();
            visibleSubviews = new List<AMView>();
            enabledSubviews = new List<AMView>();
            subviewList = new List<AMView>();

            subviews.ComponentAdded += new EventHandler<GameComponentCollectionEventArgs>(SubviewAddedToEventArgs);
            subviews.ComponentAdded += new EventHandler<GameComponentCollectionEventArgs>(SubviewAddedToEventArgs);
            subviews.ComponentRemoved += new EventHandler<GameComponentCollectionEventArgs>(SubviewRemovedFromEventArgs);

            //create all animatable properties
            AnimatableDelegate animHandler = new AnimatableDelegate(UpdateLocalTransform);

            xAnimation = new AnimatableFloat();
            xAnimation.ValueChanged += animHandler;

            yAnimation = new AnimatableFloat();
            yAnimation.ValueChanged += animHandler;

            xOriginAnimation = new AnimatableFloat();
            xOriginAnimation.ValueChanged += animHandler;

            yOriginAnimation = new AnimatableFloat();
            yOriginAnimation.ValueChanged += animHandler;

            rotationAnimation = new AnimatableFloat();
            rotationAnimation.ValueChanged += animHandler;

            scaleAnimation = new AnimatableFloat(1.0f);
            scaleAnimation.ValueChanged += animHandler;

            inputBounds = new RectangleF();
            globalInputBounds = new RectangleF();

            widthAnimation = new AnimatableFloat();
            heightAnimation = new AnimatableFloat();

            // By default, we want to be opaque
            opacityAnimation = new AnimatableFloat(1);

            animatableProperties = new List<AnimatableFloat>()
			{
				xAnimation,
				yAnimation,
				xOriginAnimation,
				yOriginAnimation,
				rotationAnimation,
				scaleAnimation,
				widthAnimation,
				heightAnimation,
				opacityAnimation
			};

            //touch state default value
            touchState = null;

            localTransform = new Matrix();
            globalTransform = new Matrix();
            UpdateLocalTransform();
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets or sets the x position.
		/// </summary>
		/// <value>The x position.</value>
		public float X
		{
			get
			{
				return xAnimation.Value;
			}
			set
			{
				xAnimation.Value = value;
				UpdateLocalTransform();
			}
		}
		/// <summary>
		/// Gets or sets the y position.
		/// </summary>
		/// <value>The y position.</value>
		public float Y
		{
			get
			{
				return yAnimation.Value;
			}
			set
			{
				yAnimation.Value = value;
				UpdateLocalTransform();
			}
		}
		/// <summary>
		/// Gets the top bound.
		/// </summary>
		/// <value>The top bound.</value>
		public virtual float TopBound
		{
			get
			{
				return 0f;
			}
		}
		/// <summary>
		/// Gets the left bound.
		/// </summary>
		/// <value>The left bound.</value>
		public virtual float LeftBound
		{
			get
			{
				return 0f;
			}
		}
		/// <summary>
		/// Gets or sets the x origin.
		/// </summary>
		/// <value>The x origin.</value>
		public float XOrigin
		{
			get
			{
				return xOriginAnimation.Value;
			}
			set
			{
				xOriginAnimation.Value = value;
				UpdateLocalTransform();
			}
		}
		/// <summary>
		/// Gets or sets the y origin.
		/// </summary>
		/// <value>The y origin.</value>
		public float YOrigin
		{
			get
			{
				return yOriginAnimation.Value;
			}
			set
			{
				yOriginAnimation.Value = value;
				UpdateLocalTransform();
			}
		}
		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		/// <value>The rotation.</value>
		public float Rotation
		{
			get
			{
				return rotationAnimation.Value;
			}
			set
			{
				rotationAnimation.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the scale.
		/// </summary>
		/// <value>The scale.</value>
		public virtual float Scale
		{
			get
			{
				return scaleAnimation.Value;
			}
			set
			{
				scaleAnimation.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public virtual float Width
		{
			get
			{
				return widthAnimation.Value;
			}
			set
			{
				widthAnimation.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public virtual float Height
		{
			get
			{
				return heightAnimation.Value;
			}
			set
			{
				heightAnimation.Value = value;
			}
		}
		/// <summary>
		/// Gets or sets the opacity.
		/// </summary>
		/// <value>The opacity.</value>
		public float Opacity
		{
			get
			{
				return opacityAnimation.Value;
			}
			set
			{
				opacityAnimation.Value = value;
			}
		}

		/// <summary>
		/// Gets the x animation.
		/// </summary>
		/// <value>The x animation.</value>
		public AnimatableFloat XAnimation
		{
			get
			{
				return xAnimation;
			}
		}
		/// <summary>
		/// Gets the y animation.
		/// </summary>
		/// <value>The y animation.</value>
		public AnimatableFloat YAnimation
		{
			get
			{
				return yAnimation;
			}
		}
		/// <summary>
		/// Gets the x-origin animation.
		/// </summary>
		/// <value>The x-origin animation.</value>
		public AnimatableFloat XOriginAnimation
		{
			get
			{
				return xOriginAnimation;
			}
		}
		/// <summary>
		/// Gets the y-origin animation.
		/// </summary>
		/// <value>The y-origin animation.</value>
		public AnimatableFloat YOriginAnimation
		{
			get
			{
				return yOriginAnimation;
			}
		}
		/// <summary>
		/// Gets the rotation animation.
		/// </summary>
		/// <value>The rotation animation.</value>
		public AnimatableFloat RotationAnimation
		{
			get
			{
				return rotationAnimation;
			}
		}
		/// <summary>
		/// Gets the scale animation.
		/// </summary>
		/// <value>The scale animation.</value>
		public AnimatableFloat ScaleAnimation
		{
			get
			{
				return scaleAnimation;
			}
		}
		/// <summary>
		/// Gets the width animation.
		/// </summary>
		/// <value>The width animation.</value>
		public AnimatableFloat WidthAnimation
		{
			get
			{
				return widthAnimation;
			}
		}
		/// <summary>
		/// Gets the height animation.
		/// </summary>
		/// <value>The height animation.</value>
		public AnimatableFloat HeightAnimation
		{
			get
			{
				return heightAnimation;
			}
		}
		/// <summary>
		/// Gets the opacity animation.
		/// </summary>
		/// <value>The opacity animation.</value>
		public AnimatableFloat OpacityAnimation
		{
			get
			{
				return opacityAnimation;
			}
		}
		
		/// <summary>
		/// Gets the multiplied opacity.
		/// </summary>
		/// <value>The multiplied opacity.</value>
		public float MultipliedOpacity
		{
			get
			{
				return multipliedOpacity;
			}
		}
		
		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>The parent.</value>
		public AMView Parent
		{
			get
			{
				return parent;
			}
			
			set
			{
				parent = value;
				
				if(parent != null)
				{
					UpdateGlobalTransform();
				}
			}
		}
		
		/// <summary>
		/// Gets the subviews.
		/// </summary>
		/// <value>The subviews.</value>
		public GameComponentCollection Subviews
		{
			get
			{
				return subviews;
			}
		}
		
		/// <summary>
		/// Gets the ordered subviews.
		/// </summary>
		/// <value>The ordered subviews.</value>
		public List<AMView> OrderedSubviews
		{
			get
			{
				return orderedSubviews;
			}
		}
		
		/// <summary>
		/// Gets or sets the input bounds.
		/// </summary>
		/// <value>The input bounds.</value>
		public RectangleF InputBounds
		{
			get
			{
				return inputBounds;
			}
			set
			{
				inputBounds = value;
				UpdateGlobalInputBounds();
			}
		}
		
		/// <summary>
		/// Gets the local transform.
		/// </summary>
		/// <value>The local transform.</value>
		public Matrix LocalTransform
		{
			get
			{
				return localTransform;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Artificial.Mirage.AMView"/> allows input.
		/// </summary>
		/// <value><c>true</c> if allow input; otherwise, <c>false</c>.</value>
		public bool AllowInput
		{
			get
			{
				return allowInput;
			}
			set
			{
				allowInput = value;
			}
		}
		
		/// <summary>
		/// Gets the global input bounds.
		/// </summary>
		/// <value>The global input bounds.</value>
		public RectangleF GlobalInputBounds
		{
			get
			{
				return globalInputBounds;
			}
		}
		
		/// <summary>
		/// Gets the global transform.
		/// </summary>
		/// <value>The global transform.</value>
		public Matrix GlobalTransform
		{
			get
			{
				return globalTransform;
			}
		}

        public event TouchLocationDelegate TouchStart
        {
            add
            {
                touchStart += value;
            }
            remove
            {
                touchStart -= value;
            }
        }

        public event TouchListDelegate TouchOver
        {
            add
            {
                touchOver += value;
            }
            remove
            {
                touchOver -= value;
            }
        }

        public event TouchLocationDelegate TouchEnd
        {
            add
            {
                touchEnd += value;
            }
            remove
            {
                touchEnd -= value;
            }
        }

        public event TouchDelegate TouchReleased
        {
            add
            {
                touchReleased += value;
            }
            remove
            {
                touchReleased -= value;
            }
        }

        public event TouchDelegate TouchOut
        {
            add
            {
                touchOut += value;
            }
            remove
            {
                touchOut -= value;
            }
        }

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public object Data { get; set; }

        /// <summary>
        /// Allow or disallow the passage through of touches.
        /// </summary>
        /// <value><c>true</c> if touch passthrough is enabled; otherwise, <c>false</c>.</value>
        public Boolean TouchPassthrough { get; set; }

		#endregion
		
		#region Methods
		/// <summary>
		/// Sets the x and y origin value
		/// </summary>
		/// <param name="theXOrigin">Theoretical x origin</param>
		/// <param name="theYOrigin">Theoretical y origin</param>
		public void SetOriginXY(float theXOrigin, float theYOrigin)
		{
			xOriginAnimation.Value = theXOrigin;
			yOriginAnimation.Value = theYOrigin;
			UpdateLocalTransform();
		}
		
		/// <summary>
		/// Sets the origin x and y by percentage of width and height.
		/// </summary>
		/// <param name="theXOrigin">Theoretical x origin.</param>
		/// <param name="theYOrigin">Theoretical y origin.</param>
		public void SetOriginByPercentageOfWidthHeight(float theXOrigin, float theYOrigin)
		{
			xOriginAnimation.Value = theXOrigin*widthAnimation.Value;
			yOriginAnimation.Value = theYOrigin*heightAnimation.Value;
			UpdateLocalTransform();
		}

		/// <summary>
		/// Same as SetOriginByPercentageOfWidthHeight.
		/// </summary>
		public void SetOriginByPercentageWidthHeight(float theXOrigin, float theYOrigin) { SetOriginByPercentageOfWidthHeight(theXOrigin, theYOrigin); }
		
		/// <summary>
		/// Sets the width.
		/// </summary>
		/// <param name='percentage'>
		/// Percentage.
		/// </param>
		public void SetWidthFromParent(float percentage)
        {
			Width = parent.Width*percentage;
		}
		
		/// <summary>
		/// Sets the height.
		/// </summary>
		/// <param name='percentage'>
		/// Percentage.
		/// </param>
		public void SetHeightFromParent(float percentage = 1f)
        {
			Height = parent.Height*percentage;
		}
		
		/// <summary>
		/// Sets the width from parent height.
		/// </summary>
		/// <param name='percentageW'>
		/// Percentage w.
		/// </param>
		/// <param name='percentageH'>
		/// Percentage h.
		/// </param>
		public void SetWidthHeightFromParent(float percentageW = 1f, float percentageH = 1f)
        {
			Height = parent.Height*percentageH;
			Width = parent.Width*percentageW;
		}

        public virtual void SetInputBoundsFromDimensions()
        {
            inputBounds.X = 0;
            inputBounds.Y = 0;
            inputBounds.Width = Width;
            inputBounds.Height = Height;

            UpdateGlobalInputBounds();
        }

		/// <summary>
		/// Aligns Horizontal X position within parent.
		/// </summary>
		/// <param name="align">Align.</param>
        public void AlignHorizontally(HorizontalAlign align)
		{

			if(parent == null)
			{
				return;
			}
			
			switch(align)
			{
				case HorizontalAlign.Left:
					X = parent.LeftBound+xOriginAnimation.Value-LeftBound;
				break;
				
				case HorizontalAlign.Right:
					X = parent.LeftBound+parent.Width-Width+xOriginAnimation.Value-LeftBound;
				break;
				
				case HorizontalAlign.Center:
					X = parent.LeftBound+((parent.Width-Width)*0.5f)+xOriginAnimation.Value-LeftBound;
				break;
			}
			
			UpdateLocalTransform();
		}

		/// <summary>
		/// Aligns Vertical position within parent.
		/// </summary>
		/// <param name="align">Align.</param>
        public void AlignVertically(VerticalAlign align)
		{
			if(parent == null)
			{
				return;
			}
			
			switch(align)
			{
				case VerticalAlign.Top:
					Y = parent.TopBound+yOriginAnimation.Value-TopBound;
				break;
				
				case VerticalAlign.Bottom:
					Y = parent.TopBound+parent.Height-Height+yOriginAnimation.Value-TopBound;
				break;
				
				case VerticalAlign.Middle:
					Y = parent.TopBound+((parent.Height-Height)*0.5f)+yOriginAnimation.Value-TopBound;
				break;
			}
			
			UpdateLocalTransform();
		}
		
		/// <summary>
		/// Aligns for horizontal and vertical within parent.
		/// </summary>
		/// <param name='halign'>
		/// Halign.
		/// </param>
		/// <param name='valign'>
		/// Valign.
		/// </param>
        public void AlignHorizontallyVertically(HorizontalAlign halign, VerticalAlign valign)
		{
			AlignHorizontally(halign);
			AlignVertically(valign);
		}
		
		private void UpdateLocalTransform(AnimatableFloat sender)
		{
			UpdateLocalTransform();
		}
		
		/// <summary>
		/// Updates the local transform.
		/// </summary>
		public virtual void UpdateLocalTransform()
		{
			// First origin
			localTransform = Matrix.CreateTranslation(-xOriginAnimation.Value, -yOriginAnimation.Value, 0);
			
			// Then scale
			localTransform *= Matrix.CreateScale(scaleAnimation.Value, scaleAnimation.Value, 1);
			
			// Then rotate
			localTransform *= Matrix.CreateRotationZ(rotationAnimation.Value);
			
			// Then relocate
			localTransform *= Matrix.CreateTranslation(xAnimation.Value, yAnimation.Value, 0);
			
			UpdateGlobalTransform();
		}

		/// <summary>
		/// Updates the global transform.
		/// </summary>
        public void UpdateGlobalTransform()
        {
            // Always start from local transform
            globalTransform = localTransform;

            // If we have a parent, apply it
            if(parent != null)
			{
                globalTransform *= parent.GlobalTransform;
            }
			
			UpdateGlobalInputBounds();

            //loop through all subviews and update them with the updated global transform
            foreach(AMView view in subviews)
			{
                view.UpdateGlobalTransform();
            }
        }
		
		/// <summary>
		/// Updates the global input bounds.
		/// </summary>
		protected void UpdateGlobalInputBounds()
		{
			//if inputs have not been set; ingore bounds calculation
			if(inputBounds.IsEmpty())
			{
				return;
			}
			
			// Set initial corners
			topLeft.X = inputBounds.X;
			topLeft.Y = inputBounds.Y;
			
			topRight.X = inputBounds.X+inputBounds.Width;
			topRight.Y = inputBounds.Y;
			
			bottomLeft.X = inputBounds.X;
			bottomLeft.Y = inputBounds.Y+inputBounds.Height;
			
			bottomRight.X = inputBounds.X+inputBounds.Width;
			bottomRight.Y = inputBounds.Y+inputBounds.Height;
			
			// Transform corners based on global transform
			topLeft = Vector2.Transform(topLeft, globalTransform);
			topRight = Vector2.Transform(topRight, globalTransform);
			bottomLeft = Vector2.Transform(bottomLeft, globalTransform);
			bottomRight = Vector2.Transform(bottomRight, globalTransform);
			
			// A rotation can put any corner furthest out, so all four are compared
			float left = Math.Min (Math.Min (topLeft.X, bottomLeft.X), Math.Min (topRight.X, bottomRight.X));
			float right = Math.Max(Math.Max(topRight.X, bottomRight.X), Math.Max(topLeft.X, bottomLeft.X));
			float top = Math.Min (Math.Min (topLeft.Y, topRight.Y), Math.Min (bottomLeft.Y, bottomRight.Y));
			float bottom = Math.Max(Math.Max(bottomLeft.Y, bottomRight.Y), Math.Max(topLeft.Y, topRight.Y));

			// Build the new bounds by offsetting the previous one to reflect new
			// changes in position. Always build Bounds rect around original width/height;
			// this avoids issues with incorrect hotspots.
			globalInputBounds.X = left;
			globalInputBounds.Y = top;
			globalInputBounds.Width = right-left;
			globalInputBounds.Height = bottom-top;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void Initialize()
		{
			if(!initializeDone)
			{

				while(subviewList.Count > 0)
				{
					subviewList[0].Initialize();
					subviewList.RemoveAt(0);
				}
				
				initializeDone = true;
			}
			
			base.Initialize();
		}

		/// <summary>
		/// Update the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Update(GameTime gameTime)
		{
			foreach(AnimatableFloat animFloat in animatableProperties)
			{
				animFloat.UpdateWithElapsed((float)gameTime.ElapsedGameTime.TotalSeconds);
			}

			// Compute our effective compoundOpacity
			multipliedOpacity = (parent != null ? parent.MultipliedOpacity : 1.0f)*opacityAnimation.Value;

            subviewList.AddRange(enabledSubviews);

            foreach(AMView view in subviewList)
			{
                view.Update(gameTime);
            }

            subviewList.Clear();
			
			UpdateTouchEvents();
		}
		
		private void UpdateTouchEvents()
        {
			// Don't deal with touch events if input is disallowed
			if(!allowInput)
			{
				return;
			}
			
			List<TouchLocation> touches = TouchPanelHelper.GetTouchesTargetedToView(this);
			bool touchIsWithinBounds = false;
			
			if(touches != null)
			{
				foreach(TouchLocation touch in touches)
				{
                    if(touch.State != TouchLocationState.Invalid)
					{
                        if(touchState == null && touch.State == TouchLocationState.Pressed)
					    {
                            touchIsWithinBounds = true;

                            touchState = touch.Id;

                            if(touchStart != null)
				            {
					            touchStart(this, touch);
				            }
                        }
                        else
                        {
                            int touchId = touchState is int ? (int)touchState : -1;
                            if(touchId == touch.Id)
					        {
						        touchIsWithinBounds = true;
					        }
					
                            if(touch.State == TouchLocationState.Released && touchEnd != null)
				            {
					            touchEnd(this, touch);
				            }

                            if(touchId == touch.Id && touch.State == TouchLocationState.Released)
					        {
                                touchState = null;
						
                                if(touchReleased != null)
						        {
							        touchReleased(this);
						        }
					        }
                        }
                    }
				}
			}

			if(!touchIsWithinBounds)
			{
                if(touchState is int)
				{
                    touchState = null;
					
                    if(touchOut != null)
					{
						touchOut(this);
					}
				}
			}
			
            if(touches != null)
			{
                if(touches.Count() > 0)
				{
                    if(touchOver != null)
					{
                        touchOver(this, touches);
                    }
                }
            }
		}

		/// <summary>
		/// Draw the specified gameTime.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public override void Draw(GameTime gameTime)
		{
			subviewList.AddRange(visibleSubviews);

            foreach(AMView view in subviewList)
			{
                view.Draw(gameTime);
            }

            subviewList.Clear();
		}
		
		private void AddEnabledSubview(IUpdateable component)
		{
			enabledSubviews.Add((AMView)component);
			enabledSubviews.Sort(new AMViewUpdateOrderSort());
		}
		
		private void AddVisibleSubview(IDrawable component)
		{
			visibleSubviews.Add((AMView)component);
			visibleSubviews.Sort(new AMViewDrawOrderSort());
		}
		
		/// <summary>
		/// Returns true if the specified view is one of the subviews.
		/// </summary>
		/// <param name="view">View.</param>
		public bool ContainsView(AMView view)
		{
			return orderedSubviews.Contains(view);
		}
		
		/// <summary>
		/// Raises the component added event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		public void SubviewAddedToEventArgs(object sender, GameComponentCollectionEventArgs e)
		{
			AMView subview = (AMView)e.GameComponent;
			
			//prevent components several added components
			if(orderedSubviews.Contains(subview))
			{
				return;
			}
			
			orderedSubviews.Add(subview);
			orderedSubviews.Sort(new AMViewReverseDrawOrderSort());
			
			if(subview.Parent != null)
			{
				subview.Parent.Subviews.Remove(subview);
			}
			
			subview.Parent = this;
			
			if(initializeDone)
			{
				e.GameComponent.Initialize();
			}
			else
			{
				subviewList.Add((AMView)e.GameComponent);
			}
			
			if(e.GameComponent is IUpdateable)
			{
				IUpdateable updateableView = (IUpdateable)e.GameComponent;

				if(updateableView.Enabled)
				{
					AddEnabledSubview(updateableView);
				}

				updateableView.EnabledChanged += SubviewEnabledChangedEventArgs;
				updateableView.UpdateOrderChanged += SubviewUpdateOrderChangedEventArgs;
			}
			
			if(e.GameComponent is IDrawable)
			{
				IDrawable drawableView = (IDrawable)e.GameComponent;

				if(drawableView.Visible)
				{
					AddVisibleSubview(drawableView);
				}

				drawableView.VisibleChanged += SubviewVisibleChangedEventArgs;
				drawableView.DrawOrderChanged += SubviewDrawOrderChangedEventArgs;
			}
		}
		
		/// <summary>
		/// Raises the component removed event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void SubviewRemovedFromEventArgs(object sender, GameComponentCollectionEventArgs e)
		{
			AMView subview = (AMView)e.GameComponent;
			
			orderedSubviews.Remove(subview);
			
			subview.Parent = null;
			
			if(!initializeDone)
			{
				subviewList.Remove((AMView)e.GameComponent);
			}
			
			if(e.GameComponent is IUpdateable)
			{
				IUpdateable updateableView = (IUpdateable)e.GameComponent;

				if(updateableView.Enabled)
				{
					enabledSubviews.Remove((AMView)updateableView);
				}
				
				updateableView.EnabledChanged -= SubviewEnabledChangedEventArgs;
				updateableView.UpdateOrderChanged -= SubviewUpdateOrderChangedEventArgs;
			}

			if(e.GameComponent is IDrawable)
			{
				IDrawable drawableView = (IDrawable)e.GameComponent;

				if(drawableView.Visible)
				{
					visibleSubviews.Remove((AMView)drawableView);
				}

				drawableView.VisibleChanged -= SubviewVisibleChangedEventArgs;
				drawableView.DrawOrderChanged -= SubviewDrawOrderChangedEventArgs;
			}
		}
		
		private void SubviewEnabledChangedEventArgs(object updatable, EventArgs e)
		{
			IUpdateable subview = updatable is IUpdateable ? (IUpdateable)updatable : null;

			if(subview != null)
			{
				if(subview.Enabled)
				{
					AddEnabledSubview(subview);
				}
				else
				{
					enabledSubviews.Remove((AMView)subview);
				}
			}
		}

		private void SubviewUpdateOrderChangedEventArgs(object sender, EventArgs e)
		{
			enabledSubviews.Sort(new AMViewUpdateOrderSort());
		}

		private void SubviewVisibleChangedEventArgs(object updatable, EventArgs e)
		{
			IDrawable subview = updatable is IDrawable ? (IDrawable)updatable : null;

			if(subview != null)
			{
				if(subview.Visible)
				{
					AddVisibleSubview(subview);
				}
				else
				{
					visibleSubviews.Remove((AMView)subview);
				}
			}
		}
		
		private void SubviewDrawOrderChangedEventArgs(object sender, EventArgs e)
		{
			visibleSubviews.Sort(new AMViewDrawOrderSort());
			orderedSubviews.Sort(new AMViewReverseDrawOrderSort());
		}

		/// <summary>
		/// Unload this view. Does not immediately removing it from its parent!
		/// </summary>
		public virtual void Unload()
		{			
			//notify all subviews being unloaded
			int count = Subviews.Count;
			for(int i = 0; i < count; i++)
			{
				((AMView)subviews[i]).Unload();
			}

			//discard all animatabled properties
			animatableProperties = new List<AnimatableFloat>();
			
			//remove all touch delegates
			RemoveAllEventHandlers(false);
		}
		
		/// <summary>
		/// Remove this instance from parent.
		/// </summary>
		public void RemoveFromParent()
		{
			if(parent == null)
			{
				return;
			}
			
			parent.Subviews.Remove(this);
		}
		
		private void Dealloc()
		{
		}
		
		/// <summary>
		/// Removes all event handlers.
		/// </summary>
		/// <param name="recursive">If set to <c>true</c> the subviews' handlers are removed too.</param>
		public virtual void RemoveAllEventHandlers(bool recursive)
		{
			//if touch start event exists
			if(touchStart != null)
			{
				//remove all event handlers
				foreach(TouchLocationDelegate handler in touchStart.GetInvocationList())
				{
					touchStart -= handler;
				}
			}
			
			//if touch over event exists
			if(touchOver != null)
			{
				//remove all event handlers
				if(touchOver != null)
				{
					foreach(TouchListDelegate handler in touchOver.GetInvocationList())
					{
						touchOver -= handler;
					}
				}
			}
			
			//if touch end event exists
			if(touchEnd != null)
			{
				//remove all event handlers
				foreach(TouchLocationDelegate handler in touchEnd.GetInvocationList())
				{
					touchEnd -= handler;
				}
			}
			
			//if touch released event exists
			if(touchReleased != null)
			{
				//remove all event handlers
				foreach(TouchDelegate handler in touchReleased.GetInvocationList())
				{
					touchReleased -= handler;
				}
			}
			
			//if touch out event exists
			if(touchOut != null)
			{
				//remove all event handlers
				foreach(TouchDelegate handler in touchOut.GetInvocationList())
				{
					touchOut -= handler;
				}
			}
			
			if(recursive)
			{
				for(int i = 0, count = Subviews.Count; i < count; i++)
				{
					((AMView)subviews[i]).RemoveAllEventHandlers(recursive);
				}
			}
		}
		#endregion
	}
}
