/*
 * Callback that passes the Camera raising it as its only argument.
 */
namespace DoP.Render
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	
	public delegate void CameraDelegate(Camera camera);
}
