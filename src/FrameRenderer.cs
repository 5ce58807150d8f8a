/*
 * Draws a rectangular frame out of 32-pixel tiles fetched from the game's tile manager into the
 * game's shared SpriteBatch, so callers must draw between that batch's Begin and End. DrawFrame
 * fills the whole inside with blank tiles, while DrawFrameShell leaves a central area unfilled;
 * both go through one helper. The helper relies on draw order: edge and corner tiles are issued
 * after the fill tiles beneath them so that they cover them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    public class FrameRenderer
    {
        readonly GameMain game;

        public FrameRenderer(GameMain game)
        {
            this.game = game;
        }

        /// <summary>
        /// Top-edge pieces indexed by column, starting at the second column from the left, so the
        /// first entry gives that column its own piece. With 21 entries, frames up to 22 tiles wide
        /// (704 pixels) stay in range, since a frame W tiles wide uses W - 1 entries.
        /// </summary>
        TileManager.CompBlock[] toprow = new TileManager.CompBlock[]
        {
                TileManager.CompBlock.TopTopLeft,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top,
                TileManager.CompBlock.Top
        };

        /// <summary>
        /// A fixed pattern of bottom-edge pieces, indexed by the same column count as toprow. Its
        /// 22 entries reach one column further than toprow, so toprow sets the width limit.
        /// </summary>
        TileManager.CompBlock[] sillybottom = new TileManager.CompBlock[]
        {
                TileManager.CompBlock.Bottom3, 
                TileManager.CompBlock.Bottom2,
                TileManager.CompBlock.Bottom3,
                TileManager.CompBlock.Bottom2,
                TileManager.CompBlock.Bottom2,
                TileManager.CompBlock.Bottom3,
                TileManager.CompBlock.Bottom2,
                TileManager.CompBlock.Bottom2,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom3,
                TileManager.CompBlock.Bottom3,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom3,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1,
                TileManager.CompBlock.Bottom1
        };

        /// <summary>
        /// Draws the top and bottom edges, with the fill, column by column. It then draws the side
        /// edges, the four corners and, for larger frames, two screen-corner pieces; when shell is
        /// true, part of the fill is skipped.
        /// </summary>
        void DrawFrameHelper(Rectangle rectangle, bool shell)
        {
            Texture2D texture;
            Rectangle textureRectangle;

            var spriteBatch = game.spriteBatch;
            int count = 0;
            var color = Color.White;

            // top left
            texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.TopLeft, out textureRectangle);
            spriteBatch.Draw(texture, new Vector2(rectangle.Left, rectangle.Top), textureRectangle, Color.White);

            // The bound is inclusive, so a column is also drawn at Right - 32. Its top, bottom and
            // fill tiles there are later covered by TopRight, BottomRight and the Right edge.
            for (float x = rectangle.Left + 32; x <= rectangle.Right - 32; x += 32)
            {
                // top
                texture = game.tileManager.GetCompBlockTexture(toprow[count], out textureRectangle);
                spriteBatch.Draw(texture, new Vector2(x, rectangle.Top), textureRectangle, Color.White);

                // for the screen, and inside stuff
                for (float y = rectangle.Top + 32; y <= rectangle.Bottom - 32; y += 32)
                {
                    // In shell mode, a blank is skipped only when the cell lies strictly inside
                    // the first inner ring. For the 32,0,576,416 frame used by the title screen,
                    // cells with x from 96 to 512 and y from 64 to 320 stay empty, leaving a
                    // one-tile blank band inside the border.
                    if (!shell || !(x > rectangle.Left + 32 && x < rectangle.Right - 64 && y > rectangle.Top + 32 && y < rectangle.Bottom - 64))
                    {
                        texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.Blank, out textureRectangle);
                        spriteBatch.Draw(texture, new Vector2(x, y), textureRectangle, color);
                    }
                }

                // bottom
                texture = game.tileManager.GetCompBlockTexture(sillybottom[count], out textureRectangle);
                // This is drawn after the column's fill, which also reached Bottom - 32, so the
                // bottom piece covers that blank.
                spriteBatch.Draw(texture, new Vector2(x, rectangle.Bottom - 32), textureRectangle, Color.White);
                count++;
            }

            // left, right
            for (float y = rectangle.Top + 32; y < rectangle.Bottom - 32; y += 32)
            {
                texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.Left, out textureRectangle);
                spriteBatch.Draw(texture, new Vector2(rectangle.Left, y), textureRectangle, Color.White);

                texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.Right, out textureRectangle);
                spriteBatch.Draw(texture, new Vector2(rectangle.Right - 32, y), textureRectangle, Color.White);
            }
            // bottom left 
            texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.BottomLeft, out textureRectangle);
            spriteBatch.Draw(texture, new Vector2(rectangle.Left, rectangle.Bottom - 32), textureRectangle, Color.White);

            // top right 
            texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.TopRight, out textureRectangle);
            spriteBatch.Draw(texture, new Vector2(rectangle.Right - 32, rectangle.Top), textureRectangle, Color.White);

            // bottom right 
            texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.BottomRight, out textureRectangle);
            spriteBatch.Draw(texture, new Vector2(rectangle.Right - 32, rectangle.Bottom - 32), textureRectangle, Color.White);

            // if we're big enough, do the screen thing on the top
            if (rectangle.Width > 128 && rectangle.Height > 128)
            {
                // These pieces go in the inner top-left and inner bottom-right cells, the corners
                // of the area a shell leaves empty. They are drawn only when the frame is more
                // than four tiles each way, for example 160 by 160 pixels, and they cover the
                // blanks already there.
                texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.ScreenTopLeft, out textureRectangle);
                spriteBatch.Draw(texture, new Vector2(rectangle.Left + 32, rectangle.Top + 32), textureRectangle, Color.White);

                texture = game.tileManager.GetCompBlockTexture(TileManager.CompBlock.ScreenBottomRight, out textureRectangle);
                spriteBatch.Draw(texture, new Vector2(rectangle.Right - 64, rectangle.Bottom - 64), textureRectangle, Color.White);
            }
        }
        
        public void DrawFrame(Rectangle rectangle)
        {
            DrawFrameHelper(rectangle, false);
        }

        public void DrawFrameShell(Rectangle rectangle)
        {
            // Same frame as DrawFrame, but with the central area left undrawn so whatever is
            // behind it shows through.
            DrawFrameHelper(rectangle, true);
        }
    }
}
