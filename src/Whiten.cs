/*
 * Draws a full-screen tinted overlay whose strength is a layer count: Draw stacks the same faint
 * texture whitenTick times, so the tint builds as the count rises. Start, StartFlash and
 * StartDeath set the starting count and colour. Update raises the count by one per call up to 48,
 * UpdateDown lowers it to 0, and IsComplete reports reaching 48. Initialize must run before any
 * layer is drawn, because the texture is only created there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    public class Whiten
    {
        private int whitenTick;
        private Texture2D whiteTexture;
        private Color color;

        private GameMain game;

        public Whiten(GameMain game)
        {
            this.game = game;
            whitenTick = 0;
            whiteTexture = null;
            color = Color.White;
        }

        public void LoadContent()
        {
        }

        public void Initialize()
        {
            if (whiteTexture == null)
            {
                // The texture is created once, at the viewport size current at that call. Each
                // pixel is (16, 16, 16, 4), so one layer is barely visible and the effect comes
                // from stacking up to 48 of them.
                whiteTexture = new Texture2D(game.graphics.GraphicsDevice, game.graphics.GraphicsDevice.Viewport.Width, game.graphics.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color);

                var data = new Color[whiteTexture.Width * whiteTexture.Height];

                for (int i = 0; i < data.Length; ++i)
                {
                    data[i] = new Color(16, 16, 16, 4);
                }

                whiteTexture.SetData(data);
            }
        }

        public void Start()
        {
            whitenTick = 0;
            color = Color.White;
        }

        public void StartFlash()
        {
            whitenTick = 6;
            color = Color.White;
        }

        public void StartDeath()
        {
            whitenTick = 16;
            color = Color.Red;
        }

        public bool IsComplete
        {
            // True only at exactly 48, the cap at which Update stops.
            get { return (whitenTick == 48); }
        }

        public void Update(GameTime gameTime)
        {
            if (whitenTick < 48)
            {
                ++whitenTick;
            }
        }

        public void UpdateDown(GameTime gameTime)
        {
            if (whitenTick > 0)
            {
                --whitenTick;
            }
        }

        public void Draw(GameTime gameTime)
        {
            for (int i = 0; i < whitenTick; ++i)
            {
                game.spriteBatch.Draw(whiteTexture, new Vector2(0, 0), color);
            }
        }
    }
}
