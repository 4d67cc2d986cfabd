using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Artificial.Mirage
{
	/// <summary>
	/// A view that scrolls its content, the views added through AddView, by moving itself along
	/// its direction: by a drag, or by a constant drift until the end of the content is in view.
	/// </summary>
	public class AMScrollView : AMView
	{
		protected ScrollDirection direction;
		protected Vector2 previousPos;
		protected Vector2 dragged;
		protected int touchID;

		protected event AMScrollViewDelegate reachedEnd;

		/// <summary>
		/// Raised on each drift step that leaves the end of the content in view.
		/// </summary>
		public event AMScrollViewDelegate ReachedEnd
		{
			add { reachedEnd += value; }
			remove { reachedEnd -= value; }
		}

		/// <summary>
		/// The drift, in units per frame at 60 frames a second.
		/// </summary>
		public Vector2 ConstantVelocity { get; set; }

		/// <summary>
		/// The drag distance, in the parent's units, past which a touch counts as a swipe.
		/// </summary>
		public float TouchThreshold { get; set; }

		/// <summary>
		/// How far the content moves per unit the finger moves.
		/// </summary>
		public float SpeedSensitivity { get; set; }

		/// <summary>
		/// True once the current (or last) drag went past TouchThreshold, so a release that ends a
		/// swipe can be told from a tap.
		/// </summary>
		public bool SwipeThresholdExceeded { get; protected set; }

		public AMScrollView(Game theGame, ScrollDirection dir)
			: base(theGame)
		{
			direction = dir;
			touchID = -1;
			TouchThreshold = 0.3f;
			SpeedSensitivity = 1;
			ConstantVelocity = Vector2.Zero;

			TouchStart += new TouchLocationDelegate(DragStart);
			TouchOver += new TouchListDelegate(DragMove);
			TouchEnd += new TouchLocationDelegate(DragEnd);
			TouchOut += new TouchDelegate(DragEnd);
		}

		public void AddView(AMView view)
		{
			Subviews.Add(view);
		}

		private Vector2 PositionInParent(Vector2 position)
		{
			return parent == null ? position : Vector2.Transform(position, Matrix.Invert(parent.GlobalTransform));
		}

		private void DragStart(object sender, TouchLocation touch)
		{
			touchID = touch.Id;
			previousPos = PositionInParent(touch.Position);
			dragged = Vector2.Zero;
			SwipeThresholdExceeded = false;
		}

		private void DragMove(object sender, List<TouchLocation> touches)
		{
			foreach (TouchLocation touch in touches)
			{
				if (touch.Id != touchID)
				{
					continue;
				}
				// Positions are taken in the parent's space, which this view's own movement does
				// not change.
				Vector2 pos = PositionInParent(touch.Position);
				Vector2 difference = pos - previousPos;
				previousPos = pos;
				dragged += difference;
				if (dragged.Length() > TouchThreshold)
				{
					SwipeThresholdExceeded = true;
				}
				if (direction == ScrollDirection.Horizontal)
				{
					X += difference.X * SpeedSensitivity;
				}
				else
				{
					Y += difference.Y * SpeedSensitivity;
				}
				return;
			}
		}

		private void DragEnd(object sender, TouchLocation touch)
		{
			DragEnd(sender);
		}

		private void DragEnd(object sender)
		{
			touchID = -1;
		}

		/// <summary>
		/// True when the far edge of the content is inside this view's own Width or Height.
		/// </summary>
		private bool EndInView()
		{
			float end = 0;
			foreach (AMView view in orderedSubviews)
			{
				end = MathHelper.Max(end, direction == ScrollDirection.Horizontal ? view.X - view.XOrigin + view.Width : view.Y - view.YOrigin + view.Height);
			}
			return direction == ScrollDirection.Horizontal ? X + end <= Width : Y + end <= Height;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (ConstantVelocity != Vector2.Zero)
			{
				float frames = (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;
				if (direction == ScrollDirection.Horizontal)
				{
					X += ConstantVelocity.X * frames;
				}
				else
				{
					Y += ConstantVelocity.Y * frames;
				}
				if (EndInView() && reachedEnd != null)
				{
					reachedEnd(this);
				}
			}
		}
	}
}
