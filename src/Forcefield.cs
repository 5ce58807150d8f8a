/*
 * Immutable record tying a KeyCard value to an x, y position; all three are fixed by the
 * constructor and exposed through read-only properties.
 */
using System;

namespace Inferno
{
    class Forcefield
    {
        private KeyCard type;
        private int x;
        private int y;

        public Forcefield(KeyCard type, int x, int y)
        {
            this.type = type;
            this.x = x;
            this.y = y;
        }

        public KeyCard Type
        {
            get
            {
                return this.type;
            }
        }

        public int X
        {
            get
            {
                return this.x;
            }
        }

        public int Y
        {
            get
            {
                return this.y;
            }
        }
    }
}
