// Stand-in for Android.Views and Android.Widget of Xamarin.Android (Mono.Android.dll): views,
// view groups, RelativeLayout and Toast. Nothing lays views out on this host: a view is as large
// as its subclass says (0 unless it stands for the game window) and is visible.
namespace Android.Views
{
	using Microsoft.Xna.Framework;

	public enum GravityFlags
	{
		Bottom = 80
	}

	public enum ViewStates
	{
		Visible = 0
	}

	public interface IViewParent
	{
	}

	public interface IViewManager
	{
		void RemoveView(View view);
	}

	public class View : Java.Lang.Object
	{
		public View()
		{
		}

		public View(Android.Content.Context context)
		{
		}

		public virtual int Width
		{
			get { return 0; }
		}

		public virtual int Height
		{
			get { return 0; }
		}

		public IViewParent Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public ViewStates Visibility { get; set; }

		public void SetPadding(int left, int top, int right, int bottom)
		{
		}

		/// <summary>
		/// MonoGame's Android game window is a View; here it converts to the view standing for it.
		/// </summary>
		public static implicit operator View(GameWindow window)
		{
			return GameWindowView.Of(window);
		}
	}

	public class ViewGroup : View, IViewManager, IViewParent
	{
		readonly System.Collections.Generic.List<View> children = new System.Collections.Generic.List<View>();

		public ViewGroup(Android.Content.Context context) : base(context)
		{
		}

		public void AddView(View child)
		{
			children.Add(child);
			child.Parent = this;
		}

		public void RemoveView(View view)
		{
			if (children.Remove(view))
				view.Parent = null;
		}

		public class LayoutParams
		{
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
			}
		}
	}
}

namespace Android.Widget
{
	using Android.Content;
	using Android.Views;

	public enum LayoutRules
	{
		AlignParentTop = 10
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public void AddRule(LayoutRules verb)
			{
			}
		}
	}

	public enum ToastLength
	{
		Short
	}

	public class Toast
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			System.Console.WriteLine("[Toast] {0}", text);
		}
	}
}
