/*
 * Exposes a board action as a read-only name plus untyped arguments.
 */
using System;

namespace DR2DSTG_LIB.Strategy {
    public interface IBoardAction {
        string Name { get; }
        Object Args { get; }
    }

}
