namespace DoP.Helpers
{
	using System;
	using Microsoft.Xna.Framework.Input.Touch;

	/// <summary>
	/// Screen-dependent GUI measures. Sizes are in the virtual units of TalroDor.Screen (30 wide).
	/// </summary>
	public static class GUIHelper
	{
		/// <summary>
		/// A phone: any screen smaller than Android's large layout.
		/// </summary>
		public static bool IsDeviceSmall
		{
			get { return !TalroDor.IsTablet(); }
		}

		/// <summary>
		/// Long side over short side of the game's display, e.g. 1280x720 gives 1.78, 1024x768
		/// gives 1.33.
		/// </summary>
		public static float ScreenAspectRatio
		{
			get
			{
				float w = TouchPanel.DisplayWidth, h = TouchPanel.DisplayHeight;
				return Math.Max(w, h) / Math.Min(w, h);
			}
		}

		/// <summary>
		/// Text on phones is drawn 1.2 times larger, as the credits' line spacing is (1.8 against 1.5).
		/// </summary>
		public static float FontSizeForElement(GUIFontSize element)
		{
			float size = 1.8f;
			switch (element)
			{
				case GUIFontSize.CreditsModeTitle: size = 2.5f; break;
				case GUIFontSize.CreditsModeFooter: size = 1.4f; break;
				case GUIFontSize.ModeSelectionDescription: size = 1.5f; break;
				case GUIFontSize.MoreGamesButtonTitle: size = 2.5f; break;
				case GUIFontSize.GameplayTutorialInstructions: size = 2f; break;
			}
			return IsDeviceSmall ? size * 1.2f : size;
		}

		/// <summary>
		/// The name of a GUIFontSize member, as credits.txt writes it.
		/// </summary>
		public static float FontSizeForString(string element)
		{
			return FontSizeForElement((GUIFontSize)Enum.Parse(typeof(GUIFontSize), element));
		}
	}
}
