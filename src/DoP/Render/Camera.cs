/*
 * Keeps a perspective camera as a game component: position, target and up become a look-at view
 * matrix, and field of view plus a bend angle become a projection matrix built with the viewport's
 * aspect ratio and near and far planes at 1 and 100. Both matrices are cached and rebuilt only by
 * UpdateView and UpdateProjection. Each rebuild then calls the handlers registered through
 * ViewUpdated or ProjectionUpdated, passing the camera itself. The per-frame Update decays and
 * applies a shake set by ShakeWithPower, and rebuilds the projection depending on the bend set by
 * Bend. Unload detaches every registered handler.
 */
using System;
using Microsoft.Xna.Framework;
using DoP.States;
namespace DoP.Render
{

    public class Camera : DrawableGameComponent
    {
        #region Fields

        protected Gameplay gameplay;
        /// <summary>
        /// Vertical field of view in radians, a quarter turn by default; Bend adds to it when the
        /// projection is built.
        /// </summary>
        protected float fieldOfView = MathHelper.PiOver2;
        /// <summary>
        /// Rest point for shaking: each shake frame places the X and Y of target and position
        /// around this point.
        /// </summary>
        protected Vector3 origin;
        public Vector3 position;
        public Vector3 target;
        /// <summary>
        /// Given no value here, so callers set it before the view is first built.
        /// </summary>
        protected Vector3 up;

        /// <summary>
        /// Setting Position, Target, Up or FieldOfView does not rebuild these; call Update()
        /// afterwards so View, Projection and the listeners see the change.
        /// </summary>
        Matrix view;
        Matrix projection;

        float shakeAmplitude = 0;
        
        // When performing high perspective drops, we bend the camera slightly to enhance the effect
        float bendDistance = 0;
        /// <summary>
        /// Bend from the previous Update; paired with bendDistance to decide whether the projection
        /// is rebuilt.
        /// </summary>
        float previousBendDistance = 0;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructs a new Camera instance.
        /// </summary>
        /// <param name="theGame">The game instance to add to.</param>
        public Camera(Game theGame)
            : base(theGame)
        { }
        
        //Register a delegate for triggering.
		CameraDelegate viewUpdatedHandlers;
		/// <summary>
		/// The protected events wrap the private viewUpdatedHandlers and projectionUpdatedHandlers
		/// delegates so Unload can walk their invocation lists; the public events forward to these.
		/// </summary>
		protected event CameraDelegate viewUpdated {
			add     { viewUpdatedHandlers += value ; }
			remove  { viewUpdatedHandlers -= value; }
		}
        
		//Register a delegate for triggering.
		CameraDelegate projectionUpdatedHandlers;
		protected event CameraDelegate projectionUpdated {
			add     { projectionUpdatedHandlers += value ; }
			remove  { projectionUpdatedHandlers -= value; }
		}

		/// <summary>
		/// Handlers run synchronously inside UpdateView, after View already holds the new matrix.
		/// </summary>
		public event CameraDelegate ViewUpdated {
			add     { viewUpdated += value ; }
			remove  { viewUpdated -= value; }
		}
        
		//Register a delegate for triggering.
		public event CameraDelegate ProjectionUpdated {
			add     { projectionUpdated += value ; }
			remove  { projectionUpdated -= value; }
		}

        #endregion

        #region Public accessors

        public Gameplay Gameplay
        {
            get { return this.gameplay; }
            set
            {
				this.gameplay = value;
            }
        }
        public float FieldOfView
        {
            get { return this.fieldOfView; }
            set
            {
                this.fieldOfView = value;
            }
        }
        public Vector3 Origin
        {
            get { return this.origin; }
            set
            {
                this.origin = value;
            }
        }
        public Vector3 Position
        {
            get { return this.position; }
            set
            {
                this.position = value;
            }
        }
        public Vector3 Target
        {
            get { return this.target; }
            set
            {
                this.target = value;
            }
        }
        public Vector3 Up
        {
            get { return this.up; }
            set
            {
                this.up = value;
            }
        }
        public Matrix View
        {
            get { return this.view; }
        }
        public Matrix Projection
        {
            get { return this.projection; }
        }

        #endregion

        /// <summary>
        /// Initializes the component and computes the initial projection and view.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Builds both matrices once, projection first, so View and Projection are valid before
            // the first per-frame Update.
            this.Update();
        }

        public void ShakeWithPower(float power)
        {
            // Replaces any shake in progress rather than adding to it; zero or less stops the
            // jitter at once and leaves target and position where the last shake frame put them.
            this.shakeAmplitude = power;
        }

        /// <summary>
        /// Bends the camera outward. Used when peforming high speed drops towards the screen.
        /// </summary>
        public void Bend(float bend)
        {
            // The value is added to the field of view in radians; Update decides when the new
            // projection is actually built.
            this.bendDistance = bend;
        }

        #region Render

        /// <summary>
        /// Updates the camera shake and projection.
        /// </summary>
        /// <param name="gameTime">GameTime instance for this gaming session.</param>
        public override void Update(GameTime gameTime)
        {
            if(this.shakeAmplitude > 0)
            {
                // Decay happens before the jitter, so the frame that clamps the amplitude to zero
                // puts X and Y exactly back on the origin. Example: power 0.2 falling at 0.5 per
                // second lasts 0.4 seconds.
                this.shakeAmplitude -= (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;
                if( this.shakeAmplitude < 0 ) this.shakeAmplitude = 0;
    
                this.target.X = this.origin.X + (Artificial.Everywhere.Random.Float()*2 - 1) * this.shakeAmplitude;
                this.target.Y = this.origin.Y + (Artificial.Everywhere.Random.Float()*2 - 1) * this.shakeAmplitude;
                // Position copies target's X and Y, so the camera slides sideways while still
                // looking straight along Z; the Z of both is left unchanged.
                this.position.X = this.target.X;
                this.position.Y = this.target.Y;
            
                this.UpdateView();
            }
            
            
            // The projection is rebuilt every frame while either bend value is zero. Example: bend
            // going from 0 to 0.3 rebuilds because the previous value was 0, 0.3 to 0.4 does not
            // rebuild, and 0.4 to 0 rebuilds again.
            if( previousBendDistance == 0 || bendDistance == 0 ) this.UpdateProjection();
            
            previousBendDistance = bendDistance;
        }
        public void Update()
        {
            // Unconditional rebuild of both matrices; the projection handlers fire before the view
            // handlers.
            this.UpdateProjection();
            this.UpdateView();
        }

        void UpdateProjection()
        {
            var aspectRatio = this.GraphicsDevice.Viewport.AspectRatio;
            this.projection = Matrix.CreatePerspectiveFieldOfView(
                this.fieldOfView + this.bendDistance, aspectRatio, 1.0f, 100.0f);
			// Handlers are called after the field is set, so reading Projection inside them gives
			// the new matrix.
			if (projectionUpdatedHandlers != null) projectionUpdatedHandlers(this);
        }
        
        public void Unload()
        {
			//Unregister all view
			if (projectionUpdatedHandlers != null)
			{
				// GetInvocationList returns a copy, so removing handlers does not disturb the
				// loop; both delegate fields end up null.
				foreach (CameraDelegate del in projectionUpdatedHandlers.GetInvocationList())
				projectionUpdated -= del;
			}
			//Unregister all view
			if (viewUpdatedHandlers != null)
			{
				foreach (CameraDelegate del in viewUpdatedHandlers.GetInvocationList())
				viewUpdated -= del;
			}

        }

        void UpdateView()
        {
            this.view = Matrix.CreateLookAt(this.position, this.target, this.up);
			if (viewUpdatedHandlers != null) viewUpdatedHandlers(this);
        }

        /// <summary>
        /// Screen Z of 0 maps to the near plane and 1 to the far plane; the cached matrices are
        /// used, so the result lags any camera change that has not yet been applied.
        /// </summary>
        public Vector3 UnprojectToWorld(Vector3 screenSpaceCoordinate, Matrix world)
        {
            return this.GraphicsDevice.Viewport.Unproject
                (screenSpaceCoordinate,
                this.projection, this.view, world);
        }
        public Vector3 ProjectFromWorld(Vector3 worldSpaceCoordinate, Matrix world)
        {
			return this.GraphicsDevice.Viewport.Project
                (worldSpaceCoordinate,
                this.projection, this.view, world);
        }
        #endregion
    
    }
}
