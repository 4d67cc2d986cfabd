using System.Collections.Generic;
using Artificial.Mirage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Artificial.Control {
	/// <summary>
	/// XNA's TouchPanel has an internal singleton, so we just have to play along and use statics too
	/// </summary>
	public class TouchPanelHelper : GameComponent {
		#region Mouse emulation section
		static bool emulateMouse = true;
		MouseState previousMouse;
		TouchLocationState previousState;
		#endregion

		static List<TouchLocation> touches;
		static AMView rootView = null;
		static Dictionary<object, List<TouchLocation>> targetedViewTouches;
		static Dictionary<object, List<TouchLocation>> allViewTouches;

		/// <summary>
		/// The fields are static, so each new instance resets the state shared by all instances.
		/// </summary>
		public TouchPanelHelper(Game game) : base(game) {
			touches = new List<TouchLocation>();
			allViewTouches = new Dictionary<object, List<TouchLocation>>();
			targetedViewTouches = new Dictionary<object, List<TouchLocation>>();
		}

		public static List <TouchLocation> GetState() {
			return touches;
		}

		public static void SetView(AMView view) {
			rootView = view;
			allViewTouches.Clear();
			targetedViewTouches.Clear();
		}

		/// <summary>
		/// Returns null, not an empty list, when no touch landed in the view this frame.
		/// </summary>
		public static List<TouchLocation> GetAllTouchesInsideView(AMView view) {
			if (!allViewTouches.ContainsKey(view)) {
				return null;
			}
			return allViewTouches[view];
		}

		public static List<TouchLocation> GetTouchesTargetedToView(AMView view) {
			if (!targetedViewTouches.ContainsKey(view)) {
				return null;
			}
			return targetedViewTouches[view];
		}

		public override void Update(GameTime gameTime) {
			// The same list object is reused, so a list from GetState is cleared and refilled on
			// each Update.
			touches.Clear();
			touches.AddRange(TouchPanel.GetState());
			if (rootView != null) {
				allViewTouches.Clear();
				targetedViewTouches.Clear();
				foreach (TouchLocation touch in touches) {
					PlaceTouchIntoView(touch, rootView);
				}
			}
		}

		/// <summary>
		/// Depth-first: children are tried in OrderedSubviews order, and the first child that
		/// consumes the touch stops the loop, so later siblings never see it. Returns true if this
		/// view or a descendant consumed it.
		/// </summary>
		static bool PlaceTouchIntoView(TouchLocation touch, AMView view) {
			bool childConsumed = false;
			foreach (var v in view.OrderedSubviews) {
				var consumed = PlaceTouchIntoView(touch, v);
				if (consumed) {
					childConsumed = true;
					break;
				}
			}

			// First check to see if neither this view nor any children have 
			// targeted this touch to themselves. If not, see if this view is eligible
			if (!childConsumed && view.GlobalInputBounds.ContainsVector(touch.Position)) {
				var list = targetedViewTouches.ContainsKey(view) ? targetedViewTouches[view] : null;
				if (list == null) {
					list = new List<TouchLocation>();
					targetedViewTouches.Add(view, list);
				}
				list.Add(touch);
			}

			// Always dispatch a touch that is inside of this view to all ancestors
			if (view.GlobalInputBounds.ContainsVector(touch.Position)) {
				var list = allViewTouches.ContainsKey(view) ? allViewTouches[view] : null;
				if (list == null) {
					list = new List<TouchLocation>();
					allViewTouches.Add(view, list);
				}
				list.Add(touch);
				// A view that contains the touch consumes it unless TouchPassthrough is set, so a
				// passthrough view lets later siblings claim it too, unless a child consumed it.
				return childConsumed || !view.TouchPassthrough;
			}
			return childConsumed;
		}
	}
}
