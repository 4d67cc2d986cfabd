/*
 * Callback signatures for the Mirage UI: container, scroll, slide, state, dropdown, touch and
 * visibility callbacks pass the sender or a flag, and the touch ones add touch data.
 */
namespace Artificial.Mirage
{
	using Microsoft.Xna.Framework.Input.Touch;
	using System.Collections.Generic;
	
	public delegate void AMContainerDelegate( object sender );
	public delegate void AMScrollViewDelegate( object sender );
	
	public delegate void AnimatableDelegate(AnimatableFloat animatableFloat);
	public delegate void CompletionDelegate(bool completed);
	public delegate void DropdownDelegate(object sender, bool state);
	public delegate void SlideViewDelegate(object sender);
	public delegate void StateSwitchDelegate(object sender);
	public delegate void TouchDelegate(object sender);
	public delegate void TouchListDelegate(object sender, List<TouchLocation> touches);
	public delegate void TouchLocationDelegate(object sender, TouchLocation touch);
	/// <summary>
	/// Takes and returns a float, so an easing function fits it.
	/// </summary>
	public delegate float TransitionBlock(float value);
	
	public delegate void VisibilityHandler( bool visible );
}
