using Microsoft.Xna.Framework;

namespace Inferno
{
    /// <summary>
    /// A gun tile: eight-way guns turn, one-way guns keep their direction; both fire now and then.
    /// </summary>
    public class Gun
    {
        public enum GunType { EightWay, OneWay }

        /// <summary>
        /// Clockwise from Up: an eight-way gun shows tile 50 + direction
        /// </summary>
        public enum GunDirection { Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft }

        /// <summary>
        /// Hits a gun takes: Normal must be 2 or more (see GameEngine.DamageTile)
        /// </summary>
        public enum GunHealth { Normal = 3, Mega = 5 }

        // Frames between turns (and chances to fire)
        const int TurnFrames = 30;

        // One chance in FireChance to fire at each turn
        const int FireChance = 3;

        GameMain game;
        GunType type;
        GunDirection direction;
        Bullet.BulletType bulletType;
        int x, y;
        int health;
        int tick;

        public Gun(GameMain game, GunType type, GunDirection direction, int x, int y,
            Bullet.BulletType bulletType, GunHealth gunHealth)
        {
            this.game = game;
            this.type = type;
            this.direction = direction;
            this.x = x;
            this.y = y;
            this.bulletType = bulletType;
            health = (int)gunHealth;
            tick = 0;
        }

        public void Update(GameTime gameTime, Player player)
        {
            if (++tick < TurnFrames)
                return;
            tick = 0;

            if (type == GunType.EightWay)
            {
                direction = (GunDirection)(((int)direction + 1) % 8);
                game.gameEngine.UpdateGun(x, y, TileManager.MapItem.Gun + (int)direction);
            }

            if (bulletType != Bullet.BulletType.None && game.gameEngine.IsOnScreen(x, y) &&
                game.random.Next(0, FireChance) == 0)
            {
                Fire();
            }
        }

        /// <summary>
        /// Fires from just outside the tile; diagonal directions hold fire
        /// </summary>
        void Fire()
        {
            int drawX = x * 64;
            int drawY = y * 64;
            switch (direction)
            {
                case GunDirection.Up:
                    game.gameEngine.AddBullet(bulletType, drawX + 16, drawY - 32, Direction.Up);
                    break;
                case GunDirection.Right:
                    game.gameEngine.AddBullet(bulletType, drawX + 64, drawY + 16, Direction.Right);
                    break;
                case GunDirection.Down:
                    game.gameEngine.AddBullet(bulletType, drawX + 16, drawY + 64, Direction.Down);
                    break;
                case GunDirection.Left:
                    game.gameEngine.AddBullet(bulletType, drawX - 32, drawY + 16, Direction.Left);
                    break;
                default:
                    return;
            }
            game.audioManager.PlaySound(AudioManager.Sound.Fire);
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        public int Health
        {
            get { return health; }
            set { health = value; }
        }
    }
}
