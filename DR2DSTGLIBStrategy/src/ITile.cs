using TORRERIA;

using System;

namespace DR2DSTG_LIB.Strategy {
    /// <summary> 	
    /// A description of the shape of a tile that is going to be used to define the topology of the board 
    /// which is revealed to the players every game start
    /// </summary>
    public interface ITile {
        /// <summary>
        /// Kind of tile, which decides whether a robot can travel across it.
        /// </summary>
        TileType Type { get; }
        Location Loc { get; }
    }
    /// <summary> 	
    /// whenever a quest acquired some tiles; 
    /// the acquisition varies according to the quest’s ruler: 
    ///     LocalExclusive           (strategy acquired the tile and release next tile), 
    ///     LocalExclusiveNPlus1     (strategy acquired the tile and owns only one at the time), 
    ///     World                    (the first who acquired the tile is the owner, to be the owner, each tile can be acquired only once) <seealso cref="AcqIntentPriority"/> <seealso cref="AcqLockPriority"/> 
    /// </summary>
    public enum LawAcq: int {
        /// <summary>
        /// Bit flags, one per law tile, so acquired laws combine with bitwise OR: law1 and law3
        /// give 0x05, and all three give 0x07, the value of all.
        /// </summary>
        none=0x00,
        law1=0x01,
        law2=0x02,
        law3=0x04,
        all=0x07,

        // names the callers use for the laws above
        None=none,
        nothing=none,
        red=law1,
        green=law2,
        blue=law3,
        FirstAcquiredLaw=law1,
        SecondAcquiredLaw=law2,
        ThirdAcquiredLaw=law3,
        ThreeLaws=all
    }

}
