/*
 * Renders a block grid's playfield and its borders, coloured from a fluid simulation's colour
 * field, in one of two modes chosen by the performance profile. With AnimateBoundaries on, side
 * and front vertex buffers are textured by a live fluid texture, and the borders are rebuilt every
 * frame from many small rotating brush sprites sampled from the colour field. With it off, an
 * atlas of six blurred cell tiles is stamped once per full cell into a playfield mask render
 * target, and that mask is drawn on prebuilt front and back vertex arrays. initializeWithGrid must
 * supply the grid and fields before LoadContent sizes the mask; CreateModel then builds textures
 * and geometry, and camera events keep the shared BasicEffect's view and projection current.
 * Colour-field coordinates run four samples per grid cell, so draw code multiplies cell positions
 * by four to sample and divides by four to place sprites.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DoP.GameplayElements;
using DoP.Other;

namespace DoP.Render
{ 
    /// <summary>
    /// Derived classes can change glowIntensity, glowColor, drawOnlyVisible and
    /// optimizeHiddenBackEdges because these are protected, and they can override both glow passes
    /// because those methods are virtual.
    /// </summary>
    public class FluidRenderer : GameRendererComponent
    {
        protected SpriteBatch spriteBatch;
        /// <summary>
        /// Holds the stamped tile image of every full cell. It is created only when
        /// AnimateBoundaries is off and is sized maskTextureWidth by maskTextureHeight.
        /// </summary>
        protected RenderTarget2D playfieldMask;
        protected Artificial.Spectrum.PrimitiveBatch primitiveBatch;
        protected Texture2D brushTexture;
        protected Texture2D smallBrushTexture;
        protected Texture2D glowTexture;
        protected BasicEffect effect;
        protected AlphaTestEffect alphaEffect;
        /// <summary>
        /// Has one texel per colour-field sample and is filled by TransferColorFieldData. In
        /// animated mode it textures the side and front vertex buffers.
        /// </summary>
        protected Texture2D fluidTexture;
        protected Color playfieldColor = new Color(200, 40, 0);
        protected Grid grid;
        /// <summary>
        /// Indexed as Values[row][column] at four samples per grid cell with the gutter removed, so
        /// cell (x, y) begins at sample ((x - gridGutter) * 4, (y - gridGutter) * 4).
        /// </summary>
        private Field<Vector3> colorField;
        private Field<Vector2> velocityField;
        private Field<float> pressureField;
        /// <summary>
        /// Vertex buffers and vertex counts for animated mode, filled by ModelBuilder in
        /// CreateModel. The counts are in vertices and are divided by three at draw time for
        /// triangle lists.
        /// </summary>
        private VertexBuffer sideModelVertexBuffer;
        private VertexBuffer frontModelVertexBuffer;
        /// <summary>
        /// Vertex arrays for non-animated mode. Each is built once and then reused, because
        /// CreateModel only fills them while they are null. The front array is white at a small
        /// positive depth; the back array sits at -0.5, tinted by the theme ambient colour.
        /// </summary>
        private VertexPositionColorTexture[] frontModelBuffer;
        private VertexPositionColorTexture[] backModelBuffer;
        private int sideModelVertexCount;
        private int frontModelVertexCount;
        /// <summary>
        /// Number of border cells on each side of the grid that drawing skips. Column loops run
        /// from gridGutter to grid.Width - gridGutter - 1, and row loops start at gridGutter.
        /// </summary>
        protected int gridGutter;
        /// <summary>
        /// Only compared with zero. When it is non-zero, the ends of each border blob run are
        /// shortened or lengthened according to the neighbouring cells.
        /// </summary>
        protected float inset;
		/// <summary>
		/// How far, in colour-field samples, border blobs are pushed outward from a cell edge.
		/// initializeWithGrid scales it by 0.8 when detailed boundaries are off.
		/// </summary>
		protected float edgeOffset;
        /// <summary>
        /// When true, the row loops stop a little above Renderer.RevealedPlayfieldHeight instead of
        /// at the top gutter.
        /// </summary>
        protected bool drawOnlyVisible = false;
        /// <summary>
        /// Zero turns off both glow passes. Larger values enlarge the glow sprite and brighten it.
        /// </summary>
        protected float glowIntensity = 0;
        /// <summary>
        /// Glow color should be passed in as  Color(r, g, b, a), where a is the alpha which is the amount of additive glow.
        /// To render with alpha blending instead of additive, send the r, g, or b value as 255, with a being the strength of the alpha.
        /// Ex new Color(255, 0, 0, 127); // Red alpha and additive mixture
        /// </summary>
        protected Color glowColor = Color.White;
        public Color GlowColor { get => glowColor; set => glowColor = value; }

        /// <summary>
        /// Staging copy of fluidTexture with one packed uint per texel. While it is null,
        /// TransferColorFieldData does nothing.
        /// </summary>
        private uint[] fluidTextureData;
        /// <summary>
        /// Theme ambient colour as 0-1 components. It is multiplied into back-boundary colours and
        /// also tints the back model.
        /// </summary>
        private Vector3 ambientColorVector;
        
        /// <summary>
        /// Guards the camera subscriptions and gates CreateModel. It is set during the first
        /// Initialize and cleared by Unload.
        /// </summary>
        private bool hasInitialized = false;

        /// <summary>
        /// Takes the shared SpriteBatch and PrimitiveBatch from the game. The game must be a
        /// TalroDor or the cast throws InvalidCastException. LoadContent creates its own batches
        /// only if these are null.
        /// </summary>
        public FluidRenderer(Game theGame):
            base(theGame)
        {
            TalroDor game = (TalroDor)theGame;
            this.spriteBatch = game.SpriteBatch;
            this.primitiveBatch = game.PrimitiveBatch;
        }

        /// <summary>
        /// Pivot, in glow-texture pixels, used by both glow passes so that each glow sprite sits on
        /// its cell's midpoint.
        /// </summary>
        static Vector2 glowOrigin = new Vector2(64, 64);
        /// <summary>
        /// On the first run, the CreateModel call comes before hasInitialized is set, so it returns
        /// at once; geometry is first built by a later CreateModel or Initialize call. When
        /// detailed boundaries are off, the static edge constants are overwritten with coarser
        /// values, which affects every FluidRenderer instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            CreateModel();

            // Subscribes only once, so repeated Initialize calls don't attach duplicate camera
            // handlers.
            if (!hasInitialized)
            {
                hasInitialized = true;

                this.camera.ViewUpdated += this.CameraViewUpdated;
                this.camera.ProjectionUpdated += this.CameraProjectionUpdated;
            }
            
            // Coarser set: edges run from 0.25 to 4.75 samples at a step of 0.65 on the front and
            // 1 on the back, and interior dabs are larger.
            if (!DoP.Helpers.PerformanceProfile.RenderDetailedBoundaries)
            {
                boundarySpacing = 0.65f;
                backBoundarySpacing = 1;
                edgeMinOutset = -0.15f;
                edgeMin = 0.25f;
                edgeMinInset = 1.25f;
                edgeMaxInset = 3.75f;
                edgeMax = 4.75f;
                edgeMaxOutset = 5.75f;
                insideBlobScale = 0.016f;
            }
        }

        /// <summary>
        /// Keeps the shared effect in step with the camera. Every model draw and sprite pass in
        /// this class renders through this effect.
        /// </summary>
        protected void CameraViewUpdated(Camera camera)
        {
            this.effect.View = camera.View;
        }

        protected void CameraProjectionUpdated(Camera camera)
        {
            this.effect.Projection = camera.Projection;
        }

        private static bool fluidRendererInitialized = false;
        private static Vector2 smallBrushOrigin;

        /// <summary>
        /// Atlas of six blurred tiles, each pixelsPerGridCell square, laid side by side. It is
        /// static, so all instances share one copy, and disposing it on a device reset affects them
        /// all.
        /// </summary>
        private static RenderTarget2D squareTexture = null;
        /// <summary>
        /// Source rectangles into squareTexture, one per tile. CreateSquareTexture rebuilds them.
        /// </summary>
        private static Rectangle[] boundaryRectangles = new Rectangle[6];
        private static Vector2 boundaryOrigin;
        /// <summary>
        /// Brush frame tables laid out as 4 by 4 sheets. Index x + y * 4 selects column x, row y.
        /// </summary>
        protected static Rectangle[] smallBrushSourceRectangles = new Rectangle[16];
        protected static Rectangle[] brushSourceRectangles = new Rectangle[16];
        /// <summary>
        /// Static, so the first LoadContent that finds it unset with a non-zero gutter computes it,
        /// and every instance reuses that value.
        /// </summary>
        private static int pixelsPerGridCell;
        /// <summary>
        /// Extra pixels on each side of the mask so that the blurred edges of the outer cells are
        /// not cut off.
        /// </summary>
        private static int renderTargetExtension;
        /// <summary>
        /// Per-instance mask size, recalculated on every LoadContent from the shared cell size.
        /// </summary>
        protected int maskTextureWidth;
        protected int maskTextureHeight;
        /// <summary>
        /// Fraction of a cell on each side that the tile atlas and mask sizing give over to blur.
        /// At 0.3 it leaves 40 percent of a cell as solid core.
        /// </summary>
        private static float fluffiness = 0.3f;
        private static int textureEnlargement = 4; // How many extra grid cells to add surrounding the playfield, so that the smoke can flow organically around the edges.

        private static Color white = Color.White;

        /// <summary>
        /// Positions, in colour-field samples along a cell edge (0 to 4 spans one cell), that bound
        /// a run of border blobs. edgeMin and edgeMax are the default ends. The Inset values pull
        /// an end inward where the adjacent side is open, and the Outset values push it past the
        /// corner where a diagonal neighbour continues the edge.
        /// </summary>
        static float edgeMaxOutset = 5.5f;
        static float edgeMax = 4.5f;
        static float edgeMaxInset = 3.5f;

        static float edgeMinInset = 1.5f;
        static float edgeMin = 0.5f;
        static float edgeMinOutset = -.4f;

        /// <summary>
        /// Step between blobs, backBoundarySpacing for the back pass and boundarySpacing for the
        /// front pass. With the defaults of 0.5 to 4.5 at 0.75, the back pass places blobs at 0.5,
        /// 1.25, 2, 2.75, 3.5 and 4.25.
        /// </summary>
        static float backBoundarySpacing = 0.75f;
        static float boundarySpacing = 0.5f;

        /// <summary>
        /// Sprite scale for the interior paint dabs in DrawInsideWithGameTime.
        /// </summary>
        static float insideBlobScale = 0.012f;
        /// <summary>
        /// Number of samples moved inward from an edge when reading a back-border colour, so the
        /// colour comes from inside the cell.
        /// </summary>
        static int texelsDepthOffset = 2;
        /// <summary>
        /// Scratch values shared by every instance and by the static blob helpers. Each draw
        /// overwrites them before use, and Draw receives copies because Color and Vector2 are
        /// structs.
        /// </summary>
        private static Color tempColor;
        private static Vector2 tempVector2;

        /// <summary>
        /// Fills the brush tables: brushSourceRectangles in 128-pixel frames and
        /// smallBrushSourceRectangles in 64-pixel frames. For example, small index 6 is column 2,
        /// row 1, which is the rectangle (128, 64, 64, 64). smallBrushOrigin ends at (32, 32), the
        /// centre of a 64-pixel frame.
        /// </summary>
        static FluidRenderer()
        {
            if (fluidRendererInitialized) // if fluidRendererInitialized is true, the following has already been done, so we don't need to repeat it.
                return;

            fluidRendererInitialized = true;

            int brushSize = 128;
            for(int x = 0; x < 4; x++)
            {
                for(int y = 0; y < 4; y++)
                {
                    brushSourceRectangles[x + y * 4] = new Rectangle(x * brushSize, y * brushSize, brushSize, brushSize);
                }
            }

            brushSize = 64;
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    smallBrushSourceRectangles[x + y * 4] = new Rectangle(x * brushSize, y * brushSize, brushSize, brushSize);
                }
            }

            smallBrushOrigin = new Vector2(brushSize / 2, brushSize / 2);
        }

        /// <summary>
        /// When true, the animated back pass skips edges and corners that a comparison of world
        /// position with the camera marks as out of view. When false, every edge and corner that
        /// qualifies is drawn.
        /// </summary>
        protected bool optimizeHiddenBackEdges = false;
        /// <summary>
        /// The mask and shared atlas are made only in non-animated mode. The atlas needs
        /// pixelsPerGridCell and the brush textures, so LoadContent must have run first. The fluid
        /// texture matches the colour field's size and is filled immediately. The final CreateModel
        /// call re-enters CreateModel, which continues on to geometry once the textures it checks
        /// exist.
        /// </summary>
        private void CreateFluidTextures()
        {
            if (!DoP.Helpers.PerformanceProfile.AnimateBoundaries)
            {
                if (squareTexture == null)
                {
                    CreateSquareTexture();
                }
                // PreserveContents keeps the stamped image after other render targets are bound,
                // because the mask is drawn only when CreateModel runs.
                playfieldMask = new RenderTarget2D(this.GraphicsDevice, maskTextureWidth, maskTextureHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            }
            fluidTexture = new Texture2D(this.GraphicsDevice, colorField.Width, colorField.Height, false, SurfaceFormat.Color);
            fluidTextureData = new uint[fluidTexture.Width * fluidTexture.Height];

            TransferColorFieldData();
            CreateModel();
        }

        /// <summary>
        /// Must run before LoadContent, which reads the grid's dimensions. The three fields and the
        /// grid are held, not copied, by this class. With detailed boundaries off, an edge offset
        /// of 1.0 is stored as 0.8.
        /// </summary>
        public void initializeWithGrid(Grid theGrid, Field<Vector3> theColorField, Field<Vector2> theVelocityField, Field<float> thePressureField, int theGridGutter, float theInset, float theEdgeOffset)
        {
            this.grid =  theGrid;
            this.colorField = theColorField;
            this.velocityField = theVelocityField;
            this.pressureField = thePressureField;
						this.gridGutter = theGridGutter;
            this.inset = theInset;
			this.edgeOffset = theEdgeOffset;
			
			// The theme colour is read here only, so a later theme change reaches the back colours
			// and back model only after this runs again.
			this.ambientColorVector = renderer.Theme.AmbientColor.ToVector3();

            // if the performance profile isn't set to render advanced boundaries, shrink the edge to make up for the flat, two color boundary.
            if (!DoP.Helpers.PerformanceProfile.RenderDetailedBoundaries)
            {
                edgeOffset *= 0.8f;
            }

        }

        /// <summary>
        /// Sizes the mask from the grid: the width drops both gutters and the height adds
        /// textureEnlargement * gridGutter rows. For example, a 14 by 24 grid with gutter 2 gives
        /// 10 by 32 cells. The cell size is computed only once for all instances, while the mask
        /// size is recalculated on every load.
        /// </summary>
        protected override void LoadContent()
        {
            if (this.spriteBatch == null)
                this.spriteBatch = new SpriteBatch(this.GraphicsDevice);

            if (this.primitiveBatch == null)
                this.primitiveBatch = new Artificial.Spectrum.PrimitiveBatch(this.GraphicsDevice);

            // Vertex colour and texture are both enabled, so brush and glow sprites drawn through
            // this effect are tinted by the colour passed to Draw.
            this.effect = new BasicEffect(this.GraphicsDevice);
            this.effect.VertexColorEnabled = true;
            this.effect.View = this.camera.View;
            this.effect.Projection = this.camera.Projection;
            this.effect.TextureEnabled = true;

            TalroDor game = (TalroDor)Game;

            this.brushTexture = game.RetainedContent.Load<Texture2D>("Brushes256");
            this.smallBrushTexture = game.RetainedContent.Load<Texture2D>("guy-brushes");
            this.glowTexture = game.RetainedContent.Load<Texture2D>("Pixel-glow");

            int screenWidth = this.GraphicsDevice.Viewport.Bounds.Width;
            int screenHeight = this.GraphicsDevice.Viewport.Bounds.Height;
            int gridWidth = grid.Width - gridGutter * 2;
            int gridHeight = grid.Height + textureEnlargement * gridGutter;
			
			// Computed only while the shared value is still unset and only for grids with a
			// gutter. A gutterless grid uses whatever an earlier instance left, which may still be
			// 0.
			if (pixelsPerGridCell <= 0 && gridGutter != 0)
			{
				CalculatePixelsPerCellAndEnlargement(screenWidth, screenHeight, gridWidth, gridHeight, ref pixelsPerGridCell, ref renderTargetExtension);
			}
            CalculatePlayfieldTextureDimensions(screenWidth, screenHeight, gridWidth, gridHeight, pixelsPerGridCell, renderTargetExtension, ref maskTextureWidth, ref maskTextureHeight);

			// Subscribed on every LoadContent. Each Unload removes one subscription.
			this.GraphicsDevice.DeviceResetting += this.GraphicsDeviceIsResetting;
        }

        /// <summary>
        /// Disposes the render targets and fluid texture when the device resets and nulls them, so
        /// that CreateModel's null checks rebuild them later. Dropping fluidTextureData also turns
        /// TransferColorFieldData into a no-op until CreateFluidTextures runs again.
        /// </summary>
        private void GraphicsDeviceIsResetting(Object sender, EventArgs args)
        {
            if (playfieldMask != null)
                playfieldMask.Dispose();
            if (squareTexture != null)
                squareTexture.Dispose();
            if (fluidTexture != null)
                fluidTexture.Dispose();
            playfieldMask = null;
            squareTexture = null;
            fluidTexture = null;
            fluidTextureData = null;
        }
		
        /// <summary>
        /// Sizes a cell so that the playfield width times 1.2 matches the screen width, with a
        /// margin of 2 * fluffiness cells. Example: a 1080-pixel screen and 10 cells give 129
        /// pixels per cell and (int)(129 * 0.6) = 77. The height test uses 15 + textureExtension
        /// rows; if the resulting height exceeds MaxTextureSize, the cell shrinks to 95 percent of
        /// what fits. With a 4096 limit, 4096 / 92.6 * 0.95 gives 42 and a margin of 25.
        /// </summary>
        public void CalculatePixelsPerCellAndEnlargement(int screenWidth, int screenHeight, int gridWidth, int gridHeight, ref int pixelsPerCell, ref int textureExtension)
        {
            pixelsPerCell = (int)((float)screenWidth / gridWidth * 1.2);
            textureExtension = (int)(pixelsPerCell * fluffiness * 2);

            gridHeight = 15 + textureExtension;

            int adjustedScreenWidth = screenWidth;
            int adjustedScreenHeight = screenHeight;

            CalculatePlayfieldTextureDimensions(screenWidth, screenHeight, gridWidth, gridHeight, pixelsPerCell, textureExtension, ref adjustedScreenWidth, ref adjustedScreenHeight);

            int maxTexture = -1;
            // Asks OpenGL ES for its largest texture edge, so a current GL context is needed here.
            OpenTK.Graphics.ES20.GL.GetInteger(OpenTK.Graphics.ES20.All.MaxTextureSize, ref maxTexture);
            if (adjustedScreenHeight > maxTexture)
            {
                pixelsPerCell = (int)((maxTexture / (gridHeight + fluffiness * 2)) * 0.95);
                textureExtension = (int)(pixelsPerCell * fluffiness * 2);
            }
        }
        /// <summary>
        /// Mask size is cells times pixelsPerCell plus the margin on both sides. Example: 40
        /// pixels, 10 by 32 cells and a margin of 24 give 448 by 1328.
        /// </summary>
        public void CalculatePlayfieldTextureDimensions(int screenWidth, int screenHeight, int gridWidth, int gridHeight, int pixelsPerCell, int textureExtension, ref int playfieldTextureWidth, ref int playfieldTextureHeight)
        {
            playfieldTextureWidth = pixelsPerCell * gridWidth + textureExtension * 2;
            playfieldTextureHeight = pixelsPerCell * gridHeight + textureExtension * 2;
        }

        /// <summary>
        /// Paints six tile variants side by side into squareTexture. Each is a solid white core
        /// edged with randomly chosen, randomly rotated brush dabs. For tile i, a side flagged true
        /// in cellConfigurations[i] gets dabs at outset from the tile edge, and the core stops
        /// there. An unflagged side gets smaller, denser dabs nearer the edge, and the core
        /// stretches toward it. Because of the randomness, every rebuild yields a slightly
        /// different atlas.
        /// </summary>
        private void CreateSquareTexture()
        {
            float blur = fluffiness;
            // At 40 pixels per cell: sizeOfCell 16, outset 12, and (after the lines below)
            // fullWidthAndHeight 7.2 and overlap 3.
            float sizeOfCell = pixelsPerGridCell * (1 - 2 * blur);
            float outset = pixelsPerGridCell * blur;

            float brushSize = (this.smallBrushTexture.Width / 4);

            int wideRenderTarget = pixelsPerGridCell * 6;
            int tallRenderTarget = pixelsPerGridCell;
            squareTexture = new RenderTarget2D(this.GraphicsDevice, wideRenderTarget, tallRenderTarget, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            boundaryRectangles = new Rectangle[6];
            // A 1x1 white texture stretched over sourceRectangle draws each tile's solid core. It
            // is disposed only after spriteBatch.End has flushed those draws.
            Texture2D whitePixel = new Texture2D(GraphicsDevice, 1, 1);
            whitePixel.SetData(new Color[] { Color.White });

            // Spacing in pixels between dabs along a flagged side, 12 percent of the core; for
            // example, 1.92 pixels at 40 pixels per cell. Unflagged sides step at 60 percent of
            // this.
            float brushDensity = (sizeOfCell) * 0.12f;

            GraphicsDevice.SetRenderTarget(squareTexture);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            GraphicsDevice.Clear(Color.Transparent);

            // Reused for each tile as its core rectangle. It is reset per tile and then grown by
            // fullWidthAndHeight on each unflagged side.
            Rectangle sourceRectangle = new Rectangle(0, 0, (int)sizeOfCell, (int)sizeOfCell);

            float spriteSize = 0.6f;
            float fullWidthAndHeight = outset * spriteSize;
            GridCell allCells = new GridCell();
            GridCell noCells = new GridCell();
            noCells.Left = true;
            GridCell topLeftCells = new GridCell();
            topLeftCells.Left = true;
            topLeftCells.Bottom = true;
            GridCell middleCells = new GridCell();
            middleCells.Left = true;
            middleCells.Right = true;
            GridCell topMiddleCells = new GridCell();
            topMiddleCells.Left = true;
            topMiddleCells.Bottom = true;
            topMiddleCells.Right = true;
            GridCell topRightCells = new GridCell();
            topRightCells.Left = true;
            topRightCells.Bottom = true;
            topRightCells.Right = true;
            topRightCells.Top = true;

            // This array order fixes tile indices 0 to 5, which CreateFrontTexture's switch
            // depends on through boundaryRectangles.
            GridCell[] cellConfigurations = new GridCell[] { allCells, noCells, topLeftCells, middleCells, topMiddleCells, topRightCells };
            Vector2 position = new Vector2();

            // A quarter of the outset, by which the core grows so that it overlaps its dab lines.
            // At 40 pixels per cell, tile 0's core starts at (9, 9) and is 19 pixels square before
            // it stretches.
            int overlap = (int)(outset * 0.25f);
            for (int sx = 0; sx < cellConfigurations.Length; sx++)
            {
                var cells = cellConfigurations[sx];
                sourceRectangle.X = (int)((pixelsPerGridCell * sx) + outset - overlap);
                sourceRectangle.Y = (int)((outset) - overlap);
                sourceRectangle.Width = (int)(pixelsPerGridCell - outset * 2 + overlap);
                sourceRectangle.Height = (int)(pixelsPerGridCell - outset * 2 + overlap);
                if (cells.Left)
                {
                    position.X = (pixelsPerGridCell * sx) + outset;
                    for (float y = outset; y < pixelsPerGridCell - outset; y += brushDensity)
                    {
                        position.Y = y;
                        // The dab scale is 2 * outset divided by a quarter of smallBrushTexture's
                        // width. The frame index and rotation are drawn at random for every dab.
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (outset * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                else
                {
                    // An unflagged left side moves the core's left edge out by fullWidthAndHeight.
                    // It uses smaller dabs at that distance, spaced at 60 percent of brushDensity.
                    sourceRectangle.X -= (int)fullWidthAndHeight;
                    sourceRectangle.Width += (int)fullWidthAndHeight;
                    position.X = (pixelsPerGridCell * sx) + fullWidthAndHeight;
                    for (float y = fullWidthAndHeight; y < pixelsPerGridCell - fullWidthAndHeight; y += brushDensity * 0.6f)
                    {
                        position.Y = y;
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (fullWidthAndHeight * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }

                }
                if (cells.Right)
                {
                    position.X = (pixelsPerGridCell * (sx + 1)) - outset;
                    for (float y = outset; y < pixelsPerGridCell - outset; y += brushDensity)
                    {
                        position.Y = y;
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (outset * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                else
                {
                    // An unflagged right side only widens the core, because the core's X is
                    // already set.
                    sourceRectangle.Width += (int)fullWidthAndHeight;
                    position.X = (pixelsPerGridCell * (sx + 1)) - fullWidthAndHeight;
                    for (float y = fullWidthAndHeight; y < pixelsPerGridCell - fullWidthAndHeight; y += brushDensity * 0.6f)
                    {
                        position.Y = y;
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (fullWidthAndHeight * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                if (cells.Top)
                {
                    position.Y = outset;
                    for (float x = outset; x < pixelsPerGridCell - outset; x += brushDensity)
                    {
                        position.X = x + (pixelsPerGridCell * sx);
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (outset * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                else
                {
                    // An unflagged top side moves the core up and makes it taller. An unflagged
                    // bottom side, below, only makes it taller.
                    sourceRectangle.Y -= (int)fullWidthAndHeight;
                    sourceRectangle.Height += (int)fullWidthAndHeight;
                    position.Y = fullWidthAndHeight;
                    for (float x = fullWidthAndHeight; x < pixelsPerGridCell - fullWidthAndHeight; x += brushDensity * 0.6f)
                    {
                        position.X = x + (pixelsPerGridCell * sx);
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (fullWidthAndHeight * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                if (cells.Bottom)
                {
                    position.Y = pixelsPerGridCell - outset;
                    for (float x = outset; x < pixelsPerGridCell - outset; x += brushDensity)
                    {
                        position.X = x + (pixelsPerGridCell * sx);
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (outset * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                else
                {
                    sourceRectangle.Height += (int)fullWidthAndHeight;
                    position.Y = pixelsPerGridCell - fullWidthAndHeight;
                    for (float x = fullWidthAndHeight; x < pixelsPerGridCell - fullWidthAndHeight; x += brushDensity * 0.6f)
                    {
                        position.X = x + (pixelsPerGridCell * sx);
                        spriteBatch.Draw(this.brushTexture, position, smallBrushSourceRectangles[Artificial.Everywhere.Random.IntGreaterThanOrEqualLessThan(0, 15)], Color.White, Artificial.Everywhere.Random.Float(), smallBrushOrigin, (fullWidthAndHeight * 2) / brushSize, SpriteEffects.None, 0.000f);
                    }
                }
                // The core is drawn after the dabs, so with deferred sorting it covers their inner
                // halves.
                spriteBatch.Draw(whitePixel, sourceRectangle, Color.White);
            }

            spriteBatch.End();
            whitePixel.Dispose();
            GraphicsDevice.SetRenderTarget(null);
            // Matches the layout above: tile i occupies x from i * pixelsPerGridCell to (i + 1) *
            // pixelsPerGridCell.
            for (int i = 0; i < 6; i++)
            {
                boundaryRectangles[i] = new Rectangle(pixelsPerGridCell * i, 0, pixelsPerGridCell, pixelsPerGridCell);
            }
            boundaryOrigin = new Vector2(pixelsPerGridCell * 0.5f, pixelsPerGridCell * 0.5f);
        }

        /// <summary>
        /// Re-format the data provided by the colorField into a uint[] and copy the color data to the fluidTexture
        /// </summary>
        public void TransferColorFieldData()
        {
            // Does nothing until CreateFluidTextures has allocated the staging array, and again
            // after a device reset clears it.
            if (this.fluidTextureData != null)
            {
                // Loop through each element of the color field and transfer it to the texture..
                for (int y = 0; y < colorField.Height; y++)
                {
                    for (int x = 0; x < colorField.Width; x++)
                    {
                        Vector3 thisColorFieldValue = colorField.Values[y][x];
                        float scalar = 255;
                        int r = (int)(thisColorFieldValue.X * scalar);
                        int g = (int)(thisColorFieldValue.Y * scalar);
                        int b = (int)(thisColorFieldValue.Z * scalar);
                        int a = 255;

                        // Each channel is scaled from 0-1, clamped to 0-255, and packed with red
                        // in the low byte, matching the byte order of SurfaceFormat.Color.
                        // Example: (1.2, 0.5, -0.1) gives r 255, g 127 and b 0, which pack to
                        // 0xFF007FFF. The alpha shift makes the int negative, but the cast to uint
                        // keeps its bits.
                        r = r < 0 ? 0 : r > 255 ? 255 : r;
                        g = (g < 0 ? 0 : g > 255 ? 255 : g) << 8;
                        b = (b < 0 ? 0 : b > 255 ? 255 : b) << 16;
                        a = (a < 0 ? 0 : a > 255 ? 255 : a) << 24;
                        int convertedValue = r | g | b | a;

						// Uses fluidTexture.Width as the row stride. The texture was created
						// colorField.Width wide, so each field row fills exactly one texture row.
						fluidTextureData[x + y * fluidTexture.Width] = (uint)convertedValue;
                    }
                }
                // Clears texture slot 0 so the texture is not set on the device while SetData
                // replaces its contents.
                this.GraphicsDevice.Textures[0] = null;
                this.fluidTexture.SetData<uint>(fluidTextureData);
            }
        }

        /// <summary>
        /// Does nothing before Initialize has set hasInitialized. What triggers a texture rebuild
        /// depends on AllowFluidSimulation: without simulation it checks the mask and atlas, and
        /// with it only the fluid texture. In animated mode, ModelBuilder refills the side and
        /// front buffers through ref parameters on every call. Otherwise the mask image is redrawn
        /// on every call, while the two vertex arrays are built only the first time.
        /// </summary>
        public void CreateModel()
        {
            if (!hasInitialized)
            {
                return;
            }

            bool isNull = (playfieldMask == null || squareTexture == null);
            if (!DoP.Helpers.PerformanceProfile.AllowFluidSimulation)
            {
                isNull = playfieldMask == null || squareTexture == null;
            }
            else
            {
                isNull = fluidTexture == null;
            }
            if (isNull)
                CreateFluidTextures();

            if (DoP.Helpers.PerformanceProfile.AnimateBoundaries)
            {
                ModelBuilder.CreateSideModelForTextureGridGutterInsetDepthFrontColorSideColorGraphicsDevice(grid, fluidTexture, gridGutter, inset, 0.5f, Color.White, renderer.Theme.AmbientColor, this.GraphicsDevice, ref sideModelVertexBuffer, out sideModelVertexCount);
                ModelBuilder.CreateFrontModelForTextureGridGutterInsetDepthFrontColorSideColorGraphicsDevice(grid, fluidTexture, gridGutter, inset, 0.5f, Color.White, renderer.Theme.AmbientColor, this.GraphicsDevice, ref frontModelVertexBuffer, out frontModelVertexCount);
            }
            else
            {
                Color ambientColor = new Color(ambientColorVector);
                CreateFrontTexture();
                // The mask margin in cell units for ModelBuilder; for example, 24 / 40 = 0.6.
                float edgeExtensionInGridPieces = renderTargetExtension / (float)pixelsPerGridCell;
                if (frontModelBuffer == null)
                {
                    // The front depth is 0.03 when there is a gutter and 0 without one. The back
                    // array below sits at -0.5 and takes the ambient tint.
                    frontModelBuffer = ModelBuilder.CreateModel(grid, playfieldMask, edgeExtensionInGridPieces, textureEnlargement, gridGutter, Color.White, gridGutter == 0 ? 0 : 0.03f, this.GraphicsDevice);
                }
                if (backModelBuffer == null)
                {
                    backModelBuffer = ModelBuilder.CreateModel(grid, playfieldMask, edgeExtensionInGridPieces,  textureEnlargement, gridGutter, ambientColor, -.5f, this.GraphicsDevice);
                }
            }
        }

        /// <summary>
        /// Stamps one atlas tile per full cell into the mask, choosing and rotating the tile by
        /// which of the cell's four side flags are set. Rows run from the highest index down to
        /// gridGutter, so with deferred sorting the lower-index rows are drawn later and land over
        /// the higher ones. Empty cells draw nothing and stay transparent.
        /// </summary>
        private void CreateFrontTexture()
        {
            this.GraphicsDevice.SetRenderTarget(playfieldMask);
            this.GraphicsDevice.Clear(Color.Transparent);

            spriteBatch.Begin();

            int gridTallness = grid.Height - gridGutter;
            Vector2 position = Vector2.Zero;
            // 1.05 + fluffiness = 1.35, so each stamp spreads past its own cell into its
            // neighbours.
            float scale = 1.05f + fluffiness;
            Color col = white;

            for (var y = gridTallness - 1; y >= gridGutter; y--)
            {
                var verticalOffset = grid.Rows[y].VerticalOffset;

                for (int x = gridGutter; x < grid.Width - gridGutter; x++)
                {
                    var cell = grid.Cells[y][x];

                    if (cell.Full)
                    {
                        // Gold cells are white. Other cells read the sample one in from the cell's
                        // low corner, less the gutter: with gutter 2, cell (3, 5) reads
                        // Values[13][5].
                        col = cell.Gold ? white : new Color(colorField.Values[(y * 4 + 1) - gridGutter * 4][x * 4 + 1 - gridGutter * 4]);
                    }
                    else
                    {
                        continue;
                    }

                    // Cell centre in mask pixels plus the margin. Example: gutter 2, 40 pixels per
                    // cell, margin 24 and x = 3 give 1.5 * 40 + 24 = 84. Y also adds 3 *
                    // gridGutter rows (textureEnlargement * gridGutter - gridGutter) and the row's
                    // VerticalOffset, so a sliding row moves within the mask.
                    position.X = (int)((x - gridGutter + 0.5f) * pixelsPerGridCell + renderTargetExtension);
                    position.Y = (int)((y + textureEnlargement * gridGutter - gridGutter + verticalOffset + 0.5f) * pixelsPerGridCell + renderTargetExtension);

                    // Packs the four flags as decimal digits: Left in the thousands, Bottom in the
                    // hundreds, Right in the tens and Top in the units. Left and Top give 1001,
                    // which uses tile 2 rotated by pi. All four give 1111 and tile 0, whose
                    // configuration flags no side, so its core reaches every edge. No flags at all
                    // fall through to the default and tile 5.
                    int thisGridCellType = (cell.Left ? 1 : 0) * 1000 + (cell.Bottom ? 1 : 0) * 100 + (cell.Right ? 1 : 0) * 10 + (cell.Top ? 1 : 0);
                    switch (thisGridCellType)
                    {
                        case 1111: // Left Bottom Right Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[0], col, 0, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1110: // Left Bottom Right
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[1], col, -MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1101: // Left Bottom Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[1], col, MathHelper.Pi, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1100: // Left Bottom
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[2], col, -MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1011: // Left Right Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[1], col, MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1010: // Left Right
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[3], col, MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1001: // Left Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[2], col, MathHelper.Pi, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1000: // Left
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[4], col, -MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 111: // Bottom Right Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[1], col, 0, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 110: // Bottom Right
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[2], col, 0, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 101: // Bottom Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[3], col, 0, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 100: // Bottom
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[4], col, 0, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 11: // Right Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[2], col, MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 10: // Right
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[4], col, MathHelper.Pi * 0.5f, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        case 1: // Top
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[4], col, MathHelper.Pi, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                        default:
                            spriteBatch.Draw(squareTexture, position, boundaryRectangles[5], col, 0, boundaryOrigin, scale, SpriteEffects.None, 0);
                            break;
                    }
                }
            }

            spriteBatch.End();
            this.GraphicsDevice.SetRenderTarget(null);
        }
        
        /// <summary>
        /// Sets device state for the model draws and must be called before them. Blending is opaque
        /// in animated mode and alpha blend otherwise, where the mask has transparent areas. Depth
        /// testing is on, clockwise faces are culled, and slot 0 samples linearly with clamping.
        /// </summary>
        public void StartDrawingModels()
        {
            if (DoP.Helpers.PerformanceProfile.AnimateBoundaries)
                this.GraphicsDevice.BlendState = BlendState.Opaque;
            else
                this.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            this.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            this.GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;

            this.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
        }

        /// <summary>
        /// Runs only in animated mode. It returns when there is neither a buffer nor a positive
        /// count. The side buffer is textured with the fluid texture, which is unbound afterwards.
        /// </summary>
        public void DrawSideModelWithGameTime(GameTime gameTime)
        {
            if (!DoP.Helpers.PerformanceProfile.AnimateBoundaries || (sideModelVertexBuffer == null && sideModelVertexCount <= 0))
                return;


            this.effect.CurrentTechnique.Passes[0].Apply();
            this.GraphicsDevice.Textures[0] = fluidTexture;
            this.GraphicsDevice.SetVertexBuffer(sideModelVertexBuffer);
            // Draws count / 3 triangles; for example, 3600 vertices give 1200.
            this.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, sideModelVertexCount / 3);

            this.GraphicsDevice.Textures[0] = null;
        }

        /// <summary>
        /// Animated mode draws the front vertex buffer with the fluid texture, applying the effect
        /// pass even when the count check then returns. Otherwise the front vertex array is drawn
        /// straight from memory with the mask texture.
        /// </summary>
        public void DrawFrontModelWithGameTime(GameTime gameTime)
        {
            if (DoP.Helpers.PerformanceProfile.AnimateBoundaries)
            {
                this.effect.CurrentTechnique.Passes[0].Apply();

                if (frontModelVertexCount <= 0)
                    return;

                this.GraphicsDevice.Textures[0] = fluidTexture;
                this.GraphicsDevice.SetVertexBuffer(frontModelVertexBuffer);
                this.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, frontModelVertexCount / 3);

                this.GraphicsDevice.Textures[0] = null;
            }
            else
            {
                if (frontModelBuffer == null || frontModelBuffer.Length == 0)
                    return;

                this.effect.CurrentTechnique.Passes[0].Apply();
                this.GraphicsDevice.Textures[0] = playfieldMask;
                this.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, frontModelBuffer, 0, frontModelBuffer.Length / 3);
            }
        }

        /// <summary>
        /// Non-animated mode draws the back vertex array textured by the mask. Animated mode makes
        /// two sprite passes through the effect. The first lays ambient-tinted blobs along the open
        /// sides of full cells while only reading depth. The second adds small stacks of corner
        /// blobs with no depth state given. Colours are sampled texelsDepthOffset samples inside
        /// the edge and multiplied by ambientColorVector component by component.
        /// </summary>
        public void DrawBackWithGameTime(GameTime gameTime)
        {
            if (!DoP.Helpers.PerformanceProfile.AnimateBoundaries)
            {
                if (backModelBuffer == null || backModelBuffer.Length == 0)
                    return;

                this.GraphicsDevice.BlendState = BlendState.AlphaBlend;
                this.effect.CurrentTechnique.Passes[0].Apply();
                this.GraphicsDevice.Textures[0] = playfieldMask;
                this.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, backModelBuffer, 0, backModelBuffer.Length / 3);
            }
            else
            {
                int gridTallness = grid.Height - gridGutter;
                if (drawOnlyVisible)
                {
                    // Caps the rows at two above the revealed height, rounded up. A height of 7.3
                    // gives ceil(9.3) = 10, so the loop stops before row 10.
                    int scoreLineRow = (int)Math.Ceiling(Renderer.RevealedPlayfieldHeight + 2);
                    gridTallness = Math.Min(gridTallness, scoreLineRow);
                }
                this.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, DepthStencilState.DepthRead, RasterizerState.CullNone, effect);
                for (int y = gridGutter; y < gridTallness; y++)
                {
                    float verticalOffset = grid.Rows[y].VerticalOffset * 4; // will always begin as 0, indicating the row is not moving vertically.
                    // Per-row seed base. Combined with x and i, it picks each blob's brush frame
                    // and rotation phase, so that neighbouring blobs differ but each stays the
                    // same from frame to frame.
                    int backBoundaryValue = grid.Rows[y].Unique + 100;
                    // The row's world position, taken from the effect's World translation. With
                    // optimizeHiddenBackEdges set, edges are tested against the camera using a
                    // band from 3 below to 1 above it vertically and 1 either side horizontally.
                    var worldPositionY = y + grid.Rows[y].VerticalOffset + effect.World.M42;
                    bool isAboveCamera = worldPositionY > camera.Position.Y - 3;
                    bool isBelowCamera = worldPositionY < camera.Position.Y + 1;

                    for (int x = gridGutter; x < grid.Width - gridGutter; x++)
                    {
                        var cell = grid.Cells[y][x];
                        if (!cell.Full)
                            continue;

                        var worldPositionX = x + effect.World.M41;
                        bool isLeftOfCamera = worldPositionX < camera.Position.X + 1;
                        bool isRightOfCamera = worldPositionX > camera.Position.X - 1;

                        // When cell.Left is false, blobs run along the edge at column x * 4 + 1,
                        // pushed out by edgeOffset. They are drawn only if the cell is right of
                        // the camera band or the optimisation is off.
                        if (!cell.Left)
                        {
                            if (isRightOfCamera || !optimizeHiddenBackEdges)
                            {
                                float edgeMin = FluidRenderer.edgeMin;
                                float edgeMax = FluidRenderer.edgeMax;
                                // With a non-zero inset, the run ends depend on the neighbours. No
                                // Top shortens the upper end to edgeMaxInset, while Top together
                                // with TopLeft extends it to edgeMaxOutset. Bottom and BottomLeft
                                // set the lower end the same way. The longest run therefore goes
                                // from -0.4 to 5.5 samples.
                                if (inset != 0)
                                {
                                    if (!cell.Top)
                                        edgeMax = edgeMaxInset;
                                    if (cell.Top && cell.TopLeft)
                                        edgeMax = edgeMaxOutset;

                                    if (!cell.Bottom)
                                        edgeMin = edgeMinInset;
                                    if (cell.Bottom && cell.BottomLeft)
                                        edgeMin = edgeMinOutset;
                                }
                                for (float i = edgeMin; i <= edgeMax; i += backBoundarySpacing)
                                {
                                    var colorY = (y) * 4 + i;
                                    var colorX = x * 4 + 1;
                                    int colorIndexY = (int)(colorY - gridGutter * 4);
                                    int colorIndexX = colorX - gridGutter * 4 + texelsDepthOffset;
                                    // Samples two in from the left edge. For example, x = 3, y =
                                    // 5, gutter 2 and i = 1.25 read Values[13][7].
                                    Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                    // Seed example: x = 3, a row Unique of 5 (base 105) and i =
                                    // 1.25 give (int)(3 + 105 + 8.75 - 0.4) = 116. That selects
                                    // brush frame 116 % 16 = 4 and, since 116 is even, passes
                                    // false as TimerCyclic's third argument.
                                    DrawBackBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset * 1, colorX - edgeOffset * 1, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -.5f);
                                }
                            }
                        }
                        // Mirrors the left side on the right edge at column (x + 1) * 4. It
                        // samples two inside and pushes the blobs out by edgeOffset.
                        if (!cell.Right)
                        {
                            if (isLeftOfCamera || !optimizeHiddenBackEdges)
                            {
                                float edgeMin = FluidRenderer.edgeMin;
                                float edgeMax = FluidRenderer.edgeMax;
                                if (inset != 0)
                                {
                                    if (!cell.Top)
                                        edgeMax = edgeMaxInset;
                                    if (cell.Top && cell.TopRight)
                                        edgeMax = edgeMaxOutset;

                                    if (!cell.Bottom)
                                        edgeMin = edgeMinInset;
                                    if (cell.Bottom && cell.BottomRight)
                                        edgeMin = edgeMinOutset;
                                }
                                for (float i = edgeMin; i <= edgeMax; i += backBoundarySpacing)
                                {
                                    var colorY = y * 4 + i;
                                    var colorX = (x + 1) * 4;
                                    int colorIndexY = (int)(colorY - gridGutter * 4);
                                    int colorIndexX = colorX - gridGutter * 4 - texelsDepthOffset;
                                    Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                    DrawBackBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset * 1, colorX + edgeOffset * 1, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -.5f);
                                }
                            }
                        }
                        // Runs along x at the low-y edge, row y * 4 + 1. The end adjustments come
                        // from Right, Left and the bottom diagonals, and blobs shift by
                        // -edgeOffset.
                        if (!cell.Bottom)
                        {
                            if (isAboveCamera || !optimizeHiddenBackEdges)
                            {
                                float edgeMin = FluidRenderer.edgeMin;
                                float edgeMax = FluidRenderer.edgeMax;
                                if (inset != 0)
                                {
                                    if (!cell.Right)
                                        edgeMax = edgeMaxInset;
                                    if (cell.Right && cell.BottomRight)
                                        edgeMax = edgeMaxOutset;

                                    if (!cell.Left)
                                        edgeMin = edgeMinInset;
                                    if (cell.Left && cell.BottomLeft)
                                        edgeMin = edgeMinOutset;
                                }
                                for (float i = edgeMin; i <= edgeMax; i += backBoundarySpacing)
                                {
                                    var colorY = (y) * 4 + 1;
                                    var colorX = x * 4 + i;
                                    int colorIndexY = colorY - gridGutter * 4 + texelsDepthOffset;
                                    int colorIndexX = (int)(colorX - gridGutter * 4);
                                    Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                    DrawBackBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset * 1 - edgeOffset * 1, colorX, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -.5f);
                                }
                            }
                        }
                        // Runs along x at the high-y edge, row (y + 1) * 4. It samples two below
                        // and shifts blobs by +edgeOffset.
                        if (!cell.Top)
                        {
                            if (isBelowCamera || !optimizeHiddenBackEdges)
                            {
                                float edgeMin = FluidRenderer.edgeMin;
                                float edgeMax = FluidRenderer.edgeMax;
                                if (inset != 0)
                                {
                                    if (!cell.Right)
                                        edgeMax = edgeMaxInset;
                                    if (cell.Right && cell.TopRight)
                                        edgeMax = edgeMaxOutset;

                                    if (!cell.Left)
                                        edgeMin = edgeMinInset;
                                    if (cell.Left && cell.TopLeft)
                                        edgeMin = edgeMinOutset;
                                }
                                for (float i = edgeMin; i <= edgeMax; i += backBoundarySpacing)
                                {
                                    var colorY = (y + 1) * 4;
                                    var colorX = x * 4 + i;
                                    int colorIndexY = colorY - gridGutter * 4 - texelsDepthOffset;
                                    int colorIndexX = (int)(colorX - gridGutter * 4);
                                    Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                    DrawBackBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset * 1 + edgeOffset * 1, colorX, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -.5f);
                                }
                            }
                        }
                    }
                }
                this.spriteBatch.End();


                // Corner pass with no depth state given. Its camera tests are tighter: 1 cell
                // vertically and exact horizontally.
                this.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, RasterizerState.CullNone, effect);
                for (int y = gridGutter; y < gridTallness; y++)
                {
                    float verticalOffset = grid.Rows[y].VerticalOffset * 4; // will always begin as 0, indicating the row is not moving vertically.
                    int backBoundaryValue = grid.Rows[y].Unique + 100;
                    var worldPositionY = y + grid.Rows[y].VerticalOffset + effect.World.M42;
                    bool isAboveCamera = worldPositionY > camera.Position.Y + 1;
                    bool isBelowCamera = worldPositionY < camera.Position.Y - 1;

                    for (int x = gridGutter; x < grid.Width - gridGutter; x++)
                    {
                        var cell = grid.Cells[y][x];
                        if (!cell.Full)
                            continue;

                        var worldPositionX = x + effect.World.M41;
                        bool isLeftOfCamera = worldPositionX < camera.Position.X;
                        bool isRightOfCamera = worldPositionX > camera.Position.X;

                        // Draws the bottom-left corner in three cases. First, BottomLeft, Bottom
                        // and Left are all false and the cell is not both left of and below the
                        // camera. Second, BottomLeft is false, Bottom and Left are both true, and
                        // the cell is right of and above the camera. Third, BottomLeft is true,
                        // Bottom and Left are both false, and the first camera test passes. The
                        // other three corners repeat this with their own flags and directions.
                        if (!cell.BottomLeft &&
                            ((!cell.Bottom && !cell.Left && (!isLeftOfCamera || !isBelowCamera)) ||
                            (cell.Bottom && cell.Left && isRightOfCamera != false && isAboveCamera != false)) ||
                            (cell.BottomLeft && !cell.Bottom && !cell.Left && (!isLeftOfCamera || !isBelowCamera)))
                        {
                            // Steps i down from 0.5 by 0.1 while it stays above 0.1. Each step
                            // moves the sample 2 * i * texelsDepthOffset samples diagonally inward
                            // (2 at i = 0.5) and passes -i as the depth.
                            for (float i = .5f; i > 0.1f; i -= 0.1f)
                            {
                                var colorY = (y) * 4 + 1;
                                var colorX = (x) * 4 + 1;
                                int colorIndexY = (int)(colorY - gridGutter * 4 + i * texelsDepthOffset * 2);
                                int colorIndexX = (int)(colorX - gridGutter * 4 + i * texelsDepthOffset * 2);
                                Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset - edgeOffset, colorX - edgeOffset, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -i);
                            }
                        }

                        if (!cell.BottomRight &&
                            ((!cell.Bottom && !cell.Right && (!isRightOfCamera || !isBelowCamera)) ||
                            (cell.Bottom && cell.Right && isLeftOfCamera != false && isAboveCamera != false)) ||
                            (cell.BottomRight && !cell.Bottom && !cell.Right && (!isRightOfCamera || !isBelowCamera)))
                        {
                            for (float i = .5f; i > 0.1f; i -= 0.1f)
                            {
                                var colorY = (y) * 4 + 1;
                                var colorX = (x + 1) * 4;
                                int colorIndexY = (int)(colorY - gridGutter * 4 + i * texelsDepthOffset * 2);
                                int colorIndexX = (int)(colorX - gridGutter * 4 - i * texelsDepthOffset * 2);
                                Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset - edgeOffset, colorX + edgeOffset, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -i);
                            }
                        }

                        if (!cell.TopLeft &&
                            ((!cell.Top && !cell.Left && (!isLeftOfCamera || !isAboveCamera)) ||
                            (cell.Top && cell.Left && isRightOfCamera != false && isBelowCamera != false)) ||
                            (cell.TopLeft && !cell.Top && !cell.Left && (!isLeftOfCamera || !isAboveCamera)))
                        {
                            for (float i = .5f; i > 0.1f; i -= 0.1f)
                            {
                                var colorY = (y + 1) * 4;
                                var colorX = (x) * 4 + 1;
                                int colorIndexY = (int)(colorY - gridGutter * 4 - i * texelsDepthOffset * 2);
                                int colorIndexX = (int)(colorX - gridGutter * 4 + i * texelsDepthOffset * 2);
                                Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset + edgeOffset, colorX - edgeOffset, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -i);
                            }
                        }

                        if (!cell.TopRight &&
                            ((!cell.Top && !cell.Right && (!isRightOfCamera || !isAboveCamera)) ||
                            (cell.Top && cell.Right && isLeftOfCamera != false && isBelowCamera != false)) ||
                            (cell.TopRight && !cell.Top && !cell.Right && (!isRightOfCamera || !isAboveCamera)))
                        {
                            for (float i = .5f; i > 0.1f; i -= 0.1f)
                            {
                                var colorY = (y + 1) * 4;
                                var colorX = (x + 1) * 4;
                                int colorIndexY = (int)(colorY - gridGutter * 4 - i * texelsDepthOffset * 2);
                                int colorIndexX = (int)(colorX - gridGutter * 4 - i * texelsDepthOffset * 2);
                                Vector3 finalColor = colorField.Values[colorIndexY][colorIndexX] * ambientColorVector;
                                DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset + edgeOffset, colorX + edgeOffset, finalColor, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, -i);
                            }
                        }
                    }
                }
                this.spriteBatch.End();
            }

        }


        /// <summary>
        /// Runs only in animated mode. It lays blobs at depth 0 along the open sides of full cells,
        /// like the back pass but without ambient tint or camera culling. It steps by
        /// boundarySpacing and is capped at 1.5 above the revealed height. Colours are sampled 1.5
        /// samples inside the edge and 0.15 along it; for the low-y and high-y edges the two
        /// offsets trade places, so the 1.5 always lies across the edge.
        /// </summary>
        public void DrawFrontWithGameTime(GameTime gameTime)
        {
            if (!DoP.Helpers.PerformanceProfile.AnimateBoundaries)
                return;

            int gridTallness = grid.Height - gridGutter;
            if (drawOnlyVisible)
            {
                int scoreLineRow = (int)Math.Ceiling(Renderer.RevealedPlayfieldHeight + 1.5f);
                gridTallness = Math.Min(gridTallness, scoreLineRow);
            }
            this.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, RasterizerState.CullNone, effect);

            // When the theme's ChristmasEdge is set, blobs are white instead of using the field
            // sample. On left and right sides, the outermost drawn columns keep their sampled
            // colour unless gridGutter is 0.
            bool christmasEdge = renderer.Theme.ChristmasEdge;
            Vector3 christmasColor = new Vector3(1, 1, 1);
            float drawOffsetX = 1.5f;
            float drawOffsetY = 0.15f;
            for (int y = gridGutter; y < gridTallness; y++)
            {
                float verticalOffset = grid.Rows[y].VerticalOffset * 4; // will always begin as 0, indicating the row is not moving vertically.
                // The seed base is one below the back pass's, so front and back blobs at the same
                // spot get different frames and phases.
                int backBoundaryValue = grid.Rows[y].Unique + 99;
                for (int x = gridGutter; x < grid.Width - gridGutter; x++)
                {
                    var cell = grid.Cells[y][x];
                    if (!cell.Full)
                        continue;
                    if (!cell.Left)
                    {
                        float edgeMin = FluidRenderer.edgeMin;
                        float edgeMax = FluidRenderer.edgeMax;
                        if (inset != 0)
                        {
                            if (!cell.Top)
                                edgeMax = edgeMaxInset;
                            if (cell.Top && cell.TopLeft)
                                edgeMax = edgeMaxOutset;

                            if (!cell.Bottom)
                                edgeMin = edgeMinInset;
                            if (cell.Bottom && cell.BottomLeft)
                                edgeMin = edgeMinOutset;
                        }
                        // The default run goes from 0.5 to 4.5 at a step of 0.5, which gives nine
                        // blobs per side.
                        for (float i = edgeMin; i <= edgeMax; i += boundarySpacing)
                        {
                            var colorY = (y) * 4 + i;
                            var colorX = x * 4 + 1;
                            int colorIndexY = (int)(colorY - gridGutter * 4 + drawOffsetY);
                            int colorIndexX = (int)(colorX - gridGutter * 4 + drawOffsetX);
                            Vector3 color = (christmasEdge && (x > gridGutter || gridGutter == 0)) ? christmasColor : colorField.Values[colorIndexY][colorIndexX];
                            DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset, colorX - edgeOffset, color, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, 0.0f);
                        }
                    }
                    if (!cell.Right)
                    {
                        float edgeMin = FluidRenderer.edgeMin;
                        float edgeMax = FluidRenderer.edgeMax;
                        if (inset != 0)
                        {
                            if (!cell.Top)
                                edgeMax = edgeMaxInset;
                            if (cell.Top && cell.TopRight)
                                edgeMax = edgeMaxOutset;

                            if (!cell.Bottom)
                                edgeMin = edgeMinInset;
                            if (cell.Bottom && cell.BottomRight)
                                edgeMin = edgeMinOutset;
                        }
                        for (float i = edgeMin; i <= edgeMax; i += boundarySpacing)
                        {
                            var colorY = y * 4 + i;
                            var colorX = (x + 1) * 4;
                            int colorIndexY = (int)(colorY - gridGutter * 4 + drawOffsetY);
                            int colorIndexX = (int)(colorX - gridGutter * 4 - drawOffsetX);
                            Vector3 color = (christmasEdge && (x < grid.Width - gridGutter - 1 || gridGutter == 0)) ? christmasColor : colorField.Values[colorIndexY][colorIndexX];
                            DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset, colorX + edgeOffset, color, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, 0.0f);
                        }
                    }
                    if (!cell.Bottom)
                    {
                        float edgeMin = FluidRenderer.edgeMin;
                        float edgeMax = FluidRenderer.edgeMax;

                        if (inset != 0)
                        {
                            if (!cell.Right)
                                edgeMax = edgeMaxInset;
                            if (cell.Right && cell.BottomRight)
                                edgeMax = edgeMaxOutset;

                            if (!cell.Left)
                                edgeMin = edgeMinInset;
                            if (cell.Left && cell.BottomLeft)
                                edgeMin = edgeMinOutset;
                        }
                        for (float i = edgeMin; i <= edgeMax; i += boundarySpacing)
                        {
                            var colorY = (y) * 4 + 1;
                            var colorX = x * 4 + i;
                            int colorIndexY = (int)(colorY - gridGutter * 4 + drawOffsetX);
                            int colorIndexX = (int)(colorX - gridGutter * 4 + drawOffsetY);
                            Vector3 color = christmasEdge ? christmasColor : colorField.Values[colorIndexY][colorIndexX];
                            DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset - edgeOffset, colorX, color, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, 0.0f);
                        }
                    }
                    if (!cell.Top)
                    {
                        float edgeMin = FluidRenderer.edgeMin;
                        float edgeMax = FluidRenderer.edgeMax;
                        if (inset != 0)
                        {
                            if (!cell.Right)
                                edgeMax = edgeMaxInset;
                            if (cell.Right && cell.TopRight)
                                edgeMax = edgeMaxOutset;

                            if (!cell.Left)
                                edgeMin = edgeMinInset;
                            if (cell.Left && cell.TopLeft)
                                edgeMin = edgeMinOutset;
                        }
                        for (float i = edgeMin; i <= edgeMax; i += boundarySpacing)
                        {
                            var colorY = (y + 1) * 4;
                            var colorX = x * 4 + i;
                            int colorIndexY = (int)(colorY - gridGutter * 4 - drawOffsetX);
                            int colorIndexX = (int)(colorX - gridGutter * 4 + drawOffsetY);
                            Vector3 color = christmasEdge ? christmasColor : colorField.Values[colorIndexY][colorIndexX];
                            DrawBoundaryBlob(spriteBatch, this.brushTexture, colorY + verticalOffset + edgeOffset, colorX, color, (int)(x + backBoundaryValue + i * 7 + edgeMinOutset), gameTime.TotalGameTime.TotalSeconds, 0.0f);
                        }
                    }
                }
            }
            this.spriteBatch.End();
        }

        /// <summary>
        /// Draws interior paint dabs for each row from two lists. PaintPositions is used only for
        /// cells whose eight neighbour flags are all set, and SafePaintPositions for any full cell.
        /// Gold and empty cells get no dabs. A position's X picks the cell and its Y is added to
        /// the row index. The colour is the field sample at that spot, drawn with the small brush
        /// sheet scaled by insideBlobScale.
        /// </summary>
        public void DrawInsideWithGameTime(GameTime gameTime)
        {
            // Caps the rows at 1.5 above the revealed height, rounded up.
            int scoreLineRowIndex = grid.Height - gridGutter;
            if (drawOnlyVisible)
            {
                int scoreLineRow = (int)Math.Ceiling(Renderer.RevealedPlayfieldHeight + 1.5f);
                scoreLineRowIndex = Math.Min(scoreLineRowIndex, scoreLineRow);
            }
            this.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, RasterizerState.CullNone, effect);
            for (int y = gridGutter; y < scoreLineRowIndex; y++)
            {
                // Stays in cell units here, because the dabs are placed directly in cell space.
                float verticalOffset = grid.Rows[y].VerticalOffset; // will always begin as 0, indicating the row is not moving vertically.
                int insideBlobValue = grid.Rows[y].Unique;

                for (int k = 0; k < 2; k++)
                {
                    var list = k == 0 ? grid.Rows[y].PaintPositions : grid.Rows[y].SafePaintPositions;
                    for (int index = 0; index < list.Count; index++)
                    {
                        var position = list[index];
                        int x = (int)position.X;
                        var cell = grid.Cells[y][x];
                        if (!cell.Full || cell.Gold)
                        {
                            continue;
                        }
                        else if (k == 0 && (!cell.Left || !cell.TopLeft || !cell.Top || !cell.TopRight || !cell.Right || !cell.BottomRight || !cell.Bottom || !cell.BottomLeft))
                        {
                            continue;
                        }
                        // Using this indirectly readable code below to avoid any potential confusion with X and Y coordinate locations
                        int colorX = (int)((position.X - gridGutter) * 4 + 1);
                        // Example: position (3.25, 0.5) in row 5 with gutter 2 gives colorX
                        // (int)(1.25 * 4 + 1) = 6 and colorY (int)(3.5 * 4 + 1) = 15.
                        int colorY = (int)((position.Y + y - gridGutter) * 4 + 1);
                        Vector3 backgroundColor = colorField.Values[colorY][colorX];
                        tempColor.R = (byte)MathHelper.Clamp(backgroundColor.X * 255, 0, 255);
                        tempColor.G = (byte)MathHelper.Clamp(backgroundColor.Y * 255, 0, 255);
                        tempColor.B = (byte)MathHelper.Clamp(backgroundColor.Z * 255, 0, 255);
                        tempColor.A = (byte)255;
                        tempVector2.X = position.X;
                        tempVector2.Y = position.Y + y + verticalOffset;
                        // Uses frame (Unique + index) % 16 and phase index * 0.304, with the third
                        // argument alternating by the parity of index, so the dabs in a row turn
                        // at different angles.
                        spriteBatch.Draw(this.smallBrushTexture, tempVector2, smallBrushSourceRectangles[(insideBlobValue + index) % 16], tempColor, GameTimer.TimerCyclic(8, index * .304f, index % 2 == 0 ? false : true), smallBrushOrigin, insideBlobScale, SpriteEffects.None, 0);
                    }
                }
            }
            this.spriteBatch.End();
        }

        /// <summary>
        /// Does no work while glowIntensity is 0. Only glowColor.R decides the blend: 255 selects
        /// additive and any other value alpha blend. Each full cell gets one glow sprite centred on
        /// it, at scale 0.015 + 0.005 * intensity and depth -0.05. For example, intensity 1 gives
        /// scale 0.02.
        /// </summary>
        public virtual void DrawFrontGlowWithGameTime(GameTime gameTime)
        {
            if (glowIntensity == 0)
                return;

            int gridTallness = grid.Height - gridGutter;
            if (drawOnlyVisible)
            {
                int scoreLineRow = (int)Math.Ceiling(Renderer.RevealedPlayfieldHeight + 2);
                gridTallness = Math.Min(gridTallness, scoreLineRow);
            }

            BlendState blendState = glowColor.R == 255 ? BlendState.Additive : BlendState.AlphaBlend;

            this.spriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null, RasterizerState.CullNone, effect);
            for (int y = gridGutter; y < gridTallness; y++)
            {
                // The glow is placed in cell units, so the offset is not multiplied by 4.
                float verticalOffset = grid.Rows[y].VerticalOffset; // will always begin as 0, indicating the row is not moving vertically.

                for (int x = gridGutter; x < grid.Width - gridGutter; x++)
                {
                    var cell = grid.Cells[y][x];
                    if (!cell.Full)
                        continue;

                    tempVector2.X = x + 0.5f;
                    tempVector2.Y = y + 0.5f + verticalOffset;
                    float glowScale = (0.015f) + glowIntensity * 0.005f;

                    // Copies the packed colour and then scales it. Color's multiply scales all
                    // four channels, alpha included, so intensity 1 leaves 60 percent.
                    tempColor.PackedValue = glowColor.PackedValue;
                    tempColor *= (glowIntensity * 0.4f + 0.2f); 

                    spriteBatch.Draw(this.glowTexture, tempVector2, null, tempColor, 0, glowOrigin, glowScale, SpriteEffects.None, -0.05f);
                }
            }
            this.spriteBatch.End();
        }

        /// <summary>
        /// Back counterpart of the front glow. It is always additive white, reads depth only,
        /// scales colour by 0.6 * intensity + 0.4 and draws at depth -0.7. Intensity 1 therefore
        /// gives full white.
        /// </summary>
        public virtual void DrawBackGlowWithGameTime(GameTime gameTime)
        {
            if (glowIntensity == 0)
                return;

            int gridTallness = grid.Height - gridGutter;
            if (drawOnlyVisible)
            {
                int scoreLineRow = (int)Math.Ceiling(Renderer.RevealedPlayfieldHeight + 2);
                gridTallness = Math.Min(gridTallness, scoreLineRow);
            }

            this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, DepthStencilState.DepthRead, RasterizerState.CullNone, effect);
            for (int y = gridGutter; y < gridTallness; y++)
            {
                // The glow is placed in cell units, so the offset is not multiplied by 4.
                float verticalOffset = grid.Rows[y].VerticalOffset; // will always begin as 0, indicating the row is not moving vertically.

                for (int x = gridGutter; x < grid.Width - gridGutter; x++)
                {
                    var cell = grid.Cells[y][x];
                    if (!cell.Full)
                        continue;

                    tempVector2.X = x + 0.5f;
                    tempVector2.Y = y + 0.5f + verticalOffset;
                    float glowScale = (0.015f) + glowIntensity * 0.005f;

                    tempColor.PackedValue = 0xffffffff;
                    tempColor *= (glowIntensity * 0.6f + 0.4f);

                    spriteBatch.Draw(this.glowTexture, tempVector2, null, tempColor, 0, glowOrigin, glowScale, SpriteEffects.None, -.7f);
                }
            }
            this.spriteBatch.End();
        }



        /// <summary>
        /// Removes the camera and device-reset handlers so that no event reaches this instance
        /// after it unloads.
        /// </summary>
        public override void Unload()
        {
            if (this.camera != null)
            {
                this.camera.ViewUpdated -= this.CameraViewUpdated;
                this.camera.ProjectionUpdated -= this.CameraProjectionUpdated;
            }
            this.GraphicsDevice.DeviceResetting -= this.GraphicsDeviceIsResetting;
            // Textures from retained content are dropped; the fluid texture, mask and model buffers
            // made here are disposed. hasInitialized is cleared so Initialize subscribes to the
            // camera again.
            if (sideModelVertexBuffer != null) sideModelVertexBuffer.Dispose();
            if (frontModelVertexBuffer != null) frontModelVertexBuffer.Dispose();
            if (fluidTexture != null) fluidTexture.Dispose();
            if (playfieldMask != null) playfieldMask.Dispose();
            playfieldMask = null;
            spriteBatch = null;
            primitiveBatch = null;
            effect = null;
            brushTexture = null;
            smallBrushTexture = null;
            glowTexture = null;
            sideModelVertexBuffer = frontModelVertexBuffer = null;
            fluidTextureData = null;
            fluidTexture = null;
            grid = null;
            colorField = null;
            velocityField = null;
            pressureField = null;
            hasInitialized = false;
            // Runs the base unload steps only after this class has released its own resources.
            base.UnloadContent();
            base.Unload();
        }

        /// <summary>
        /// Converts colour-field coordinates back to cell space by subtracting 0.5 and dividing by
        /// 4; sample 13 becomes 3.125. Channels are clamped to 0-255 with full alpha. The seed i
        /// chooses frame i % 16, and GameTimer.TimerCyclic gives the rotation with phase i * 1.307
        /// and the third argument set by the parity of i. The scale is 0.01.
        /// </summary>
        protected static void DrawBoundaryBlob(SpriteBatch spriteBatch, Texture2D brushTexture, float y, float x, Vector3 color, int i, double time, float depth)
        {
            tempVector2.X = (x - 0.5f) / 4;
            tempVector2.Y = (y - 0.5f) / 4;
            tempColor.R = (byte)MathHelper.Clamp(color.X * 255, 0, 255);
            tempColor.G = (byte)MathHelper.Clamp(color.Y * 255, 0, 255);
            tempColor.B = (byte)MathHelper.Clamp(color.Z * 255, 0, 255);
            tempColor.A = (byte)255;
            spriteBatch.Draw(brushTexture, tempVector2, smallBrushSourceRectangles[i % 16], tempColor, GameTimer.TimerCyclic(8, i * 1.307f, i % 2 == 0 ? false : true), smallBrushOrigin, 0.01f, SpriteEffects.None, depth);
        }

        /// <summary>
        /// Works like DrawBoundaryBlob but with scale 0.015 and phase factor 1.352, so back blobs
        /// are half again as large and turn out of step with the front ones.
        /// </summary>
        protected static void DrawBackBoundaryBlob(SpriteBatch spriteBatch, Texture2D brushTexture, float y, float x, Vector3 color, int i, double time, float depth)
        {
            tempVector2.X = (x - 0.5f) / 4;
            tempVector2.Y = (y - 0.5f) / 4;
            tempColor.R = (byte)MathHelper.Clamp(color.X * 255, 0, 255);
            tempColor.G = (byte)MathHelper.Clamp(color.Y * 255, 0, 255);
            tempColor.B = (byte)MathHelper.Clamp(color.Z * 255, 0, 255);
            tempColor.A = (byte)255;
            spriteBatch.Draw(brushTexture, tempVector2, smallBrushSourceRectangles[i % 16], tempColor, GameTimer.TimerCyclic(8, i * 1.352f, i % 2 == 0 ? false : true), smallBrushOrigin, 0.015f, SpriteEffects.None, depth);
        }
    }
}
