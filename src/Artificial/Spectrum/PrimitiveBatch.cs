using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Artificial.Spectrum
{
	/// <summary>
	/// Batches filled rectangles, outlines, circles and textured quads and draws them as user
	/// primitives. A Begin… call sets the states, the effect and a transform; the draw calls queue
	/// vertices; End (or a change of texture) sends them to the GraphicsDevice.
	/// </summary>
	public class PrimitiveBatch
	{
		protected GraphicsDevice device;
		/// <summary>
		/// Used when Begin gets no effect: vertex colours and texture, with a projection that maps
		/// one unit to one pixel of the viewport (origin top left), as SpriteBatch does.
		/// </summary>
		protected BasicEffect basicEffect;
		/// <summary>
		/// A white pixel, the texture of the untextured shapes.
		/// </summary>
		protected Texture2D whiteTexture;

		protected VertexPositionColorTexture[] triangleVertices = new VertexPositionColorTexture[192];
		protected int triangleVertexCount;
		protected VertexPositionColorTexture[] lineVertices = new VertexPositionColorTexture[64];
		protected int lineVertexCount;

		protected Texture2D texture;
		protected BlendState blendState;
		protected DepthStencilState depthStencilState;
		protected RasterizerState rasterizerState;
		protected Effect effect;
		protected Matrix transform;
		protected bool begun;

		public PrimitiveBatch(GraphicsDevice graphicsDevice)
		{
			device = graphicsDevice;
			basicEffect = new BasicEffect(device);
			basicEffect.VertexColorEnabled = true;
			basicEffect.TextureEnabled = true;
			whiteTexture = new Texture2D(device, 1, 1);
			whiteTexture.SetData(new Color[] { Color.White });
		}

		public void BeginWithBlendStateDepthStencilStateRasterizerState(BlendState theBlendState, DepthStencilState theDepthStencilState, RasterizerState theRasterizerState)
		{
			BeginWithBlendStateDepthStencilStateRasterizerStateEffectTransformMatrix(theBlendState, theDepthStencilState, theRasterizerState, null, Matrix.Identity);
		}

		public void BeginWithBlendStateDepthStencilStateRasterizerStateEffect(BlendState theBlendState, DepthStencilState theDepthStencilState, RasterizerState theRasterizerState, Effect theEffect)
		{
			BeginWithBlendStateDepthStencilStateRasterizerStateEffectTransformMatrix(theBlendState, theDepthStencilState, theRasterizerState, theEffect, Matrix.Identity);
		}

		/// <summary>
		/// Null states mean AlphaBlend, no depth test and no culling. A null effect means the
		/// built-in pixel projection. The matrix transforms every vertex queued until End.
		/// </summary>
		public void BeginWithBlendStateDepthStencilStateRasterizerStateEffectTransformMatrix(BlendState theBlendState, DepthStencilState theDepthStencilState, RasterizerState theRasterizerState, Effect theEffect, Matrix theTransform)
		{
			if (begun)
			{
				throw new InvalidOperationException("End must be called before Begin can be called again.");
			}
			blendState = theBlendState ?? BlendState.AlphaBlend;
			depthStencilState = theDepthStencilState ?? DepthStencilState.None;
			rasterizerState = theRasterizerState ?? RasterizerState.CullNone;
			effect = theEffect;
			transform = theTransform;
			texture = null;
			begun = true;
		}

		public void End()
		{
			if (!begun)
			{
				throw new InvalidOperationException("Begin must be called before End.");
			}
			Flush();
			begun = false;
		}

		/// <summary>
		/// Draws the texture on the parallelogram centred at <paramref name="at"/>, spanned by the
		/// full edge vectors <paramref name="width"/> and <paramref name="height"/>. A null source
		/// rectangle means the whole texture.
		/// </summary>
		public void DrawSpriteAtWidthHeightTextureSourceRectangleColor(Vector3 at, Vector3 width, Vector3 height, Texture2D theTexture, Rectangle? sourceRectangle, Color color)
		{
			AddQuad(at, width, height, theTexture, sourceRectangle, color, color, color, color);
		}

		public void DrawSpriteAtWidthHeightTextureSourceRectangleColorTopLeftColorTopRightColorBottomRightColorBottomLeft(Vector3 at, Vector3 width, Vector3 height, Texture2D theTexture, Rectangle? sourceRectangle, Color topLeft, Color topRight, Color bottomRight, Color bottomLeft)
		{
			AddQuad(at, width, height, theTexture, sourceRectangle, topLeft, topRight, bottomRight, bottomLeft);
		}

		public void FillRectangleAtWidthHeightColor(Vector2 center, float width, float height, Color color)
		{
			AddQuad(new Vector3(center, 0), new Vector3(width, 0, 0), new Vector3(0, height, 0), whiteTexture, null, color, color, color, color);
		}

		public void FillRectangleColor(Rectangle rectangle, Color color)
		{
			FillRectangleAtWidthHeightColor(new Vector2(rectangle.X + rectangle.Width * 0.5f, rectangle.Y + rectangle.Height * 0.5f), rectangle.Width, rectangle.Height, color);
		}

		/// <summary>
		/// Draws the outline of the rectangle centred at <paramref name="center"/>.
		/// </summary>
		public void DrawRectangleAtWidthHeightColor(Vector2 center, float width, float height, Color color)
		{
			Vector2 topLeft = new Vector2(center.X - width * 0.5f, center.Y - height * 0.5f);
			Vector2 topRight = new Vector2(topLeft.X + width, topLeft.Y);
			Vector2 bottomRight = new Vector2(topRight.X, topLeft.Y + height);
			Vector2 bottomLeft = new Vector2(topLeft.X, bottomRight.Y);
			AddLine(topLeft, topRight, color);
			AddLine(topRight, bottomRight, color);
			AddLine(bottomRight, bottomLeft, color);
			AddLine(bottomLeft, topLeft, color);
		}

		/// <summary>
		/// Draws the outline of a circle as a polygon of <paramref name="divisions"/> sides.
		/// </summary>
		public void DrawCircleAtRadiusDivisionsColor(Vector2 center, int radius, int divisions, Color color)
		{
			float step = MathHelper.TwoPi / divisions;
			Vector2 previous = center + new Vector2(radius, 0);
			for (int i = 1; i <= divisions; i++)
			{
				Vector2 next = center + new Vector2((float)Math.Cos(i * step) * radius, (float)Math.Sin(i * step) * radius);
				AddLine(previous, next, color);
				previous = next;
			}
		}

		private void AddQuad(Vector3 at, Vector3 width, Vector3 height, Texture2D theTexture, Rectangle? sourceRectangle, Color topLeft, Color topRight, Color bottomRight, Color bottomLeft)
		{
			if (!begun)
			{
				throw new InvalidOperationException("Begin must be called before drawing.");
			}
			// Quads of one texture share a draw call; a new texture sends the queued ones first.
			if (theTexture != texture && triangleVertexCount > 0)
			{
				Flush();
			}
			texture = theTexture;

			Rectangle source = sourceRectangle ?? theTexture.Bounds;
			float u0 = source.Left / (float)theTexture.Width, u1 = source.Right / (float)theTexture.Width;
			float v0 = source.Top / (float)theTexture.Height, v1 = source.Bottom / (float)theTexture.Height;

			Vector3 halfWidth = width * 0.5f;
			Vector3 halfHeight = height * 0.5f;
			VertexPositionColorTexture tl = Vertex(at - halfWidth - halfHeight, topLeft, u0, v0);
			VertexPositionColorTexture tr = Vertex(at + halfWidth - halfHeight, topRight, u1, v0);
			VertexPositionColorTexture br = Vertex(at + halfWidth + halfHeight, bottomRight, u1, v1);
			VertexPositionColorTexture bl = Vertex(at - halfWidth + halfHeight, bottomLeft, u0, v1);

			if (triangleVertexCount + 6 > triangleVertices.Length)
			{
				Array.Resize(ref triangleVertices, triangleVertices.Length * 2);
			}
			triangleVertices[triangleVertexCount++] = tl;
			triangleVertices[triangleVertexCount++] = tr;
			triangleVertices[triangleVertexCount++] = br;
			triangleVertices[triangleVertexCount++] = tl;
			triangleVertices[triangleVertexCount++] = br;
			triangleVertices[triangleVertexCount++] = bl;
		}

		private void AddLine(Vector2 from, Vector2 to, Color color)
		{
			if (!begun)
			{
				throw new InvalidOperationException("Begin must be called before drawing.");
			}
			if (lineVertexCount + 2 > lineVertices.Length)
			{
				Array.Resize(ref lineVertices, lineVertices.Length * 2);
			}
			lineVertices[lineVertexCount++] = Vertex(new Vector3(from, 0), color, 0, 0);
			lineVertices[lineVertexCount++] = Vertex(new Vector3(to, 0), color, 0, 0);
		}

		private VertexPositionColorTexture Vertex(Vector3 position, Color color, float u, float v)
		{
			return new VertexPositionColorTexture(Vector3.Transform(position, transform), color, new Vector2(u, v));
		}

		/// <summary>
		/// Draws the queued triangles, then the queued lines, with every pass of the effect.
		/// </summary>
		private void Flush()
		{
			if (triangleVertexCount == 0 && lineVertexCount == 0)
			{
				return;
			}

			device.BlendState = blendState;
			device.DepthStencilState = depthStencilState;
			device.RasterizerState = rasterizerState;
			device.SamplerStates[0] = SamplerState.LinearClamp;

			Effect theEffect = effect;
			if (theEffect == null)
			{
				Viewport viewport = device.Viewport;
				basicEffect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, -1);
				theEffect = basicEffect;
			}

			foreach (EffectPass pass in theEffect.CurrentTechnique.Passes)
			{
				pass.Apply();
				// The texture is set after Apply, which would otherwise replace it with the
				// effect's own.
				if (triangleVertexCount > 0)
				{
					device.Textures[0] = texture;
					device.DrawUserPrimitives(PrimitiveType.TriangleList, triangleVertices, 0, triangleVertexCount / 3);
				}
				if (lineVertexCount > 0)
				{
					device.Textures[0] = whiteTexture;
					device.DrawUserPrimitives(PrimitiveType.LineList, lineVertices, 0, lineVertexCount / 2);
				}
			}

			triangleVertexCount = 0;
			lineVertexCount = 0;
		}
	}
}
