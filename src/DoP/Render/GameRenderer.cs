using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DoP.Data;
using DoP.GameplayElements;
using DoP.Helpers;
using DoP.States;

namespace DoP.Render
{
	/// <summary>
	/// Draws a gameplay. It owns the camera and the renderers of the sky, line gaps, snow, stars,
	/// edge grid and playfield, builds them for the gameplay's Theme when it is added to the game,
	/// updates them and draws them from back to front with the pieces in between.
	/// The camera looks down -Z and fits the playfield's width (times Theme.CameraOverdraw) to the
	/// screen, with the bottom of the screen at world height 0.
	/// </summary>
	public class GameRenderer : DrawableGameComponent
	{
		#region Fields

		static float introDuration = 2.5f;

		Gameplay gameplay;
		Theme theme;
		Camera camera;
		bool introEnabled = true;
		float introTime;
		Vector3 placedTarget;
		float placedDistance;

		SkyRenderer skyRenderer;
		GapRenderer gapRenderer;
		SnowRenderer snowRenderer;
		StargateRenderer stargateRenderer;
		EdgeGridRenderer edgeGridRenderer;
		PlayfieldRenderer playfieldRenderer;
		List<GameRendererComponent> components = new List<GameRendererComponent>();

		List<Piece> pieces = new List<Piece>();
		List<Piece> hintPieces = new List<Piece>();
		List<Piece> failHintPieces = new List<Piece>();
		Piece failPiece;
		Piece goldPiece;
		Dictionary<Piece, PieceModel> pieceModels = new Dictionary<Piece, PieceModel>();
		List<Piece> drawnPieces = new List<Piece>();
		BasicEffect pieceEffect;

		Color[][] cloudSourceColors;
		bool restorePending;
		int restorePalette, restoreCloudColorIndex;

		/// <summary>
		/// A piece's own look: its colour field as a texture over a box of its cells.
		/// </summary>
		class PieceModel
		{
			public Texture2D Texture;
			public Color[] TextureData;
			public VertexBuffer Front, Side;
			public int FrontCount, SideCount;
		}

		#endregion

		#region Initialization

		public GameRenderer(Game theGame) : base(theGame)
		{
			theme = new Theme();
			camera = new Camera(theGame);
			// Before the playfield (3), after the gameplay (0); drawn under the screen's views (50).
			UpdateOrder = 2;
			DrawOrder = 0;
		}

		public override void Initialize()
		{
			base.Initialize();

			camera.Gameplay = gameplay;
			camera.Up = Vector3.Up;
			introTime = introEnabled ? 0 : introDuration;
			camera.Initialize();
			PlaceCamera();

			if (theme.SkyTextureName != null)
				skyRenderer = Add(new SkyRenderer(Game));
			gapRenderer = Add(new GapRenderer(Game));
			if (theme.ChristmasEdge)
				snowRenderer = Add(new SnowRenderer(Game));
			stargateRenderer = Add(new StargateRenderer(Game));
			edgeGridRenderer = Add(new EdgeGridRenderer(Game));
			playfieldRenderer = Add(new PlayfieldRenderer(Game));
			if (cloudSourceColors != null)
				playfieldRenderer.SetCloudSourceColors(cloudSourceColors);
			foreach (GameRendererComponent component in components)
				component.Initialize();
			if (restorePending)
				playfieldRenderer.RestoreFromSaveWithPaletteColorIndex(restorePalette, restoreCloudColorIndex);

			pieceEffect = new BasicEffect(GraphicsDevice);
			pieceEffect.VertexColorEnabled = true;
			pieceEffect.TextureEnabled = true;

			// The fluid renderer builds its models only once it is initialized.
			UpdatePlayfield();
		}

		T Add<T>(T component) where T : GameRendererComponent
		{
			component.Gameplay = gameplay;
			component.Camera = camera;
			component.Renderer = this;
			components.Add(component);
			return component;
		}

		#endregion

		#region Public accessors

		public Gameplay Gameplay
		{
			get { return gameplay; }
			set { gameplay = value; }
		}

		public Camera Camera
		{
			get { return camera; }
		}

		public Theme Theme
		{
			get { return theme; }
		}

		/// <summary>
		/// Whether the camera flies in from afar when the renderer starts.
		/// </summary>
		public bool IntroEnabled
		{
			get { return introEnabled; }
			set { introEnabled = value; }
		}

		/// <summary>
		/// Height of the playfield, in rows, that fits on the screen.
		/// </summary>
		public float GuiVisiblePlayfieldHeight
		{
			get { return VisibleHeight(); }
		}

		/// <summary>
		/// The playfield row at the top of the screen, following the playfield's vertical offset.
		/// </summary>
		public float RevealedPlayfieldHeight
		{
			get { return VisibleHeight() - gameplay.VerticalOffset + 1; }
		}

		#endregion

		#region Gameplay calls

		public void UpdatePlayfield()
		{
			if (playfieldRenderer == null)
				return;
			playfieldRenderer.CreateModel();
			edgeGridRenderer.CreateModel();
			stargateRenderer.CreateModel();
		}

		public void Reset()
		{
			if (playfieldRenderer == null)
				return;
			playfieldRenderer.Reset();
			if (skyRenderer != null)
				skyRenderer.Reset();
		}

		public void LevelUp()
		{
			if (playfieldRenderer == null)
				return;
			playfieldRenderer.LevelUp();
			if (skyRenderer != null)
				skyRenderer.LevelUp();
		}

		public void SpawnSkyTitle(string text)
		{
			if (skyRenderer != null)
				skyRenderer.SpawnTitle(text);
		}

		public void SetCloudSourceColors(Color[][] colors)
		{
			cloudSourceColors = colors;
			if (playfieldRenderer != null)
				playfieldRenderer.SetCloudSourceColors(colors);
		}

		public void RepaintPlayfieldFromColorMap()
		{
			if (playfieldRenderer == null)
				return;
			playfieldRenderer.RepaintFromColorMap();
			playfieldRenderer.TransferColorFieldData();
			if (!PerformanceProfile.AllowFluidSimulation)
				playfieldRenderer.CreateModel();
		}

		/// <summary>
		/// A save is restored before the renderer is added to the game, so the palette is handed on
		/// once the playfield renderer exists.
		/// </summary>
		public void RestoreFromSaveWithPaletteColorIndex(int palette, int cloudColorIndex)
		{
			restorePending = true;
			restorePalette = palette;
			restoreCloudColorIndex = cloudColorIndex;
			if (playfieldRenderer != null)
				playfieldRenderer.RestoreFromSaveWithPaletteColorIndex(palette, cloudColorIndex);
		}

		public void SaveToData(SaveData save)
		{
			if (playfieldRenderer == null)
				return;
			save.Palette = playfieldRenderer.CurrentPalette;
			save.CloudColorIndex = playfieldRenderer.CurrentCloudColor;
		}

		public void AddPiece(Piece piece)
		{
			pieces.Add(piece);
		}

		public void RemovePiece(Piece piece)
		{
			pieces.Remove(piece);
		}

		public void AddHintPiece(Piece piece)
		{
			hintPieces.Add(piece);
		}

		public void RemoveHintPiece(Piece piece)
		{
			hintPieces.Remove(piece);
		}

		public void AddFailHintPiece(Piece piece)
		{
			failHintPieces.Add(piece);
		}

		public void RemoveFailHintPiece(Piece piece)
		{
			failHintPieces.Remove(piece);
		}

		public void SetFailPiece(Piece piece)
		{
			failPiece = piece;
		}

		public void SetGoldPiece(Piece piece)
		{
			goldPiece = piece;
		}

		#endregion

		#region Camera

		float VisibleHeight()
		{
			return gameplay.Playfield.Width * theme.CameraOverdraw / Game.GraphicsDevice.Viewport.AspectRatio;
		}

		/// <summary>
		/// Puts the camera where the playfield fits, or on its way there during the intro, and
		/// rebuilds its matrices when that place changed.
		/// </summary>
		void PlaceCamera()
		{
			float height = VisibleHeight();
			Vector3 target = new Vector3(gameplay.Playfield.Width * 0.5f, height * 0.5f, 0);
			float distance = height * 0.5f / (float)Math.Tan(camera.FieldOfView * 0.5f);
			float intro = 1 - MathHelper.SmoothStep(0, 1, Math.Min(introTime / introDuration, 1));
			distance *= 1 + 2 * intro;
			if (target == placedTarget && distance == placedDistance)
				return;
			placedTarget = target;
			placedDistance = distance;
			camera.Origin = target;
			camera.Target = target;
			camera.Position = target + new Vector3(0, 0, distance);
			camera.Update();
		}

		#endregion

		#region Update and Draw

		public override void Update(GameTime gameTime)
		{
			if (gameplay == null || playfieldRenderer == null)
				return;
			introTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
			PlaceCamera();
			camera.Update(gameTime);
			foreach (GameRendererComponent component in components)
				component.Update(gameTime);
			stargateRenderer.ForcePower = gapRenderer.Power;
			stargateRenderer.ForceY = gapRenderer.AverageY;
		}

		public override void Draw(GameTime gameTime)
		{
			if (gameplay == null || playfieldRenderer == null)
				return;

			if (skyRenderer != null)
				skyRenderer.DrawSkyWithGameTime(gameTime);
			gapRenderer.DrawBackGapWithGameTime(gameTime);
			if (snowRenderer != null)
				snowRenderer.DrawBackSnowWithGameTime(gameTime);
			stargateRenderer.Draw(gameTime);

			playfieldRenderer.StartDrawingModels();
			playfieldRenderer.DrawBackWithGameTime(gameTime);
			playfieldRenderer.DrawBackGlowWithGameTime(gameTime);
			playfieldRenderer.StartDrawingModels();
			playfieldRenderer.DrawSideModelWithGameTime(gameTime);
			playfieldRenderer.DrawFrontModelWithGameTime(gameTime);
			playfieldRenderer.DrawInsideWithGameTime(gameTime);
			playfieldRenderer.DrawFrontWithGameTime(gameTime);
			playfieldRenderer.DrawFrontGlowWithGameTime(gameTime);

			// The edges lie on the playfield's front face, so they are drawn over it.
			GraphicsDevice.DepthStencilState = DepthStencilState.None;
			if (PerformanceProfile.RenderDetailedGrid)
			{
				edgeGridRenderer.DrawBottomLayerWithGameTime(gameTime);
				edgeGridRenderer.DrawTopLayerWithGameTime(gameTime);
			}
			else
			{
				edgeGridRenderer.DrawModelWithGameTime(gameTime);
			}

			DrawPieces();

			gapRenderer.DrawFrontGapWithGameTime(gameTime);
			if (snowRenderer != null)
				snowRenderer.DrawFrontSnowWithGameTime(gameTime);
		}

		/// <summary>
		/// Moving, gold, fail and fail hint pieces are drawn as boxes in front of the playfield with
		/// their glow added on top; hint pieces only add their glow to the cells they cover.
		/// </summary>
		void DrawPieces()
		{
			pieceEffect.View = camera.View;
			pieceEffect.Projection = camera.Projection;
			GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
			GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

			drawnPieces.Clear();
			foreach (Piece piece in pieces)
				DrawPiece(piece, true);
			if (goldPiece != null)
				DrawPiece(goldPiece, true);
			if (failPiece != null)
				DrawPiece(failPiece, true);
			foreach (Piece piece in failHintPieces)
				DrawPiece(piece, true);
			foreach (Piece piece in hintPieces)
				DrawPiece(piece, false);

			// Models of pieces no longer shown are let go.
			List<Piece> gone = null;
			foreach (Piece piece in pieceModels.Keys)
			{
				if (!drawnPieces.Contains(piece))
					(gone = gone ?? new List<Piece>()).Add(piece);
			}
			if (gone != null)
			{
				foreach (Piece piece in gone)
				{
					DisposeModel(pieceModels[piece]);
					pieceModels.Remove(piece);
				}
			}
			GraphicsDevice.BlendState = BlendState.Opaque;
		}

		void DrawPiece(Piece piece, bool body)
		{
			drawnPieces.Add(piece);
			PieceModel model;
			if (!pieceModels.TryGetValue(piece, out model))
			{
				model = CreatePieceModel(piece);
				pieceModels[piece] = model;
			}

			// The piece paints itself over time, so its colours are sent every frame.
			Field<Vector3> colors = piece.ColorField;
			for (int y = 0; y < colors.Height; y++)
			{
				for (int x = 0; x < colors.Width; x++)
					model.TextureData[x + y * colors.Width] = new Color(colors.Values[y][x]);
			}
			GraphicsDevice.Textures[0] = null;
			model.Texture.SetData(model.TextureData);

			pieceEffect.World = piece.WorldMatrix * gameplay.PlayfieldWorld;
			pieceEffect.Texture = model.Texture;
			if (body)
			{
				GraphicsDevice.BlendState = BlendState.Opaque;
				pieceEffect.DiffuseColor = Vector3.One;
				DrawBuffer(model.Side, model.SideCount);
				DrawBuffer(model.Front, model.FrontCount);
			}
			if (piece.Glow > 0)
			{
				GraphicsDevice.BlendState = BlendState.Additive;
				pieceEffect.DiffuseColor = new Vector3(piece.Glow * 0.6f);
				DrawBuffer(model.Front, model.FrontCount);
				pieceEffect.DiffuseColor = Vector3.One;
			}
		}

		void DrawBuffer(VertexBuffer buffer, int count)
		{
			if (buffer == null || count == 0)
				return;
			pieceEffect.CurrentTechnique.Passes[0].Apply();
			GraphicsDevice.SetVertexBuffer(buffer);
			GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count / 3);
		}

		PieceModel CreatePieceModel(Piece piece)
		{
			PieceModel model = new PieceModel();
			Field<Vector3> colors = piece.ColorField;
			model.Texture = new Texture2D(GraphicsDevice, colors.Width, colors.Height, false, SurfaceFormat.Color);
			model.TextureData = new Color[colors.Width * colors.Height];
			// The shape's mask is shared and left as it is; a copy learns which cells neighbour,
			// so that only the outer sides get walls.
			Grid cells = new Grid(piece.Grid.Height, piece.Grid.Width);
			for (int y = 0; y < cells.Height; y++)
			{
				for (int x = 0; x < cells.Width; x++)
				{
					if (piece.Grid.Cells[y][x].Full)
						cells.Fill(new Point(x, y));
				}
			}
			cells.UpdateCellNeighbors();
			ModelBuilder.CreateFrontModelForTextureGridGutterInsetDepthFrontColorSideColorGraphicsDevice(cells, model.Texture, 0, 0, 0.5f, Color.White, theme.AmbientColor, GraphicsDevice, ref model.Front, out model.FrontCount);
			ModelBuilder.CreateSideModelForTextureGridGutterInsetDepthFrontColorSideColorGraphicsDevice(cells, model.Texture, 0, 0, 0.5f, Color.White, theme.AmbientColor, GraphicsDevice, ref model.Side, out model.SideCount);
			return model;
		}

		static void DisposeModel(PieceModel model)
		{
			model.Texture.Dispose();
			if (model.Front != null)
				model.Front.Dispose();
			if (model.Side != null)
				model.Side.Dispose();
		}

		#endregion

		#region Unloading

		/// <summary>
		/// Lets go of the sub-renderers, the camera's listeners and the piece models; the renderer
		/// cannot draw again afterwards.
		/// </summary>
		public void Unload()
		{
			foreach (GameRendererComponent component in components)
			{
				component.Unload();
				component.Dispose();
			}
			components.Clear();
			skyRenderer = null;
			gapRenderer = null;
			snowRenderer = null;
			stargateRenderer = null;
			edgeGridRenderer = null;
			playfieldRenderer = null;
			camera.Unload();
			foreach (PieceModel model in pieceModels.Values)
				DisposeModel(model);
			pieceModels.Clear();
			pieces.Clear();
			hintPieces.Clear();
			failHintPieces.Clear();
			failPiece = null;
			goldPiece = null;
			if (pieceEffect != null)
				pieceEffect.Dispose();
			pieceEffect = null;
			gameplay = null;
		}

		#endregion
	}
}
