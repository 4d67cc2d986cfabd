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
		public void StartShowsTheLoaderThenTheMainMenu()
		{
			GameHost.Play(host =>
			{
				host.Frames(2);
				Assert.IsType<Loader>(host.State);
				host.RunUntilState<MainMenu>();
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
