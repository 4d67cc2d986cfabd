/*
 * Layout and animation enumerations; each Count member sits after the real values, so it equals
 * how many come before it.
 */
namespace Artificial
{
	public enum Direction
	{
		Horizontal = 0,
		Vertical,
		Count,
	}

	public enum HorizontalAlign
	{
		Custom = 0,
		Left,
		Center,
		Right,
	}

	public enum ScrollDirection
	{
		Horizontal = 0,
		Vertical,
		Count,
	}

	public enum TransitionCurve
	{
		Linear = 0,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		Count,
	}

	public enum VerticalAlign
	{
		Custom = 0,
		Top,
		Middle,
		Bottom,
	}
}
