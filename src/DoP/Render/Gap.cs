namespace DoP.Render
{
	/// <summary>
	/// One row of the sky grid, or the flash of one cleared line, as GapRenderer animates it.
	/// </summary>
	public class Gap
	{
		public int Y;
		public float Power;
		public float RowPower;
		public float Time;
		public float Size;
		public int SpectrumOffset;

		public Gap(int y)
		{
			Y = y;
		}
	}
}
