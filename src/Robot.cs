using System;
using Microsoft.Xna.Framework;

namespace Inferno
{
	/// <summary>
	/// Represents robots that hunt the location of the player.
	/// </summary>
    public class Robot
    {
        #region Variables
        /// <summary>
        /// Type 1 to 5. The constructor uses it to pick the speed, and Update and Bump use it to
        /// pick behaviour.
        /// </summary>
        readonly int type;

        /// <summary>
        /// Used for collision detection
        /// </summary>
        int x;

        /// <summary>
        /// Used for collision detection
        /// </summary>
        int y;

        /// <summary>
        /// Where the robot is on the map
        /// </summary>
        int drawX;

        /// <summary>
        /// Where the robot is on the map
        /// </summary>
        int drawY;

        /// <summary>
        /// What direction it is currently going in
        /// </summary>
        Direction direction;

		// How fast the robot moves
        Speed speed;

		// How far they move for each animation frame
        int velocityX, velocityY;
        #endregion

        /// <summary>
        /// Must be set through SetGame before Update or Bump, since both read it and the
        /// constructor leaves it null.
        /// </summary>
        GameMain game;

        /// <summary>
		/// Initialises robot at location in a certain direction
		/// </summary>
		/// <param name="type">Type of Robot. 1..5</param>
		/// <param name="x">x position (in tiles)</param>
		/// <param name="y">y position (in tiles)</param>
		/// <param name="direction">The direction it should move to start with</param>
        public Robot(int type, int x, int y, Direction direction)
        {
            this.type = type;
            this.x = x;
            this.y = y;
            this.direction = direction;

            // Tiles are 64 pixels.
            drawX = x * 64;
            drawY = y * 64;

            allowedDirections = new bool[4];

            // Change the next block of code to alter the speed of each type of robot.
            // Speeds, by robot type:
            // 1/2 - Fast, 3/4 - Slow, 5 - Turbo
            switch (type)
            {
                case 1:
                    speed = Speed.Fast;
                    break;

                case 2:
                    speed = Speed.Fast;
                    break;

                case 3:
                    speed = Speed.Slow;
                    break;

                case 4:
                    speed = Speed.Slow;
                    break;

                case 5:
                    speed = Speed.Turbo;
                    break;

                default:
                    throw new Exception("Unrecognised robot type");
            }

            // The speed value is pixels per Move and must divide 64. Otherwise drawX and drawY
            // never land on a tile boundary again, and the aligned-only checks in Update never
            // run.
            DetermineVelocity();

            // Direction values index this array, so Up, Down, Left and Right must be 0 to 3, with
            // None at 4.
            allowedDirections[2] = true;
            allowedDirections[0] = true;
            allowedDirections[1] = true;
            allowedDirections[3] = true;
        }
		
        /// <summary>
        /// Direction.None matches no case and leaves the old velocity in place.
        /// </summary>
        void DetermineVelocity()
        {
            // velocity depends on direction
            switch (direction)
            {
                case Direction.Left:
                    velocityX = -(int)speed;
                    velocityY = 0;
                    break;
                case Direction.Right:
                    velocityX = (int)speed;
                    velocityY = 0;
                    break;
                case Direction.Up:
                    velocityX = 0;
                    velocityY = -(int)speed;
                    break;
                case Direction.Down:
                    velocityX = 0;
                    velocityY = (int)speed;
                    break;
            }
        }
		
		/// <summary>
		/// Allows the game class to be referenced from within this class.
		/// The game class can get all the gameEngine's variables, and vice
		/// versa.
		/// </summary>
        public void SetGame(GameMain game)
        {
            this.game = game;
        }
		
        #region Choose New Direction
        /// <summary>
        /// Returns direction unchanged unless it is None and the player lies above or below in an
        /// allowed direction. TryLeftRight does the same on the x axis.
        /// </summary>
        Direction TryUpDown(Direction direction)
        {
            if (direction == Direction.None)
            {
                if (game.gameEngine.Player.Y < y && (allowedDirections[(int)Direction.Up]))
                {
                    direction = Direction.Up;
                }
                else if (game.gameEngine.Player.Y > y && (allowedDirections[(int)Direction.Down]))
                {
                    direction = Direction.Down;
                }
            }
            return direction;
        }

        Direction TryLeftRight(Direction direction)
        {
            if (direction == Direction.None)
            {
                if (game.gameEngine.Player.X < x && (allowedDirections[(int)Direction.Left]))
                {
                    direction = Direction.Left;
                }
                else if (game.gameEngine.Player.X > x && (allowedDirections[(int)Direction.Right]))
                {
                    direction = Direction.Right;
                }
            }
            return direction;
        }
        #endregion
		
		/// <summary>
		/// Where the collision with the player is registered.
		/// </summary>
		/// <remarks>
		/// Used in the bump animation from GameEngine. This will also be used
		/// for hitting the player in a gun game.
		/// </remarks>
		public void Bump(GameTime gameTime, Robot robot, Player player)
		{
			// Only types 1 and 4 report a bump, and only when on screen and the other party is a
			// robot.
			if ((type == 1 || type == 4) &&
				(game.gameEngine.IsOnScreen(x, y) && robot != null))
			{
				game.gameEngine.RobotBump(gameTime, this);
			}
			
            // A bump always blocks both perpendicular directions. If the way ahead is blocked too,
            // the only choice left is the reverse, provided the map allows it.
            switch (direction)
            {
                case Direction.Left:
                    // if the offending robot is left, cant go left
                    if ((robot != null && robot.TileX < TileX) || (player != null && player.TileX < TileX)) allowedDirections[(int)Direction.Left] = false;

                    // cant go up down
                    allowedDirections[(int)Direction.Up] = false;
                    allowedDirections[(int)Direction.Down] = false;
                    break;
                case Direction.Right:
                    // if the offending robot is right, cant go right
                    if ((robot != null && robot.TileX > TileX) || (player != null && player.TileX > TileX)) allowedDirections[(int)Direction.Right] = false;

                    // cant go up down
                    allowedDirections[(int)Direction.Up] = false;
                    allowedDirections[(int)Direction.Down] = false;
                    break;
                case Direction.Up:
                    // if the offending robot is above, cant go up
                    if ((robot != null && robot.TileY < TileY) || (player != null && player.TileY < TileY)) allowedDirections[(int)Direction.Up] = false;

                    // cant go left right
                    allowedDirections[(int)Direction.Left] = false;
                    allowedDirections[(int)Direction.Right] = false;
                    break;
                case Direction.Down:
                    // if the offending robot is below, cant go down
                    if ((robot != null && robot.TileY > TileY) || (player != null && player.TileY > TileY)) allowedDirections[(int)Direction.Down] = false;

                    // cant go left right
                    allowedDirections[(int)Direction.Left] = false;
                    allowedDirections[(int)Direction.Right] = false;
                    break;
            }

            // if we bumped... choose a new way to go
            if (direction != Direction.None && !allowedDirections[(int)direction]) chooseNewDirection = true;
		}
		
        /// <seealso cref="DetermineVelocity" />
        #region Updating Methods

        readonly bool[] allowedDirections;

        /// <summary>
        /// Set by Bump or Update. It stays set across updates while no allowed direction can be
        /// found.
        /// </summary>
        bool chooseNewDirection;

        /// <summary>
		/// Robots hunt
		/// </summary>
        public void Update(GameTime gameTime)
        {
            // recalc x,y coords
            if (drawX % 64 == 0)
            {
                // Between tiles, x and y keep the last tile reached.
                x = drawX / 64;

            }
            else
            {
                // if we're not perfectly aligned in the x coord, up and down paths
                // cannot be allowed.
                allowedDirections[(int)Direction.Up] = false;
                // Perpendicular turns are only possible on an exact tile boundary.
                allowedDirections[(int)Direction.Down] = false;
            }
            if (drawY % 64 == 0)
            {
                y = drawY / 64;
            }
            else
            {
                // .. and vice versa
                allowedDirections[(int)Direction.Left] = false;
                allowedDirections[(int)Direction.Right] = false;
            }

            // only allow choice of direction once we are perfectly alligned... again we
            // are atomically lined up with a square.
            if (drawX % 64 == 0 && drawY % 64 == 0)
            {
                // try directions we are currently allowed to take
                for (var d = Direction.Down; d < Direction.None; ++d)
                {
                    // Map walls add to any limits Bump already set. Limits only narrow until the
                    // reset at the end of Update.
                    if (!game.gameEngine.GetMapSquareAccess(x, y, d, true))
                    {
                        // then we must not allow that direction
                        allowedDirections[(int)d] = false;
                    }
                }

                // if we are heading in an unallowable direction
                // then we want to know
                if (direction == Direction.None || !allowedDirections[(int)direction])
                {
                    chooseNewDirection = true;
                }

                switch (type)
                {
					// Types 2 to 4 re-pick on teleport tiles. The low byte of the map value
					// indexes the tile characteristics.
					case 2:
					case 3:
					case 4:
                        // if we reach a teleport, retarget
                        if (game.tileManager.Characteristics[game.gameEngine.Map[x, y] & 255].TPiece)
                            chooseNewDirection = true;
                        break;
                }

                if (type == 1 || type == 5)
                {
                    // For types 1 and 5, each of the objects 41 to 44 leaves exactly one direction
                    // open and forces a re-pick: 41 up, 42 right, 43 down, 44 left.
                    switch (game.gameEngine.Objects[x, y])
                    {
                        case 44:
                            allowedDirections[(int)Direction.Right] = false;
                            allowedDirections[(int)Direction.Down] = false;
                            allowedDirections[(int)Direction.Up] = false;

                            chooseNewDirection = true;
                            break;

                        case 41:
                            allowedDirections[(int)Direction.Left] = false;
                            allowedDirections[(int)Direction.Right] = false;
                            allowedDirections[(int)Direction.Down] = false;

                            chooseNewDirection = true;
                            break;

                        case 42:
                            allowedDirections[(int)Direction.Left] = false;
                            allowedDirections[(int)Direction.Up] = false;
                            allowedDirections[(int)Direction.Down] = false;

                            chooseNewDirection = true;
                            break;

                        case 43:
                            allowedDirections[(int)Direction.Left] = false;
                            allowedDirections[(int)Direction.Up] = false;
                            allowedDirections[(int)Direction.Right] = false;

                            chooseNewDirection = true;
                            break;
                    }
                }
            }

            // Next(1, 384) returns 1 to 383, so a type 2 robot on screen fires on about one update
            // in 383.
            if (type == 2 && (game.random.Next(1, 384) == 63) && (game.gameEngine.IsOnScreen(x, y)))
            {
                // Fire!

                game.audioManager.PlaySound(AudioManager.Sound.Fire);
                switch (direction)
                {
                    case Direction.Up:
                        game.gameEngine.AddBullet(Bullet.BulletType.Enemy, DrawX + 8, DrawY - 32, Direction.Up);
                        break;

                    case Direction.Down:
                        game.gameEngine.AddBullet(Bullet.BulletType.Enemy, DrawX + 8, DrawY + 48, Direction.Down);
                        break;

                    case Direction.Left:
                        game.gameEngine.AddBullet(Bullet.BulletType.Enemy, DrawX - 32, DrawY + 8, Direction.Left);
                        break;

                    case Direction.Right:
                        game.gameEngine.AddBullet(Bullet.BulletType.Enemy, DrawX + 48 + 32, DrawY + 8, Direction.Right);
                        break;
                }
            }

            if (chooseNewDirection)
            {
                // Caps the scan at the four directions.
                var guard = 0;
                var choice = Direction.None;

                // Type 3 tracks the player on half of its re-picks, trying the two axes in random
                // order.
                if (type == 3 && (game.random.Next(0, 2) == 1))
                {
                    // 50% chance of tracking the player in certain axes
                    if (game.random.Next(0, 2) == 1)
                    {
                        choice = TryUpDown(choice);
                        choice = TryLeftRight(choice);
                    }
                    else
                    {
                        choice = TryLeftRight(choice);
                        choice = TryUpDown(choice);
                    }
                }

                // if we couldn't choose a good direction, choose a random one
                if (choice == Direction.None)
                    choice = (Direction)game.random.Next(0, (int)Direction.None);

                // Starting from choice, each direction is tried once in cyclic order and the first
                // allowed one is taken. For example, a start of 2 with only 1 allowed checks 2, 3,
                // 0, then 1.
                while (chooseNewDirection && guard < 4)
                {
                    // move ahead 1 direction
                    guard++;

                    // if there's a free space, choose it
                    if (allowedDirections[(int)choice])
                    {
                        chooseNewDirection = false;
                        break;
                    }

                    // move on one
                    choice = (Direction)(((int)choice + 1) % (int)Direction.None);
                }

                // With no allowed way, the robot halts but keeps its direction. chooseNewDirection
                // stays set, so it retries on the next update.
                if (chooseNewDirection)
                {
                    // stop motion
                    velocityX = velocityY = 0;
                }
                else
                {
                    direction = choice;
                    DetermineVelocity();
                }
            }

            // All directions reopen here. Limits from the map, from being between tiles, or from
            // Bump last only until the end of the next Update.
            allowedDirections[(int)Direction.Up] = true;
            allowedDirections[(int)Direction.Down] = true;
            allowedDirections[(int)Direction.Left] = true;
            allowedDirections[(int)Direction.Right] = true;
        }

		/// <seealso cref="velocityX" />
		/// <seealso cref="velocityY" />
        public void Move()
        {
            // move (separate to allow for cycling in engine)
            drawX += velocityX;
            drawY += velocityY;
        }
        #endregion
		#region Public methods
		public int Type
        {
            get { return type; }
        }
        public Direction Direction
        {
            get { return direction; }
        }
        /// <summary>
        /// Offset by 8 so the 48-pixel box sits centred in the 64-pixel tile, spanning 8 to 56.
        /// </summary>
        public int DrawX
        {
            get { return drawX + 8; }
        }
        public int DrawY
        {
            get { return drawY + 8; }
        }
        /// <summary>
        /// Returns the pixel position rather than drawX / 64, so the comparisons in Bump are in
        /// pixels.
        /// </summary>
        public int TileX
        {
            get { return drawX; }
        }
        public int TileY
        {
            get { return drawY; }
        }

        public BoundingBox BBox
        {
            get
            {
                return new BoundingBox()
                {
                    Min = new Vector3(DrawX, DrawY, 0),
                    Max = new Vector3(DrawX + 48, DrawY + 48, 0)
                };
            }
        }
        /// <summary>
        /// The box after one more Move at the current velocity, for checking a collision before it
        /// happens.
        /// </summary>
        public BoundingBox NextBBox
        {
            get
            {
                return new BoundingBox()
                {
                    Min = new Vector3(DrawX + velocityX, DrawY + velocityY, 0),
                    Max = new Vector3(DrawX + 48 + velocityX, DrawY + 48 + velocityY, 0)
                };
            }
        }
        #endregion
    }
}
