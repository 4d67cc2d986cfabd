using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Artificial.Structure;
using DoP.GameplayElements;
using DoP.Other;

namespace DoP.Render
{
	/// <summary>
	/// Builds triangle lists over a grid, in the grid's own units: cell (x, y) spans x..x+1 and
	/// y..y+1, raised by its row's VerticalOffset. Texture coordinates into a colour field texture
	/// follow the field's layout of four samples per cell after a one-sample border. Triangles turn
	/// counter-clockwise toward the face they show.
	/// </summary>
	public static class ModelBuilder
	{
		static List<VertexPositionColorTexture> vertices = new List<VertexPositionColorTexture>();

		/// <summary>
		/// The walls of the full cells' open sides, inset from the cell edge, from z 0 back to -depth.
		/// </summary>
		public static void CreateSideModelForTextureGridGutterInsetDepthFrontColorSideColorGraphicsDevice(Grid grid, Texture2D texture, int gutter, float inset, float depth, Color frontColor, Color sideColor, GraphicsDevice graphicsDevice, ref VertexBuffer vertexBuffer, out int vertexCount)
		{
			vertices.Clear();
			for (int y = gutter; y < grid.Height - gutter; y++)
			{
				for (int x = gutter; x < grid.Width - gutter; x++)
				{
					GridCell cell = grid.Cells[y][x];
					if (!cell.Full)
						continue;
					float x0, x1, y0, y1, offset = grid.Rows[y].VerticalOffset;
					FaceOfCell(cell, x, y, inset, out x0, out x1, out y0, out y1);
					if (!cell.Left)
						AddWall(texture, gutter, sideColor, x0, y0, x0, y1, offset, depth);
					if (!cell.Top)
						AddWall(texture, gutter, sideColor, x0, y1, x1, y1, offset, depth);
					if (!cell.Right)
						AddWall(texture, gutter, sideColor, x1, y1, x1, y0, offset, depth);
					if (!cell.Bottom)
						AddWall(texture, gutter, sideColor, x1, y0, x0, y0, offset, depth);
				}
			}
			Upload(graphicsDevice, ref vertexBuffer, out vertexCount);
		}

		/// <summary>
		/// The flat front of the full cells at z 0, inset from the open sides.
		/// </summary>
		public static void CreateFrontModelForTextureGridGutterInsetDepthFrontColorSideColorGraphicsDevice(Grid grid, Texture2D texture, int gutter, float inset, float depth, Color frontColor, Color sideColor, GraphicsDevice graphicsDevice, ref VertexBuffer vertexBuffer, out int vertexCount)
		{
			vertices.Clear();
			for (int y = gutter; y < grid.Height - gutter; y++)
			{
				for (int x = gutter; x < grid.Width - gutter; x++)
				{
					GridCell cell = grid.Cells[y][x];
					if (!cell.Full)
						continue;
					float x0, x1, y0, y1, offset = grid.Rows[y].VerticalOffset;
					FaceOfCell(cell, x, y, inset, out x0, out x1, out y0, out y1);
					Vector3 a = new Vector3(x0, y0 + offset, 0), b = new Vector3(x1, y0 + offset, 0);
					Vector3 c = new Vector3(x1, y1 + offset, 0), d = new Vector3(x0, y1 + offset, 0);
					AddQuad(a, b, c, d, frontColor,
						FieldCoordinate(texture, gutter, x0, y0), FieldCoordinate(texture, gutter, x1, y0),
						FieldCoordinate(texture, gutter, x1, y1), FieldCoordinate(texture, gutter, x0, y1));
				}
			}
			Upload(graphicsDevice, ref vertexBuffer, out vertexCount);
		}

		/// <summary>
		/// One quad at the given depth that carries the whole playfield mask. The mask holds the
		/// grid raised by textureEnlargement gutters and framed by edgeExtension cells on each side.
		/// </summary>
		public static VertexPositionColorTexture[] CreateModel(Grid grid, RenderTarget2D mask, float edgeExtension, int textureEnlargement, int gutter, Color color, float depth, GraphicsDevice graphicsDevice)
		{
			float x0 = gutter - edgeExtension;
			float x1 = grid.Width - gutter + edgeExtension;
			float y0 = gutter - textureEnlargement * gutter - edgeExtension;
			float y1 = grid.Height + gutter + edgeExtension;
			vertices.Clear();
			AddQuad(new Vector3(x0, y0, depth), new Vector3(x1, y0, depth), new Vector3(x1, y1, depth), new Vector3(x0, y1, depth), color,
				new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1));
			return vertices.ToArray();
		}

		/// <summary>
		/// Star quads over the empty cells inside the gutter, at the depth of the blocks' backs,
		/// kept inset away from full neighbours. The star texture repeats every four cells and is
		/// shifted by textureOffset rows.
		/// </summary>
		public static void CreateStargateModelForTextureGridGutterInsetTextureOffsetGraphicsDevice(Grid grid, Texture2D texture, int gutter, float inset, int textureOffset, GraphicsDevice graphicsDevice, DynamicArray<VertexPositionColorTexture> vertexArray)
		{
			const float repeat = 0.25f;
			vertices.Clear();
			for (int y = gutter; y < grid.Height - gutter; y++)
			{
				float offset = grid.Rows[y].VerticalOffset;
				for (int x = gutter; x < grid.Width - gutter; x++)
				{
					GridCell cell = grid.Cells[y][x];
					if (cell.Full)
						continue;
					float x0 = x + (cell.Left ? inset : 0);
					float x1 = x + 1 - (cell.Right ? inset : 0);
					float y0 = y + (cell.Bottom ? inset : 0);
					float y1 = y + 1 - (cell.Top ? inset : 0);
					AddQuad(new Vector3(x0, y0 + offset, -0.5f), new Vector3(x1, y0 + offset, -0.5f), new Vector3(x1, y1 + offset, -0.5f), new Vector3(x0, y1 + offset, -0.5f), Color.White,
						new Vector2(x0, y0 + textureOffset) * repeat, new Vector2(x1, y0 + textureOffset) * repeat,
						new Vector2(x1, y1 + textureOffset) * repeat, new Vector2(x0, y1 + textureOffset) * repeat);
				}
			}
			vertexArray.Clear();
			foreach (VertexPositionColorTexture vertex in vertices)
				vertexArray.Add(vertex);
		}

		/// <summary>
		/// The grid edges as EdgeGridRenderer draws them each frame, baked once: two half quads per
		/// top and right wall between full cells, lit by how short the wall runs are.
		/// </summary>
		public static void CreateGridModelForTextureDistancesGraphicsDeviceAmpfAmpoHorizontalWidthHorizontalHeightVerticalWidthVerticalHeight(Grid grid, Texture2D texture, Field<float> distances, GraphicsDevice graphicsDevice, float ampf, float ampo, Vector3 horizontalWidth, Vector3 horizontalHeight, Vector3 verticalWidth, Vector3 verticalHeight, DynamicArray<VertexPositionColorTexture> vertexArray)
		{
			vertexArray.Clear();
			for (int y = 0; y < grid.Height; y++)
			{
				float verticalOffset = grid.Rows[y].VerticalOffset;
				for (int x = 0; x < grid.Width; x++)
				{
					GridCell cell = grid.Cells[y][x];
					float amp = GameTimer.TimerSin(3, (y - x) * 0.25f) * ampf + ampo;
					if (cell.Full && cell.Top)
					{
						float l = distances.Values[y + 1][x - 1], r = distances.Values[y + 1][x];
						Color start, mid, end;
						EdgeColors(l, r, amp, out start, out mid, out end);
						Vector3 part1 = new Vector3(x + 0.25f, y + 1 + verticalOffset, 0);
						Vector3 part2 = new Vector3(x + 0.75f, y + 1 + verticalOffset, 0);
						AddSprite(vertexArray, part1, horizontalWidth, horizontalHeight, start, mid, mid, start);
						AddSprite(vertexArray, part2, horizontalWidth, horizontalHeight, mid, end, end, mid);
					}
					if (cell.Full && cell.Right)
					{
						float l = distances.Values[y][x], r = distances.Values[y + 1][x];
						Color start, mid, end;
						EdgeColors(l, r, amp, out start, out mid, out end);
						Vector3 part1 = new Vector3(x + 1, y + verticalOffset + 0.25f, 0);
						Vector3 part2 = new Vector3(x + 1, y + verticalOffset + 0.75f, 0);
						AddSprite(vertexArray, part1, verticalWidth, verticalHeight, start, mid, mid, start);
						AddSprite(vertexArray, part2, verticalWidth, verticalHeight, mid, end, end, mid);
					}
				}
			}
		}

		/// <summary>
		/// Brightness (2 - d/2) * amp clamped to 0..1 at both ends and the middle, as in EdgeGridRenderer.DrawGrid.
		/// </summary>
		static void EdgeColors(float distanceL, float distanceR, float amp, out Color start, out Color mid, out Color end)
		{
			float distanceM = Math.Max(0.5f, (distanceL + distanceR) * 0.5f);
			start = Color.White * Brightness(distanceL, amp);
			mid = Color.White * Brightness(distanceM, amp);
			end = Color.White * Brightness(distanceR, amp);
		}

		static float Brightness(float distance, float amp)
		{
			if (distance > 0)
				distance = Math.Max(0.0f, (2.0f - distance / 2.0f) * amp);
			return Math.Min(distance, 1);
		}

		static void FaceOfCell(GridCell cell, int x, int y, float inset, out float x0, out float x1, out float y0, out float y1)
		{
			x0 = x + (cell.Left ? 0 : inset);
			x1 = x + 1 - (cell.Right ? 0 : inset);
			y0 = y + (cell.Bottom ? 0 : inset);
			y1 = y + 1 - (cell.Top ? 0 : inset);
		}

		/// <summary>
		/// A wall from edge point p to q (walked with the cell on the right-hand side seen from the
		/// front), going back from z 0 to -depth and facing outward.
		/// </summary>
		static void AddWall(Texture2D texture, int gutter, Color color, float px, float py, float qx, float qy, float offset, float depth)
		{
			Vector2 p = FieldCoordinate(texture, gutter, px, py), q = FieldCoordinate(texture, gutter, qx, qy);
			AddQuad(new Vector3(px, py + offset, 0), new Vector3(qx, qy + offset, 0), new Vector3(qx, qy + offset, -depth), new Vector3(px, py + offset, -depth), color, p, q, q, p);
		}

		static Vector2 FieldCoordinate(Texture2D texture, int gutter, float x, float y)
		{
			return new Vector2(((x - gutter) * 4 + 1) / texture.Width, ((y - gutter) * 4 + 1) / texture.Height);
		}

		static void AddQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color color, Vector2 ta, Vector2 tb, Vector2 tc, Vector2 td)
		{
			vertices.Add(new VertexPositionColorTexture(a, color, ta));
			vertices.Add(new VertexPositionColorTexture(b, color, tb));
			vertices.Add(new VertexPositionColorTexture(c, color, tc));
			vertices.Add(new VertexPositionColorTexture(a, color, ta));
			vertices.Add(new VertexPositionColorTexture(c, color, tc));
			vertices.Add(new VertexPositionColorTexture(d, color, td));
		}

		/// <summary>
		/// A sprite centred on at, spanning the width and height vectors, whole texture, one colour per corner.
		/// </summary>
		static void AddSprite(DynamicArray<VertexPositionColorTexture> array, Vector3 at, Vector3 width, Vector3 height, Color topLeft, Color topRight, Color bottomRight, Color bottomLeft)
		{
			VertexPositionColorTexture tl = new VertexPositionColorTexture(at - width * 0.5f - height * 0.5f, topLeft, new Vector2(0, 0));
			VertexPositionColorTexture tr = new VertexPositionColorTexture(at + width * 0.5f - height * 0.5f, topRight, new Vector2(1, 0));
			VertexPositionColorTexture br = new VertexPositionColorTexture(at + width * 0.5f + height * 0.5f, bottomRight, new Vector2(1, 1));
			VertexPositionColorTexture bl = new VertexPositionColorTexture(at - width * 0.5f + height * 0.5f, bottomLeft, new Vector2(0, 1));
			array.Add(tl);
			array.Add(tr);
			array.Add(br);
			array.Add(tl);
			array.Add(br);
			array.Add(bl);
		}

		static void Upload(GraphicsDevice graphicsDevice, ref VertexBuffer vertexBuffer, out int vertexCount)
		{
			vertexCount = vertices.Count;
			if (vertexBuffer != null && (vertexCount == 0 || vertexBuffer.VertexCount < vertexCount))
			{
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			if (vertexCount == 0)
				return;
			if (vertexBuffer == null)
				vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionColorTexture), vertexCount, BufferUsage.WriteOnly);
			vertexBuffer.SetData(vertices.ToArray());
		}
	}
}
