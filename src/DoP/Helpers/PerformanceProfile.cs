using System;

namespace DoP.Helpers
{
	/// <summary>
	/// The graphics quality in use and the rendering switches that follow from it. States listen
	/// to PerformanceChanged and rebuild what depends on the switches.
	/// </summary>
	public static class PerformanceProfile
	{
		public enum TEXTURE_RESOLUTION
		{
			RESOLUTION_LDPI,
			RESOLUTION_MDPI,
			RESOLUTION_HDPI,
		}

		/// <summary>
		/// The level from which a screenshot is worth attaching.
		/// </summary>
		public static Performance hq = Performance.High;

		public static event EventHandler PerformanceChanged;

		public static Performance CurrentPerformance { get; private set; }

		public static bool AllowFluidSimulation;
		public static bool AnimateBoundaries;
		public static bool RenderDetailedBoundaries;
		public static bool RenderDetailedGrid;
		public static bool RenderGaps;
		public static bool RenderCubicles;
		public static bool RenderSkyAnimations;
		public static bool RenderDetailedStars;
		public static bool AnimateDetailedHeatHaze;
		/// <summary>
		/// Cloud layers drawn over the sky, 0 to 2.
		/// </summary>
		public static int SkyLayers;

		static TEXTURE_RESOLUTION? textureResolution;

		/// <summary>
		/// Tablets get the double size (HDPI) art, phones the plain one. Asked once.
		/// </summary>
		public static TEXTURE_RESOLUTION TextureResolution
		{
			get
			{
				if (textureResolution == null)
					textureResolution = TalroDor.IsTablet() ? TEXTURE_RESOLUTION.RESOLUTION_HDPI : TEXTURE_RESOLUTION.RESOLUTION_MDPI;
				return textureResolution.Value;
			}
		}

		static PerformanceProfile()
		{
			Apply(Performance.Medium);
		}

		/// <summary>
		/// Switches the quality. A silent change sets the switches without telling the listeners,
		/// which is for setting the level before any state is running.
		/// </summary>
		public static void SetPerformance(Performance performance, bool silent)
		{
			Apply(performance);
			if (!silent && PerformanceChanged != null)
				PerformanceChanged(null, EventArgs.Empty);
		}

		static void Apply(Performance performance)
		{
			CurrentPerformance = performance;
			bool medium = performance >= Performance.Medium;
			bool high = performance >= Performance.High;

			AllowFluidSimulation = medium;
			AnimateBoundaries = medium;
			RenderDetailedBoundaries = high;
			RenderDetailedGrid = high;
			RenderGaps = medium;
			RenderCubicles = medium;
			RenderSkyAnimations = medium;
			RenderDetailedStars = high;
			AnimateDetailedHeatHaze = high;
			SkyLayers = high ? 2 : medium ? 1 : 0;
		}

		public static new string ToString()
		{
			return CurrentPerformance.ToString();
		}
	}
}
