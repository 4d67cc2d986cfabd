using System.Collections.Generic;
using Newtonsoft.Json;
using Random = Artificial.Everywhere.Random;

namespace DoP.GameplayElements
{
	/// <summary>
	/// The poses a piece passes through, start first. A success path ends below the board; a fail
	/// path ends at the first pose that is blocked. Nodes are copies, so pooled search poses may be
	/// recycled. Reference identity means "the same path".
	/// </summary>
	public class TetrominoPath
	{
		public List<Tetromino> Nodes = new List<Tetromino>();
		public int Cost { get; set; }
		public bool FailedPath { get; set; }

		[JsonIgnore]
		public Tetromino Start {
			get { return Nodes[0]; }
		}

		public static TetrominoPath TetrominoPathStart(Tetromino start)
		{
			TetrominoPath path = new TetrominoPath();
			path.Nodes.Add(start.Copy());
			return path;
		}

		public static TetrominoPath TetrominoPathFail(Tetromino start)
		{
			TetrominoPath path = TetrominoPathStart(start);
			path.FailedPath = true;
			return path;
		}

		/// <summary>
		/// The search adds nodes from the goal back towards the start, so each one goes right after
		/// the start.
		/// </summary>
		public void AddNodeInReverseOrder(Tetromino node)
		{
			Nodes.Insert(1, node.Copy());
		}

		public Tetromino NodeAtIndex(int index)
		{
			return Nodes[index];
		}
	}

	/// <summary>
	/// One shape with every place it can be mined from (Paths) and the blocked ones (FailPaths).
	/// </summary>
	public class TetrominoSelection
	{
		public Tetromino Tetromino { get; private set; }
		public List<TetrominoPath> Paths { get; private set; }
		public List<TetrominoPath> FailPaths { get; private set; }

		/// <summary>
		/// The cheapest path's cost, or 9999 when the shape has no path, so it never wins against
		/// one that has.
		/// </summary>
		public int Cost { get; private set; }

		/// <summary>
		/// The lowest full-cell row among the paths' starts (0 with no path).
		/// </summary>
		public float LowestPiece { get; private set; }

		public TetrominoSelection(Tetromino tetromino, List<TetrominoPath> paths, List<TetrominoPath> failPaths)
		{
			Tetromino = tetromino;
			Paths = paths;
			FailPaths = failPaths;
			Cost = 9999;
			LowestPiece = paths.Count > 0 ? int.MaxValue : 0;
			foreach (TetrominoPath path in paths) {
				if (path.Cost < Cost) {
					Cost = path.Cost;
				}
				LowestPiece = System.Math.Min(LowestPiece, path.Start.Position.Y + path.Start.Grid.BottomNonEmptyRow);
			}
		}
	}

	/// <summary>
	/// The pieces still to be dealt. AddNewSet puts in one of each of the seven shapes.
	/// </summary>
	public class TetrominoBag
	{
		[JsonProperty]
		private List<Tetromino> tetrominoes = new List<Tetromino>();

		public void Empty()
		{
			tetrominoes.Clear();
		}

		public void AddNewSet()
		{
			for (int shape = 0; shape < (int)TetrominoShape.All; shape++) {
				Tetromino tetromino = new Tetromino();
				tetromino.Shape = (TetrominoShape)shape;
				tetrominoes.Add(tetromino);
			}
		}

		/// <summary>
		/// The bag's pieces in a shuffled order (a new list; the pieces are the bag's own).
		/// </summary>
		public List<Tetromino> GetRandomOrder()
		{
			List<Tetromino> order = new List<Tetromino>(tetrominoes);
			for (int i = order.Count - 1; i > 0; i--) {
				int j = Random.IntLessThan(i + 1);
				Tetromino swap = order[i];
				order[i] = order[j];
				order[j] = swap;
			}
			return order;
		}

		/// <summary>
		/// Takes one piece of the same shape out of the bag.
		/// </summary>
		public void RemoveTetromino(Tetromino tetromino)
		{
			int index = tetrominoes.FindIndex(t => t.Shape == tetromino.Shape);
			if (index >= 0) {
				tetrominoes.RemoveAt(index);
			}
		}
	}
}
