/*
 * A search state: a tetromino, the node it was reached from, and its costs. CompareTo reverses
 * TotalCost order, so an ascending sort leaves the cheapest node last.
 */
using System;

namespace DoP.GameplayElements
{
	public class SearchNode : IComparable<SearchNode>
	{
		public Tetromino Point;
		public SearchNode Parent;
		public int RealCost;
		public int HeuristicCost;
		public int TotalCost;

		public static SearchNode Node()
		{
			return new SearchNode();
		}

		public int CompareTo(SearchNode other)
		{
			if (other.TotalCost < TotalCost)
			{
				return -1;
			}
			else if (other.TotalCost > TotalCost)
			{
				return 1;
			}
			return 0;
		}
	}
}
