using Microsoft.Xna.Framework;
using DoP.States;

namespace DoP.Render
{
    /// <summary>
    /// A graphical component that draws part of the game.
    /// </summary>
    public class GameRendererComponent : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Subclasses get these references by assignment before Initialize and lose them in Unload.
        /// </summary>
        protected Gameplay gameplay;
        protected Camera camera;
        protected GameRenderer renderer;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructs a new GameRendererComponent instance.
        /// </summary>
        /// <param name="theGame">The game instance to add to.</param>
        public GameRendererComponent(Game theGame)
            : base(theGame)
        { }

        #endregion

        #region Public accessors

        public virtual Gameplay Gameplay
        {
            get { return this.gameplay; }
            set { this.gameplay = value; }
        }
        public Camera Camera
        {
            get { return this.camera; }
            set { this.camera = value; }
        }
        public GameRenderer Renderer
        {
            get { return this.renderer; }
            set { this.renderer = value; }
        }

        #endregion
        
        #region Lifecycle
        
        /// <summary>
        /// Called when the renderer becomes active, for resetting states etc.
        /// There's no guarantee that initialization will happen once!
        /// </summary>
        public virtual void ComponentActivated() { }
        
        /// <summary>
        /// Called when the renderer becomes passive, for resetting states etc.
        /// </summary>
        public virtual void ComponentDeactivated() { }
        
        #endregion
        
        #region Unloading
        
        /// <summary>
        /// Used to discard current references before the next activation
        /// </summary>
        public virtual void Unload()
        {
            // After Unload, the component cannot draw again until its camera, renderer and
            // gameplay are assigned anew.
            this.camera = null;
            this.renderer = null;
            this.gameplay = null;
        }
        #endregion
    }
}
