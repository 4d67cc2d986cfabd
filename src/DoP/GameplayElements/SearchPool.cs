/*
 * Static pool of SearchNode objects: SearchNode() reuses the most recently freed node with its
 * fields reset, or allocates one, and Reset returns every handed-out node to the free list, so
 * none may be kept past Reset.
 */
using System.Collections.Generic;

namespace DoP.GameplayElements
{
	class SearchPool
	{
		private static List<SearchNode> used = new List<SearchNode>(256);
		private static List<SearchNode> free = new List<SearchNode>(256);

		public static SearchNode SearchNode()
		{
			SearchNode node = null;
			int count = free.Count;
			if (count > 0) {
				int index = count - 1;
				node = free [index];
				free.RemoveAt(index);

				node.Point = null;
				node.Parent = null;
				node.HeuristicCost = node.RealCost = node.TotalCost = 0;
			} else {
				node = new SearchNode();
			}

			used.Add(node);
			return node;
		}

		public static void Reset()
		{
			foreach (SearchNode node in used) {
				node.Point = null;
				node.Parent = null;
				free.Add(node);
			}
			used.Clear();
		}
	}
}
