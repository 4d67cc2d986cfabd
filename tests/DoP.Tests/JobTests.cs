using DoP.ProgressTracking;
using DoP.States;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// The game's jobs (../shared/JOBS.md), each started as a player starts it.
	/// </summary>
	[Collection("Game")]
	public class JobTests
	{
		[Fact]
		public void StartSetsUpTheServicesAndShowsTheLoaderThenTheMainMenu()
		{
			Flurry.FlurryClient.Lines.Clear();
			GameHost.Play(host =>
			{
				// Before the first frame: billing, game services, ads and analytics are up.
				Assert.NotNull(LannoTo.Billing.BillingProvider.Instance);
				Assert.NotNull(LannoTo.Services.GamerServices.Instance);
				Assert.NotNull(TalroDorActivity.ChartboostInstance);
				Assert.NotNull(TalroDorActivity.PlayhavenInstance);
				Assert.Contains(Flurry.FlurryClient.Lines, line => line.StartsWith("session start"));
				host.Frames(2);
				Assert.IsType<Loader>(host.State);
				host.RunUntilState<MainMenu>();
				Assert.NotNull(host.Game.AdmobHelper);
			});
		}

		[Fact]
		public void FirstStartRunsTheBenchmarkThenTheMainMenu()
		{
			GameHost.Play(host =>
			{
				host.RunUntilState<BenchmarkMenu>();
				host.RunUntilState<MainMenu>();
				Assert.InRange(DOPProgressTracker.SharedTracker.GeneralScoreForKey("benchmarkscore"), 1, 3);
				Assert.Equal(1, DOPProgressTracker.SharedTracker.GeneralScoreForKey("applicationdidrunbenchmark"));
			}, benchmarked: false);
		}
	}
}
