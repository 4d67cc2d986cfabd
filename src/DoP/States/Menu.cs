using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Artificial;
using Artificial.Mirage;
using DoP.GUI;
using DoP.Other;

namespace DoP.States
{
	/// <summary>
	/// Base of the menu screens: a full-screen background, an optional back button with a title,
	/// and the layout values the menus place their views by.
	/// </summary>
	public class Menu : GameState
	{
		/// <summary>
		/// Shine time of the menu buttons; each menu sets it before building its buttons.
		/// </summary>
		public static float buttonShineTime;

		protected string backgroundImageName;
		protected AMImage backgroundImage;
		protected ImageLoader menuImages;
		protected AMView backButton;
		protected AMLabel menuTitle;
		/// <summary>
		/// Y of the title row, where the back button sits too.
		/// </summary>
		protected float titlePosition;
		/// <summary>
		/// A third of the screen height.
		/// </summary>
		protected float third;

		public Menu(Game theGame) : base(theGame)
		{
		}

		/// <summary>
		/// Puts the image named by backgroundImageName behind the menu, if a name is set.
		/// </summary>
		protected override void LoadContent()
		{
			LoadBackground(backgroundImageName);
		}

		/// <summary>
		/// The starless background with stars pulsing over it, as in the pause menu.
		/// </summary>
		protected void LoadContentWithStarsBackground()
		{
			LoadBackground("interface_bcg_starless");

			float dim = 0.15f;
			float bright = 0.4f;
			AMImage stars = menuImages.ImageByName("Stars");
			AddSubviewToScreen(stars);
			stars.DrawOrder = -9;
			stars.SetHeightFromParent(1);
			stars.SetWidthFromAspectRatio();
			stars.Opacity = dim;
			stars.BlendState = BlendState.Additive;
			stars.OpacityAnimation.DefaultDuration = 2.5;
			stars.OpacityAnimation.DefaultTransition = TransitionCurve.EaseInOutSine;
			stars.OpacityAnimation.AnimationEnded += (AnimatableFloat sender) => {
				stars.Opacity = (stars.Opacity == dim) ? bright : dim;
			};
			stars.Opacity = bright;
		}

		private void LoadBackground(string name)
		{
			menuImages = new ImageLoader(Game, talroDor.MenuContent);
			LayoutMenuViews();
			if (name == null) {
				return;
			}
			backgroundImage = menuImages.ImageByName(name);
			AddSubviewToScreen(backgroundImage);
			backgroundImage.DrawOrder = -10;
			backgroundImage.SetWidthHeightFromParent(1, 1);
		}

		/// <summary>
		/// Adds the back button, which calls BackButtonPressed, and the title label.
		/// </summary>
		protected void AddBackButtonAndTitle(string title)
		{
			AMImage arrow = menuImages.ImageByName("menu_back");
			arrow.Width = 3f;
			arrow.SetHeightFromAspectRatio();
			arrow.SetOriginByPercentageOfWidthHeight(0.5f, 0.5f);
			AMImage glow = AMImage.ImageWithAMImage(arrow);
			glow.BlendState = BlendState.Additive;

			DOPShineButton button = new DOPShineButton(Game, arrow, glow, buttonShineTime);
			button.TouchReleased += BackButtonPressed;
			backButton = button;
			AddSubviewToScreen(backButton);

			menuTitle = new AMLabel(Game, talroDor.SpriteBatch, Fonts.DominicanCapsGlowBlack(), title, Color.White, 4, VerticalAlign.Middle, HorizontalAlign.Center);
			AddSubviewToScreen(menuTitle);
			LayoutMenuViews();
		}

		public virtual void BackButtonPressed(object sender)
		{
		}

		public void TransitionToState(DOPGameState state)
		{
			talroDor.Transition.StartTransitionToState(talroDor.GetState(state));
		}

		public override void LayoutViewsToScreen()
		{
			base.LayoutViewsToScreen();
			LayoutMenuViews();
		}

		private void LayoutMenuViews()
		{
			third = Screen.Height / 3f;
			titlePosition = Screen.Height * 0.12f;
			if (menuTitle != null) {
				menuTitle.X = Screen.Width * 0.5f;
				menuTitle.Y = titlePosition;
			}
			if (backButton != null) {
				backButton.X = 3.6f;
				backButton.Y = titlePosition;
			}
		}
	}
}
