/*
 * Plain 2D particle record: position, velocity, lifetime, tint and a per-particle float.
 */
namespace DoP.Render
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	
	using DoP.Helpers;

	
	public struct Particle
	{
		public Vector2 Position;
		public Vector2 Velocity;
		public double Lifetime;
		public Color Color;
		public float Unique;
	}
}
