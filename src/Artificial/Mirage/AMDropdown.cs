/*
 * A dropdown made of a button and a view that is shown or hidden beneath it. The button's
 * TouchReleased toggles State. The State setter adds or removes the dropdown as a subview and
 * ignores writes that do not change the value. stateSwitch is raised with the new state only when
 * the toggle comes from the button, not when State is set directly.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Artificial.Everywhere;

namespace Artificial.Mirage
{
	public class AMDropdown : AMView
	{
		protected bool focusSend = false;

		protected AMButton button;
		protected AMView dropdown;

		protected event DropdownDelegate stateSwitch;
		protected event DropdownDelegate focusLost;

		public float ShowDelay { get; set; }
		public float HideDelay { get; set; }

		private bool state;

		public bool State
		{
			get { return this.state; }
			set
			{
				// Equal values return early, so the dropdown is never added or removed twice.
				if (value == this.state)
				{
					return;
				}

				this.state = value;
				if (this.state)
				{
					if (ShowDelay <= 0)
					{
						ShowDropdown();
					}
					else
					{
						ShowDropdown();
					}
				} 
				else
				{
					if (HideDelay <= 0)
					{
						HideDropdown();
					}
					else
					{
						HideDropdown();
					}
				}
			}
		}

		public event DropdownDelegate FocusLost
		{
			add { focusLost += value; }
			remove { focusLost -= value; }
		}

		public event DropdownDelegate StateSwitch
		{
			add { stateSwitch += value; }
			remove { stateSwitch -= value; }
		}

		public AMDropdown(Game theGame, AMButton btn, AMView drop)
			: base(theGame)
		{
			ShowDelay = HideDelay = 0;

			button = btn;
			dropdown = drop;

			// Only the button is a subview at first, and the dropdown joins on the first show.
			this.Subviews.Add(button);

			state = false;

			focusSend = false;

			// The handler is hooked to the button passed in here. Replacing the Button property
			// later does not move this subscription or change Subviews.
			button.TouchReleased += new TouchDelegate(SwitchStates);
		}

		public AMView Dropdown
		{
			get { return dropdown; }
			// Replacing the view while it is shown leaves the old one among the subviews.
			set { dropdown = value; }
		}

		public AMButton Button
		{
			get { return button; }
			set { button = value; }
		}

		private void HideDropdown()
		{
			// Checking membership first makes hiding an already hidden dropdown do nothing.
			if (this.ContainsView(dropdown))
			{
				this.Subviews.Remove(dropdown);
			}
		}

		private void ShowDropdown()
		{
			if (!this.ContainsView(dropdown))
			{
				focusSend = false;
				this.Subviews.Add(dropdown);
			}
		}

		private void SwitchStates(object sender)
		{
			SwitchStates();
		}

		private void SwitchStates()
		{
			// The new value of state is what stateSwitch receives.
			this.State = !state;
			if (this.stateSwitch != null)
			{
				this.stateSwitch(this, state);
			}
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		protected override void UnloadContent()
		{
			// Both references are cleared, so State changes after unloading work on a null
			// dropdown.
			this.button = null;
			this.dropdown = null;
			base.UnloadContent();
		}

		public override void RemoveAllEventHandlers(bool recursive)
		{
			if (stateSwitch != null)
			{
				// The invocation list is a snapshot, so removing each delegate during the loop is
				// allowed.
				foreach (DropdownDelegate d in stateSwitch.GetInvocationList())
				{
					stateSwitch -= d;
				}
			}

			if (focusLost != null)
			{
				foreach (DropdownDelegate d in focusLost.GetInvocationList())
				{
					focusLost -= d;
				}
			}

			base.RemoveAllEventHandlers(recursive);
		}
	}
}
