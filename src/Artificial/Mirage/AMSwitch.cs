using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Artificial.Mirage
{
	/// <summary>
	/// AMSwitch defines a button which toggles between an off view and an on view
	/// each time it is released.
	/// </summary>
	public class AMSwitch : AMButton
	{
		public event StateSwitchDelegate StateSwitch
		{
			add
			{
				this.stateSwitch += value;
			}
			
			remove
			{
				this.stateSwitch -= value;
			}
		}
		
		protected AMView onView;
		protected AMView offView;
		
		private Boolean state;

		/// <summary>
		/// Initializes a new instance of the <see cref="Artificial.Mirage.AMSwitch"/> class.
		/// </summary>
		/// <param name="theGame">The XNA Game instance.</param>
		public AMSwitch(Game theGame, AMView off, AMView on) : base(theGame, null, null)
		{
			this.onView = on;
			this.offView = off;

			this.TouchReleased += new TouchDelegate(SwitchStatesWithDelay);
			// state is set to true first so that assigning false runs the setter and adds the off
			// view.
			this.state = true;
			this.State = false;
		}

		/// <summary>
		/// Switch to On state
		/// </summary>
		public Boolean State
		{
			get { return this.state; }
			set 
			{
				if (value == this.state)
				{
					return;
				}
				
				this.state = value;
				
				if (this.state)
				{
					this.Subviews.Remove(this.offView);
					this.Subviews.Add(this.onView);
				}
				else
				{
					this.Subviews.Remove(this.onView);
					this.Subviews.Add(this.offView);
				}
			}
		}
		
		/// <summary>
		/// SwitchDelay.
		/// Default delay is 0ms.
		/// </summary>
		public float SwitchDelay { get; set; }

		protected event StateSwitchDelegate stateSwitch;

		/// <summary>
		/// Both branches switch at once; SwitchDelay does not delay anything.
		/// </summary>
		private void SwitchStatesWithDelay(Object sender)
		{
			if (this.SwitchDelay <= 0)
			{
				this.SwitchStates ();
				return;
			}
			this.SwitchStates ();
		}
		
		/// <summary>
		/// State changes before the event fires, so handlers read the new state.
		/// </summary>
		public void SwitchStates()
		{
			this.State = !this.state;

			if (this.stateSwitch != null)
			{
				this.stateSwitch(this);
			}
		}
	}
}
