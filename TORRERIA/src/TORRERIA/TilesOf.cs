/*
 * Groups TileType values into category lists. Each property builds a new List on every read, so a
 * caller can change its copy without affecting other reads; LinearOrAngularConveyors joins two of
 * them. The wall lists are instead static fields, built once when TilesOf is first used and shared
 * by every reader. They are built by scanning all TileType values, dropping aucun and keeping
 * those whose masked bits match a wall or laser-wall pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORRERIA
{
    static public class TilesOf
    {
        #region LaserWalls
        public static System.Collections.Generic.List<TileType> LaserWalls
        {
            get
            {
                return new List<TileType>()
            {
                TileType.murLaser_NS,
                TileType.murLaser_EO,
                TileType.murLaser_SN,
                TileType.murLaser_OE
            };
            }
        }
        #endregion

        #region Asimov3Laws
        public static System.Collections.Generic.List<TileType> Asimov3Laws
        {
            get
            {
                return new List<TileType>()
            {
                TileType.loi_r1,
                TileType.loi_r2,
                TileType.loi_r3,
            };
            }
        }
        #endregion

        #region tiles of category: conveyors
        /// <summary>
        /// Holds thirteen directional conveyors plus the two RotatorConveyors values. conv_eNOsE is
        /// here but in neither LinearConveyors nor AngularConveyors.
        /// </summary>
        public static System.Collections.Generic.List<TileType> AllConveyors { get {return new List<TileType>()
            {
                TileType.conv_eSsN,
                TileType.conv_eNsS,
                TileType.conv_eEsO,
                TileType.conv_eOsE,
                TileType.conv_eNOsE,
                TileType.conv_eOsS,
                TileType.conv_eOsN,
                TileType.conv_eSsO,
                TileType.conv_eSsE,
                TileType.conv_eEsN,
                TileType.conv_eEsS,
                TileType.conv_eNsE,
                TileType.conv_eNsO,
                TileType.pt_babord,
                TileType.pt_tribord,
            } 

        ;} }
        public static System.Collections.Generic.List<TileType> LinearConveyors
        {
            get
            {
                return new List<TileType>()
            {
                TileType.conv_eSsN,
                TileType.conv_eNsS,
                TileType.conv_eEsO,
                TileType.conv_eOsE,
            };
            }
        }
        public static System.Collections.Generic.List<TileType> LinearOrAngularConveyors
        {
            get
            {
                // Linear entries come first, then angular, twelve in all, without conv_eNOsE or
                // the rotator pair.
                List<TileType> res = new List<TileType>();
                res.AddRange(LinearConveyors);
                res.AddRange(AngularConveyors);
                return res;
            }
        }
        public static System.Collections.Generic.List<TileType> RotatorConveyors
        {
            get
            {
                return new List<TileType>()
            {
                TileType.pt_babord,
                TileType.pt_tribord
            };
            }
        }
        public static System.Collections.Generic.List<TileType> AngularConveyors
        {
            get
            {
                return new List<TileType>()
            {
                TileType.conv_eOsS,
                TileType.conv_eOsN,
                TileType.conv_eSsO,
                TileType.conv_eSsE,
                TileType.conv_eEsN,
                TileType.conv_eEsS,
                TileType.conv_eNsE,
                TileType.conv_eNsO,
            };
            }
        }
        #endregion

        #region tiles of category: pushers
        public static System.Collections.Generic.List<TileType> LinearPushers { get {return new List<TileType>()
            {
                TileType.pous_babord,
                TileType.pous_poupe,
                TileType.pous_proue,
                TileType.pous_tribord,
            }

        ;} }
        #endregion

        #region tiles of category: walls
/// <summary>
/// A value is a north wall if, with no 0xf000 bit set, it has 256 and bit 16, or 512 and bit 16.
/// For example, mur_NE 0x130 masks to 0x110 and matches, while mur_E 0x120 gives 0x100 and does
/// not. murLaser_NS 0x214 passes the second test, and Out_Wall_North repeats mur_N in the list.
/// </summary>
public static System.Collections.Generic.List<TileType> NorthWalls =
 Enum.GetValues(typeof(TileType)).Cast<TileType>().Where(
 n => (n != TileType.aucun)
 ).Where(n => (((n & (TileType)0xf110) == TileType.mur_N) || ((n & (TileType)0xf210) == (TileType)0x210)))
 .ToList();
/// <summary>
/// Same test on bit 32 for east; among laser walls only murLaser_EO (0x228) matches, since
/// murLaser_OE (0x282) lacks bit 32.
/// </summary>
public static System.Collections.Generic.List<TileType> EastWalls =
 Enum.GetValues(typeof(TileType)).Cast<TileType>().Where(
 n => (n != TileType.aucun)
 ).Where(n => (((n & (TileType)0xf120) == TileType.mur_E) || ((n & (TileType)0xf220) == (TileType)0x220)))
 .ToList();
/// <summary>
/// Bit 64 selects south walls; murLaser_SN (0x241) is the only laser wall kept.
/// </summary>
public static System.Collections.Generic.List<TileType> SouthWalls =
 Enum.GetValues(typeof(TileType)).Cast<TileType>().Where(
 n => (n != TileType.aucun)
 ).Where(n => (((n & (TileType)0xf140) == TileType.mur_S) || ((n & (TileType)0xf240) == (TileType)0x240)))
 .ToList();
/// <summary>
/// Bit 128 selects west walls; murLaser_OE (0x282) is the only laser wall kept.
/// </summary>
public static System.Collections.Generic.List<TileType> WestWalls =
 Enum.GetValues(typeof(TileType)).Cast<TileType>().Where(
 n => (n != TileType.aucun)
 ).Where(n => (((n & (TileType)0xf180) == TileType.mur_O) || ((n & (TileType)0xf280) == (TileType)0x280)))
 .ToList();
/// <summary>
/// Keeps every value with bit 256 or 512 and nothing in 0xf000, in the ascending value order of
/// Enum.GetValues. loi_r3 (0x8100) fails because its 0x8000 bit survives the mask.
/// </summary>
public static System.Collections.Generic.List<TileType> AllWalls =
 Enum.GetValues(typeof(TileType)).Cast<TileType>().Where(
 n => (n != TileType.aucun)
 ).Where(n=>(((n & (TileType)0xf100) == (TileType)0x100) || ((n & (TileType)0xf200) == (TileType)0x200)))
 .ToList();
        #endregion
}
}
