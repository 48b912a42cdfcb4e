/*
 * Encodes tile kinds as bit patterns in a [Flags] enum, and names compass directions in Windrose.
 * In the tile values, bits 256 to 32768 pick a category and the two low nibbles carry sides.
 * TilesOf masks these values to build its wall lists.
 */
using System;

namespace TORRERIA
{
    [Flags]
    public enum TileType
    {
        /// <summary>
        /// aucun sets all 16 low bits, so ANDing it with any mask returns the mask; TilesOf drops
        /// it before its mask tests.
        /// </summary>
        aucun = 0xffff,
        neutre = 0x0000,

       /// <summary>
       /// The letters after e set high-nibble bits and the letter after s sets a low-nibble bit,
       /// with N E S O being 16 32 64 128 and 1 2 4 8. For example, conv_eSsN = 64 + 1 = 65.
       /// </summary>
       conv_eNsS = 16 + 4,
       conv_eEsO = 32 + 8,
       conv_eSsN = 64 + 1,
       conv_eOsE = 128 + 2,

       conv_eNOsE = 128 + 16 + 2,
       conv_eOsS = 128 + 4,
       conv_eOsN = 128 + 1,
       conv_eSsO = 64 + 8,
       conv_eSsE = 64 + 2,
       conv_eEsN = 32 + 1,
       conv_eEsS = 32 + 4,
       conv_eNsE = 16 + 2,
       conv_eNsO = 16 + 8,

       /// <summary>
       /// pt_babord is 240, all four high-nibble bits, and pt_tribord is 15, all four low-nibble
       /// bits.
       /// </summary>
       pt_babord = 16 * 15     ,
       pt_tribord = 15,

       // murs: direction N S E O

        // +++N +++SO
       mur_N = 256 + 16, //        ok
       /// <summary>
       /// Walls are 256 plus one high-nibble bit per letter after mur_, so mur_NESO sets all four
       /// and is 496.
       /// </summary>
       mur_E = 256 + 32, //            ok
       mur_S= 256 + 64 ,  //  ok
       mur_O= 256 + 128,   //ok
       mur_NE= 256  + 32 + 16,  //ok
       mur_NO=  256 + 128 + 16,   //ok
       mur_SE= 256 + 64 + 32,
       mur_SO= 256 + 128 + 64,
       mur_NS= 256 * 1 + 64 + 16,  // ok
       mur_EO=  256 * 1 + 128 + 32, //ok
       mur_NEO= 256 * 1 + 128 + 32 + 16,  //ok
       mur_NES=  256 * 1 + 64 + 32 + 16,
       mur_NSO= 256 * 1 + 128 + 64 + 16,
       mur_ESO= 256 * 1 + 128 + 64 + 32,
       mur_NESO= 256 * 1 + 128 + 64 + 32 + 16,

       /// <summary>
       /// Laser walls on 512 and the pushers below on 1024 pair one high and one low nibble bit,
       /// like linear conveyors; murLaser_NS is 532.
       /// </summary>
       murLaser_NS = 512 + 16 + 4,
       murLaser_EO = 512 + 32 + 8,
       murLaser_SN = 512 + 64 + 1,
       murLaser_OE = 512 + 128 + 2,
       
       pous_babord = 1024 + 32 + 8,
       pous_poupe = 1024 + 16 + 4,
       pous_proue = 1024 + 64 + 1,
       pous_tribord = 1024 + 128 + 2,

       action = 2048,

       nid2poule = 4096 + 1,
       presse = 4096 + 2,

       clef_1rep = 8192 + 1,
       clef_2rep = 8192 + 2,

	//3loi 
	loi_r1 = 32768 + 1,
	/// <summary>
	/// The three law values share 32768 and add 1, 16 or 256. loi_r3 = 33024 carries the 256 wall
	/// bit, which the 0xf000 part of the TilesOf masks rejects.
	/// </summary>
	loi_r2 = 32768 + 16,
	loi_r3 = 32768 + 256,

       // names the callers use for the tiles above
       ND = aucun,
       /// <summary>
       /// Each alias reuses a value above, so Enum.GetValues lists such values twice and ToString
       /// may print either name.
       /// </summary>
       Undefined = neutre,
       t1_Law = loi_r1,
       t2_Law = loi_r2,
       t3_Law = loi_r3,
       Law_Red = loi_r1,
       Law_Green = loi_r2,
       Law_Blue = loi_r3,
       Out_Wall_East = mur_E,
       Out_Wall_West = mur_O,
       Out_Wall_North = mur_N,
       Out_Wall_South = mur_S,
       Pothole = nid2poule,
       Energiser_1 = clef_1rep,
       Energiser_2 = clef_2rep,
       Board_Swap = action
    }
    /// <summary>
    /// Members 0 to 7 run counter-clockwise from East; None is 8, and C, Out and Invalid all equal
    /// it.
    /// </summary>
    public enum Windrose
    {
        East,
        NorthEast,
        North,
        NorthWest,
        West,
        SouthWest,
        South,
        SouthEast,
        None,

        // names the callers use for the directions above
        N = North,
        E = East,
        S = South,
        W = West,
        C = None,
        Out = None,
        Invalid = None,
    }
}
