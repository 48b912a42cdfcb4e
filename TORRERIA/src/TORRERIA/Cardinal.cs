/*
 * Represents compass directions as bit flags held in shared objects: North 1, East 2, South 4,
 * West 8, with combinations built by OR. fromValue keeps one instance per integer in a static map,
 * and the | operator goes through it. So any value, named or combined, always comes back as the
 * same object. toWindrose and fromWindrose convert to and from the Windrose enum for the four main
 * and four diagonal directions only.
 */
using System.Collections.Generic;

namespace TORRERIA
{
    /// <summary>
    /// Class for Windrose Compass, where there are four main directions(main points).
    /// </summary>
    public class Cardinal
    {
        private int _v;

        private Cardinal(int v) { _v = v; }

        /// <summary>
        /// Any int is accepted and cached, including values outside 0 to 15. The first request
        /// creates the instance, and later ones return the stored one.
        /// </summary>
        public static Cardinal fromValue(int v)
        {
            if (_values.ContainsKey(v))
                return _values[v];
            else
            {
                Cardinal ret = new Cardinal(v);
                _values.Add(v, ret);
                return ret;
            }
        }

        /// <summary>
        /// Must stay above the named fields: static initializers run in text order, and each named
        /// field calls fromValue, which needs this map.
        /// </summary>
        static Dictionary<int, Cardinal> _values = new Dictionary<int, Cardinal>(15);

        public static Cardinal None = fromValue(0);
        public static Cardinal North = fromValue(1);
        public static Cardinal East = fromValue(2);
        public static Cardinal South = fromValue(4);
        public static Cardinal West = fromValue(8);

        /// <summary>
        /// Example: North | East is fromValue(1 | 2), so value 3 is created here and reused by
        /// every later OR that gives 3.
        /// </summary>
        public static Cardinal NorthEast = Cardinal.North | Cardinal.East;
        public static Cardinal SouthEast = Cardinal.South | Cardinal.East;
        public static Cardinal NorthWest = Cardinal.North | Cardinal.West;
        public static Cardinal SouthWest = Cardinal.South | Cardinal.West;

        public static Cardinal NorthSouth= Cardinal.North | Cardinal.South;
        public static Cardinal EastWest = Cardinal.East | Cardinal.West;

        public static Cardinal NorthEastSouth = Cardinal.North | Cardinal.East | Cardinal.South;
        public static Cardinal NorthEastWest = Cardinal.North | Cardinal.East | Cardinal.West;
        public static Cardinal NorthSouthWest = Cardinal.North | Cardinal.South | Cardinal.West;
        public static Cardinal EastSouthWest = Cardinal.East | Cardinal.South | Cardinal.West;

        public static Cardinal All = Cardinal.North | Cardinal.East | Cardinal.South | Cardinal.West;


        /// <summary>
        /// cR | cL
        /// </summary>
        public static Cardinal operator |(Cardinal cR, Cardinal cL)
        {
            return Cardinal.fromValue(cR._v | cL._v);
        }

        public Windrose toWindrose()
        {
            // Opposite pairs, triples, All and None, for instance NorthSouth with value 5, have no
            // Windrose and give Windrose.None.
            if (_v == Cardinal.North._v)
                return (Windrose.North);
            else if (_v == Cardinal.East._v)
                return (Windrose.East);
            else if (_v == Cardinal.South._v)
                return (Windrose.South);
            else if (_v == Cardinal.West._v)
                return (Windrose.West);
            else if (_v == Cardinal.NorthEast._v)
                return (Windrose.NorthEast);
            else if (_v == Cardinal.SouthEast._v)
                return (Windrose.SouthEast);
            else if (_v == Cardinal.NorthWest._v)
                return (Windrose.NorthWest);
            else if (_v == Cardinal.SouthWest._v)
                return (Windrose.SouthWest);
            else return Windrose.None;
        }

        public static Cardinal fromWindrose(Windrose wr)
        {
            switch (wr)
            {
                case Windrose.North: return North;
                case Windrose.East: return East;
                case Windrose.South: return South;
                case Windrose.West: return West;

                case Windrose.NorthEast: return NorthEast;
                case Windrose.SouthEast: return SouthEast;
                case Windrose.NorthWest: return NorthWest;
                case Windrose.SouthWest: return SouthWest;

                default: return None;
            }
        }
    }
}
