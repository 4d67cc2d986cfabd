/*
 * A container that keeps named subviews in a dictionary beside Subviews. Add and remove calls
 * update both collections. Show and Hide hand visibility to an external VisibilityHandler and
 * raise WillShow or WillHide only when a handler is set. Hide does nothing when the container has
 * no parent.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;


namespace Artificial.Mirage
{
	/// <summary>
	/// Container object
	/// </summary>
	public class AMContainer : AMView
	{
		public VisibilityHandler VisibilityHandler
		{
			set { this.visibilityHandler = value; }
		}

		protected Dictionary<String, AMView> objects;
		protected VisibilityHandler visibilityHandler = null;

		protected event AMContainerDelegate willShow;
		protected event AMContainerDelegate willHide;

		public AMContainer(Game theGame)
			: base(theGame)
		{
			objects = new Dictionary<String, AMView>();
		}

		public event AMContainerDelegate WillShow
		{
			add { willShow += value; }
			remove { willShow -= value; }
		}

		public event AMContainerDelegate WillHide
		{
			add { willHide += value; }
			remove { willHide -= value; }
		}

		/// <summary>
		/// Missing keys give null rather than an exception.
		/// </summary>
		public Object ViewForKey(String key)
		{
			if (!objects.ContainsKey(key))
			{
				return null;
			}
			return objects[key];
		}

		public void AddViewForKey(AMView component, String key)
		{
			// A view already present is skipped. A new view under an existing key is added to
			// Subviews first, then Dictionary.Add throws ArgumentException.
			if (!this.ContainsView(component))
			{
				this.Subviews.Add(component);
				objects.Add(key, component);
			}
		}

		public void RemoveView(AMView component)
		{
			if (this.ContainsView(component))
			{
				this.Subviews.Remove(component);
				foreach (KeyValuePair<String, AMView> kvp in objects)
				{
					if (kvp.Value == component)
					{
						// The loop returns right after removing, so the dictionary is not
						// enumerated again after it changes. Only the first key holding the view
						// is removed.
						objects.Remove(kvp.Key);
						return;
					}
				}
			}
		}

		public void RemoveViewForKey(String key)
		{
			if (!objects.ContainsKey(key)) {
				return;
			}
			AMView obj = objects[key];
			this.Subviews.Remove(obj);
			objects.Remove(key);
		}

		public void Show()
		{
			if (visibilityHandler != null)
			{
				// The handler runs before willShow, and without a handler neither runs.
				visibilityHandler(true);

				if (willShow != null)
				{
					willShow(this);
				}
			}
		}

		public void Hide()
		{
			if (this.Parent == null) {
				return;
			}

			if (visibilityHandler != null)
			{
				visibilityHandler(false);
			
				if (willHide != null)
				{
					willHide(this);
				}
			}
		}

		public override void RemoveAllEventHandlers(bool recursive)
		{
			// The handler is dropped along with both events, so Show and Hide do nothing
			// afterwards until a new one is set.
			this.visibilityHandler = null;

			if (willShow != null)
			{
				foreach (AMContainerDelegate d in willShow.GetInvocationList())
				{
					willShow -= d;
				}
			}

			if (willHide != null)
			{
				foreach (AMContainerDelegate d in willHide.GetInvocationList())
				{
					willHide -= d;
				}
			}

			base.RemoveAllEventHandlers(recursive);
		}
	}
}
