using Artificial.Everywhere;
using SolvaNex.ProgressTracking;

namespace SolvaNex.Helpers
{
    public class ModeProgressHelper
    {
        /// <summary>
        /// Returns true only on the call that first unlocks a mode and stores status 1 for it.
        /// Later calls return false, and any nonzero stored status counts as unlocked.
        /// </summary>
        public static bool UnlockMode(SOLVANEXGameState state)
        {
            int stateStatus = 0;
            switch(state)
            {
                case SOLVANEXGameState.TutorialGameplay:
                    stateStatus = SOLVANEXProgressTracker.SharedTracker.GeneralScoreForKey("TUTORIAL_STATUS");
                    if(stateStatus == 0)
                    {
                        SOLVANEXProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "TUTORIAL_STATUS");
                        return true;
                    }
                    break;
                case SOLVANEXGameState.ClassicGameplay:
                    stateStatus = SOLVANEXProgressTracker.SharedTracker.GeneralScoreForKey("CLASSIC_STATUS");
                    int stateStatus2 = SOLVANEXProgressTracker.SharedTracker.GeneralScoreForKey("TUTORIAL_STATUS");
                    // Classic unlocks only after the tutorial status is nonzero.
                    if(stateStatus2 != 0 && stateStatus == 0)
                    {
                        SOLVANEXProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "CLASSIC_STATUS");
                        return true;
                    }
                    break;
                case SOLVANEXGameState.PuzzleGameplay:
                    stateStatus = SOLVANEXProgressTracker.SharedTracker.GeneralScoreForKey("PUZZLE_STATUS");
                    if(stateStatus == 0)
                    {
                        SOLVANEXProgressTracker.SharedTracker.SaveGeneralScoreForKey(1, "PUZZLE_STATUS");
                        return true;
                    }
                    break;
                // Nightmare is never unlocked, so this case always returns false.
                case SOLVANEXGameState.NightmareGameplay:
                    //Nightmare non supported yet
                    break;
            }
            return false;
        }
    }
}
