/*
 * Holds one round's cartouche as a settable list of movements.
 */
using System.Collections.Generic;

namespace DR2DSTG_LIB.Strategy {
    public interface ICartouche {
        List<IMovement> Movements { get; set; }
    }
}
