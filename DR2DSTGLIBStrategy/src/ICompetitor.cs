/*
 * Exposes a competitor's read-only id, location, facing, energy and quest-achieved flag.
 */
using TORRERIA;
using System;

namespace DR2DSTG_LIB.Strategy {
    public interface ICompetitor {
        UInt16 UniqueId { get; }

        Location LocXY { get; }

        Windrose FacingTo { get; }

        UInt16 Energy { get; }

        bool questAchieved { get; }
    }

}
