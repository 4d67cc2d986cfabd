/*
 * Snow particle with a 3D position but, unlike Particle, no velocity.
 */
namespace DoP.Render
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	
	public struct SnowParticle
	{
		public Vector3 Position;
		public double Lifetime;
		public Color Color;
		public float Unique;
	}
}
