/*
 * Three quality levels numbered from 1, so Medium is 2 and High is 3.
 */
namespace DoP.Helpers
{
	public enum Performance
	{
		VeryLow = 1,
		Medium,
		High,
	}
}
