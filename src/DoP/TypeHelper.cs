/*
 * Maps gameplay states to their leaderboard IDs and display names using plain switches.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DoP;
using DoP.ProgressTracking;

namespace DoP
{
    public static class TypeHelper
    {
        /// <summary>
        /// Puzzle gameplay and the puzzle game menu share one leaderboard ID. Any other state gives
        /// null, so callers must check for null.
        /// </summary>
        public static string LeaderboardIdForGameState(DOPGameState state)
        {
            switch (state)
            {
                case DOPGameState.ClassicGameplay:
                    return "CLASSIC_LEADERBOARD_ID";
                case DOPGameState.ProGameplay:
                    return "PRO_LEADERBOARD_ID";
                case DOPGameState.NightmareGameplay:
                    return "NIGHTMARE_LEADERBOARD_ID";
                case DOPGameState.PuzzleGameplay:
                    return "PUZZLE_LEADERBOARD_ID";
                case DOPGameState.ShatteredGameplay:
                    return "SHATTERED_LEADERBOARD_ID";
                case DOPGameState.PuzzleGameMenu:
                    return "PUZZLE_LEADERBOARD_ID";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike the leaderboard lookup, unlisted states, including PuzzleGameMenu, give an empty
        /// string rather than null.
        /// </summary>
        public static string NameForGameplay(DOPGameState state)
        {
            switch (state)
            {
                case DOPGameState.ClassicGameplay:
                    return "Classic";
                case DOPGameState.ProGameplay:
                    return "Pro";
                case DOPGameState.NightmareGameplay:
                    return "Nightmare";
                case DOPGameState.PuzzleGameplay:
                    return "Puzzle";
                case DOPGameState.ShatteredGameplay:
                    return "Shattered";
                default:
                    return "";
            }
        }
    }



}
