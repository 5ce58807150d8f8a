using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    /// <summary>
    /// Draws text from the glyph sheets in Graphics/Fonts (see make_fonts.py there):
    /// 16 glyphs a row, characters 32..255 in order. Drawn inside the caller's
    /// SpriteBatch.Begin/End; y is the top of the text.
    /// </summary>
    public class TextRenderer
    {
        public enum Align { Left, Centre, Right }

        private const int SmallWidth = 8;
        private const int SmallHeight = 14;
        private const int BigWidth = 16;
        private const int BigHeight = 16;

        private GameMain game;
        private Texture2D smallFont;
        private Texture2D bigFont;

        public TextRenderer(GameMain game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
            smallFont = game.Content.Load<Texture2D>("Graphics/Fonts/Small");
            bigFont = game.Content.Load<Texture2D>("Graphics/Fonts/Big");
        }

        public void DrawText(Color color, int x, int y, string text, Align align)
        {
            Draw(smallFont, SmallWidth, SmallHeight, color, x, y, text, align);
        }

        public void DrawBigText(Color color, int x, int y, string text, Align align)
        {
            Draw(bigFont, BigWidth, BigHeight, color, x, y, text, align);
        }

        private void Draw(Texture2D font, int width, int height, Color color, int x, int y, string text, Align align)
        {
            if (align == Align.Centre)
                x -= text.Length * width / 2;
            else if (align == Align.Right)
                x -= text.Length * width;

            foreach (char c in text)
            {
                if (c > ' ' && c <= 255)
                {
                    int glyph = c - 32;
                    Rectangle src = new Rectangle((glyph % 16) * width, (glyph / 16) * height, width, height);
                    game.spriteBatch.Draw(font, new Vector2(x, y), src, color);
                }
                x += width;
            }
        }
    }
}
