/*
 * Draws a textured star field as one additive triangle list that ModelBuilder builds from the
 * playfield grid. Its brightness pulses over time, and when detailed stars are enabled a second
 * pass adds brightness driven by force. Initialize hooks grid, camera and offset events that keep
 * the BasicEffect's matrices and the texture offset current. LoadContent creates the effect and
 * builds the vertices, Draw recolours and submits them each frame, and Unload detaches the
 * handlers and drops the resources. Because the effect is only created in LoadContent, the camera
 * and offset handlers need it to exist by the time those events fire.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoP.Render
{
	public class StargateRenderer : GameRendererComponent
	{
        #region Properties
        protected SpriteBatch spriteBatch;
        protected BasicEffect effect;
        protected Texture2D omgItsFullOfStars;
        /// <summary>
        /// Filled by ModelBuilder in CreateModel; Draw rewrites the vertex colours every frame and
        /// reads the entries as consecutive triples, one triangle per three.
        /// </summary>
        protected Artificial.Structure.DynamicArray<VertexPositionColorTexture> vertexArray;

        protected float testZ;
        protected float zoom;
        protected float tx;
        protected float forceY;
        protected float forcePower;
        protected float size;

        /// <summary>
        /// Counts grid rows that have floated; the value only reaches the geometry when CreateModel
        /// next passes it to ModelBuilder.
        /// </summary>
        protected int textureOffset;

        /// <summary>
        /// Shared scratch colours that Draw resets and rescales each frame, so every renderer
        /// instance writes the same two statics.
        /// </summary>
        private static Color white;
        private static Color tmpColor;

        #endregion
        #region Constructors & deconstructors
        static bool stargateRenderInitialized = false;
        static StargateRenderer()
        {
            if (stargateRenderInitialized) { return;}
            stargateRenderInitialized = true;
            tmpColor = new Color();
            white = Color.White;
        }
        public StargateRenderer (Game theGame)
            : base(theGame)
		{
            // Reuses the game's SpriteBatch, and LoadContent creates one only when this is null;
            // the cast means the component must be constructed with a TalroDor game.
            spriteBatch = ((TalroDor)theGame).SpriteBatch;
            vertexArray = new Artificial.Structure.DynamicArray<VertexPositionColorTexture>(32);
            this.DrawOrder = 15;

            zoom = 1f;
            size = 5f;
            tx = 0;
            forceY = 0;
        }
        #endregion
        #region Public API
        public float ForceY
        {
            get
            {
                return forceY;
            }
            set
            {
                forceY = value;
            }
        }
        public float ForcePower
        {
            get
            {
                return forcePower;
            }
            set
            {
                forcePower = value;
            }
        }
        #endregion
        #region Loading
        public override void Initialize()
        {
            base.Initialize();

            // Unload removes each of these four subscriptions, so any handler added here needs a
            // matching removal there.
            gameplay.Playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
            camera.ViewUpdated += CameraViewUpdated;
            camera.ProjectionUpdated += CameraProjectionUpdated;
            gameplay.VerticalOffsetChanged += CameraWorldUpdates;
        }

        /// <summary>
        /// These handlers copy the new matrices into the effect, so the stars follow the camera and
        /// the vertical scroll without any vertices being rebuilt.
        /// </summary>
        private void CameraViewUpdated(Camera camera)
        {
            effect.View = camera.View;
        }

        private void CameraProjectionUpdated(Camera camera)
        {
            effect.Projection = camera.Projection;
        }
        private void CameraWorldUpdates(DoP.States.Gameplay sender)
        {
            this.effect.World = this.gameplay.PlayfieldWorld;
        }

        #endregion
        #region Model
        public void CreateModel()
        {
            // Rebuilds vertexArray from the grid, the star texture and the current textureOffset,
            // so it needs the texture loaded first.
            ModelBuilder.CreateStargateModelForTextureGridGutterInsetTextureOffsetGraphicsDevice(gameplay.Playfield.Grid, omgItsFullOfStars, 1, 0.3f, textureOffset, GraphicsDevice, vertexArray);
        }
        #endregion
        #region Events
        private void RowFloatedOnGridEventArgs(GameplayElements.Grid sender, GameplayElements.GridRowFloatEventArgs e)
        {
            // Only bumps the counter; the existing vertices keep their old offset until
            // CreateModel runs again.
            textureOffset++;
        }
        #endregion
        #region Content

        protected override void LoadContent()
        {
            TalroDor game = (TalroDor)this.Game;

            omgItsFullOfStars = game.RetainedContent.Load<Texture2D>("Stars");

            if (spriteBatch == null) { spriteBatch = new SpriteBatch(GraphicsDevice);}


            // Vertex colours modulate the texture, which lets Draw fade the stars by rewriting
            // colours instead of changing effect parameters.
            this.effect = new BasicEffect(GraphicsDevice);
            effect.VertexColorEnabled = true;
            effect.World = this.gameplay.PlayfieldWorld;
            effect.View = camera.View;
            effect.Projection = camera.Projection;
            effect.TextureEnabled = true;



            // Once the texture has been loaded, we can use it to update the model.
            CreateModel();
        }

        #endregion

        public override void Draw(GameTime gameTime)
        {
            // Additive blending makes overlapping stars and the second pass add light. Depth
            // testing and culling are off, so every triangle draws regardless of winding, and
            // LinearWrap repeats texture coordinates past 1.
            GraphicsDevice.BlendState = BlendState.Additive;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            effect.CurrentTechnique.Passes[0].Apply();

            // effect.Texture is never set in this class; instead the star texture is bound to
            // sampler slot 0 directly, after the pass has been applied.
            this.GraphicsDevice.Textures[0] = this.omgItsFullOfStars;

            // Reset to full white every frame before scaling; otherwise the multiply below would
            // compound across frames.
            white.PackedValue = 0xffffffff;
            // With a sine of 0 the pulse is 0.7. Without detailed stars, a forcePower of 0.5 lifts
            // it to 1.2, which the Math.Min below caps at 1.
            float pulsingA = (0.7f + 0.3f * Other.GameTimer.TimerSin(3f, 0) );
            if (!Helpers.PerformanceProfile.RenderDetailedStars) {
                pulsingA += forcePower; // want bright stars at title.
            }
            white *= Math.Min(pulsingA, 1.0f);
            
            int count = vertexArray.Count;
            for(int i = 0; i < count; i++)
            {  
                // Writes straight into the backing array, which is the array DrawUserPrimitives
                // reads.
                vertexArray.data[i].Color.PackedValue = white.PackedValue;
            }
            if (vertexArray.Count > 0) {
                // The primitive count is the vertex count divided by three with integer division,
                // so 12 vertices give 4 triangles; one or two leftover vertices are not drawn.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList,
                                                       vertexArray.data, /* The vertexArray */
                                                       0,    /* Start at element X (none to start) */
                                                       this.vertexArray.Count / 3 /* Number of Vertices / # of vertices in a triangle */
                                                       );
            }
            

            if (Helpers.PerformanceProfile.RenderDetailedStars) {
                // The second pass redraws the same triangles tinted by forcePower capped at 1, so
                // under additive blending a force of 0.4 adds the texture again at 0.4 and a force
                // of 0 adds nothing.
                float cappedForce = (float)Math.Min(forcePower, 1.0);
                tmpColor.PackedValue = 0xffffffff;
                tmpColor *= cappedForce;
                
                for (int i = 0; i < count; i++)
                {  
                    // The vertex is a struct, so it is copied out, changed and written back; next
                    // frame the first loop overwrites these colours again.
                    VertexPositionColorTexture vpc = vertexArray[i];
                    vpc.Color = tmpColor;
                    vertexArray[i] = vpc;
                }
                if (vertexArray.Count > 0) {
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList,
                                                       vertexArray.data, /* The vertexArray */
                                                       0,    /* Start at element X (none to start) */
                                                       this.vertexArray.Count / 3 /* Number of Vertices / # of vertices in a triangle */
                                                       );
                }
            }
        }
        #region Unload
        public override void Unload()
        {
            // The guards let Unload run when gameplay or camera is absent; only the effect is
            // disposed here, while the texture and sprite batch references are simply dropped.
            if (this.gameplay != null)
            {
                gameplay.Playfield.Grid.RowFloated -= RowFloatedOnGridEventArgs;
                gameplay.VerticalOffsetChanged -= CameraWorldUpdates;
            }
            if (this.camera != null)
            {
                camera.ViewUpdated -= CameraViewUpdated;
                camera.ProjectionUpdated -= CameraProjectionUpdated;
            }
            this.spriteBatch = null;
            if (this.effect != null)
            {
                this.effect.Dispose();
            }
            this.effect = null;
            this.vertexArray = null;
            this.omgItsFullOfStars = null;
            base.Unload();
        }
        #endregion
    }
}
