/*
 * Loads assets with a suffix for the current texture resolution, "_ldpi" or "_hdpi". It falls back
 * to the plain name when the suffixed asset cannot be loaded.
 */
using System;
using Microsoft.Xna.Framework.Content;
using DoP.Helpers;

namespace DoP.Other
{
	public class PerformanceContentManager : ContentManager
	{
		public PerformanceContentManager(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}
		public PerformanceContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
		{
		}

		public override T Load<T>(string assetName)
		{
            string suffix = null; 
            switch( PerformanceProfile.TextureResolution )
            {
                case PerformanceProfile.TEXTURE_RESOLUTION.RESOLUTION_LDPI:
                    suffix = "_ldpi";
                    break;
				case PerformanceProfile.TEXTURE_RESOLUTION.RESOLUTION_MDPI:
				// MDPI and any other value use no suffix, so the try and the fallback below load
				// the same name.
				default:
					suffix = "";
					break;
				case PerformanceProfile.TEXTURE_RESOLUTION.RESOLUTION_HDPI:
                    suffix = "_hdpi";
                    break;
            }

            try
            {
                return base.Load<T>(assetName + suffix);
            }
            catch (Exception e)
            {
                // Any failure of the suffixed load, not only a missing file, leads to this retry;
                // if it fails as well, that exception reaches the caller.
                return base.Load<T>(assetName);
            }

		}
	}
}
