/*
 * Draws glowing strips along the top and right walls of filled grid cells, dimming each strip
 * toward its ends according to the length of the wall runs there. CreateModel first measures, for
 * every grid point, the shortest of several wall runs next to it with CalculateEdgeDistance and
 * stores the results in edgeDistances. When the performance profile turns detailed grid rendering
 * off, CreateModel also bakes the strips once into vertexArray through ModelBuilder, and
 * DrawModelWithGameTime draws that model. Otherwise DrawBottomLayerWithGameTime and
 * DrawTopLayerWithGameTime redraw the strips each frame through PrimitiveBatch with a pulsing
 * brightness. The BasicEffect tracks the camera's view and projection and the playfield world
 * matrix through handlers added in Initialize and removed in Unload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using DoP.GameplayElements;
using DoP.States;
using Artificial.Spectrum;
using DoP.Other;

namespace DoP.Render
{
    /// <summary>
    /// Draws the grid edges.
    /// </summary>
    public class EdgeGridRenderer : GameRendererComponent
    {
        #region Fields
        
        /// <summary>
        /// Taken from the game's shared batch; LoadContent creates a private one only if the game
        /// had none.
        /// </summary>
        PrimitiveBatch primitiveBatch;
        
        Texture2D edgeTexture;
		BasicEffect effect;

        /// <summary>
        /// Indexed [y][x]; DrawGrid reads entry [j][i] as the value for the wall end at grid point
        /// (i + 1, j).
        /// </summary>
        Field<float> edgeDistances;
        
        /// <summary>
        /// Each pair gives the pulse as sine factor F plus constant offset O; the top layer uses
        /// 0.1 and 0.2, the bottom layer the fainter 0.05 and 0.08.
        /// </summary>
        static float topAmpF = 0.1f;
    	static float topAmpO = 0.2f;
    	static float bottomAmpF = 0.05f;
    	static float bottomAmpO = 0.08f;
    	
        Artificial.Structure.DynamicArray<VertexPositionColorTexture> vertexArray;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructs a new EdgeGridRenderer instance.
        /// </summary>
        /// <param name="theGame">The game instance to add to.</param>
        public EdgeGridRenderer(Game theGame)
            : base(theGame)
        {
            this.DrawOrder = 19;
            
            this.vertexArray= new Artificial.Structure.DynamicArray<VertexPositionColorTexture>(16 * 2);
            // Shared primitive batch
			this.primitiveBatch = ((TalroDor)theGame).PrimitiveBatch;
        }
        public override void Initialize()
        {
            base.Initialize();
            // camera and gameplay must be assigned before Initialize, since both are dereferenced
            // here; the handlers only copy matrices into the effect, which LoadContent has already
            // created during base.Initialize.
            this.camera.ViewUpdated += CameraViewUpdated;
            this.camera.ProjectionUpdated += CameraProjectionUpdated;
            this.gameplay.VerticalOffsetChanged += CameraWorldUpdated;
        }
        /// <summary>
        /// The camera argument is ignored; the renderer's own camera field supplies the matrix.
        /// </summary>
        void CameraViewUpdated(Camera cam)
        {
        	this.effect.View = this.camera.View;
        }
        
        void CameraProjectionUpdated(Camera cam)
        {
        	this.effect.Projection = this.camera.Projection;
        }
        
        void CameraWorldUpdated(Gameplay sender)
        {
        	this.effect.World = this.gameplay.PlayfieldWorld;
        }
        /// <summary>
        /// Distance scale for the fade: a wall end gets brightness (2 - d / edgeLength) * amp
        /// clamped to 0..1, so an end with d of 4 or more goes fully transparent.
        /// </summary>
        static float edgeLength = 2.0f;
        protected override void LoadContent()
        {

			if (this.primitiveBatch == null) 
			{
				this.primitiveBatch = new PrimitiveBatch(GraphicsDevice);
			}
            
            this.effect = new BasicEffect(this.GraphicsDevice);
            this.effect.VertexColorEnabled = true;
            this.effect.View = this.camera.View;
            this.effect.Projection = this.camera.Projection;
            this.effect.World = this.gameplay.PlayfieldWorld;
            this.effect.TextureEnabled = true;
            
            var game = ((TalroDor)Game);
            this.edgeTexture = game.RetainedContent.Load<Texture2D>("grid-edge");
            
            CreateModel();
        }
        
        public void CreateModel()
        {
        	// Allocated once with Height rows and Width columns, then refilled on each call.
        	if(edgeDistances == null)
        		edgeDistances = new DoP.GameplayElements.Field<float>(gameplay.Playfield.Grid.Height, gameplay.Playfield.Grid.Width);
        	
        	var grid = gameplay.Playfield.Grid;
        	
            for( int y = 0; y < grid.Height; y++ )
            {
                for( int x = 0; x < grid.Width; x++ )
                {
                	this.edgeDistances.Values[y][x] = CalculateEdgeDistance(grid, x, y);
                }
            }
        	
            // When detailed rendering is on, nothing is baked and vertexArray is left as it was.
            if(!Helpers.PerformanceProfile.RenderDetailedGrid)
            {
                // The baked model uses one thickness halfway between the two layers: (0.2 + 0.1) *
                // 0.5 = 0.15. These vectors are static and shared, and the draw methods overwrite
                // them before each use.
                bottomEdgeHeightVector.Y = (bottomEdgeWidth + topEdgeWidth) * .5f;
                leftEdgeHeightVector.X = (bottomEdgeWidth + topEdgeWidth) * .5f;

                // Passes the top-layer amplitude pair and fills vertexArray for
                // DrawModelWithGameTime.
                ModelBuilder.CreateGridModelForTextureDistancesGraphicsDeviceAmpfAmpoHorizontalWidthHorizontalHeightVerticalWidthVerticalHeight
                (grid, 
                    this.edgeTexture, 
                    this.edgeDistances,
                    this.GraphicsDevice, topAmpF, topAmpO,
                    horizontalWidthVector, 
                    bottomEdgeHeightVector,
                    leftEdgeWidthVector, 
                    leftEdgeHeightVector, this.vertexArray);
            }
        }
        
        float CalculateEdgeDistance(Grid grid, int x, int y)
        {
        	// Starts at grid.Height, which is kept when no neighbouring cell is full, and is
        	// lowered by each of the six run counts below; the int result is returned as a float.
        	var result = grid.Height;
		
        	int edgeDistance = 0;
        	int scanY = y;

        	if( grid.Cells[scanY][x].Full ) 
        {
            // Counts how many cells down the column keep a bottom wall, starting at this cell.
            while( grid.Cells[scanY][x].Bottom )
            {
                scanY -= 1;
                edgeDistance += 1;
            }
        	    result = Math.Min(result, edgeDistance);
        }
        	
        	edgeDistance = 0;
        	scanY = y;
        		// Cell from Right
				if( x < grid.Width - 1 && grid.Cells[scanY][x + 1].Full ) 
			{
				// Same downward count, for the column to the right.
				while( grid.Cells[scanY][x + 1].Bottom )
				{
					scanY -= 1;
					edgeDistance += 1;
				}
				result = Math.Min(result, edgeDistance);
			}
        	
			edgeDistance = 0;

			    int scanX = x + 1;

				// Cell From Upper Right
				if( x < grid.Width - 1 && y > 0 && grid.Cells[ y - 1 ][ scanX ].Full ) 
				{
					// Counts cells going left along the row above that keep a left wall, starting
					// at the cell above and to the right.
					while( grid.Cells[ y - 1 ][ scanX ].Left )
					{
    					scanX -= 1;
						edgeDistance += 1;
					}

					// A run that reaches column 1 or less is treated as unbounded by setting it to
					// grid.Width, so it never dims the edge.
					if( scanX <= 1 )
						edgeDistance = grid.Width;

					result = Math.Min( result, edgeDistance );
				}

				edgeDistance = 0;
				scanX = x + 1;

				// Cell From Right
				if( x < grid.Width - 1 && grid.Cells[ y ][ scanX ].Full ) 
				{
					while( grid.Cells[ y ][ scanX ].Left )
					{
    					scanX -= 1;
						edgeDistance += 1;
					}

					if( scanX <= 1 )
						edgeDistance = grid.Width;

					result = Math.Min( result, edgeDistance );
				}

				edgeDistance = 0;
				scanX = x;

				// Cell From Upper Left
				if( y > 0 && grid.Cells[ y - 1 ][ scanX ].Full ) 
				{
					// Counts cells going right along the row above that keep a right wall.
					while( grid.Cells[ y - 1 ][ scanX ].Right )
					{
    					scanX += 1;
						edgeDistance += 1;
					}

					// A run that reaches within two columns of the right side is treated as
					// unbounded in the same way.
					if( scanX >= grid.Width - 2)
						edgeDistance = grid.Width;

				    result = Math.Min(result, edgeDistance);
				}

				edgeDistance = 0;
				scanX = x;

				// Self Cell
				if( grid.Cells[ y ][ scanX ].Full ) 
				{
					// Example: if this cell and the next have right walls and the one after does
					// not, scanX ends two columns to the right and the count is 2.
					while( grid.Cells[ y ][ scanX ].Right )
					{
    					scanX += 1;
						edgeDistance += 1;
					}

					if( scanX >= grid.Width - 2) 
						edgeDistance = grid.Width;
					
                    result = Math.Min(result, edgeDistance);
				}
        	
		    return result;
        }
        
        static float bottomEdgeWidth = 0.2f;
        static float topEdgeWidth = 0.1f;
        
		static Vector3 part1 = new Vector3();
		static Vector3 part2 = new Vector3();

		static Vector3 horizontalWidthVector = new Vector3(0.5f, 0f, 0f);
	    static  Vector3 bottomEdgeHeightVector = new Vector3(0f, 1f, 0f);
	    static  Vector3 leftEdgeHeightVector = new Vector3(1f, 0f, 0f);
	    static  Vector3 leftEdgeWidthVector = new Vector3(0f, 0.5f, 0f);
	    
	    static Color startColor = new Color();
	    static Color midColor = new Color();
	    static Color endColor = new Color();

	    public void DrawBottomLayerWithGameTime(GameTime gameTime)
	    {
            // These static vectors set the strip thickness read by DrawGrid; they persist until
            // the next draw call or CreateModel changes them, so each layer sets its own values
            // first.
            bottomEdgeHeightVector.Y = bottomEdgeWidth;
            leftEdgeHeightVector.X = bottomEdgeWidth;
            DrawGrid(this.edgeDistances, this.gameplay, this.effect, this.primitiveBatch, this.edgeTexture, gameTime, bottomAmpF, bottomAmpO);
        }
	    
        public void DrawTopLayerWithGameTime(GameTime gameTime)
        {
            bottomEdgeHeightVector.Y = topEdgeWidth;
            leftEdgeHeightVector.X = topEdgeWidth;

            DrawGrid(this.edgeDistances, this.gameplay, this.effect, this.primitiveBatch, this.edgeTexture, gameTime, topAmpF, topAmpO);
        }

        public void DrawModelWithGameTime(GameTime gameTime)
        {
            // Draws whatever CreateModel baked; DrawGridArray sets the device state itself.
            DrawGridArray(this.GraphicsDevice, this.vertexArray, this.effect, this.edgeTexture);
        }
        /// <summary>
        /// Converts a touch location to its position on the z plane in the world.
        /// </summary>
        /// <param name="touch">Touch to convert.</param>
        /// <returns>World-based position.</returns>
        Vector2 WorldPositionOfTouchLocationZ(TouchLocation touch, float z)
        {
            Vector3 start = this.camera.UnprojectToWorld(new Vector3(touch.Position.X, touch.Position.Y, 0.0f), this.gameplay.PlayfieldWorld);
            Vector3 end = this.camera.UnprojectToWorld(new Vector3(touch.Position.X, touch.Position.Y, 1.0f), this.gameplay.PlayfieldWorld);

            Vector3 direction = Vector3.Subtract(end, start);
            // Solving start.Z + t * direction.Z = -z gives this t, so the returned point lies on
            // the plane Z = -z in playfield world space, on the line between the near and far
            // points under the touch.
            float distanceAlongLine = (-start.Z - z) / direction.Z;
            direction *= distanceAlongLine;
            start += direction;

            return new Vector2(start.X, start.Y);
        }
        
        /// <summary>
        /// Updates the component.
        /// </summary>
        /// <param name="gameTime">GameTime instance for this gaming session.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        
        #endregion
        
        #region Unloading
        
        /// <summary>
        /// Used to discard current references before the next activation
        /// </summary>
        public override void Unload()
        {
            if(this.camera != null)
            {
		        this.camera.ViewUpdated -= CameraViewUpdated;
		        this.camera.ProjectionUpdated -= CameraProjectionUpdated;
            }
	        // Handlers are removed before base.Unload, which clears camera and gameplay;
	        // afterwards there would be no reference left to detach from.
	        this.gameplay.VerticalOffsetChanged -= CameraWorldUpdated;
            this.primitiveBatch = null;
            this.effect = null;
            
			this.vertexArray= null;
            
            this.edgeDistances = null;

            this.edgeTexture = null;

            base.Unload();
        }
        #endregion




        /// <summary>
        /// Draws grid edges.
        /// </summary>
        static void DrawGrid(Field<float> distances, Gameplay gameplay, BasicEffect effect, PrimitiveBatch primitiveBatch, Texture2D edgeTexture, GameTime gameTime, float ampf, float ampo)
        {
            var grid = gameplay.Playfield.Grid;
            
            // CullNone keeps the strips visible from both sides; the batch is ended once, after
            // all cells.
            primitiveBatch.BeginWithBlendStateDepthStencilStateRasterizerStateEffect(
                null, null, RasterizerState.CullNone, effect);

			// Cells
			for( int y = 0; y < grid.Height; y++ )
			{
				// Each row's vertical offset shifts both kinds of wall in that row.
				var verticalOffset = grid.Rows[y].VerticalOffset;
				
				for( int x = 0; x < grid.Width; x++ )
				{
					var cell = grid.Cells[y][x];
                    // The phase (y - x) * 0.25 is equal for cells on the same diagonal and differs
                    // between neighbouring diagonals.
                    var amp = GameTimer.TimerSin(3, (y-x)*0.25f) * ampf + ampo;

					// Top wall
					if( cell.Full && cell.Top ) 
					{
        		        // The top wall is split into two quads 0.5 wide, at x + 0.25 and x + 0.75,
        		        // so colour can be set at three points: start, middle and end.
        		        part1.X = (float)x + 0.25f;
        		        part2.X = (float)x + 0.75f;
						part1.Y = y + 1 + verticalOffset;
						part2.Y = part1.Y;
        		        
				        // Colours start as opaque white and are then scaled by the factors below,
				        // which scales alpha too.
				        startColor.PackedValue = uint.MaxValue;
				        midColor.PackedValue = uint.MaxValue;
				        endColor.PackedValue = uint.MaxValue;
						
						var distanceL = distances.Values[y + 1][x - 1];
						var distanceR = distances.Values[y + 1][x];
						// The middle never falls below 0.5, so it always passes the d > 0 test,
						// while an end whose distance is exactly 0 keeps factor 0 and is
						// transparent. Example with amp 0.2, dL 0 and dR 2: dM is max(0.5, 1) = 1,
						// giving factors 0, (2 - 0.5) * 0.2 = 0.3 and (2 - 1) * 0.2 = 0.2.
						var distanceM = Math.Max(0.5f, (distanceL + distanceR) * 0.5f);
						
						if(distanceL > 0)
						    distanceL = Math.Max(0.0f, (2.0f-(distanceL / edgeLength)) * amp);
						if(distanceR > 0)
						    distanceR = Math.Max(0.0f, (2.0f-(distanceR / edgeLength)) * amp);
						if(distanceM > 0)
						    distanceM = Math.Max(0.0f, (2.0f-(distanceM / edgeLength)) * amp);

						if(distanceL > 1) distanceL = 1;
						if(distanceM > 1) distanceM = 1;
						if(distanceR > 1) distanceR = 1;
						            
        		        startColor *= distanceL;
        		        midColor *= distanceM;
        		        endColor *= distanceR;
        		
                        // Corner colours run from start to middle on the first quad and from
                        // middle to end on the second, so brightness blends along the wall.
                        primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColorTopLeftColorTopRightColorBottomRightColorBottomLeft(
                            part1, horizontalWidthVector, bottomEdgeHeightVector, edgeTexture, null, startColor, midColor, midColor, startColor);
                        primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColorTopLeftColorTopRightColorBottomRightColorBottomLeft(
                            part2, horizontalWidthVector, bottomEdgeHeightVector, edgeTexture, null, midColor, endColor, endColor, midColor);
					}
					
					// Right wall
					if( cell.Full && cell.Right ) 
					{
        		        part1.X = (float)(x + 1);
        		        part2.X = part1.X;
						// The right wall is a vertical strip at x + 1, split at y + 0.25 and y +
						// 0.75 in the same way; the end at y reads row y and the end at y + 1
						// reads row y + 1.
						part1.Y = y + verticalOffset + 0.25f;
						part2.Y = y + verticalOffset + 0.75f;
        		        
				        startColor.PackedValue = uint.MaxValue;
				        midColor.PackedValue = uint.MaxValue;
				        endColor.PackedValue = uint.MaxValue;
						
						var distanceL = distances.Values[y][x];
						var distanceR = distances.Values[y + 1][x];
						var distanceM = Math.Max(0.5f, (distanceL + distanceR) * 0.5f);

						if(distanceL > 0)
						    distanceL = Math.Max(0.0f, (2.0f-(distanceL / edgeLength)) * amp);
						if(distanceM > 0)
						    distanceM = Math.Max(0.0f, (2.0f-(distanceM / edgeLength)) * amp);
						if(distanceR > 0)
						    distanceR = Math.Max(0.0f, (2.0f-(distanceR / edgeLength)) * amp);

						if(distanceL > 1) distanceL = 1;
						if(distanceM > 1) distanceM = 1;
						if(distanceR > 1) distanceR = 1;
						            
        		        startColor *= distanceL;
        		        midColor *= distanceM;
        		        endColor *= distanceR;

                        primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColorTopLeftColorTopRightColorBottomRightColorBottomLeft(
                            part1, leftEdgeWidthVector, leftEdgeHeightVector, edgeTexture, null, startColor, midColor, midColor, startColor);
                        primitiveBatch.DrawSpriteAtWidthHeightTextureSourceRectangleColorTopLeftColorTopRightColorBottomRightColorBottomLeft(
                            part2, leftEdgeWidthVector, leftEdgeHeightVector, edgeTexture, null, midColor, endColor, endColor, midColor);
					}
				}
			}
            
        	primitiveBatch.End();
        }

        static void DrawGridArray(GraphicsDevice graphicsDevice, Artificial.Structure.DynamicArray<VertexPositionColorTexture> vertexArray, BasicEffect effect, Texture2D edgeTexture)
        {
            // Returns at once when the array holds no vertices.
            if(vertexArray.count == 0) return;
            // Device states are set directly because this path does not go through PrimitiveBatch:
            // alpha blending, no depth test, no culling and a wrapping linear sampler for the edge
            // texture.
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            graphicsDevice.SamplerStates[0] =SamplerState.LinearWrap;

            effect.CurrentTechnique.Passes[0].Apply();
            // The texture is bound after the effect pass is applied, so it is the one in slot 0
            // for the draw.
            graphicsDevice.Textures[0] = edgeTexture;

            // Every three vertices form one triangle, so the vertex count is divided by 3.
            graphicsDevice.DrawUserPrimitives(
                PrimitiveType.TriangleList,
                vertexArray.data, 0, vertexArray.Count / 3);
        }
    }
}
