/*
 * Holds one map's data as plain settable properties: name, id, a time value, a descriptor string
 * array, the start position and facing, width and height, and two int grids for tiles and objects.
 * Nothing is validated or derived here. Width and Height are not checked against the dimensions of
 * Map or Objects, so whoever fills an instance must keep them consistent.
 */
using System;

namespace Inferno
{
    public class InfernoMapData
    {
        /// <summary>
        /// Members take the default values Down = 0, Left = 1, Up = 2, Right = 3, so any code that
        /// casts ints to this enum relies on that order.
        /// </summary>
        public enum PlayerDirection
        {
            Down, Left, Up, Right
        }

        private string mapName;
        private int time;
        private int mapId;
        private String[] descriptor;
        private int startX;
        private int startY;
        private PlayerDirection startDirection;
        private int width;
        private int height;
        private int[,] map;
        private int[,] objects;

        public string MapName
        {
            get { return mapName; }
            set { mapName = value; }
        }

        public int Time
        {
            get { return time; }
            set { time = value; }
        }

        public int MapId
        {
            get { return mapId; }
            set { mapId = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public String[] Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; }
        }

        public int[,] Map
        {
            get { return map; }
            set { map = value; }
        }

        public int[,] Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        public int StartX
        {
            get { return startX; }
            set { startX = value; }
        }

        public int StartY
        {
            get { return startY; }
            set { startY = value; }
        }

        public PlayerDirection StartDirection
        {
            get { return startDirection; }
            set { startDirection = value; }
        }

        public InfernoMapData()
        {
        }
    }
}
