// Stand-in for Java.IO.File of Xamarin.Android (Mono.Android.dll): a path on this host's file system.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			AbsolutePath = System.IO.Path.GetFullPath(path);
		}

		public string AbsolutePath { get; private set; }
	}
}
