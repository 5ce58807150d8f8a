/*
 * Base for timed overlays drawn at a fixed position with a start time and a subtile index.
 * Subclasses must override Update, Expired and GetTexture, because the base versions throw.
 */
namespace Inferno
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	public class Overlay
	{
		protected GameMain game;

		protected long startTime;

		protected int drawX, drawY;

		protected int subtile;

		public Overlay(GameMain game, long startTime, int drawX, int drawY)
		{
			this.game = game;
			this.startTime = startTime;
			this.drawX = drawX;
			this.drawY = drawY;
			// Only subclasses change the subtile index, through the protected field.
			subtile = 0;
		}

		public virtual void Update(GameTime gameTime)
		{ throw new Exception("Update method wasn't implemented!"); }

		public virtual bool Expired
		{ get { throw new Exception("Expired method wasn't implemented!"); } }

		public virtual Texture2D GetTexture(out Rectangle src)
		{ throw new Exception("GetTexture method wasn't implemented!"); }

		public int DrawX
		{ get { return drawX; } }

		public int DrawY
		{ get { return drawY; } }

		public int Subtile
		{ get { return subtile; } }
	}
}
