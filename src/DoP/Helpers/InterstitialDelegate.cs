/*
 * Callback that receives an interstitial as a single string argument.
 */
namespace DoP.Helpers
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	
	using Com.Google.Ads;
	
	using DoP.States;

	public delegate void InterstitialDelegate(string interstitial);
}
