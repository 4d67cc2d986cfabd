/*
 * Orders views by ascending DrawOrder; a null on either side compares as less, and equal orders
 * give 0.
 */
using System.Collections.Generic;

namespace Artificial.Mirage
{
	internal class AMViewDrawOrderSort : IComparer<AMView>
	{
		#region IComparer implementation
		public int Compare (AMView a, AMView b)
		{
			if (a == null || b == null)
			{
				return -1;
			}
			
			if (a.DrawOrder < b.DrawOrder)
			{
				return -1;
			}
			else if(a.DrawOrder > b.DrawOrder)
			{
				return 1;
			}
			return 0;
		}
		#endregion		
	}
}
