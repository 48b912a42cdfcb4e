/*
 * Holds a mutable board square with 16-bit coordinates and value equality, so two instances with
 * equal X and Y compare and hash alike. Move steps one square by compass direction, and Y
 * decreases toward north.
 */
using System;

namespace TORRERIA
{
    /// <summary>
    /// A square of a board. Y grows southward. Two locations are equal when their coordinates are.
    /// </summary>
    public class Location
    {
        public ushort X { get; set; }
        public ushort Y { get; set; }

        public Location(ushort x, ushort y) { Set(x, y); }

        public Location(Location loc) { Set(loc); }

        public void Set(ushort x, ushort y)
        {
            X = x;
            Y = y;
        }

        public void Set(Location loc) { Set(loc.X, loc.Y); }

        /// <summary>
        /// One square toward wr; diagonals move on both axes and None stays.
        /// </summary>
        public void Move(Windrose wr)
        {
            // The coordinates are ushort, so stepping west or north from 0 wraps to 65535 instead
            // of going negative, unless the code is compiled in a checked context.
            switch (wr)
            {
                case Windrose.East: X++; break;
                case Windrose.NorthEast: X++; Y--; break;
                case Windrose.North: Y--; break;
                case Windrose.NorthWest: X--; Y--; break;
                case Windrose.West: X--; break;
                case Windrose.SouthWest: X--; Y++; break;
                case Windrose.South: Y++; break;
                case Windrose.SouthEast: X++; Y++; break;
            }
        }

        public override bool Equals(object obj)
        {
            Location loc = obj as Location;
            return loc != null && loc.X == X && loc.Y == Y;
        }

        /// <summary>
        /// X fills the high 16 bits and Y the low 16 bits, so distinct squares never share a hash.
        /// For example, [3 5] gives 196608 + 5 = 196613.
        /// </summary>
        public override int GetHashCode() { return (X << 16) | Y; }

        public static bool operator ==(Location a, Location b)
        {
            // A null left side equals only null; otherwise Equals decides, and it returns false
            // for a null right side.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Location a, Location b) { return !(a == b); }

        public override string ToString() { return String.Format("[{0} {1}]", X, Y); }
    }
}
