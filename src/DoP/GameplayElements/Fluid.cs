/*
 * Simulates a 2D fluid on sample fields laid over a grid of cells. Each interior grid cell covers
 * a gridCell by gridCell block of samples, and only cells marked Full hold fluid.
 * UpdateWithElapsedRows runs one step in a fixed order: it zeroes velocity in empty cells, advects
 * color and then velocity by tracing back along the velocity, diffuses velocity with Jacobi
 * sweeps, solves for pressure from the velocity divergence, and subtracts the pressure gradient
 * from velocity. After each sweep a boundary pass rewrites the outer ring of samples and the
 * samples beside walls of empty cells, so the next sweep reads consistent neighbours. The scratch
 * fields alternate with the public fields as read and write buffers.
 */
using System;
using DoP.Other;
using Microsoft.Xna.Framework;

namespace DoP.GameplayElements
{
    /// <summary>
    /// Holds the velocity, pressure and color fields supplied by the caller, plus a divergence
    /// field and scratch copies it creates itself.
    /// </summary>
    public class Fluid
    {
        Grid grid;
        Field<Vector2> velocityField;
        Field<float> pressureField;
        Field<Vector3> colorField;
        Field<float> divergenceField;
        
        /// <summary>
        /// Scratch buffers sized like the velocity field: temp for pressure sweeps, tempV2 for
        /// velocity advection and diffusion, tempV3 for color advection.
        /// </summary>
        Field<float> temp;
        Field<Vector2> tempV2;
        Field<Vector3> tempV3;

        int gridWidth;
        int gridHeight;
        /// <summary>
        /// Samples per grid cell along one axis, (gridWidth - 2) / cellsX. For example, a
        /// 42-sample-wide field over 10 interior cells gives 4, so sample column i = x * 4 + u for
        /// u in 1..4 belongs to cell x, and columns 0 and 41 form the outer ring.
        /// </summary>
        int gridCell;
        /// <summary>
        /// Interior cell counts; the Grid has one border cell on each side, so interior cell (x, y)
        /// here is grid.Cells[y + 1][x + 1].
        /// </summary>
        int cellsX;
        int cellsY;

        /// <summary>
        /// Enters the diffusion weight as 1 / (viscosity * elapsed), so a larger value gives
        /// neighbours more weight against the current velocity.
        /// </summary>
        float viscosity;

        public Grid Grid
        {
            get
            {
                return grid;
            }
        }

        /// <summary>
        /// Setters swap in a new field reference that the next update reads and writes in place;
        /// the scratch fields keep the size taken from the constructor's velocity field.
        /// </summary>
        public Field<Vector2> VelocityField
        {
            get
            {
                return velocityField;
            }
            set
            {
                velocityField = value;
            }
        }

        public Field<float> PressureField
        {
            get
            {
                return pressureField;
            }
            set
            {
                pressureField = value;
            }
        }

        public Field<Vector3> ColorField
        {
            get
            {
                return colorField;
            }
            set
            {
                colorField = value;
            }
        }

        /// <summary>
        /// Holds the divergence from the last update, written only at Full-cell samples in the
        /// processed rows; other samples keep earlier values.
        /// </summary>
        public Field<float> DivergenceField
        {
            get
            {
                return divergenceField;
            }
        }

        /// <summary>
        /// Bilinear sample at a fractional sample position, clamped into the field first so traces
        /// that leave the field read the edge. Example: (2.25, 3.5) blends Values[3][2] and
        /// Values[3][3] by 0.25, does the same for row 4, then blends the two rows by 0.5. On an
        /// integer coordinate, floor and ceiling match and the weight is 0.
        /// </summary>
        static Vector2 SampleVector2(Field<Vector2> field, Vector2 position)
        {
            float x = MathUtils.ClampF(position.X, 0.0f, field.Width - 1);
            float y = MathUtils.ClampF(position.Y, 0.0f, field.Height - 1);

            int x0 = (int)Math.Floor(x);
            int x1 = (int)Math.Ceiling(x);

            int y0 = (int)Math.Floor(y);
            int y1 = (int)Math.Ceiling(y);

            Vector2 lower = Vector2.Lerp(field.Values[y0][x0], field.Values[y0][x1], x - x0);
            Vector2 upper = Vector2.Lerp(field.Values[y1][x0], field.Values[y1][x1], x - x0);
            return Vector2.Lerp(lower, upper, y - y0);
        }

        /// <summary>
        /// Same bilinear sampling as SampleVector2, for three-component values such as color.
        /// </summary>
        static Vector3 SampleVector3(Field<Vector3> field, Vector2 position)
        {
            float x = MathHelper.Clamp(position.X, 0.0f, field.Width - 1);
            float y = MathHelper.Clamp(position.Y, 0.0f, field.Height - 1);

            int x0 = (int)Math.Floor(x);
            int x1 = (int)Math.Ceiling(x);

            int y0 = (int)Math.Floor(y);
            int y1 = (int)Math.Ceiling(y);

            Vector3 lower = Vector3.Lerp(field.Values[y0][x0], field.Values[y0][x1], x - x0);
            Vector3 upper = Vector3.Lerp(field.Values[y1][x0], field.Values[y1][x1], x - x0);
            return Vector3.Lerp(lower, upper, y - y0);
        }

        /// <summary>
        /// Takes field sizes from the velocity field and cell counts from the grid; pressure and
        /// color are indexed with the same sample coordinates as velocity, so they need its size.
        /// </summary>
        public Fluid(Grid theGrid, Field<Vector2> theVelocityField, Field<float> thePressureField, Field<Vector3> theColorField, float theViscosity)
        {
            grid = theGrid;

            cellsX = grid.Width - 2;
            cellsY = grid.Height - 2;

            velocityField = theVelocityField;
            pressureField = thePressureField;
            colorField = theColorField;

            gridWidth = velocityField.Width;
            gridHeight = velocityField.Height;

            gridCell = (gridWidth - 2) / cellsX;

            temp = new Field<float>(gridHeight, gridWidth);
            tempV2 = new Field<Vector2>(gridHeight, gridWidth);
            tempV3 = new Field<Vector3>(gridHeight, gridWidth);
            divergenceField = new Field<float>(gridHeight, gridWidth);

            viscosity = theViscosity;
        }

        /// <summary>
        /// Advances the fluid by elapsed time. rows limits diffusion, divergence, pressure,
        /// gradient and the wall part of the boundary passes to grid rows y &lt; rows. Zeroing and
        /// advection cover all cellsY rows, and the outer ring is always rewritten in full.
        /// </summary>
        public void UpdateWithElapsedRows(float elapsed, int rows)
        {
            // Returning on zero elapsed avoids dividing by zero in the diffusion weight below.
            if (elapsed == 0)
            {
                return;
            }

            // Clamping keeps the row-limited loops inside the grid.
            rows = Math.Min(rows, cellsY);

            // Zeroing comes first, so the boundary pass that follows only rewrites wall samples,
            // and the rest of each empty cell reads as zero during advection.
            ZeroEmptyCellsOnVector2Field(cellsX, cellsY, grid, gridCell, velocityField);
            boundaryOnVector2Field(gridWidth, gridHeight, cellsX, rows, grid, gridCell, velocityField, -1);
            // Color is advected before velocity, so it moves with the velocity from before
            // self-advection. Results go to tempV3 because sampling must read input that is not
            // being overwritten.
            advectVector3Field(cellsX, cellsY, gridCell, grid, colorField, tempV3, velocityField, elapsed);
            Field.SwapAnd(colorField, tempV3);
            // Velocity advects itself; writing to tempV2 keeps the samples being traced back
            // through unchanged during the pass.
            advectVector2Field(cellsX, cellsY, gridCell, grid, velocityField, tempV2, velocityField, elapsed);
            Field.SwapAnd(velocityField, tempV2);

            // Implicit diffusion weights. With viscosity 0.5 and elapsed 0.02, alpha is 100 and
            // reciprocalBeta is 1/104, so each sweep gives the current value weight 100/104 and
            // each of the four neighbours 1/104.
            float alpha = 1.0f / (viscosity * elapsed);
            float reciprocalBeta = 1.0f / (alpha + 4.0f);

            // Each iteration runs two sweeps, velocity into tempV2 and back, so after four sweeps
            // the result ends in velocityField. A boundary pass follows every sweep so the next
            // one reads updated wall samples.
            for (int i = 0; i < 2; i++)
            {
                jacobiOnVector2Field(cellsX, rows, gridCell, grid, velocityField, tempV2, velocityField, alpha, reciprocalBeta);
                boundaryOnVector2Field(gridWidth, gridHeight, cellsX, rows, grid, gridCell, tempV2, -1);
                jacobiOnVector2Field(cellsX, rows, gridCell, grid, tempV2, velocityField, tempV2, alpha, reciprocalBeta);
                boundaryOnVector2Field(gridWidth, gridHeight, cellsX, rows, grid, gridCell, velocityField, -1);
            }

            // Pressure restarts from zero each step rather than from the last solution; this
            // clears the whole field, including the ring and empty cells.
            for (int u = 0; u < gridWidth; u++)
            {
                for (int v = 0; v < gridHeight; v++)
                {
                    pressureField.Values[v][u] = 0;
                }
            }

            // Divergence, computed for the processed rows only, is the right-hand side of the
            // pressure solve.
            divergenceOn(cellsX, rows, gridCell, grid, velocityField, divergenceField);

            // alpha -1 and reciprocalBeta 0.25 turn the Jacobi formula into p = (sum of four
            // neighbours - divergence) / 4, one step of a Poisson solve.
            alpha = -1.0f;
            reciprocalBeta = 0.25f;

            // Five iterations of two sweeps each give ten sweeps, ending in pressureField. Scale 1
            // copies pressure across walls, so its gradient there is zero.
            for (int i = 0; i < 5; i++)
            {
                jacobiOnFloatField(cellsX, rows, gridCell, grid, pressureField, temp, divergenceField, alpha, reciprocalBeta);
                boundaryOnFloatField(gridWidth, gridHeight, cellsX, rows, grid, gridCell, temp, 1);
                jacobiOnFloatField(cellsX, rows, gridCell, grid, temp, pressureField, divergenceField, alpha, reciprocalBeta);
                boundaryOnFloatField(gridWidth, gridHeight, cellsX, rows, grid, gridCell, pressureField, 1);
            }

            // Subtracting the pressure gradient removes the divergent part of velocity. Velocity,
            // pressure and color then get a final boundary pass so callers read consistent edges.
            gradientOn(cellsX, rows, gridCell, grid, velocityField, pressureField);
            boundaryOnVector2Field(gridWidth, gridHeight, cellsX, rows, grid, gridCell, velocityField, -1);
            boundaryOnFloatField(gridWidth, gridHeight, cellsX, rows, grid, gridCell, pressureField, 1);
            boundaryOnVector3Field(gridWidth, gridHeight, cellsX, rows, grid, gridCell, colorField, 1);
        }

        /// <summary>
        /// Semi-Lagrangian advection over every interior sample, Full or not: each sample takes the
        /// input value found at its position minus velocity times timestep. Example: sample (5, 7)
        /// with velocity (10, -20) and timestep 0.1 reads input at (4, 9). Input and output must be
        /// different fields.
        /// </summary>
        static void advectVector3Field(int cellsX, int cellsY, int gridCell, Grid grid, Field<Vector3> input, Field<Vector3> output, Field<Vector2> velocity, float timestep)
        {
			try
			{
	            for (int x = 0; x < cellsX; x++)
	            {
	                for (int y = 0; y < cellsY; y++)
	                {
	                    for (int u = 1; u <= gridCell; u++)
	                    {
	                        for (int v = 1; v <= gridCell; v++)
	                        {
	                            int i = x * gridCell + u;
	                            int j = y * gridCell + v;
	                            Vector2 v00 = new Vector2(i, j);
	
	                            Vector2 sub;
	                            Vector2.Multiply(ref velocity.Values[j][i], timestep, out sub);
	                            Vector2.Subtract(ref v00, ref sub, out v00);
	
	                            output.Values[j][i] = SampleVector3(input, v00);
	                        }
	                    }
	                }
	            }
			}
			catch(Exception e)
			{
				// The exception is logged and not rethrown, so the update carries on with output
				// written only up to the failing sample.
				Com.Crashlytics.Android.Crashlytics.LogException(new Java.Lang.Exception(e.ToString()));
			}
        }

        /// <summary>
        /// Same back-tracing as advectVector3Field for vector values. velocity may be the same
        /// field as input, as it is in the update, since only output is written.
        /// </summary>
        static void advectVector2Field(int cellsX, int cellsY, int gridCell, Grid grid, Field<Vector2> input, Field<Vector2> output, Field<Vector2> velocity, float timestep)
        {
			try
			{
	            for (int x = 0; x < cellsX; x++)
	            {
	
	                for (int y = 0; y < cellsY; y++)
	                {
	
	                    for (int u = 1; u <= gridCell; u++)
	                    {
	
	                        for (int v = 1; v <= gridCell; v++)
	                        {
	                            int i = x * gridCell + u;
	                            int j = y * gridCell + v;
	                            Vector2 v00 = new Vector2(i, j);
	
	                            Vector2 sub;
	                            Vector2.Multiply(ref velocity.Values[j][i], timestep, out sub);
	                            Vector2.Subtract(ref v00, ref sub, out v00);
	
	                            output.Values[j][i] = SampleVector2(input, v00);
	                        }
	
	                    }
	
	                }
	
	            }
			}
			catch(Exception e)
			{
				// Logged and not rethrown, as in advectVector3Field.
				Com.Crashlytics.Android.Crashlytics.LogException(new Java.Lang.Exception(e.ToString()));
			}
        }

        /// <summary>
        /// One Jacobi sweep over Full cells: output = (four input neighbours + alpha * solution) *
        /// reciprocalBeta. Samples of empty cells are not written, so output keeps its earlier
        /// values there. u starting at 1, and cellsX * gridCell ≤ gridWidth - 2, keep i - 1 and i +
        /// 1 inside the field.
        /// </summary>
        static void jacobiOnVector2Field(int cellsX, int cellsY, int gridCell, Grid grid, Field<Vector2> input, Field<Vector2> output, Field<Vector2> solution, float alpha, float reciprocalBeta)
        {
            for (int x = 0; x < cellsX; x++)
            {

                for (int y = 0; y < cellsY; y++)
                {
                    // The +1 offsets skip the grid's border cells.
                    if (grid.Cells[y + 1][x + 1].Full)
                    {
                        for (int u = 1; u <= gridCell; u++)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + v;
                                Vector2 o00;

                                Vector2.Multiply(ref solution.Values[j][i], alpha, out o00);
                                Vector2.Add(ref o00, ref input.Values[j][i - 1], out o00);
                                Vector2.Add(ref o00, ref input.Values[j][i + 1], out o00);
                                Vector2.Add(ref o00, ref input.Values[j - 1][i], out o00);
                                Vector2.Add(ref o00, ref input.Values[j + 1][i], out o00);
                                Vector2.Multiply(ref o00, reciprocalBeta, out o00);

                                output.Values[j][i] = o00;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scalar form of jacobiOnVector2Field, with the same formula and the same skipping of
        /// empty cells.
        /// </summary>
        static void jacobiOnFloatField(int cellsX, int cellsY, int gridCell, Grid grid, Field<float> input, Field<float> output, Field<float> solution, float alpha, float reciprocalBeta)
        {
            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (grid.Cells[y + 1][x + 1].Full)
                    {
                        for (int u = 1; u <= gridCell; u++)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + v;
                                output.Values[j][i] = (input.Values[j][i - 1] + input.Values[j][i + 1] + input.Values[j - 1][i] + input.Values[j + 1][i] + alpha * solution.Values[j][i]) * reciprocalBeta;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Central-difference divergence at Full-cell samples: half of (right X - left X + next-row
        /// Y - previous-row Y), with sample spacing taken as 1. Example: X values 3 and 1 on either
        /// side and Y values 2 and 2 give 0.5 * (2 + 0) = 1.
        /// </summary>
        static void divergenceOn(int cellsX, int cellsY, int gridCell, Grid grid, Field<Vector2> input, Field<float> output)
        {
            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (grid.Cells[y + 1][x + 1].Full)
                    {
                        for (int u = 1; u <= gridCell; u++)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + v;
                                output.Values[j][i] = 0.5f * (input.Values[j][i + 1].X - input.Values[j][i - 1].X + (input.Values[j + 1][i].Y - input.Values[j - 1][i].Y));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subtracts half the central pressure difference from each velocity component at Full-cell
        /// samples, in place. Example: pressure 4 on the right and 2 on the left lowers X by 1.
        /// </summary>
        static void gradientOn(int cellsX, int cellsY, int gridCell, Grid grid, Field<Vector2> input, Field<float> pressure)
        {
            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (grid.Cells[y + 1][x + 1].Full)
                    {
                        for (int u = 1; u <= gridCell; u++)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + v;
                                input.Values[j][i].X -= 0.5f * (pressure.Values[j][i + 1] - pressure.Values[j][i - 1]);
                                input.Values[j][i].Y -= 0.5f * (pressure.Values[j + 1][i] - pressure.Values[j - 1][i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the outer ring from the adjacent inner row or column times scale, leaving the four
        /// corner samples unchanged, then does the same at walls between empty interior cells and
        /// Full neighbours.
        /// </summary>
        static void boundaryOnFloatField(int gridWidth, int gridHeight, int cellsX, int cellsY, Grid grid, int gridCell, Field<float> input, float scale)
        {
            for (int i = 1; i < gridWidth - 1; i++)
            {
                input.Values[0][i] = input.Values[1][i] * scale;
                input.Values[gridHeight - 1][i] = input.Values[gridHeight - 2][i] * scale;
            }

            for (int j = 1; j < gridHeight - 1; j++)
            {
                input.Values[j][0] = input.Values[j][1] * scale;
                input.Values[j][gridWidth - 1] = input.Values[j][gridWidth - 2] * scale;
            }

            // For each empty cell, the edge samples of each Full neighbour are copied, scaled,
            // into the two sample rows or columns of the empty cell next to it. The x > 0 and x <
            // cellsX - 1 style checks skip border grid cells, whose edges the ring loops already
            // handle.
            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (!(grid.Cells[y + 1][x + 1].Full))
                    {
                        // Left-hand neighbour is Full: i is the empty cell's first column and i -
                        // 1 the neighbour's last, so columns i and i + 1 get the scaled neighbour
                        // value.
                        if (x > 0 && grid.Cells[y + 1][x].Full)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + 1;
                                int j = y * gridCell + v;
                                input.Values[j][i] = input.Values[j][i - 1] * scale;
                                input.Values[j][i + 1] = input.Values[j][i - 1] * scale;
                            }
                        }
                        // Right-hand neighbour is Full: i is the empty cell's last column and i +
                        // 1 the neighbour's first, so columns i and i - 1 are written.
                        if (x < cellsX - 1 && grid.Cells[y + 1][x + 2].Full)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = (x + 1) * gridCell;
                                int j = y * gridCell + v;
                                input.Values[j][i] = input.Values[j][i + 1] * scale;
                                input.Values[j][i - 1] = input.Values[j][i + 1] * scale;
                            }
                        }
                        // Neighbour at row y - 1 is Full. Rows are handled after columns, so at
                        // the empty cell's corner samples a row write overwrites an earlier column
                        // write.
                        if (y > 0 && grid.Cells[y][x + 1].Full)
                        {
                            for (int u = 1; u <= gridCell; u++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + 1;
                                input.Values[j][i] = input.Values[j - 1][i] * scale;
                                input.Values[j + 1][i] = input.Values[j - 1][i] * scale;
                            }
                        }
                        if (y < cellsY - 1 && grid.Cells[y + 2][x + 1].Full)
                        {
                            for (int u = 1; u <= gridCell; u++)
                            {
                                int i = x * gridCell + u;
                                int j = (y + 1) * gridCell;
                                input.Values[j][i] = input.Values[j + 1][i] * scale;
                                input.Values[j - 1][i] = input.Values[j + 1][i] * scale;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vector form of boundaryOnFloatField; unlike the float and color versions, it also zeroes
        /// the four corner samples.
        /// </summary>
        static void boundaryOnVector2Field(int gridWidth, int gridHeight, int cellsX, int cellsY, Grid grid, int gridCell, Field<Vector2> input, float scale)
        {
            for (int i = 1; i < gridWidth - 1; i++)
            {
                Vector2.Multiply(ref input.Values[1][i], scale, out input.Values[0][i]);
                Vector2.Multiply(ref input.Values[gridHeight - 2][i], scale, out input.Values[gridHeight - 1][i]);
            }

            for (int j = 1; j < gridHeight - 1; j++)
            {
                Vector2.Multiply(ref input.Values[j][1], scale, out input.Values[j][0]);
                Vector2.Multiply(ref input.Values[j][gridWidth - 2], scale, out input.Values[j][gridWidth - 1]);
            }

            // The ring loops run from 1 to size - 2, so the corners are not covered by them.
            input.Values[0][0].X = 0;
            input.Values[0][0].Y = 0;
            input.Values[gridHeight - 1][0].X = 0;
            input.Values[gridHeight - 1][0].Y = 0;
            input.Values[0][gridWidth - 1].X = 0;
            input.Values[0][gridWidth - 1].Y = 0;
            input.Values[gridHeight - 1][gridWidth - 1].X = 0;
            input.Values[gridHeight - 1][gridWidth - 1].Y = 0;

            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (!(grid.Cells[y + 1][x + 1].Full))
                    {
                        if (x > 0 && grid.Cells[y + 1][x].Full)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + 1;
                                int j = y * gridCell + v;
                                Vector2.Multiply(ref input.Values[j][i - 1], scale, out input.Values[j][i]);
                                Vector2.Multiply(ref input.Values[j][i - 1], scale, out input.Values[j][i + 1]);
                            }
                        }
                        if (x < cellsX - 1 && grid.Cells[y + 1][x + 2].Full)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = (x + 1) * gridCell;
                                int j = y * gridCell + v;
                                Vector2.Multiply(ref input.Values[j][i + 1], scale, out input.Values[j][i]);
                                Vector2.Multiply(ref input.Values[j][i + 1], scale, out input.Values[j][i - 1]);
                            }
                        }
                        if (y > 0 && grid.Cells[y][x + 1].Full)
                        {
                            for (int u = 1; u <= gridCell; u++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + 1;
                                Vector2.Multiply(ref input.Values[j - 1][i], scale, out input.Values[j][i]);
                                Vector2.Multiply(ref input.Values[j - 1][i], scale, out input.Values[j + 1][i]);
                            }
                        }
                        if (y < cellsY - 1 && grid.Cells[y + 2][x + 1].Full)
                        {
                            for (int u = 1; u <= gridCell; u++)
                            {
                                int i = x * gridCell + u;
                                int j = (y + 1) * gridCell;
                                Vector2.Multiply(ref input.Values[j + 1][i], scale, out input.Values[j][i]);
                                Vector2.Multiply(ref input.Values[j + 1][i], scale, out input.Values[j - 1][i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Color form of boundaryOnFloatField with the corners left unchanged; the update calls it
        /// with scale 1, so color is copied across walls.
        /// </summary>
        static void boundaryOnVector3Field(int gridWidth, int gridHeight, int cellsX, int cellsY, Grid grid, int gridCell, Field<Vector3> input, float scale)
        {
            for (int i = 1; i < gridWidth - 1; i++)
            {
                Vector3.Multiply(ref input.Values[1][i], scale, out input.Values[0][i]);
                Vector3.Multiply(ref input.Values[gridHeight - 2][i], scale, out input.Values[gridHeight - 1][i]);
            }

            for (int j = 1; j < gridHeight - 1; j++)
            {
                Vector3.Multiply(ref input.Values[j][1], scale, out input.Values[j][0]);
                Vector3.Multiply(ref input.Values[j][gridWidth - 2], scale, out input.Values[j][gridWidth - 1]);
            }

            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (!grid.Cells[y + 1][x + 1].Full)
                    {
                        if (x > 0 && grid.Cells[y + 1][x].Full)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + 1;
                                int j = y * gridCell + v;
                                Vector3.Multiply(ref input.Values[j][i - 1], scale, out input.Values[j][i]);
                                Vector3.Multiply(ref input.Values[j][i - 1], scale, out input.Values[j][i + 1]);
                            }
                        }
                        if (x < cellsX - 1 && grid.Cells[y + 1][x + 2].Full)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = (x + 1) * gridCell;
                                int j = y * gridCell + v;
                                Vector3.Multiply(ref input.Values[j][i + 1], scale, out input.Values[j][i]);
                                Vector3.Multiply(ref input.Values[j][i + 1], scale, out input.Values[j][i - 1]);
                            }
                        }
                        if (y > 0 && grid.Cells[y][x + 1].Full)
                        {
                            for (int u = 1; u <= gridCell; u++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + 1;
                                Vector3.Multiply(ref input.Values[j - 1][i], scale, out input.Values[j][i]);
                                Vector3.Multiply(ref input.Values[j - 1][i], scale, out input.Values[j + 1][i]);
                            }
                        }
                        if (y < cellsY - 1 && grid.Cells[y + 2][x + 1].Full)
                        {
                            for (int u = 1; u <= gridCell; u++)
                            {
                                int i = x * gridCell + u;
                                int j = (y + 1) * gridCell;
                                Vector3.Multiply(ref input.Values[j + 1][i], scale, out input.Values[j][i]);
                                Vector3.Multiply(ref input.Values[j + 1][i], scale, out input.Values[j - 1][i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets every sample of each non-Full interior cell to zero, across all cellsY rows
        /// regardless of any row limit.
        /// </summary>
        static void ZeroEmptyCellsOnVector2Field(int cellsX, int cellsY, Grid grid, int gridCell, Field<Vector2> input)
        {
            for (int x = 0; x < cellsX; x++)
            {
                for (int y = 0; y < cellsY; y++)
                {
                    if (!(grid.Cells[y + 1][x + 1].Full))
                    {
                        for (int u = 1; u <= gridCell; u++)
                        {
                            for (int v = 1; v <= gridCell; v++)
                            {
                                int i = x * gridCell + u;
                                int j = y * gridCell + v;
                                input.Values[j][i].X = 0;
                                input.Values[j][i].Y = 0;
                            }
                        }
                    }
                }
            }
        }
    }
}
