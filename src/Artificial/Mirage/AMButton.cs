/*
 * A two-state button built from optional child views. The off view stays a subview. The on view is
 * added on touch start and removed on touch end or touch out. currentState records the press,
 * touchOn fires on every press, and touchOff fires on touch end only after a press but on every
 * touch out. When AllowInput is false, all three handlers return at once and nothing changes.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Artificial.Everywhere;

namespace Artificial.Mirage
{
	public class AMButton : AMView
	{
		private bool currentState = false;

		private AMView stateOn;
		private AMView stateOff;

		protected event TouchDelegate touchOn;
		protected event TouchDelegate touchOff;

		public bool Disabled { get; set; }

		/// <summary>
		/// Copies geometry, input and Disabled settings onto a new button without state views or
		/// event handlers.
		/// </summary>
		private static AMButton ButtonWith(AMButton btn)
		{
			return new AMButton(btn.Game, null, null) 
			{ 
				X = btn.X, 
				Y = btn.Y, 
				Rotation = btn.Rotation, 
				Scale = btn.Scale, 
				Width = btn.Width, 
				Height = btn.Height, 
				Opacity = btn.Opacity, 
				InputBounds = btn.InputBounds, 
				AllowInput = btn.AllowInput,
				Disabled = btn.Disabled
			}; 
		}

		public AMButton(Game theGame, AMView view)
			: this(theGame, view, null)
		{

		}

		public AMButton(Game theGame)
			: this(theGame, null, null)
		{

		}

		public AMButton(Game theGame, AMView off, AMView on)
			: base(theGame)
		{
			// Buttons receive input by default, unlike bounding views.
			this.allowInput = true;

			this.stateOff = off;
			this.stateOn = on;
			this.currentState = false;

			// The handlers are wired in the constructor. RemoveAllEventHandlers clears only
			// touchOn and touchOff here, and the base call handles the rest.
			this.TouchStart += new TouchLocationDelegate(TouchOnButton);
			this.TouchEnd += new TouchLocationDelegate(TouchEndButton);
			this.TouchOut += new TouchDelegate(TouchOutButton);

			// A null state view is simply not added; the on view is added only while pressed.
			if (off != null)
			{
				this.Subviews.Add(stateOff);
			}
		}

		public AMView StateOn
		{
			get { return this.stateOn; }
			set
			{
				// The old view is removed before the new one is added, so only one on view is ever
				// a subview. The new on view is added at once, so it is shown even when the button
				// is not pressed.
				if (this.stateOn != null) {
					Subviews.Remove(this.stateOn);
				}
				this.stateOn = value;
				this.Subviews.Add(value);
			}
		}

		public AMView StateOff
		{
			get { return this.stateOff; }
			set 
			{
				// Replacing the off view follows the same remove-then-add order as StateOn.
				if (this.stateOff != null) {
					Subviews.Remove(this.stateOff);
				}
				this.stateOff = value; 
				this.Subviews.Add(value);
			}
		}

		public event TouchDelegate TouchOn
		{
			add { touchOn += value; }
			remove { touchOn -= value; }
		}

		public event TouchDelegate TouchOff
		{
			add { touchOff += value; }
			remove { touchOff -= value; }
		}

		public float ShowDelay { get; set; }
		public float HideDelay { get; set; }

        private void TouchOnButton(object sender, TouchLocation touch)
		{
            if (!this.AllowInput)
            {
                return;
            }
			if (this.stateOn != null && ShowDelay <= 0)
			{
				this.Subviews.Add(stateOn);
			} 
			else if (this.stateOn != null)
			{
				this.Subviews.Add(stateOn);
			}

			// Marks the press so that TouchEndButton knows a touchOff is due.
			currentState = true;

			if (this.touchOn != null)
			{
				this.touchOn(this);
			}
		}

		private void TouchEndButton(object sender, TouchLocation touch)
		{
            if (!this.AllowInput)
            {
                return;
            }
			if (this.stateOn != null && HideDelay <= 0)
			{
				this.Subviews.Remove(stateOn);
			}
			else if (this.stateOn != null) {
				this.Subviews.Remove(stateOn);
			}

			// touchOff fires only if this press was seen, so a touch end without a start raises
			// nothing.
			if (this.currentState)
			{
				this.currentState = false;

				if (this.touchOff != null)
				{
					this.touchOff(this);
				}
			}
		}

		private void TouchOutButton(object sender)
		{
            if (!this.AllowInput)
            {
                return;
            }
			if (this.stateOn != null && HideDelay <= 0)
			{
				this.Subviews.Remove(stateOn);
			}
			else if (this.stateOn != null)
			{
				this.Subviews.Remove(stateOn);
			}

			// A touch leaving the button always raises touchOff, whether or not a press was
			// recorded.
			currentState = false;
			if (this.touchOff != null)
			{
				this.touchOff(this);
			}
		}

		public override void RemoveAllEventHandlers(bool recursive)
		{
			if (touchOn != null)
			{
				// GetInvocationList returns a snapshot, so removing each delegate while looping is
				// allowed and leaves the event null.
				foreach (TouchDelegate d in touchOn.GetInvocationList())
				{
					touchOn -= d;
				}
			}

			if (touchOff != null)
			{
				foreach (TouchDelegate d in touchOff.GetInvocationList())
				{
					touchOff -= d;
				}
			}

			base.RemoveAllEventHandlers(recursive);
        }
    }
}
