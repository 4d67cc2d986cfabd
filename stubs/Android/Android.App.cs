// Stand-in for Android.App of Xamarin.Android (Mono.Android.dll): Activity and its lifecycle,
// the [Activity] attribute, AlertDialog, ProgressDialog. The host (stubs/Host) calls the lifecycle
// the way Android does. A dialog shows its message and buttons on the console; a button is pressed
// by a line typed on an interactive stdin or, for a test, through AlertDialog.Answer / Click.
namespace Android.App
{
	using System;
	using System.Collections.Generic;
	using Android.Content;
	using Android.OS;
	using Android.Views;

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public string Icon { get; set; }
		public bool Immersive { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	public enum Result
	{
	}

	public class Activity : Context
	{
		/// <summary>
		/// The lifecycle as Android's ActivityThread calls it (performCreate, performStart …).
		/// </summary>
		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		public void PerformStart() { OnStart(); }
		public void PerformResume() { OnResume(); }
		public void PerformPause() { OnPause(); }
		public void PerformStop() { OnStop(); }
		public void PerformDestroy() { OnDestroy(); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		public void SetContentView(View view)
		{
		}

		/// <summary>
		/// The game thread is this host's UI thread: the action runs at once.
		/// </summary>
		public void RunOnUiThread(Action action)
		{
			action();
		}

		public void Finish()
		{
			Console.WriteLine("[Activity] Finish");
		}
	}

	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context)
		{
		}

		public bool IsShowing { get; private set; }
		public void SetCancelable(bool cancelable)
		{
		}

		public virtual void Show()
		{
			IsShowing = true;
		}

		public void Hide()
		{
			IsShowing = false;
		}

		public void Dismiss()
		{
			IsShowing = false;
		}
	}

	public class AlertDialog : Dialog
	{
		/// <summary>
		/// Test hook: called on Show with the dialog, returns the text of the button to press (or
		/// null to leave the dialog open). When unset and stdin is interactive, a line is read.
		/// </summary>
		public static Func<AlertDialog, string> Answer;
		public static AlertDialog LastShown;

		readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

		protected AlertDialog(Context context) : base(context)
		{
		}

		public string Message { get; protected set; }

		public IEnumerable<string> Buttons
		{
			get { foreach (var b in buttons) yield return b.Key; }
		}

		public override void Show()
		{
			base.Show();
			if (buttons.Count == 0)
				return;
			LastShown = this;
			Console.WriteLine("[AlertDialog] {0}", Message);
			for (int i = 0; i < buttons.Count; i++)
				Console.WriteLine("  [{0}] {1}", i + 1, buttons[i].Key);
			string answer = null;
			if (Answer != null)
				answer = Answer(this);
			else if (!Console.IsInputRedirected)
			{
				Console.Write("Press: ");
				answer = Console.ReadLine();
				int n;
				if (answer != null && int.TryParse(answer.Trim(), out n) && n >= 1 && n <= buttons.Count)
					answer = buttons[n - 1].Key;
			}
			if (answer != null)
				Click(answer.Trim());
		}

		/// <summary>
		/// Presses the button with this text: its handler gets the dialog as sender, then the
		/// dialog closes, as Android's do.
		/// </summary>
		public void Click(string button)
		{
			foreach (var b in buttons)
			{
				if (string.Equals(b.Key, button, StringComparison.OrdinalIgnoreCase))
				{
					Console.WriteLine("[AlertDialog] pressed {0}", b.Key);
					if (b.Value != null)
						b.Value(this, new DialogClickEventArgs());
					Dismiss();
					return;
				}
			}
		}

		public class Builder
		{
			readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			public Builder SetMessage(string message)
			{
				dialog.Message = message;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.SetCancelable(cancelable);
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return AddButton(text, handler);
			}

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return AddButton(text, handler);
			}

			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				return AddButton(text, handler);
			}

			Builder AddButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
				return this;
			}

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}

	public enum ProgressDialogStyle
	{
		Spinner
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context)
		{
		}

		public void SetMessage(string message)
		{
			Message = message;
		}

		public void SetProgressStyle(ProgressDialogStyle style)
		{
		}

		public override void Show()
		{
			base.Show();
			Console.WriteLine("[ProgressDialog] {0}", Message);
		}
	}
}
