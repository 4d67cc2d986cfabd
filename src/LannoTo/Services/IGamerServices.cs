/*
 * Gamer services contract for sign-in state, player id, leaderboard and achievement screens, and
 * submitting scores and achievements.
 */
namespace LannoTo.Services
{
	using System;
	
	public interface IGamerServices
	{
		event EventHandler OnUserChanged;
		bool IsSignedIn();
		string PlayerId();
		void ShowLeaderboards(string leaderboards);
		void ShowAchievements();
		bool SubmitScore(string leaderboardId, int score);
		bool SubmitAchievement(string achievementId, int percentage);
	}
}
