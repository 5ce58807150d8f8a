using System;

namespace Inferno
{
    /// <summary>
    /// One lava tile cooling under the craft's foam, from frame sub to frame 4 (out), for one pass.
    /// </summary>
    public class Lava
    {
        const int OutFrame = 4;

        // Lava ticks one pass of foam lasts
        const int PassTicks = 4;

        int x, y;

        // 0 none, 1 basic, 2 plasma: frames cooled per step
        int extinguisher;

        // Lava ticks per step: 2 in the hotter zones
        int rate;

        int subtile;
        int tick;

        public Lava(int x, int y, int extinguisher, int sub, int rate)
        {
            this.x = x;
            this.y = y;
            this.extinguisher = extinguisher;
            this.subtile = sub;
            this.rate = rate;
            tick = 0;
        }

        /// <summary>
        /// Called each lava tick: returns the tile's new frame
        /// </summary>
        public int UpdateSubtile()
        {
            ++tick;
            if (tick % rate == 0)
                subtile = Math.Min(subtile + extinguisher, OutFrame);
            return subtile;
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        public bool Stopped
        {
            get { return Complete || tick >= PassTicks; }
        }

        public bool Complete
        {
            get { return subtile == OutFrame; }
        }
    }
}
