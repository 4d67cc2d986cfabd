/*
 * Records first-time unlocks of game modes in the shared progress tracker. UnlockMode reads a
 * per-mode status score, and when it is still 0 it writes 1 and reports true. Each mode's unlock
 * is therefore reported once per saved progress.
 */
using Artificial.Everywhere;
using DoP.ProgressTracking;

namespace DoP.Helpers
{
    public class ModeProgressHelper
    {
        /// <summary>
        /// Returns true only on the call that flips a status from 0 to 1. Repeat calls, Nightmare
        /// and any other state fall through to false.
        /// </summary>
        public static bool UnlockMode(DOPGameState state)
        {
            int stateStatus = 0;
            switch(state)
            {
                case DOPGameState.TutorialGameplay:
                    stateStatus = DOPProgressTracker.SharedTracker.GeneralScoreForKey("TUTORIAL_STATUS");
                    if(stateStatus == 0)
                    {
                        DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "TUTORIAL_STATUS");
                        return true;
                    }
                    break;
                case DOPGameState.ClassicGameplay:
                    stateStatus = DOPProgressTracker.SharedTracker.GeneralScoreForKey("CLASSIC_STATUS");
                    int tutorialStatus = DOPProgressTracker.SharedTracker.GeneralScoreForKey("TUTORIAL_STATUS");
                    // Classic needs a nonzero tutorial status first. On a fresh save Classic
                    // returns false and saves nothing until a Tutorial unlock has stored 1.
                    if(tutorialStatus != 0 && stateStatus == 0)
                    {
                        DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "CLASSIC_STATUS");
                        return true;
                    }
                    break;
                case DOPGameState.PuzzleGameplay:
                    stateStatus = DOPProgressTracker.SharedTracker.GeneralScoreForKey("PUZZLE_STATUS");
                    if(stateStatus == 0)
                    {
                        DOPProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "PUZZLE_STATUS");
                        return true;
                    }
                    break;
                case DOPGameState.NightmareGameplay:
                    //Nightmare non supported yet
                    break;
            }
            return false;
        }
    }
}
