/*
 * Shows a score bonus as a short animation through the Overlay base: each Update call advances a
 * frame counter, GetTexture asks the tile manager for the frame matching the score and current
 * subtile, and Expired reports when the sequence ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Inferno {
    public class Bonus : Overlay {
        int score;
        int subtick;

        public Bonus(GameMain game, int score, long startTime, int drawX, int drawY)
                : base(game, startTime, drawX, drawY)
        {
            this.score = score;
            subtile = 0;
            subtick = 0;
        }

        public override void Update(GameTime gameTime)
        {
            ++subtick;
            // Four updates per frame, so subtile reaches 8 and Expired turns true after 32
            // updates.
            if(subtick == 4) {
                subtick = 0;
                ++subtile;
            }
        }
	    public override bool Expired { get { return subtile == 8; } }
        public override Texture2D GetTexture(out Rectangle src)
		{
			return game.tileManager.GetBonusTexture(score, subtile, out src);
		}
        public int Score { get { return score; } }
	}
}
