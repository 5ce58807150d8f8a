/*
 * Describes one tile type with read-only values fixed at construction: door, T-piece, two
 * sticks-up flags, access in each of the four directions, and two int tile numbers. The
 * constructor takes every flag as an int and treats any non-zero value as true, so rows of 0 and 1
 * values can be passed straight in.
 */
using System;

namespace Inferno
{
    public class TileCharacteristic
    {
        private int deadTile;
        private bool gunSticksUp;
        private bool door;
        private bool tPiece;
        private bool sticksUp;
        private bool right;
        private bool left;
        private bool down;
        private bool up;
        private int mapTile;
        
        /// <summary>
        /// deadTile and mapTile are stored unchanged as ints. Only the flag arguments are
        /// converted.
        /// </summary>
        public TileCharacteristic(int deadTile, int gunSticksUp, int door, int tPiece, int sticksUp, int right, int left, int down, int up, int mapTile)
        {
            this.deadTile = deadTile;
            this.gunSticksUp = (gunSticksUp != 0);
            this.door = (door != 0);
            this.tPiece = (tPiece != 0);
            this.sticksUp = (sticksUp != 0);
            this.right = (right != 0);
            this.left = (left != 0);
            this.down = (down != 0);
            this.up = (up != 0);
            this.mapTile = mapTile;
        }

        public int DeadTile
        {
            get {
                return deadTile;
            }
        }

        public bool GunSticksUp
        {
            get {
                return gunSticksUp;
            }
        }

        public bool Door
        {
            get {
                return door;
            }
        }

        public bool TPiece
        {
            get {
                return tPiece;
            }
        }

        public bool SticksUp
        {
            get {
                return sticksUp;
            }
        }

        /// <summary>
        /// Maps each Direction to its own flag. Any other value throws instead of returning false.
        /// </summary>
        public bool HasAccess(Direction direction)
        {
            switch (direction)
            {
                case Direction.Down:
                    return down;
                case Direction.Left:
                    return left;
                case Direction.Right:
                    return right;
                case Direction.Up:
                    return up;
                default:
                    throw new Exception("Unknown direction");
            }
        }

        public int MapTile
        {
            get {
                return mapTile;
            }
        }
    }
}
