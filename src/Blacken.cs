/*
 * Darkens the screen over a fixed number of frames by stacking a translucent black texture the
 * size of the viewport. Initialize builds the texture once, Start rewinds the counter, Update
 * raises it by one per call up to 24, IsComplete reports reaching 24, and Draw layers more copies
 * as the counter grows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    public class Blacken
    {
        private const int blackenLimit = 24;

        private int blackenTick;
        private Texture2D blackTexture;
        private GameMain game;

        public Blacken(GameMain game)
        {
            this.game = game;
            blackTexture = null;
        }

        public void LoadContent()
        {
        }

        public void Initialize()
        {
            if (blackTexture == null)
            {
                // The texture is built only on the first call, so it keeps the viewport size of
                // that moment.
                blackTexture = new Texture2D(game.graphics.GraphicsDevice, game.graphics.GraphicsDevice.Viewport.Width, game.graphics.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color);
                Color[] black = new Color[blackTexture.Width * blackTexture.Height];
                for (int i = 0; i < black.Length; i++)
                {
                    black[i] = new Color(0, 0, 0, 64);
                }
                blackTexture.SetData(black);
            }
        }

        public void Start()
        {
            this.blackenTick = 0;
        }

        public bool IsComplete
        {
            get
            {
                return (blackenTick == blackenLimit);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (blackenTick < blackenLimit)
            {
                blackenTick++;
            }
        }

        public void Draw(GameTime gameTime)
        {
            // One copy per two ticks, rounded up: tick 5 draws at i = 0, 2 and 4, three copies;
            // tick 24 draws 12.
            for (int i = 0; i < blackenTick; i += 2)
            {
                game.spriteBatch.Draw(this.blackTexture, new Vector2(0, 0), Color.White);
            }
        }
    }
}
