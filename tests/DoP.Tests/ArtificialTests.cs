/*
 * Checks the Artificial UI library: AnimatableFloat tweening first, then AMView layout, input
 * bounds, culling, touch routing and the stock controls. The view tests run inside
 * GraphicsFixture.Invoke, which hands them a Game. Touches are queued with fixture.Touch, and each
 * Frame call advances the touch panel and then the view tree by one step of 1/60 s.
 * TouchPanelHelper.SetView is static, so every touch test sets its own root before it presses.
 */
using System;
using System.Linq;
using Artificial;
using Artificial.Control;
using Artificial.Everywhere;
using Artificial.Mirage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DoP.Tests
{
	public class AnimatableFloatTests
	{
		[Theory]
		[InlineData(TransitionCurve.Linear)]
		[InlineData(TransitionCurve.EaseInQuad)]
		[InlineData(TransitionCurve.EaseOutQuad)]
		[InlineData(TransitionCurve.EaseInOutQuad)]
		[InlineData(TransitionCurve.EaseInSine)]
		[InlineData(TransitionCurve.EaseOutSine)]
		[InlineData(TransitionCurve.EaseInOutSine)]
		public void ReachesTargetOverUpdatesThenFiresCompletion(TransitionCurve curve)
		{
			// Duration 1 s. After 0.5 s any curve must sit strictly between 2 and 10. A further
			// 0.6 s (1.1 s in all) runs past the end, so the value lands exactly on 10 and the
			// completion gets true.
			AnimatableFloat value = new AnimatableFloat(2);
			bool? completed = null;
			value.AnimateToDurationTransitionCompletion(10, 1, curve, c => completed = c);

			value.UpdateWithElapsed(0.5);
			Assert.InRange(value.Value, 2.01f, 9.99f);
			Assert.Null(completed);

			value.UpdateWithElapsed(0.6);
			Assert.Equal(10, value.Value);
			Assert.True(completed);
			Assert.False(value.Animating);
		}

		[Fact]
		public void NewAnimationEndsTheRunningOneWithFalse()
		{
			AnimatableFloat value = new AnimatableFloat(0);
			bool? first = null;
			// The completion records the flag it is ended with, so a cut-short animation is told
			// apart from one that finished.
			value.AnimateToDurationDelayTransitionCompletion(5, 1, 0, TransitionCurve.Linear, c => first = c);
			value.UpdateWithElapsed(0.25);

			// A zero duration reaches 1 with no update in between, and it ends the running
			// animation, whose completion receives false.
			value.AnimateToDurationTransitionCompletion(1, 0);

			Assert.False(first);
			Assert.Equal(1, value.Value);
		}

		[Fact]
		public void ACopyGoesOnInStepAndAResetStopsTheAnimation()
		{
			AnimatableFloat value = new AnimatableFloat(0);
			value.AnimateToDurationTransitionCompletion(10, 1);
			value.UpdateWithElapsed(0.5);
			// The copy takes over the running state half way through the 1 s animation, with no
			// completion of its own. Stepping both by the same 0.25 s must therefore give equal
			// values.
			AnimatableFloat copy = new AnimatableFloat();
			copy.ResetStateToCompletion(value, null);
			value.UpdateWithElapsed(0.25);
			copy.UpdateWithElapsed(0.25);
			Assert.Equal(value.Value, copy.Value);

			// A reset mid-animation must stop the tween, or the next update would pull the value
			// off 3 again.
			value.ResetValueTo(3);
			value.UpdateWithElapsed(0.1);
			Assert.Equal(3, value.Value);
			Assert.False(value.Animating);
		}
	}

	/// <summary>
	/// xUnit runs tests of one collection one after another, which these need because touch routing
	/// is held in static TouchPanelHelper state.
	/// </summary>
	[Collection("Graphics")]
	public class AMViewTests
	{
		private readonly GraphicsFixture fixture;

		public AMViewTests(GraphicsFixture theFixture)
		{
			fixture = theFixture;
		}

		private static AMView View(Game game, float x, float y, float width, float height)
		{
			return new AMView(game) { X = x, Y = y, Width = width, Height = height };
		}

		/// <summary>
		/// The touch state is refreshed before the view tree updates, and ElapsedGameTime is a
		/// fixed 1/60 s.
		/// </summary>
		private static void Frame(TouchPanelHelper helper, AMView root)
		{
			GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
			helper.Update(time);
			root.Update(time);
		}

		[Fact]
		public void AlignsWithinParent()
		{
			fixture.Invoke(game =>
			{
				AMView parent = View(game, 0, 0, 100, 50);
				AMView child = View(game, 0, 0, 20, 10);
				parent.Subviews.Add(child);

				// Centred: (100 - 20) / 2 = 40 and (50 - 10) / 2 = 20. Right and bottom: 100 - 20
				// = 80 and 50 - 10 = 40.
				child.AlignHorizontallyVertically(HorizontalAlign.Center, VerticalAlign.Middle);
				Assert.Equal(new Vector2(40, 20), new Vector2(child.X, child.Y));

				child.AlignHorizontallyVertically(HorizontalAlign.Right, VerticalAlign.Bottom);
				Assert.Equal(new Vector2(80, 40), new Vector2(child.X, child.Y));
			});
		}

		[Fact]
		public void TakesSizesFromParent()
		{
			fixture.Invoke(game =>
			{
				AMView parent = View(game, 0, 0, 100, 50);
				AMView child = new AMView(game);
				parent.Subviews.Add(child);

				child.SetWidthHeightFromParent();
				Assert.Equal(new Vector2(100, 50), new Vector2(child.Width, child.Height));

				// These are fractions of the parent's size: 0.5 × 100 = 50 and 0.2 × 50 = 10.
				child.SetWidthFromParent(0.5f);
				child.SetHeightFromParent(0.2f);
				Assert.Equal(new Vector2(50, 10), new Vector2(child.Width, child.Height));
			});
		}

		[Fact]
		public void InputBoundsFollowPositionOriginAndParent()
		{
			fixture.Invoke(game =>
			{
				AMView parent = View(game, 5, 0, 100, 50);
				AMView child = View(game, 10, 20, 20, 10);
				parent.Subviews.Add(child);

				// The origin is half of 20×10, so (10, 5). Position (10, 20) less the origin gives
				// (0, 15), and the parent's X of 5 shifts that to (5, 15).
				child.SetOriginByPercentageWidthHeight(0.5f, 0.5f);
				child.SetInputBoundsFromDimensions();

				RectangleF bounds = child.GlobalInputBounds;
				Assert.Equal(new Vector4(5, 15, 20, 10), new Vector4(bounds.X, bounds.Y, bounds.Width, bounds.Height));

				// Half a turn about its origin puts the view up and left of it, at the same size.
				AMView turned = View(game, 100, 100, 40, 20);
				// The origin is left at the top-left corner, so 40×20 turned by π about (100, 100)
				// spans 60..100 by 80..100. Rounding to 3 places absorbs the float error of sin π.
				turned.Rotation = MathHelper.Pi;
				turned.SetInputBoundsFromDimensions();
				bounds = turned.GlobalInputBounds;
				Assert.Equal(new[] { 60f, 80f, 40f, 20f }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height }.Select(v => (float)Math.Round(v, 3)));
			});
		}

		/// <summary>
		/// Exposes the base class's render flag so the test can read it.
		/// </summary>
		class BoundingView : AMBoundingView
		{
			public BoundingView(Game game, RectangleF bounds) : base(game, bounds) { }
			public bool Renders { get { return render; } }
		}

		[Fact]
		public void ABoundingViewDrawsWhileItOverlapsItsBounds()
		{
			fixture.Invoke(game =>
			{
				// Larger than the bounds on every side, so neither corner lies inside them.
				BoundingView page = new BoundingView(game, new RectangleF(0, 0, 100, 100)) { X = -50, Y = -50, Width = 200, Height = 200 };
				// The render flag is recomputed here, so it is read only after this call.
				page.UpdateLocalTransform();
				Assert.True(page.Renders);
				// The page now spans 150..350, clear of the 0..100 bounds.
				page.X = 150;
				page.UpdateLocalTransform();
				Assert.False(page.Renders);
			});
		}

		/// <summary>
		/// Has no assertion: it passes as long as updating a parent whose child was unloaded throws
		/// nothing.
		/// </summary>
		[Fact]
		public void AnUnloadedViewStillInItsParentUpdates()
		{
			fixture.Invoke(game =>
			{
				AMView parent = View(game, 0, 0, 100, 50);
				AMView child = View(game, 0, 0, 20, 10);
				parent.Subviews.Add(child);
				parent.Initialize();
				child.Unload();
				parent.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
			});
		}

		[Fact]
		public void TouchGoesToTopmostViewUnlessItPassesThrough()
		{
			fixture.Invoke(game =>
			{
				AMView root = View(game, 0, 0, 200, 200);
				AMView below = View(game, 0, 0, 100, 100);
				AMView above = View(game, 50, 50, 100, 100);
				below.DrawOrder = 1;
				above.DrawOrder = 2;
				root.Subviews.Add(below);
				root.Subviews.Add(above);
				root.Initialize();
				root.SetInputBoundsFromDimensions();
				below.SetInputBoundsFromDimensions();
				above.SetInputBoundsFromDimensions();
				TouchPanelHelper helper = new TouchPanelHelper(game);
				TouchPanelHelper.SetView(root);

				// (75, 75) lies in both children: below covers 0..100 and above covers 50..150.
				// The higher DrawOrder takes the touch, and GetTouchesTargetedToView gives null,
				// not an empty list, when a view has none.
				fixture.Touch(1, TouchLocationState.Pressed, new Vector2(75, 75));
				Frame(helper, root);
				Assert.Single(TouchPanelHelper.GetTouchesTargetedToView(above));
				Assert.Null(TouchPanelHelper.GetTouchesTargetedToView(below));
				Assert.Single(TouchPanelHelper.GetAllTouchesInsideView(root));

				// With passthrough, the same touch reaches above and also the view under it.
				above.TouchPassthrough = true;
				Frame(helper, root);
				Assert.Single(TouchPanelHelper.GetTouchesTargetedToView(above));
				Assert.Single(TouchPanelHelper.GetTouchesTargetedToView(below));

				// A child that takes the touch keeps it from the views below its passthrough parent.
				AMView inner = View(game, 10, 10, 50, 50);
				above.Subviews.Add(inner);
				inner.SetInputBoundsFromDimensions();
				Frame(helper, root);
				Assert.Single(TouchPanelHelper.GetTouchesTargetedToView(inner));
				Assert.Null(TouchPanelHelper.GetTouchesTargetedToView(below));

				fixture.Touch(1, TouchLocationState.Released, new Vector2(75, 75));
				Frame(helper, root);
			});
		}

		[Fact]
		public void ImageSizeFollowsSourceAspectRatio()
		{
			fixture.Invoke(game =>
			{
				// The texture's 40×20 gives a 2:1 ratio, so a width of 10 makes a height of 5.
				Texture2D texture = new Texture2D(game.GraphicsDevice, 40, 20);
				AMImage image = new AMImage(game) { Texture = texture };

				image.Width = 10;
				image.SetHeightFromAspectRatio();
				Assert.Equal(5, image.Height);

				// Once set, the source rectangle rules the ratio instead of the texture: 6 × 10 /
				// 30 = 2.
				image.SourceRectangle = new Rectangle(0, 0, 10, 30);
				image.Height = 6;
				image.SetWidthFromAspectRatio();
				Assert.Equal(2, image.Width);
				texture.Dispose();
			});
		}

		[Fact]
		public void SliderFollowsDraggedHandle()
		{
			fixture.Invoke(game =>
			{
				AMView root = View(game, 0, 0, 400, 400);
				AMView background = View(game, 0, 0, 200, 20);
				AMView handle = View(game, 0, 0, 40, 40);
				// The handle starts at the slider's X of 100, and the press at 120 lands on it.
				// The 80 px drag yields 0.5, which fits a travel of the 200 px track less the 40
				// px handle, 160 px.
				AMSlider slider = new AMSlider(game, background, handle) { X = 100, Y = 100 };
				int changes = 0;
				slider.SliderValueChanged += (sender, args) => changes++;
				root.Subviews.Add(slider);
				root.Initialize();
				TouchPanelHelper helper = new TouchPanelHelper(game);
				TouchPanelHelper.SetView(root);

				fixture.Touch(2, TouchLocationState.Pressed, new Vector2(120, 100));
				Frame(helper, root);
				fixture.Touch(2, TouchLocationState.Moved, new Vector2(200, 100));
				Frame(helper, root);
				fixture.Touch(2, TouchLocationState.Released, new Vector2(200, 100));
				Frame(helper, root);

				Assert.Equal(0.5f, slider.SliderValue, 3);
				Assert.True(changes > 0);
			});
		}

		[Fact]
		public void AButtonShowsItsOnViewOnlyWhilePressed()
		{
			fixture.Invoke(game =>
			{
				AMView root = View(game, 0, 0, 400, 400);
				AMView on = View(game, 0, 0, 20, 20);
				// InputBounds are set by hand, so the press at (20, 20) falls inside the button
				// placed at (10, 10).
				AMButton button = new AMButton(game, View(game, 0, 0, 20, 20), on) { X = 10, Y = 10, InputBounds = new RectangleF(0, 0, 20, 20) };
				root.Subviews.Add(button);
				root.Initialize();
				TouchPanelHelper helper = new TouchPanelHelper(game);
				TouchPanelHelper.SetView(root);
				Assert.DoesNotContain(on, button.Subviews.Cast<object>());

				// Both delays are checked one frame after release, and even with 0.5 s the on view
				// is already out of Subviews by then.
				foreach (float hideDelay in new[] { 0f, 0.5f })
				{
					button.HideDelay = hideDelay;
					fixture.Touch(4, TouchLocationState.Pressed, new Vector2(20, 20));
					Frame(helper, root);
					Assert.Single(button.Subviews.Cast<object>(), v => v == on);
					fixture.Touch(4, TouchLocationState.Released, new Vector2(20, 20));
					Frame(helper, root);
					Assert.DoesNotContain(on, button.Subviews.Cast<object>());
				}
			});
		}

		[Fact]
		public void AVerticalSlideViewFollowsTheFingerThenSnapsToTheNextPage()
		{
			fixture.Invoke(game =>
			{
				AMView root = View(game, 0, 0, 400, 400);
				AMSlideView slides = new AMSlideView(game, ScrollDirection.Vertical) { Width = 100, Height = 200, VerticalViewAlignment = VerticalAlign.Middle };
				slides.InputBounds = new RectangleF(0, 0, 100, 200);
				AMView first = View(game, 0, 0, 100, 200), second = View(game, 0, 0, 100, 200);
				slides.AddView(first);
				slides.AddView(second);
				int limits = 0;
				slides.SwipeLimitExceeded += sender => limits++;
				root.Subviews.Add(slides);
				root.Initialize();
				TouchPanelHelper helper = new TouchPanelHelper(game);
				TouchPanelHelper.SetView(root);

				// The moves take the finger from y 150 to y 100, 50 px up. At rest the first page
				// therefore sits at Y 100.
				fixture.Touch(5, TouchLocationState.Pressed, new Vector2(50, 150));
				Frame(helper, root);
				foreach (float y in new[] { 140f, 120f, 100f })
				{
					fixture.Touch(5, TouchLocationState.Moved, new Vector2(50, y));
					Frame(helper, root);
				}
				Frame(helper, root);
				Assert.Equal(1, limits);
				// Dragged up a quarter of a page: the first page's middle is 50 px above the view's.
				Assert.Equal(50, first.Y, 3);

				fixture.Touch(5, TouchLocationState.Released, new Vector2(50, 100));
				Frame(helper, root);
				Frame(helper, root);
				// One frame after release the first page must already be moving up, away from its
				// dragged Y of 50.
				Assert.InRange(first.Y, -99, 49);
				for (int i = 0; i < 20; i++)
				{
					Frame(helper, root);
				}
				// The second page ends where the first rested, at Y 100.
				Assert.Equal(100, second.Y, 3);
			});
		}

		[Fact]
		public void SwitchTogglesOnEachRelease()
		{
			fixture.Invoke(game =>
			{
				AMView root = View(game, 0, 0, 400, 400);
				AMSwitch toggle = new AMSwitch(game, View(game, 0, 0, 20, 20), View(game, 0, 0, 20, 20)) { X = 10, Y = 10 };
				toggle.InputBounds = new RectangleF(0, 0, 20, 20);
				int switches = 0;
				toggle.StateSwitch += sender => switches++;
				root.Subviews.Add(toggle);
				root.Initialize();
				TouchPanelHelper helper = new TouchPanelHelper(game);
				TouchPanelHelper.SetView(root);

				// Each press and release pair flips State: true after the first release, false
				// after the second, and StateSwitch fires both times.
				for (int i = 0; i < 2; i++)
				{
					fixture.Touch(3, TouchLocationState.Pressed, new Vector2(20, 20));
					Frame(helper, root);
					fixture.Touch(3, TouchLocationState.Released, new Vector2(20, 20));
					Frame(helper, root);
					Assert.Equal(i == 0, toggle.State);
				}
				Assert.Equal(2, switches);
			});
		}
	}
}
