using Microsoft.Xna.Framework;

namespace Artificial.Mirage
{
	/// <summary>
	/// Lays added views out in a grid of rows by columns cells that share its Width and Height,
	/// filling each row left to right before the next one.
	/// </summary>
	public class AMGridLayout : AMView
	{
		protected int rows;
		protected int columns;
		protected int viewCount;

		public AMGridLayout(Game theGame, int theRows, int theColumns)
			: base(theGame)
		{
			rows = theRows;
			columns = theColumns;
			viewCount = 0;
		}

		/// <summary>
		/// Adds the view centred in the next free cell.
		/// </summary>
		public void AddView(AMView view)
		{
			float cellWidth = Width / columns;
			float cellHeight = Height / rows;
			int row = viewCount / columns;
			int column = viewCount % columns;
			viewCount++;

			Subviews.Add(view);
			view.X = column * cellWidth + (cellWidth - view.Width) * 0.5f + view.XOrigin;
			view.Y = row * cellHeight + (cellHeight - view.Height) * 0.5f + view.YOrigin;
		}
	}
}
