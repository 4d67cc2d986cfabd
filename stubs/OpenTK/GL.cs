// Stands in for OpenTK's OpenGL ES 2.0 binding (OpenTK.Graphics.ES20), which the Android build
// got from Xamarin. Only GL.GetInteger is called (FluidRenderer, for the largest texture size);
// it asks the machine's GL library about the context MonoGame made current.
using System.Runtime.InteropServices;

namespace OpenTK.Graphics.ES20
{
	public enum All
	{
		MaxTextureSize = 0x0D33,
	}

	public static class GL
	{
		[DllImport("libGL.so.1")]
		static extern void glGetIntegerv(int pname, out int data);

		public static void GetInteger(All pname, ref int data)
		{
			glGetIntegerv((int)pname, out data);
		}
	}
}
