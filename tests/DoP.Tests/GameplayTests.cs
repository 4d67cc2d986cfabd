using System.Collections.Generic;
using System.IO;
using System.Linq;
using DoP.Data;
using DoP.GameplayElements;
using DoP.Other;
using DoP.Players;
using DoP.Render;
using DoP.States;
using DoP.Tutorials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Xunit;

namespace DoP.Tests
{
	/// <summary>
	/// The rules of play on the gameplay classes as the gameplay states join them: a board of full
	/// cells that pieces are mined out of, downwards; emptied rows float to the top and the gap
	/// they leave closes.
	/// </summary>
	[Collection("Graphics")]
	public class GameplayTests
	{
		private readonly GraphicsFixture fixture;

		public GameplayTests(GraphicsFixture theFixture)
		{
			fixture = theFixture;
		}

		/// <summary>
		/// A playfield drawn top row first ('#' full), filled then carved as ClassicGameplay does,
		/// with a RowFloated listener as every gameplay attaches.
		/// </summary>
		Playfield Board(params string[] rows)
		{
			Playfield playfield = new Playfield(fixture.Game, rows.Length, rows[0].Length);
			playfield.Grid.RowFloated += (grid, e) => { };
			for (int y = 1; y <= playfield.Height; y++) {
				for (int x = 1; x <= playfield.Width; x++) {
					playfield.Grid.Fill(new Point(x, y));
				}
			}
			for (int y = 1; y <= playfield.Height; y++) {
				for (int x = 1; x <= playfield.Width; x++) {
					if (rows[playfield.Height - y][x - 1] != '#') {
						playfield.Grid.Clear(new Point(x, y));
					}
				}
			}
			playfield.Grid.UpdateCellNeighbors();
			return playfield;
		}

		static List<TetrominoPath> Paths(Grid grid, TetrominoShape shape, out List<TetrominoPath> fails)
		{
			List<TetrominoPath> successes = new List<TetrominoPath>();
			fails = new List<TetrominoPath>();
			Generator.GeneratePathsForTetrominoOnGridSuccessesFails(Tetromino.TetrominoWithShapeRotationAtXY(shape, 0, 0, 0), grid, successes, fails);
			return successes;
		}

		static Piece MoveToEnd(Piece piece)
		{
			for (int frame = 0; frame < 600; frame++) {
				piece.MoveAlongPathWithElapsedDisplayLevel(1 / 60f, 3);
			}
			return piece;
		}

		[Fact]
		public void MiningEmptiesRowsAndTheSignatureMarksWhich()
		{
			// A T standing on its tip: rows 1 and 3 hold only the T, row 2 one more block.
			Playfield playfield = Board(
				"####",
				"####",
				"#...",
				"##.#",
				"#...");
			List<int> cleared = new List<int>();
			playfield.rowCleared += (sender, e) => cleared.Add(e.RowIndex);

			int signature, baseRef;
			playfield.MineReturnClearSignatureBaseRef(Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._180, 0, 0), out signature, out baseRef);

			Assert.Equal(0b101, signature);
			Assert.Equal(1, baseRef);
			Assert.Equal(new[] { 3, 1 }, cleared);
			Assert.Equal(2, LineClearPattern.PatternForSignature(signature).LinesCleared);
			// Row 2's block is now the bottom row; the rest came back full from the top.
			Grid grid = playfield.Grid;
			Assert.Equal(1, grid.Rows[1].FullCellsCount);
			Assert.True(grid.Cells[1][4].Full);
			Assert.All(Enumerable.Range(2, 4), y => Assert.True(grid.Rows[y].fullExceptGutter));
			Assert.Equal(new[] { 1f, 1f, 0f, 0f, 0f }, Enumerable.Range(1, 5).Select(y => grid.Rows[y].Gap.Value));
		}

		[Fact]
		public void APieceFollowsItsFoundPathOutAndABlockedOneGetsAFailPath()
		{
			// The O under the top row can only leave by dropping into the cave, moving right
			// over the ledge and dropping out; the O in the top two rows sits on full blocks.
			Playfield playfield = Board(
				"####",
				"####",
				"####",
				"....",
				"....",
				"##..",
				"##..");
			Grid grid = playfield.Grid;
			List<TetrominoPath> fails;
			List<TetrominoPath> paths = Paths(grid, TetrominoShape.O, out fails);

			TetrominoPath path = paths.Single(p => p.Start.Position == new Point(0, 3));
			TetrominoAction[] D = { TetrominoAction.MoveDown }, R = { TetrominoAction.MoveRight };
			Assert.Equal(D.Concat(D).Concat(R).Concat(R).Concat(D).Concat(D).Concat(D), path.Nodes.Skip(1).Select(n => n.Action));
			Assert.True(path.Nodes.Last().Position.Y < -1);
			grid.ClearTetromino(path.Start);
			Assert.All(path.Nodes.Skip(1), n => Assert.True(grid.IsFreeUnderTetromino(n)));
			grid.FillTetromino(path.Start);

			Piece piece = MoveToEnd(Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(path, playfield, 3));
			Assert.Equal(path.Nodes.Count - 1, piece.Step);
			Assert.True(piece.Position.Y < -1);

			// The fail path ends at the first blocked pose, and its piece stays above it.
			TetrominoPath fail = fails.Single(p => p.Start.Position == new Point(0, 4));
			Assert.True(fail.FailedPath);
			Assert.Equal(new Point(0, 3), fail.Nodes.Last().Position);
			Assert.False(grid.IsFreeUnderTetromino(fail.Nodes.Last()));
			Piece failPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(fail, playfield, 3);
			failPiece.Fail = true;
			MoveToEnd(failPiece);
			Assert.Equal(fail.Nodes.Count - 2, failPiece.Step);
			Assert.Equal(4, failPiece.Position.Y);
		}

		[Fact]
		public void TheGeneratorRefillsABagWithNoPathAndPicksTheCheapestShape()
		{
			// Full and empty alternate in the bottom row: an O can't leave anywhere. The
			// T pointing down on the gold blocks leaves cheapest (gold takes 100 off its cost).
			Playfield playfield = Board(
				"#####",
				"#####",
				"#####",
				".#.#.");
			Tetromino gold = Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.T, TetrominoRotation._270, 1, 0);
			playfield.Grid.MarkGoldTetromino(gold);
			TetrominoBag bag = new TetrominoBag();
			bag.AddNewSet();
			foreach (TetrominoShape shape in new[] { TetrominoShape.I, TetrominoShape.J, TetrominoShape.L, TetrominoShape.S, TetrominoShape.T, TetrominoShape.Z }) {
				bag.RemoveTetromino(Tetromino.TetrominoWithShapeRotationAtXY(shape, 0, 0, 0));
			}

			TetrominoSelection selection = Generator.SelectNextTetrominoOnGridFromBagThreshold(playfield.Grid, bag, -1000);

			Assert.Equal(TetrominoShape.T, selection.Tetromino.Shape);
			TetrominoPath cheapest = selection.Paths.OrderBy(p => p.Cost).First();
			Assert.Equal(gold, cheapest.Start);
			Assert.Equal(cheapest.Cost, selection.Cost);
			Assert.True(selection.Cost < -90);
			Assert.Equal(8, bag.GetRandomOrder().Count);
		}

		[Fact]
		public void AnIInAPocketLeavesByAWallKick()
		{
			// The lying I is walled in but for a one-wide shaft in the first column, under and
			// over its first block: neither a move nor a plain turn (into the second or third
			// column) is free; a turn kicked one or two columns sideways, into the shaft, is.
			Playfield playfield = Board(
				"####",
				".###",
				"####",
				".###",
				".###",
				".###");
			List<TetrominoPath> fails;
			List<TetrominoPath> paths = Paths(playfield.Grid, TetrominoShape.I, out fails);

			TetrominoPath path = paths.Single(p => p.Start.Equals(Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.I, TetrominoRotation._90, 1, 2)));
			Tetromino kicked = path.Nodes[1];
			Assert.Contains(kicked.Action, new[] { TetrominoAction.RotateClockwiseSpecial, TetrominoAction.RotateCounterClockwiseSpecial });
			Assert.All(Enumerable.Range(2, 4), y => Assert.True(kicked.CoversCoordinate(new Point(1, y))));
			Assert.All(path.Nodes.Skip(2), n => Assert.Equal(TetrominoAction.MoveDown, n.Action));
			Assert.True(path.Nodes.Last().Position.Y < -1);
		}

		[Fact]
		public void ALooseGroupClosesTheGapAndHitsTheRowsAbove()
		{
			// The T in the bottom rows hangs apart from the rest; mining the I frees the row
			// between them.
			Playfield playfield = Board(
				"########",
				"########",
				"....####",
				".#......",
				"###.....");
			Orphan orphan = Assert.Single(playfield.Orphans);
			Assert.Equal(TetrominoShape.T, orphan.Shape);
			Assert.Equal(new[] { 1, 3, 1, 2 }, new[] { orphan.Left, orphan.Right, orphan.Bottom, orphan.Top });

			int signature, baseRef;
			playfield.MineReturnClearSignatureBaseRef(Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.I, TetrominoRotation._90, 5, 1), out signature, out baseRef);
			Assert.Equal(1, signature);
			Assert.Empty(playfield.Orphans);
			Assert.True(playfield.NeedsToClear);

			List<PlayfieldCollisionEventArgs> hits = new List<PlayfieldCollisionEventArgs>();
			playfield.CollisionEvent += (sender, e) => hits.Add(e);
			int frames = 0;
			while (playfield.ContractWithElapsed(1 / 60f)) {
				frames++;
				Assert.True(frames < 120);
			}
			PlayfieldCollisionEventArgs hit = Assert.Single(hits);
			Assert.Equal(new Point(2, 3), new Point(hit.X, hit.Y));
			Assert.True(hit.Power > 0);
			Assert.All(playfield.Grid.Rows, row => Assert.Equal(0, row.VerticalOffset));
		}

		[Fact]
		public void TheFluidKeepsTheColourAboveItsSolvedRowsAndAResetCloudFadesInAgain()
		{
			Playfield playfield = Board(
				"####",
				"####",
				"####",
				"####");
			Fluid fluid = new Fluid(playfield.Grid, playfield.VelocityField, playfield.PressureField, playfield.ColorField, 1);
			playfield.ColorField.Values[10][6] = new Vector3(1, 0.5f, 0);
			fluid.UpdateWithElapsedRows(0.05f, 1);
			Assert.Equal(new Vector3(1, 0.5f, 0), playfield.ColorField.Values[10][6]);

			// A cloud that has lived its fade-in, reset in the middle of an empty board.
			Playfield empty = Board(Enumerable.Repeat("........", 8).ToArray());
			Cloud cloud = new Cloud(new Vector2(4, 4), Vector2.Zero, new[] { Color.White });
			cloud.UpdateWithGameTimeGrid(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(3)), empty.Grid);
			cloud.ResetCloud(new Vector2(4, 4), Vector2.Zero, new[] { Color.White });
			Assert.Equal(5, cloud.Spinners.Count);
			cloud.PaintToFluid(new Fluid(empty.Grid, empty.VelocityField, empty.PressureField, empty.ColorField, 1));
			Assert.All(empty.ColorField.Values, row => Assert.All(row, c => Assert.Equal(Vector3.Zero, c)));
		}

		[Fact]
		public void TimersStayOnTheirWaveForAnyPhaseAndTurnWithTheirDirection()
		{
			Assert.InRange(GameTimer.TimerStatic(1, -1000.3f), -1, 1);
			float increasing = GameTimer.TimerCyclic(1, -1000.3f, true);
			Assert.InRange(increasing, -1, 1);
			Assert.Equal(-increasing, GameTimer.TimerCyclic(1, -1000.3f, false), 4);
		}

		[Fact]
		public void APlayerWithoutAGameSelectsNothing()
		{
			Assert.Null(new TouchControlPlayer(fixture.Game).SelectTetrominoToMine());
		}

		[Fact]
		public void AGameInProgressSurvivesTheBsonRoundTrip()
		{
			Playfield playfield = Board(
				"####",
				"####",
				"####",
				"....",
				"....",
				"##..",
				"##..");
			List<TetrominoPath> fails;
			List<TetrominoPath> paths = Paths(playfield.Grid, TetrominoShape.O, out fails);
			Piece falling = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(paths.Single(p => p.Start.Position == new Point(0, 3)), playfield, 3);
			for (int frame = 0; frame < 30; frame++) {
				falling.MoveAlongPathWithElapsedDisplayLevel(1 / 60f, 3);
			}
			Assert.InRange(falling.Step, 1, falling.Path.Nodes.Count - 2);
			Piece goldPiece = Piece.PieceFromTetrominoPathPlayfieldDisplayLevel(paths.Single(p => p.Start.Position == new Point(0, -1)), playfield, 3);
			goldPiece.Gold = true;
			int signature, baseRef;
			playfield.MineReturnClearSignatureBaseRef(goldPiece.Path.Start, out signature, out baseRef);

			// Filled as Gameplay.CreateSaveData fills it.
			SaveData save = new SaveData();
			save.GameState = DOPGameState.ClassicGameplay;
			save.Playfield = new Field<bool>(playfield.Height, playfield.Width);
			for (int y = 1; y <= playfield.Height; y++) {
				save.RowGaps.Add(playfield.Grid.Rows[y].Gap);
				for (int x = 1; x <= playfield.Width; x++) {
					save.Playfield.Values[y - 1][x - 1] = playfield.Grid.Cells[y][x].Full;
				}
			}
			save.VelocityField = playfield.VelocityField;
			save.VelocityField.Values[3][2] = new Vector2(-1, 0.5f);
			save.ColorField = playfield.ColorField;
			save.ColorField.Values[5][7] = new Vector3(0.25f, 0.5f, 1);
			save.TetrominoBag = new TetrominoBag();
			save.TetrominoBag.AddNewSet();
			save.NextTetromino = TetrominoShape.L;
			save.FallingPieces = new List<Piece> { falling, goldPiece };
			save.CurrentFallingPiece = 1;
			save.GoldTetromino = Tetromino.TetrominoWithShapeRotationAtXY(TetrominoShape.J, TetrominoRotation._270, 2, 4);
			save.Score = 4800;
			save.Time = 12.5;
			save.Statistics = new Statistics();
			save.Statistics.BlockShapesMined[(int)TetrominoShape.O] = 2;
			save.Statistics.SimultaneousLinesCleared[2] = 1;
			save.Statistics.TotalGoldMined = 1;

			// Written and read as TalroDor's saveStateAction and LoadSaveGameData do (with the
			// same BSON classes, which Newtonsoft.Json marks obsolete).
#pragma warning disable 618
			MemoryStream stream = new MemoryStream();
			new JsonSerializer().Serialize(new BsonWriter(stream), save);
			stream.Position = 0;
			SaveData loaded = new JsonSerializer().Deserialize<SaveData>(new BsonReader(stream));
#pragma warning restore 618

			Assert.Equal(DOPGameState.ClassicGameplay, loaded.GameState);
			Assert.Equal(save.Playfield.Values, loaded.Playfield.Values);
			Assert.Equal(save.RowGaps.Select(g => g.Value), loaded.RowGaps.Select(g => g.Value));
			Assert.Contains(loaded.RowGaps, g => g.Value > 0);
			Assert.Equal(save.VelocityField.Values, loaded.VelocityField.Values);
			Assert.Equal(save.ColorField.Values, loaded.ColorField.Values);
			Assert.Equal(7, loaded.TetrominoBag.GetRandomOrder().Count);
			Assert.Equal(TetrominoShape.L, loaded.NextTetromino);
			Assert.Equal(1, loaded.CurrentFallingPiece);
			Assert.Equal(save.GoldTetromino, loaded.GoldTetromino);
			Assert.Equal(new[] { 4800.0, 12.5 }, new[] { loaded.Score, loaded.Time });
			Assert.Equal(save.Statistics.BlockShapesMined, loaded.Statistics.BlockShapesMined);
			Assert.Equal(save.Statistics.SimultaneousLinesCleared, loaded.Statistics.SimultaneousLinesCleared);
			Assert.Equal(1, loaded.Statistics.TotalGoldMined);
			Assert.Equal(2, loaded.FallingPieces.Count);
			for (int i = 0; i < 2; i++) {
				Piece before = save.FallingPieces[i], after = loaded.FallingPieces[i];
				Assert.Equal(before.Path.Nodes, after.Path.Nodes);
				Assert.Equal(before.Path.Nodes.Select(n => n.Action), after.Path.Nodes.Select(n => n.Action));
				Assert.Equal(new object[] { before.Step, before.StepProgress, before.Gold, before.Position }, new object[] { after.Step, after.StepProgress, after.Gold, after.Position });
			}
			// A restored piece goes on along its path once it has its playfield again.
			Piece restored = loaded.FallingPieces[0];
			restored.SetPlayfield(playfield);
			MoveToEnd(restored);
			Assert.Equal(falling.Path.Nodes.Last(), restored.Tetromino);
		}
	}

	/// <summary>
	/// A tutorial goal in a running TutorialGameplay.
	/// </summary>
	[Collection("Game")]
	public class TutorialGoalTests
	{
		[Fact]
		public void ClearingARowCompletesTheClearRowStage()
		{
			GameHost.Play(host =>
			{
				host.RunUntilState<MainMenu>();
				host.Game.Transition.StartTransitionToState(host.Game.GetState(DOPGameState.TutorialGameplay));
				TutorialGameplay gameplay = host.RunUntilState<TutorialGameplay>();
				Tutorial tutorial = host.Game.Components.OfType<Tutorial>().Single();
				List<string> titles = new List<string>();
				gameplay.TutorialTitleChanged += (sender, title) => titles.Add(title);
				tutorial.StartStage(4);
				host.Frames(5);
				Assert.IsType<ClearLineGoal>(tutorial.ActiveGoal);

				// The finger on the middle of the I that is all that is left of the bottom row.
				Player player = host.Game.Components.OfType<Player>().Single();
				Grid grid = gameplay.Playfield.Grid;
				int x = gameplay.Playfield.Width - 1;
				Vector3 cell = new Vector3(x + 0.5f, 1.5f + grid.Rows[1].VerticalOffset, 0);
				Assert.Equal(new Point(x, 1), player.CoordinateOfTouchLocationZ(player.TouchLocationOfWorldPositionState(cell, TouchLocationState.Pressed), 0));
				host.Tap(player.TouchLocationOfWorldPositionState(cell, TouchLocationState.Pressed).Position);

				host.RunUntil(() => titles.Contains("Row cleared!"), 5);
				Assert.Equal(1, gameplay.Statistics.SimultaneousLinesCleared[1]);
				Assert.Equal(4, tutorial.CurrentStep);
				host.RunUntil(() => tutorial.CurrentStep == 5, 5);
				Assert.IsType<ClearFourLinesGoal>(tutorial.ActiveGoal);
			});
		}
	}
}
