using System.Collections.Generic;

namespace DALVIRIO
{
    /// <summary>
    /// Zone teintée en fond de case qui rappelle un mouvement.
    /// </summary>
    public class Cartouche : DR2DSTG_LIB.Strategy.ICartouche
    {
        /// <summary>
        /// Movements starts empty rather than null, though the public setter can still replace it.
        /// </summary>
        public Cartouche() { Movements = new List<DR2DSTG_LIB.Strategy.IMovement>(); }

        public List<DR2DSTG_LIB.Strategy.IMovement> Movements { get; set; }
    }
}
