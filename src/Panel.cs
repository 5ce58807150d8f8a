using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    /// <summary>
    /// The 64 pixel high panel along the bottom of the screen: time and energy,
    /// power-ups and ammunition, area and score, armour, keys and the message line.
    /// </summary>
    public class Panel
    {
        private const int PanelHeight = 64;

        /// <summary>
        /// Number of frames a message stays on the panel
        /// </summary>
        private const int MessageTime = 150;

        private GameMain game;
        private int displayScore;
        private string message;
        private int messageTick;

        private Texture2D background;
        private Texture2D[] powerups;
        private Texture2D armour;
        private Texture2D key;

        private static readonly Color[] keyColors = { Color.Red, Color.Yellow, Color.LimeGreen, Color.Blue };

        public Panel(GameMain game)
        {
            this.game = game;
            ResetPanel();
        }

        public void LoadContent()
        {
            background = game.Content.Load<Texture2D>("Graphics/Panel/Background");
            powerups = new Texture2D[4];
            powerups[0] = game.Content.Load<Texture2D>("Graphics/Panel/Shield");
            powerups[1] = game.Content.Load<Texture2D>("Graphics/Panel/Turbo");
            powerups[2] = game.Content.Load<Texture2D>("Graphics/Panel/Extinguisher");
            powerups[3] = game.Content.Load<Texture2D>("Graphics/Panel/Laser");
            armour = game.Content.Load<Texture2D>("Graphics/Panel/Armour");
            key = game.Content.Load<Texture2D>("Graphics/Panel/Key");
        }

        public int Height
        {
            get { return PanelHeight; }
        }

        /// <summary>
        /// Shows a message on the panel for a while
        /// </summary>
        public string Message
        {
            set
            {
                message = value;
                messageTick = MessageTime;
            }
        }

        /// <summary>
        /// Shows the player's score at once, without counting up to it
        /// </summary>
        public void ForceScore()
        {
            displayScore = game.gameEngine.Player.Score;
        }

        /// <summary>
        /// Clears the panel for a new game
        /// </summary>
        public void ResetPanel()
        {
            displayScore = 0;
            message = null;
            messageTick = 0;
        }

        public void Update(GameTime gameTime)
        {
            int score = game.gameEngine.Player.Score;

            // Count the score up towards the player's score
            if (displayScore < score)
            {
                int delta = score - displayScore;

                if (delta > 300)
                    displayScore += 111;
                else if (delta > 100)
                    displayScore += 11;
                else
                    displayScore += 1;
            }
            else
            {
                displayScore = score;
            }

            if (messageTick > 0)
            {
                --messageTick;
            }
        }

        public void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.spriteBatch;
            Player player = game.gameEngine.Player;
            int top = game.graphics.GraphicsDevice.Viewport.Height - PanelHeight;

            spriteBatch.Draw(background, new Vector2(0, top), Color.White);

            // Time (seconds) and energy, top left
            long seconds = Math.Max(0, game.gameEngine.TimeRemaining / TimeSpan.TicksPerSecond);
            game.textRenderer.DrawText(Color.Yellow, 81, top + 2, seconds.ToString(), TextRenderer.Align.Right);
            game.textRenderer.DrawText(Color.LimeGreen, 89, top + 2, player.Energy.ToString(), TextRenderer.Align.Left);

            // Power-ups held: shield, turbo thruster, plasma extinguisher, plasma laser
            bool[] held = { player.ShieldTime > 0, player.Speedup, player.Extinguisher == 2, player.Plasma > 0 };
            for (int i = 0; i < powerups.Length; i++)
            {
                if (held[i])
                    spriteBatch.Draw(powerups[i], new Vector2(17 + i * 32, top + 18), Color.White);
            }
            if (player.Plasma > 0)
                game.textRenderer.DrawText(Color.White, 129, top + 50, player.Plasma.ToString(), TextRenderer.Align.Centre);

            // Ammunition, right of the power-ups
            game.textRenderer.DrawText(Color.White, 161, top + 27, player.Ammo.ToString(), TextRenderer.Align.Left);

            // Area and score
            game.textRenderer.DrawText(Color.Yellow, 305, top + 20, game.gameEngine.MapName, TextRenderer.Align.Right);
            game.textRenderer.DrawText(displayScore < player.Score ? Color.Yellow : Color.White, 321, top + 20,
                displayScore.ToString("D7"), TextRenderer.Align.Left);

            // Layers of armour
            for (int i = 0; i < player.Lives; i++)
            {
                spriteBatch.Draw(armour, new Vector2(325 + i * 16, top + 42), Color.White);
            }

            // Key cards: red, yellow, green, blue
            for (int i = 0; i < 4; i++)
            {
                if (player.HasKeyCards[i])
                    spriteBatch.Draw(key, new Vector2(475 + i * 20, top + 26), keyColors[i]);
            }

            // Message line, top right
            if (messageTick > 0)
                game.textRenderer.DrawText(Color.LimeGreen, 433, top + 2, message, TextRenderer.Align.Centre);
        }
    }
}
