/*
 * Drives the animated fluid backdrop of the playfield. On each update it moves and prunes clouds,
 * keeps eight alive, turns touches into fluid strokes and fades collision splashes. It then
 * advances the fluid simulation in fixed 0.05-second steps and hands the colour field to the base
 * renderer. Colours come from palettes built in Initialize: loaded images, or flat 2x2 palettes
 * when fluid simulation is not allowed. Handlers subscribed in Initialize feed splashes, cloud
 * shifts and new clouds into that loop, and Unload removes them. Initialize must run before Update
 * or Reset, since both read palettes and fluid.
 */
#region using
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Artificial.Control;
using Random = Artificial.Everywhere.Random;
using DoP.States;
using Microsoft.Xna.Framework.Content;
using DoP.GameplayElements;
using Artificial.Spectrum;
using DoP.Helpers;
using DoP.Other;
#endregion

namespace DoP.Render
{
    public class PlayfieldRenderer : FluidRenderer
    {
        Fluid fluid;
        float testZ;
        int currentPalette;
        List<Cloud> clouds;
        int currentCloudColor;
        bool startCloudsOnBottom;
        Color[][] cloudColorMap;
        /// <summary>
        /// Game time not yet used by fixed simulation steps. Update adds each frame's elapsed
        /// seconds and removes simulationStep for every step it runs, so 0.12 s with a 0.05 step
        /// runs two steps and carries 0.02 s.
        /// </summary>
        float elapsedAccumulator;
        float simulationStep = 0.05f;
        /// <summary>
        /// splashes and splashesPower are parallel lists. Entry i of each describes the same
        /// splash, so every add and remove must touch the same index in both.
        /// </summary>
        List<Point> splashes;
        List<Vector2> splashesPower;

        static bool playFieldRendererInitialized;
        static Color touchColor;
        static Color goldColor;
        protected Pool<Cloud> cloudPool;

        List<Color[][]> palettes;

        /// <summary>
        /// x picks the palette row modulo the row count, and the column is random. With 4 rows, x =
        /// 1002 reads row 2. x must be non-negative, because C# % keeps the sign of x. Every row
        /// must be at least as long as row 0, since the column is drawn below palette[0].Length.
        /// </summary>
        public static Color SamplePalette(Color[][] palette, int x) {
            int y = Random.IntLessThan(palette[0].Length);
            return palette[x  % palette.Length][y];
        }
        /// <summary>
        /// Runs once before the type is first used and sets the shared touch and gold colours.
        /// </summary>
        static PlayfieldRenderer() {
            playFieldRendererInitialized = false;
            if (playFieldRendererInitialized == true) { return; }
            playFieldRendererInitialized = true;
            touchColor = new Color(159, 226, 253);
            goldColor = new Color(240, 240, 240, 50);

        }

        public PlayfieldRenderer(Game theGame)
            : base(theGame) {

            UpdateOrder = 4;
            DrawOrder = 20;
            clouds = new List<Cloud>();
            splashes = new List<Point>();
            splashesPower = new List<Vector2>();
            drawOnlyVisible = true;
            // The cloud colour index starts at a random value below 1000. SamplePalette wraps it
            // onto palette rows, so its size does not matter.
            currentCloudColor = Random.IntLessThan(1000);
            optimizeHiddenBackEdges = true;
            this.cloudPool = new Pool<Cloud>(64);
        }

        /// <summary>
        ///  Remember what color was last sampled off the palette, so options can be restored later
        /// </summary>
        public int CurrentCloudColor {
            get {
                return currentCloudColor;
            }
        }

        /// <summary>
        ///  Remember what palette was currently being used
        /// </summary>
        public int CurrentPalette {
            get {
                return currentPalette;
            }
        }

        /// <summary>
        /// Builds the palettes, picks one at random, subscribes to gameplay events and sets up the
        /// base grid. It then creates the fluid over the same field objects the playfield holds,
        /// paints them and runs one simulation step. Repaint indexes palettes[currentPalette], so
        /// the theme must supply at least one palette.
        /// </summary>
        public override void Initialize() {
            palettes = new List<Color[][]>();
            if (PerformanceProfile.AllowFluidSimulation) {
                foreach (string st in renderer.Theme.PaletteNames) {
                    palettes.Add(AndroidHelper.ReadPNG("Content/" + st + ".png"));
                }
            } else {
                List<Color> colors = renderer.Theme.LowPaletteColors;
                foreach (Color color in colors) {
                    // A 2x2 palette of a single colour makes SamplePalette return that colour for
                    // any index.
                    Color[][] palette = new Color[][] { new Color[] { color, color }, new Color[] { color, color } };
                    palettes.Add(palette);
                }
            }


            currentPalette = Random.IntLessThan(palettes.Count);
            gameplay.Playfield.Grid.RowFloated += RowFloatedOnGridEventArgs;
            gameplay.GoldTetrominoChanged += GoldenTetrominoChanged;
            gameplay.Playfield.CollisionEvent += PlayfieldCollisionFromEventArgs;
            gameplay.VerticalOffsetChanged += UpdatedWorldMatrix;

            initializeWithGrid(gameplay.Playfield.Grid,
                gameplay.Playfield.ColorField,
                gameplay.Playfield.VelocityField,
                gameplay.Playfield.PressureField,
                                1,      //  gridGutter
                                0.15f,  //  inset
                                -.4f);  // edgeOffset

            //  create the fluid simulation over the playfield's fields
            fluid = new Fluid(gameplay.Playfield.Grid,
                gameplay.Playfield.VelocityField,
                gameplay.Playfield.PressureField,
                gameplay.Playfield.ColorField,
                0.00001f);
            Repaint();
            startCloudsOnBottom = true;
            base.Initialize();
            // Advances the fluid by one full simulation step across every grid row before the
            // first Update.
            fluid.UpdateWithElapsedRows(simulationStep, grid.Height);
        }


        /// <summary>
        /// Keeps the effect's world matrix equal to the playfield world whenever the gameplay's
        /// vertical offset changes.
        /// </summary>
        protected void UpdatedWorldMatrix(Gameplay sender) {
            effect.World = gameplay.PlayfieldWorld;
        }

        protected override void LoadContent() {
            base.LoadContent();
            effect.World = gameplay.PlayfieldWorld;
            primitiveBatch = new PrimitiveBatch(GraphicsDevice);
        }

        /// <summary>
        /// A non-null map stops cloud creation in AddNextCloudToVelocity and in Update. Update then
        /// repaints full cells from this map on every simulation step.
        /// </summary>
        public void SetCloudSourceColors(Color[][] source) {
            cloudColorMap = source;
        }

        private void PlayfieldCollisionFromEventArgs(object sender, DoP.GameplayElements.PlayfieldCollisionEventArgs e) {
            // Shifts both coordinates down by one, matching the (c - 1, r - 1) cell offset used
            // when painting grid cells. The power goes into Y only, and Update counts it down
            // there.
            splashes.Add(new Point(e.X-1, e.Y-1));
            splashesPower.Add(new Vector2(0f, e.Power));
        }


        /// <summary>
        /// When a row floats after a remove-row operation, the cloud spinners above it are moved down by one row
        /// </summary>
        private void RowFloatedOnGridEventArgs(object sender, GridRowFloatEventArgs e) {
            foreach (Cloud cloud in clouds) {
                foreach (Spinner spinner in cloud.Spinners) {
                    if (spinner.Position.Y > e.RowIndex) { spinner.center.Y -= 1.0f; }
                }
            }
        }

        /// <summary>
        /// The event form forwards to the parameterless overload. That overload adds a still cloud
        /// at the gold tetromino's position, unless a colour map is set.
        /// </summary>
        void GoldenTetrominoChanged(Gameplay sender) {
            GoldenTetrominoChanged();
        }
        void GoldenTetrominoChanged() {
            Point pos = gameplay.GoldTetromino.Position;
            AddNextCloudToVelocity(new Vector2(pos.X, pos.Y), Vector2.Zero);
        }

        /// <summary>
        /// Drops all clouds and splashes, picks a new random palette and repaints. The colour map
        /// is reapplied if one is set, and the result is pushed to the renderer. In the low profile
        /// the model is rebuilt so the flat colour shows.
        /// </summary>
        public void Reset() {
            clouds.Clear();
            splashes.Clear();
            splashesPower.Clear();
            currentPalette = Random.IntLessThan(palettes.Count);
            Repaint();
            RepaintFromColorMap();
            TransferColorFieldData();
            if (!PerformanceProfile.AllowFluidSimulation) { CreateModel(); }
        }
        
        public void RestoreFromSaveWithPaletteColorIndex(int palette, int cloudColorIndex) {
            // Returns without effect until Initialize has created the fluid and the palettes.
            if (fluid == null || palettes == null) { return; }
            // Rebinds the fluid to whatever field objects the playfield holds now, so the
            // simulation writes where the renderer reads.
            fluid.VelocityField = gameplay.Playfield.VelocityField;
            fluid.PressureField = gameplay.Playfield.PressureField;
            fluid.ColorField = gameplay.Playfield.ColorField;
            // The saved palette index is wrapped onto the list, so index 7 with 5 palettes
            // restores palette 2. startCloudsOnBottom is cleared so new clouds spawn above the
            // revealed rows.
            currentPalette = palette % palettes.Count;
            currentCloudColor = cloudColorIndex;
            startCloudsOnBottom = false;
            initializeWithGrid(gameplay.Playfield.Grid,
                gameplay.Playfield.ColorField,
                gameplay.Playfield.VelocityField,
                gameplay.Playfield.PressureField,
                                1,      //  gridGutter
                                0.15f,  //  inset
                                -.4f);  // edgeOffset
        }

        /// <summary>
        /// Only reseeds the colour index. Existing clouds keep their colours until the next
        /// Repaint; later clouds sample from the new rows.
        /// </summary>
        public void LevelUp() {
            currentCloudColor = Random.IntLessThan(1000);
        }

        /// <summary>
        /// Fills the whole colour field with one sampled colour. In fluid mode, each existing cloud
        /// is then recoloured from three consecutive rows. Starting at index 10, two clouds use
        /// rows 10–12 and 13–15, and the index ends at 16. In the low profile the model is rebuilt
        /// instead.
        /// </summary>
        private void Repaint() {
            //  clouds
            currentCloudColor = Random.IntLessThan(1000);

            Color[][] palette = palettes[currentPalette];
            if (PerformanceProfile.AllowFluidSimulation) {

                Field<Vector3> colorField = gameplay.Playfield.ColorField;
                Vector3 vectorColor = SamplePalette(palette, currentCloudColor).ToVector3();
                for (int r = 0; r < colorField.Height; r++) {
                    for (int c = 0; c < colorField.Width; c++) {
                        colorField.Values[r][c] = vectorColor;
                    }
                }
                for (int i = 0; i < clouds.Count; i++) {
                    Cloud current = clouds[i];
                    Color[] colors = new Color[3];
                    colors[0] = SamplePalette(palette, currentCloudColor);
                    colors[1] = SamplePalette(palette, currentCloudColor + 1);
                    colors[2] = SamplePalette(palette, currentCloudColor + 2);
                    currentCloudColor += 3;
                    current.UpdateColors(colors);
                }
            } else {
                Field<Vector3> colorField = gameplay.Playfield.ColorField;
                Vector3 vectorColor = SamplePalette(palette, currentCloudColor).ToVector3();
                for (int r = 0; r < colorField.Height; r++) {
                    for (int c = 0; c < colorField.Width; c++) {
                        colorField.Values[r][c] = vectorColor;
                    }
                }
                CreateModel();
            }
        }

        /// <summary>
        /// Returns when no map is set. r reaches grid.Height - 1, so the map needs at least
        /// grid.Height - 1 rows. c - 1 reaches grid.Width - 2, so each row needs at least
        /// grid.Width - 1 entries.
        /// </summary>
        public void RepaintFromColorMap() {
            if (cloudColorMap == null) { return; }
            for (int r = 1; r < grid.Height; r++) {
                for (int c = 1; c < grid.Width; c++) {
                    if (grid.Cells[r][c].Full) {
                        // Rows are read from the end of the colour map, so row r uses entry Length
                        // - r. For that reason r starts at 1. Column c uses entry c - 1, so c
                        // starts at 1 too. Both offsets match the (c - 1, r - 1) cell
                        // position painted below.
                        Color temp = cloudColorMap[cloudColorMap.Length - r][c-1];
                        Painter.PaintGridCellOnColorFieldColor(new Point(c - 1, r - 1), fluid.ColorField, temp);
                    }
                }
            }

        }

        /// <summary>
        /// Adds a new cloud at the given position and velocity, colored from the current palette
        /// </summary>
        private void AddNextCloudToVelocity(Vector2 position, Vector2 velocity) {
            // While a colour map is set, no clouds are added, and the colour index does not
            // advance.
            if (cloudColorMap != null) { return; }
            Color[][] palette = palettes[currentPalette];
            Color[] colors = new Color[4];
            colors[0] = SamplePalette(palette, currentCloudColor);
            colors[1] = SamplePalette(palette, currentCloudColor + 1);
            colors[2] = SamplePalette(palette, currentCloudColor + 2);
            clouds.Add(new Cloud(position, velocity, colors));
            // Advancing by three makes the next cloud start on the row after this cloud's last
            // colour.
            currentCloudColor += 3;
        }

        public override void Update(GameTime gameTime) {
            // Low profile outside puzzle mode: a new press while more than one touch is down moves
            // to the next palette. With 5 palettes, index 4 wraps to 0.
            if (gameplay != null && !PerformanceProfile.AllowFluidSimulation && !(gameplay is PuzzleGameplay)) {
                List<TouchLocation> locations3 = TouchPanelHelper.GetState();
                if (locations3.Count > 1) {

                    if (locations3[locations3.Count - 1].State == TouchLocationState.Pressed) {

                        currentPalette = (currentPalette + 1) % palettes.Count;
                        Repaint();
                    }
                }
            }

            // The rest of Update runs only when fluid simulation is allowed, gameplay exists, and
            // either boundaries animate or the gameplay is not a puzzle.
            if (!(PerformanceProfile.AllowFluidSimulation && gameplay != null && ((PerformanceProfile.AnimateBoundaries || !(gameplay is PuzzleGameplay))))) { return; }
            base.Update(gameTime);
            // In screenshot mode the base update still runs, but clouds, touches, splashes and the
            // fluid stay frozen.
            if (GameTimer.TimerScreenshotMode) { return; }

            List<TouchLocation> touches = TouchPanelHelper.GetState();
            if (touches.Count > 0) {

                TouchLocation newestTouch = touches[touches.Count - 1];

                // On a new press, exactly four touches switch the palette, and three or more
                // repaint. Three touches therefore recolour within the same palette, and four
                // switch palette and then repaint.
                if (newestTouch.State == TouchLocationState.Pressed) {
                    if (touches.Count == 4) {
                        currentPalette = (currentPalette + 1) % palettes.Count;
                    }
                    if (touches.Count > 2) {
                        Repaint();
                    }
                }
            }

            // Update the clouds. Any that expire are removed
            int i = 0;
            while (i < clouds.Count) {
                Cloud cloud = clouds[i];
                cloud.UpdateWithGameTimeGrid(gameTime, grid);
                if (cloud.Spinners.Count > 0) {
                    i++;
                } else {

                 // i is not advanced after a removal, so the cloud that shifts into slot i is
                 // updated next.
                 clouds.RemoveAt(i);
                }
            };

            int revealedRows = (int) Math.Ceiling(this.Renderer.RevealedPlayfieldHeight);
            // The first update after Initialize spawns clouds from row 0 upward. Later spawns
            // start three rows above the revealed height, one row higher per cloud. Revealed
            // height 10.2 gives 11, so three missing clouds go to rows 14, 15 and 16.
            int startY = startCloudsOnBottom ? 0 : revealedRows + 3;
            startCloudsOnBottom = false;
            // Add new ones when less than eight currently exist
            while (clouds.Count < 8 && cloudColorMap == null) {
                Vector2 position = new Vector2(Random.IntLessThan(grid.Width), startY);
                Vector2 velocity = new Vector2(Random.Float() - 0.5f, 0f);
                AddNextCloudToVelocity(position, velocity);
                startY++;
            }

            // Depth of the playfield origin on screen. Touches are unprojected at this depth so
            // they land on the playfield plane.
            testZ = GraphicsDevice.Viewport.Project(Vector3.Zero, camera.Projection, camera.View, gameplay.PlayfieldWorld).Z;
            foreach (TouchLocation location in touches) {
                Vector3 projectedPosition = new Vector3(location.Position.X, location.Position.Y, testZ);
                Vector3 unproject = GraphicsDevice.Viewport.Unproject(projectedPosition,
                    camera.Projection, camera.View, gameplay.PlayfieldWorld);

                // Maps playfield world units to fluid coordinates by subtracting 1, scaling by 4
                // and adding 1. World x = 2.5 becomes 7.
                Vector2 unprojectedPoint = new Vector2(((unproject.X - 1f) * 4f + 1f), ((unproject.Y - 1f) * 4f + 1f));
                
                Vector2 previousUnprojectedPoint = unprojectedPoint;
                TouchLocation prevLocation;
                // With no previous location the two points are equal, so the stroke is painted
                // with zero velocity.
                if (location.TryGetPreviousLocation(out prevLocation)) {
                    Vector3 prevProjectedPoint = new Vector3(prevLocation.Position.X, prevLocation.Position.Y, testZ);
                    Vector3 prevUnproject = GraphicsDevice.Viewport.Unproject(prevProjectedPoint, camera.Projection, camera.View, gameplay.PlayfieldWorld);
                    previousUnprojectedPoint.X = (prevUnproject.X - 1f) * 4f + 1f;
                    previousUnprojectedPoint.Y = (prevUnproject.Y - 1f) * 4f + 1f;
                }

                // The displacement is scaled by elapsed seconds times 6250, so at 1/60 s a
                // one-unit move gives a velocity of about 104.
                Vector2 velocity = Vector2.Subtract(unprojectedPoint, previousUnprojectedPoint) * ((float) gameTime.ElapsedGameTime.TotalSeconds * 10 * 25 * 5);
                Painter.StrokeFluidPositionStrokeRadius(fluid, unprojectedPoint, velocity, 3f);
            }

            // Process each floating splash
            i = 0;
            while (i < splashes.Count) {
                Vector2 power = splashesPower[i];
                // Splash power falls by 4 per second, so a splash of power 2 lasts half a second.
                // Both lists lose the same index when it drops below zero.
                power.Y -= (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
                splashesPower[i] = power;
                if (power.Y < 0) {
                    splashes.RemoveAt(i);
                    splashesPower.RemoveAt(i);
                } else {
                    i++;
                }
            }

            // Update the fluids, but at a capped framerate
            elapsedAccumulator += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Runs as many fixed steps as the accumulated time allows. A long frame runs several
            // steps, and a short frame may run none.
            while (elapsedAccumulator > simulationStep) {
                elapsedAccumulator -= simulationStep;

                // Set the velocity where the clouds are spinning etc
                foreach (Cloud cloud in clouds) {
                    cloud.PaintToFluid(fluid);
                }

                // Add a stirring based on the center of mass of the touched cells
                int touchCount = 0;
                Vector2 touchAverage = new Vector2(0f, 0f);
                for (int r = 0; r < grid.Height; r++) {
                    for (int c = 0; c < grid.Width; c++) {
                        if (grid.Cells[r][c].Touched) {
                            touchAverage.X += c;
                            touchAverage.Y += r;
                            touchCount++;
                        }

                        // In colour-map mode, full cells are repainted with alpha 150 on every
                        // step. Row 0 and column 0 are skipped, as in RepaintFromColorMap.
                        if (cloudColorMap != null && r > 0 && c > 0 && grid.Cells[r][c].Full) {
                            Color temp = cloudColorMap[cloudColorMap.Length - r][c - 1];
                            temp.A = (byte)150;
                            Painter.PaintGridCellOnColorFieldColor(new Point(c - 1, r - 1), fluid.ColorField, temp);
                        }
                    }
                }

                if (touchCount != 0) {
                    Vector2 center = new Vector2((touchAverage.X / touchCount - 1f) * 4f + 1f, (touchAverage.Y / touchCount - 1f) * 4f + 1f);
                    Painter.PaintForceFieldToFluidPositionRadiusIntensity(fluid, center, 16f, 15f);
                }

                // Add a splash at each recent collision point
                for (i = 0; i < splashes.Count; i++) {
                    Point point = splashes[i];
                    Vector2 pointPower = splashesPower[i];
                    Painter.PaintStreamToGridCellOnVelocityFieldForce(point, fluid.VelocityField, pointPower);
                }

                if (PerformanceProfile.AllowFluidSimulation) {
                    fluid.UpdateWithElapsedRows(simulationStep, grid.Height);
                }
            }
            // The colour field is pushed to the renderer on every Update that gets this far, even
            // when no simulation step ran.
            TransferColorFieldData();
        }

        /// <summary>
        /// Unsubscribes the handlers added in Initialize and drops all lists. Update and Reset must
        /// not run afterwards, because they would read the nulled fields.
        /// </summary>
        public override void Unload() {
            if (gameplay != null) {
                gameplay.Playfield.Grid.RowFloated -= RowFloatedOnGridEventArgs;
                gameplay.GoldTetrominoChanged -= GoldenTetrominoChanged;
                gameplay.Playfield.CollisionEvent -= PlayfieldCollisionFromEventArgs;
                gameplay.VerticalOffsetChanged -= UpdatedWorldMatrix;
            }
            fluid = null;
            clouds = null;
            cloudColorMap = null;
            splashes = null;
            splashesPower = null;
            palettes = null;
            cloudPool = null;
            base.Unload();
        }
    }
}
