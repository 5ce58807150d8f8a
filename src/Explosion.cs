using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    /// <summary>
    /// An explosion's frames over the map: 1 bonus objects timing out, 2 bullet hit, 3 craft hit, 4 boss
    /// </summary>
    public class Explosion : Overlay
    {
        const int Frames = 8;
        const int FrameTicks = 4;

        int type;
        int subtick;

        public Explosion(GameMain game, int type, long startTime, int drawX, int drawY)
            : base(game, startTime, drawX, drawY)
        {
            this.type = type;
            subtick = 0;
        }

        public override void Update(GameTime gameTime)
        {
            if (++subtick == FrameTicks)
            {
                subtick = 0;
                ++subtile;
            }
        }

        public override bool Expired
        {
            get { return subtile == Frames; }
        }

        public override Texture2D GetTexture(out Rectangle src)
        {
            return game.tileManager.GetExplosionTexture(type, subtile, out src);
        }
    }
}
