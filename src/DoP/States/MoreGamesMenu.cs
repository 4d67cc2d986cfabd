/*
 * Builds the more-games menu screen: Initialize records the state with the tracker, loads the
 * starry background, adds the back button and title, and places one horizontally centred image.
 * Pressing back starts a transition to a new MainMenu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using DoP.Analytics;
using Artificial.Mirage;
using Artificial.Everywhere;
using Artificial;

namespace DoP.States
{
    public class MoreGamesMenu : Menu
    {
        protected DoP.Other.SpriteLoader menuSprites;

        public MoreGamesMenu(Game theGame) : base(theGame)
        {
        }

        public override void Initialize()
        {
            DOATracker.SharedTracker.EnterState("MoreGameMenu");
            menuSprites = new DoP.Other.SpriteLoader(Game, talroDor.MenuContent, "MainMenu");

            LoadContentWithStarsBackground();

            AddBackButtonAndTitle("More games");

            float rowY = third * 1.2f;

            AMImage moreGamesImage = menuImages.ImageByName("more-games-btn");
            AddSubviewToScreen(moreGamesImage);
            moreGamesImage.Width = 25;
            // The image is one unit taller on devices the helper reports as small.
            moreGamesImage.Height = DoP.Helpers.GUIHelper.IsDeviceSmall ? 13 : 12;
            moreGamesImage.AlignHorizontally(HorizontalAlign.Center);
            // The origin sits at the left edge and the vertical middle, so the Y set next places
            // the image's vertical centre at the row position.
            moreGamesImage.SetOriginByPercentageOfWidthHeight(0, 0.5f);
            moreGamesImage.Y = rowY;
        }

        public override void BackButtonPressed(object sender)
        {
            GameState newState = new MainMenu(talroDor);
            talroDor.Transition.StartTransitionToState(newState);
        }
    }
}
