using System.Collections.Generic;
using TORRERIA;
using TORRERIA.AnR;

namespace DR2DSTG_LIB.Strategy {
    /// <summary>
    /// all kind of object participating to the game must be capable to evaluate their targeted location according to the primitive actions passed in argument. 
    /// (wait, move forward, backward, turn left, turn right, sideways left, sideways right, etc...)
    /// </summary>
    public abstract class IMovement: List<AnRType> {
        /// <summary>
        /// A movement is an ordered list of primitive actions; the order of the entries is the
        /// order they apply in.
        /// </summary>
        protected IMovement() : base() { }
    }
}
