/*
 * Movement is an ordered collection of AnRType steps held by its IMovement base. It can be built
 * from zero to four steps and prints as a comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TORRERIA.AnR;

namespace DALVIRIO
{
    public class Movement : DR2DSTG_LIB.Strategy.IMovement
    {
        public Movement() : base() { }

        public Movement(AnRType anr) : this() { base.Add(anr); }
        /// <summary>
        /// Each longer constructor chains to the next shorter one, so steps are added in argument
        /// order.
        /// </summary>
        public Movement(AnRType anr1, AnRType anr2) : this(anr1) { base.Add(anr2); }
        public Movement(AnRType anr1, AnRType anr2, AnRType anr3) : this(anr1, anr2) { base.Add(anr3); }
        public Movement(AnRType anr1, AnRType anr2, AnRType anr3, AnRType anr4) : this(anr1, anr2, anr3) { base.Add(anr4); }

        public override string ToString()
        {
            List<string> lst = new List<string>(base.Count);
            base.ForEach(a => lst.Add(a.ToString()));
            // An empty movement gives an empty string, and two steps a and b give "a,b".
            return String.Join<String>(",", lst.ToArray());
        }
    }
}
