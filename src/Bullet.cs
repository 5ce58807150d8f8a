using Microsoft.Xna.Framework;

namespace Inferno
{
    /// <summary>
    /// A 32x32 shot flying across the map until it hits something or runs out.
    /// </summary>
    public class Bullet
    {
        public enum BulletType { None, Enemy, Mega, PlayerBullet, PlayerLaser }

        const int Speed = 16;

        // Frames a bullet flies: a screen's width
        const int Range = 40;

        const int EnemyDamage = 8;
        const int MegaDamage = 16;

        GameMain game;
        BulletType type;
        int drawX, drawY;
        int velocityX, velocityY;
        int lifetime;

        public Bullet(GameMain game, BulletType type, int drawX, int drawY, Direction direction)
        {
            this.game = game;
            this.type = type;
            this.drawX = drawX;
            this.drawY = drawY;
            lifetime = Range;

            switch (direction)
            {
                case Direction.Up:
                    velocityY = -Speed;
                    break;
                case Direction.Down:
                    velocityY = Speed;
                    break;
                case Direction.Left:
                    velocityX = -Speed;
                    break;
                case Direction.Right:
                    velocityX = Speed;
                    break;
            }
        }

        public void Update(GameTime gameTime)
        {
            drawX += velocityX;
            drawY += velocityY;
            --lifetime;

            // The tile under the bullet's centre
            int centreX = drawX + 16;
            int centreY = drawY + 16;
            if (centreX < 0 || centreY < 0 ||
                centreX >= game.gameEngine.Width * 64 || centreY >= game.gameEngine.Height * 64)
            {
                lifetime = 0;
                return;
            }
            int tileX = centreX / 64;
            int tileY = centreY / 64;

            bool playerBullet = (type == BulletType.PlayerBullet || type == BulletType.PlayerLaser);

            TileCharacteristic tile = game.tileManager.Characteristics[game.gameEngine.Map[tileX, tileY] & 0xff];
            if (tile.SticksUp || tile.GunSticksUp)
            {
                if (playerBullet && tile.GunSticksUp)
                    game.gameEngine.DamageTile(tileX, tileY);
                Hit(gameTime);
            }
            else if (playerBullet)
            {
                Robot robot = game.gameEngine.TestRobotsCollision(BBox);
                if (robot != null)
                {
                    game.gameEngine.DamageRobot(robot, this);
                    Hit(gameTime);
                }
            }
            else
            {
                Player player = game.gameEngine.TestPlayerCollision(BBox);
                if (player != null && player.Lives > 0)
                {
                    player.Damage(gameTime, type == BulletType.Mega ? MegaDamage : EnemyDamage);
                    Hit(gameTime);
                }
            }
        }

        /// <summary>
        /// Stops the bullet with an explosion where it ends
        /// </summary>
        void Hit(GameTime gameTime)
        {
            game.gameEngine.AddExplosion(gameTime, 2, drawX - 8, drawY - 8);
            lifetime = 0;
        }

        BoundingBox BBox
        {
            get
            {
                return new BoundingBox()
                {
                    Min = new Vector3(drawX, drawY, 0),
                    Max = new Vector3(drawX + 32, drawY + 32, 0)
                };
            }
        }

        public BulletType Type
        {
            get { return type; }
        }

        public int Lifetime
        {
            get { return lifetime; }
        }

        public int VelocityX
        {
            get { return velocityX; }
        }

        public int VelocityY
        {
            get { return velocityY; }
        }

        public int DrawX
        {
            get { return drawX; }
        }

        public int DrawY
        {
            get { return drawY; }
        }
    }
}
