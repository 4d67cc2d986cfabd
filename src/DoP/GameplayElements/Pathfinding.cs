using System.Collections.Generic;
using System.Linq;

namespace DoP.GameplayElements
{
	static class Pathfinding
	{
		static List<SearchNode> fringe = new List<SearchNode>();

		static Dictionary<Tetromino, int> expandedPoints = new Dictionary<Tetromino, int>();
		static int expandedPointsCount = 0;

		static List<Tetromino> successors = new List<Tetromino>();

		static void ResetExpandedPointsCount()
		{
			expandedPointsCount = 0;
		}

		static void CleanUp(Tetromino tetromino, Grid grid, SearchNode bestFailNode)
		{
			ResetExpandedPointsCount();
			grid.FillTetromino(tetromino);
#if DEBUG
			if (bestFailNode != null)
			{
				Log.LogMessage("The best failing node was found with heuristic cost: {0}", bestFailNode.HeuristicCost);
			}
#endif
			fringe.Clear();
			expandedPoints.Clear();
			SearchPool.Reset();
			TetrominoPool.Reset();
			successors.Clear();
		}

		public static TetrominoPath FindPathOnGridForTetromino(Grid grid, Tetromino tetromino)
		{
			grid.ClearTetromino(tetromino);

			var searchNode = SearchPool.SearchNode();
			searchNode.Point = tetromino;

			fringe.Add(searchNode);

			SearchNode bestFailNode = null;

			while (true)
			{
				if (fringe.Count() == 0)
				{
					if (bestFailNode != null)
					{
						var bestFailPath = TetrominoPath.TetrominoPathFail(tetromino);
						bestFailPath.Cost = bestFailNode.HeuristicCost;

						while (true)
						{
							if (bestFailNode.Parent == null)
							{
								CleanUp(tetromino, grid, bestFailNode);

								return bestFailPath;
							}

							bestFailPath.AddNodeInReverseOrder(bestFailNode.Point);

							bestFailNode = bestFailNode.Parent;
						}
					}
					else
					{
						CleanUp(tetromino, grid, bestFailNode);

						return null;
					}
				}

				fringe.Sort();

				var node = fringe[fringe.Count - 1];
				fringe.RemoveAt(fringe.Count - 1);

				if (GoalReached(node.Point))
				{
					var goalPath = TetrominoPath.TetrominoPathStart(tetromino);
					goalPath.Cost = node.RealCost;

					while (true)
					{
						if (node.Parent == null)
						{
							CleanUp(tetromino, grid, bestFailNode);

							return goalPath;
						}

						goalPath.AddNodeInReverseOrder(node.Point);

						node = node.Parent;
					}
				}

				fringe.AddRange(Expand(node, grid, ref bestFailNode));
			}
		}

		static List<SearchNode> Expand(SearchNode node, Grid grid, ref SearchNode bestFailNodeReference)
		{
			var newList = new List<SearchNode>();

			foreach (var tetromino in Successors(node.Point, grid))
			{
				var cost = node.RealCost + CostForAction(tetromino);

				var hasExpandedPoint = expandedPoints.ContainsKey(tetromino);
				var previousCost = hasExpandedPoint ? expandedPoints[tetromino] : 0;

				if (!hasExpandedPoint || cost < previousCost)
				{
					expandedPoints[tetromino] = cost;

					var nextNode = SearchPool.SearchNode();
					nextNode.Point = tetromino;
					nextNode.Parent = node;

					nextNode.RealCost = cost;
					nextNode.HeuristicCost = HeuristicFunction(tetromino);
					nextNode.TotalCost = nextNode.RealCost + nextNode.HeuristicCost * 10;

					if (grid.CellsUnderTetrominoHaveValue(tetromino, false))
					{
						newList.Add(nextNode);
					}
					else
					{
						var bestFailNode = bestFailNodeReference;
						if (bestFailNode == null || nextNode.HeuristicCost < bestFailNode.HeuristicCost)
						{
							bestFailNodeReference = nextNode;
						}
					}
				}
			}

			expandedPointsCount += newList.Count;

			return newList;
		}

		static int HeuristicFunction(Tetromino tetromino)
		{
			return tetromino.Position.Y + 2; //Walk down
		}

		static bool GoalReached(Tetromino tetromino)
		{
			return tetromino.Position.Y < -1;
		}

		static List<Tetromino> Successors(Tetromino tetromino, Grid grid)
		{
			successors.Clear();

			var down = TetrominoPool.Successor(tetromino, TetrominoAction.MoveDown);
			successors.Add(down);
			var left = TetrominoPool.Successor(tetromino, TetrominoAction.MoveLeft);
			successors.Add(left);
			var right = TetrominoPool.Successor(tetromino, TetrominoAction.MoveRight);
			successors.Add(right);
			if (tetromino.TotalRotations > 1)
			{
				var rotateCw = TetrominoPool.Successor(tetromino, TetrominoAction.RotateClockwise);
				successors.Add(rotateCw);
				var rotateCcw = TetrominoPool.Successor(tetromino, TetrominoAction.RotateCounterClockwise);
				successors.Add(rotateCcw);
				if (tetromino.HasSpecialRotationClockwise)
				{
					var rotateSpecialCw = TetrominoPool.SuccessorsSpecial(tetromino, TetrominoAction.RotateClockwiseSpecial);
					foreach (var specialSuccessor in rotateSpecialCw)
					{
						if (grid.CellsUnderTetrominoHaveValue(specialSuccessor, false))
						{
							successors.Add(specialSuccessor);
						}
					}
				}
				if (tetromino.HasSpecialRotationCounterClockwise)
				{
					var rotateSpecialCcw = TetrominoPool.SuccessorsSpecial(tetromino, TetrominoAction.RotateCounterClockwiseSpecial);
					foreach (var specialSuccessor in rotateSpecialCcw)
					{
						if (grid.CellsUnderTetrominoHaveValue(specialSuccessor, false))
						{
							successors.Add(specialSuccessor);
						}
					}
				}
			}

			return successors;
		}

		static int CostForAction(Tetromino tetromino)
		{
			if (tetromino.Action == TetrominoAction.RotateClockwiseSpecial ||
				tetromino.Action == TetrominoAction.RotateCounterClockwiseSpecial)
			{
				return 5;
			}
			if (tetromino.Action == TetrominoAction.RotateClockwise ||
				tetromino.Action == TetrominoAction.RotateCounterClockwise)
			{
				return 2;
			}

			return 1;
		}
	}
}
