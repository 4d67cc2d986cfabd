/*
 * Runs the classic gameplay inside a hosted game and checks its renderer in two ways: by comparing
 * pixels read back from an offscreen target before and after cells are filled, and by switching
 * the performance level and checking that the renderer is replaced among the game's components.
 * StartClassic waits for the main menu before it hands the transition a new ClassicGameplay, then
 * runs until that state is active, so both tests begin from the same loaded game.
 */
using System;
using DoP.Helpers;
using DoP.Render;
using DoP.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// The gameplay's renderer as the running game holds it, and the quality level it follows.
	/// </summary>
	[Collection("Game")]
	public class RenderTests
	{
		static ClassicGameplay StartClassic(GameHost host)
		{
			host.RunUntilState<MainMenu>();
			host.Game.Transition.StartTransitionToState(new ClassicGameplay(host.Game));
			return host.RunUntilState<ClassicGameplay>();
		}

		/// <summary>
		/// Draws the gameplay's renderer, with the playfield as it is now, into a target the size
		/// of the screen.
		/// </summary>
		static Color[] Draw(ClassicGameplay g)
		{
			GraphicsDevice device = g.GraphicsDevice;
			// The grid's neighbor data and the renderer's copy of the playfield are refreshed
			// first, because the test changes cells directly without running a frame in between.
			g.Playfield.Grid.UpdateCellNeighbors();
			g.Renderer.UpdatePlayfield();
			// The target matches the viewport, so a pixel index built as x + y * viewport width
			// lands on the same point the camera transform returns.
			RenderTarget2D target = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24);
			device.SetRenderTarget(target);
			device.Clear(Color.Black);
			g.Renderer.Draw(new GameTime());
			// Drawing returns to the back buffer before the pixels are read out of the target,
			// which is then disposed because each call makes a new one.
			device.SetRenderTarget(null);
			Color[] pixels = new Color[target.Width * target.Height];
			target.GetData(pixels);
			target.Dispose();
			return pixels;
		}

		[Fact]
		public void FilledCellsAreDrawnUnlikeEmptyOnes()
		{
			GameHost.Play(host =>
			{
				ClassicGameplay g = StartClassic(host);
				GraphicsDevice device = host.Game.GraphicsDevice;
				// An empty board, then three blocks on the lowest row the camera shows.
				int row = 1;
				// Walks up from row 1 until the centre of that row's cell maps inside the bottom
				// pixel row; e.g. if row 1 projects to Y 1100 on a 1080-high screen, row becomes 2
				// and is tested again.
				while (g.TransformWorldCoordinateToScreen(new Vector3(1.5f, row + 0.5f, 0)).Y > device.Viewport.Height - 1)
					row++;
				for (int y = 1; y <= g.Playfield.Height; y++)
				{
					for (int x = 1; x <= g.Playfield.Width; x++)
						g.Playfield.Grid.Clear(new Point(x, y));
				}
				Color[] empty = Draw(g);
				for (int x = 1; x <= 3; x++)
					g.Playfield.Grid.Fill(new Point(x, row));
				Color[] board = Draw(g);

				// Filling changes the filled cells more than any empty cell away from their glow.
				int leastFilled = int.MaxValue, mostEmpty = 0;
				for (int x = 1; x <= g.Playfield.Width; x++)
				{
					Vector3 p = g.TransformWorldCoordinateToScreen(new Vector3(x + 0.5f, row + 0.5f, 0));
					// Screen coordinates are truncated to whole pixels and flattened row by row: a
					// centre at (200.7, 900.2) on a 1280-wide screen reads index 200 + 900 * 1280.
					int i = (int)p.X + (int)p.Y * device.Viewport.Width;
					int change = Math.Abs(board[i].R - empty[i].R) + Math.Abs(board[i].G - empty[i].G) + Math.Abs(board[i].B - empty[i].B);
					// Columns 4 and 5 count neither as filled nor as empty, which leaves a margin
					// beside the filled block.
					if (x <= 3)
						leastFilled = Math.Min(leastFilled, change);
					else if (x >= 6)
						mostEmpty = Math.Max(mostEmpty, change);
				}
				Assert.True(leastFilled > mostEmpty, "filled " + leastFilled + ", empty " + mostEmpty);
			});
		}

		[Fact]
		public void ChangingTheLevelRebuildsTheRunningGameplaysRenderer()
		{
			Performance before = PerformanceProfile.CurrentPerformance;
			try
			{
				GameHost.Play(host =>
				{
					ClassicGameplay g = StartClassic(host);
					int changes = 0;
					EventHandler counted = (s, e) => changes++;
					PerformanceProfile.PerformanceChanged += counted;
					PerformanceProfile.SetPerformance(Performance.VeryLow, false);
					Assert.False(PerformanceProfile.AllowFluidSimulation || PerformanceProfile.RenderGaps);
					GameRenderer old = g.Renderer;
					PerformanceProfile.SetPerformance(Performance.High, false);
					PerformanceProfile.PerformanceChanged -= counted;

					// Each SetPerformance call must raise the event exactly once, and the handler
					// is detached before this check so nothing later adds to the count.
					Assert.Equal(2, changes);
					Assert.True(PerformanceProfile.RenderDetailedGrid && PerformanceProfile.AllowFluidSimulation);
					Assert.Equal(2, PerformanceProfile.SkyLayers);
					Assert.NotSame(old, g.Renderer);
					Assert.Contains(g.Renderer, host.Game.Components);
					Assert.DoesNotContain(old, host.Game.Components);
					host.Frames(5);
				});
			}
			finally
			{
				// Saves the earlier level again, so the tests that follow start from the level
				// they found.
				PerformanceProfile.SetPerformance(before, true);
			}
		}
	}
}
