/*
 * Chooses the next tetromino to hand out by trying its placements on the grid and scoring them.
 * For each shape drawn from the bag, GeneratePathsForTetrominoOnGridSuccessesFails tries every
 * rotation and position the grid accepts, pathfinds to each, adjusts path costs by gold covered,
 * and sorts the paths into successes and fails that form a TetrominoSelection.
 * SelectNextTetrominoOnGridFromBagThreshold caches one selection per shape and returns the first
 * within the threshold, otherwise the cheapest, refilling the bag once before giving up.
 */
using System.Collections.Generic;
using DoP.Other;

namespace DoP.GameplayElements
{
    public class Generator
    {
        /// <summary>
        /// Counts GeneratePaths calls; ResetTriedTetrominos sets it back to 0.
        /// </summary>
        private static int triedTetrominos;

        private static void ResetTriedTetrominos()
        {
            triedTetrominos=0;
        }

        /// <summary>
        /// Returns, in order of preference: the first shape in random bag order whose cost is at
        /// most threshold; else the cheapest evaluated shape if its cost is below 100; else, after
        /// adding a new set to the bag, the first shape within threshold in the new order; else the
        /// cheapest evaluated shape with no cap; else null when nothing was evaluated.
        /// </summary>
        public static TetrominoSelection SelectNextTetrominoOnGridFromBagThreshold(Grid grid, TetrominoBag bag, int threshold)
        {
            // One slot per shape. The array persists across both bag passes, so a shape is
            // evaluated once even if it is drawn again.
            TetrominoSelection[] selections = new TetrominoSelection[(int)TetrominoShape.All];
            for (int i = 0; i < (int)TetrominoShape.All; i++)
            {
                selections[i] = null;
            }

            List<Tetromino> tetrominoes = bag.GetRandomOrder();
            TetrominoSelection chosen = TryTetrominosOnGridSelectionsThreshold(tetrominoes, grid, selections, threshold);
            if (chosen != null)
            {
                return chosen;
            }

            // 9999 is the starting bound, so a selection is picked only if its cost is below it;
            // the strict < keeps the lowest shape index on ties.
            int cost=9999;
            int tetromino_num=-1;
            for (int i = 0; i < (int)TetrominoShape.All; i++)
            {
                if (selections[i] == null)
                {
                    continue;
                }
                if (selections[i].Cost < cost)
                {
                    cost = selections[i].Cost;
                    tetromino_num = i; 
                }
            }
            // Example: a best cost of 120 fails the 100 cap here, so the bag is refilled and the
            // shapes are retried.
            if ((tetromino_num > -1) && (cost < 100))
            {
                return selections[tetromino_num];
            }

            bag.AddNewSet();
            tetrominoes = bag.GetRandomOrder();
            chosen = TryTetrominosOnGridSelectionsThreshold(tetrominoes, grid, selections, threshold);
            if (chosen != null)
            {
                return chosen;
            }

            cost = 9999;
            tetromino_num = -1;
            for (int i = 0; i < (int)TetrominoShape.All; i++)
            {
                if (selections[i] == null)  
                {
                    continue;
                }
                if (selections[i].Cost < cost)
                {
                    cost = selections[i].Cost;
                    tetromino_num = i;
                }
            }
            // This second pass has no cost cap, so any evaluated shape is returned.
            if (tetromino_num > -1)
            {
                return selections[tetromino_num];
            }
            return null;
        }

        /// <summary>
        /// Walks tetrominoes in the given order, fills selections for shapes not yet evaluated, and
        /// returns the first whose cost is within threshold, or null if none qualify. Entries it
        /// fills stay in selections for the caller's fallback.
        /// </summary>
        private static TetrominoSelection TryTetrominosOnGridSelectionsThreshold(List<Tetromino> tetrominoes, Grid grid, TetrominoSelection[] selections, int threshold)
        {
            foreach (Tetromino tetromino in tetrominoes)
            {
                if (selections[(int)tetromino.Shape] == null)
                {
                    List<TetrominoPath> successes = new List<TetrominoPath>();
                    List<TetrominoPath> fails = new List<TetrominoPath>();
                    Generator.GeneratePathsForTetrominoOnGridSuccessesFails(tetromino, grid, successes, fails);
                    TetrominoSelection selection = new TetrominoSelection(tetromino, successes, fails);
                    selections[(int)tetromino.Shape] = selection;                    
                }

                if (selections[(int)tetromino.Shape].Cost <= threshold)
                {
                    return  selections[(int)tetromino.Shape];
                }                              
            }
            return null;
        }

        /// <summary>
        /// Tries each rotation, yTop from -1 to EmptyHeight + 1 and bottom-left x from -1 to Width
        /// - 3 by setting them on the tetromino itself, which is left at the last placement tried.
        /// Only placements that ContainsTetromino accepts are pathfound, and null paths are
        /// dropped.
        /// </summary>
        public static void GeneratePathsForTetrominoOnGridSuccessesFails(Tetromino tetromino, Grid grid, List<TetrominoPath> successes, List<TetrominoPath> fails)
        {
            triedTetrominos++;

            for (int rotationNum = 0; rotationNum < tetromino.TotalRotations; rotationNum++)
            {
                tetromino.Rotation = (TetrominoRotation)rotationNum;
                for (int yTop = -1; yTop <= grid.EmptyHeight + 1; yTop++)
                {
                    tetromino.position.Y = yTop;
                    for (int xBottomLeft = -1; xBottomLeft <= grid.Width - 3; xBottomLeft++)
                    {
                        tetromino.position.X = xBottomLeft;
                        if (grid.ContainsTetromino(tetromino))
                        {
                            TetrominoPath path = Pathfinding.FindPathOnGridForTetromino(grid, tetromino);
                            if (path != null)
                            {
                                // Covering gold with all four blocks lowers the cost by 100, and
                                // covering only some raises it by 100: a path cost of 30 becomes
                                // -70 or 130, and stays 30 with no gold.
                                int goldCoveredCount = grid.GoldCountUnderTetromino(path.Start);
                                if (goldCoveredCount == 4)
                                {                                    
                                    path.Cost = path.Cost - 100;
                                }
                                else if (goldCoveredCount > 0)
                                {
                                    path.Cost = path.Cost + 100;
                                }

                                // Both lists receive the gold-adjusted cost.
                                if (path.FailedPath)
                                {
                                    fails.Add(path);
                                }
                                else
                                {
                                    successes.Add(path);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
