// Stand-in for Android.OS and Android.Net of Xamarin.Android (Mono.Android.dll): Bundle, the
// external storage directory (the user's home folder here), IParcelable and Uri.
namespace Android.OS
{
	public interface IParcelable : Android.Runtime.IJavaObject
	{
	}

	public class Bundle : Java.Lang.Object
	{
	}

	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)); }
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly string uri;

		Uri(string uri)
		{
			this.uri = uri;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public static Uri FromFile(Java.IO.File file)
		{
			return new Uri("file://" + file.AbsolutePath);
		}

		public override string ToString()
		{
			return uri;
		}
	}
}
