using System;
using System.Collections.Generic;
using System.Drawing;
using TORRERIA.Properties;
using System.Linq;

namespace TORRERIA
{
    /// <summary>
    /// Catalogue of every tile: display name, image file, optional replacement image, and two
    /// cardinals (entry and exit for moving tiles). Lookups scan the list, and the first match
    /// wins.
    /// </summary>
    public static class TilesDef
    {
        // The image relative to the damages made by player's Laser(s)
        private const string laserDamages = "laserDamages";

        // The db attached to TileType.(Image, Windrose...) 
        private static List<Item> _db;

        // class Item : TileType | nom | fileName | img | Windrose.
        private class Item : Tuple<TileType, String, String, Image, Cardinal, Cardinal>
        {
            public Item(TileType item1, string item2, string item3, Image item4, Cardinal item5, Cardinal item6) : base(item1, item2, item3, item4, item5, item6)
            {
            }

            /// <summary>
            /// Hides the tuple's read-only Item4 so a replacement image can be set. It starts null
            /// whatever item4 the constructor received, since that argument only reaches the hidden
            /// base value.
            /// </summary>
            public Image Item4 { get ; set; }
        }

        #region static constructor
        static TilesDef()
        {
            _db = new List<Item>();
            // Filling is left to Reset so start-up and reset build the same catalogue.
            Reset();
        }

        /// <summary>
        /// Rebuilds every entry with a null image, discarding all images set through
        /// SetImageFromExternalResource. TileType.aucun is never added.
        /// </summary>
        public static void Reset()
        {
            _db.Clear();

            _db.Add(new Item(TileType.neutre, "neutre", "dalle-C.png", null, Cardinal.None, Cardinal.None));

            _db.Add(new Item(TileType.conv_eSsN, "Cnvyr S:N", "conv-eSsN.png", null, Cardinal.South, Cardinal.North));
            _db.Add(new Item(TileType.conv_eOsE, "Cnvyr O:E", "conv-eOsE.png", null, Cardinal.West, Cardinal.East));
            _db.Add(new Item(TileType.conv_eNsS, "Cnvyr N:S", "conv-eNsS.png", null, Cardinal.North, Cardinal.South));
            _db.Add(new Item(TileType.conv_eEsO, "Cnvyr E:O", "conv-eEsO.png", null, Cardinal.East, Cardinal.West));
            _db.Add(new Item(TileType.conv_eNOsE, "Cnvyr N,O:E", "conv-eNOsE.png", null, Cardinal.NorthWest, Cardinal.East));
            _db.Add(new Item(TileType.conv_eOsS, "Cnvyr O:S", "conv-eOsS.png", null, Cardinal.West, Cardinal.South));
            _db.Add(new Item(TileType.conv_eOsN, "Cnvyr O:N", "conv-eOsN.png", null, Cardinal.West, Cardinal.North));
            _db.Add(new Item(TileType.conv_eSsO, "Cnvyr S:O", "conv-eSsO.png", null, Cardinal.South, Cardinal.West));
            _db.Add(new Item(TileType.conv_eSsE, "Cnvyr S:E", "conv-eSsE.png", null, Cardinal.South, Cardinal.East));
            _db.Add(new Item(TileType.conv_eEsN, "Cnvyr E:N", "conv-eEsN.png", null, Cardinal.East, Cardinal.North));
            _db.Add(new Item(TileType.conv_eEsS, "Cnvyr E:S", "conv-eEsS.png", null, Cardinal.East, Cardinal.South));
            _db.Add(new Item(TileType.conv_eNsE, "Cnvyr N:E", "conv-eNsE.png", null, Cardinal.North, Cardinal.East));
            _db.Add(new Item(TileType.conv_eNsO, "Cnvyr N:O", "conv-eNsO.png", null, Cardinal.North, Cardinal.West));

            _db.Add(new Item(TileType.pt_tribord, "Trnqt dextre", "rot-dextre.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.pt_babord, "Trnqt senestre", "rot-senestre.png", null, Cardinal.None, Cardinal.None));

             // Walls keep their walled sides in the first cardinal and None in the second.
             _db.Add(new Item(TileType.mur_NESO, "Mur NESO", "mur-NESO.png", null, Cardinal.All, Cardinal.None));
            _db.Add(new Item(TileType.mur_NEO, "Mur NEO", "mur-NEO.png", null, Cardinal.NorthEastWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NES, "Mur NES", "mur-NES.png", null, Cardinal.NorthEastSouth, Cardinal.None));
            _db.Add(new Item(TileType.mur_NSO, "Mur NSO", "mur-NSO.png", null, Cardinal.NorthSouthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_ESO, "Mur ESO", "mur-ESO.png", null, Cardinal.EastSouthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NS, "Mur NS", "mur-NS.png", null, Cardinal.NorthSouth, Cardinal.None));
            _db.Add(new Item(TileType.mur_EO, "Mur EO", "mur-EO.png", null, Cardinal.EastWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NE, "Mur NE", "mur-NE.png", null, Cardinal.NorthEast, Cardinal.None));
            // The file name lists the letters as ES, so the resource lookup uses mur_ES, not
            // mur_SE.
            _db.Add(new Item(TileType.mur_SE, "Mur SE", "mur-ES.png", null, Cardinal.SouthEast, Cardinal.None));
            _db.Add(new Item(TileType.mur_SO, "Mur SO", "mur-SO.png", null, Cardinal.SouthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NO, "Mur NO", "mur-NO.png", null, Cardinal.NorthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_N, "Mur N", "mur-N.png", null, Cardinal.North, Cardinal.None));
            _db.Add(new Item(TileType.mur_E, "Mur E", "mur-E.png", null, Cardinal.East, Cardinal.None));
            _db.Add(new Item(TileType.mur_S, "Mur S", "mur-S.png", null, Cardinal.South, Cardinal.None));
            _db.Add(new Item(TileType.mur_O, "Mur O", "mur-O.png", null, Cardinal.West, Cardinal.None));

            _db.Add(new Item(TileType.clef_1rep, "Clef S", "clef-x1.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.clef_2rep, "Clef D", "clef-x2.png", null, Cardinal.None, Cardinal.None));
             
            _db.Add(new Item(TileType.murLaser_SN, "MurLaser S:N", "laser-SN.png", null, Cardinal.South, Cardinal.North));
            _db.Add(new Item(TileType.murLaser_OE, "MurLaser O:E", "laser-OE.png", null, Cardinal.West, Cardinal.East));
            _db.Add(new Item(TileType.murLaser_NS, "MurLaser N:S", "laser-NS.png", null, Cardinal.North, Cardinal.South));
            _db.Add(new Item(TileType.murLaser_EO, "MurLaser E:O", "laser-EO.png", null, Cardinal.East, Cardinal.West));


            _db.Add(new Item(TileType.pous_proue, "MurPousseur S:N", "pous-SN.png", null, Cardinal.South, Cardinal.North));
            _db.Add(new Item(TileType.pous_tribord, "MurPousseur O:E", "pous-OE.png", null, Cardinal.West, Cardinal.East));
            _db.Add(new Item(TileType.pous_poupe, "MurPousseur N:S", "pous-NS.png", null, Cardinal.North, Cardinal.South));
            _db.Add(new Item(TileType.pous_babord, "MurPousseur E:O", "pous-EO.png", null, Cardinal.East, Cardinal.West));


            _db.Add(new Item(TileType.nid2poule, "Nid2Poule", "nid2poule.png", null, Cardinal.None, Cardinal.None));

            // The three law tiles share one image file and so one resource.
            _db.Add(new Item(TileType.loi_r1, "loi r1", "asimov.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.loi_r2, "loi r2", "asimov.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.loi_r3, "loi r3", "asimov.png", null, Cardinal.None, Cardinal.None));

            _db.Add(new Item(TileType.action, "Action", "action.png", null, Cardinal.None, Cardinal.None));

        }
        #endregion

        #region Public Methods

        // Answer if we know the tile's data corresponding to a keyWord.
        public static bool existsTypeFromKey(string key)
        {
            // aucun is the not-found marker, so a key naming aucun itself also answers false.
            var test = GetTypeFromKey(key) != TileType.aucun;
            return test;
        }

        // Return the tile's type from its enum name (or from its display name), TileType.aucun if unknown.
        public static TileType GetTypeFromKey(string key)
        {
            TileType result;
            // Case-insensitive, with '-' read as '_', so "conv-eSsN" and "CONV_ESSN" both parse.
            // Enum.TryParse also accepts numeric strings, even numbers no member has. A null key
            // throws here.
            if (!Enum.TryParse<TileType>(key.Replace("-", "_"), true, out result))
            {
                // Falls back to the display name, matched exactly and case-sensitively, and gives
                // aucun when nothing matches.
                result = _db.Where(n => n.Item2 == key).Select(n => n.Item1).DefaultIfEmpty(TileType.aucun).FirstOrDefault();
            }

            return result;
        }

        // Return the image's file name attached to this tile's type.
        public static string GetImageNameFromType(TileType key)
        {
            // First throws when the type has no entry, aucun included.
            var fileName = _db.Where(n => n.Item1 == key).Select(n => n.Item3).First();
            return fileName;
        }

        #region Side A
        // Return the windRose object link to...this tile's typeKey that we known is type's string.
        [Obsolete("... please use 'GetCardinalPairFromType' instead.")]
        public static Windrose GetWindroseFromType(TileType tt)
        {
            var couple = GetCardinalPairFromType(tt);
            // Only the second cardinal, the exit side, is converted.
            var result = couple.Item2.toWindrose();

            return result;
        }
        #endregion

        #region Side B
        // Return the Cardinal's tuple object link to...this tile's typeKey that we known is type's string.
        public static Tuple<Cardinal, Cardinal> GetCardinalPairFromType(TileType tt)
        {
            // Throws like GetImageNameFromType for a type with no entry.
            var coord = _db.Where(n => n.Item1 == tt).Select(n => new Tuple<Cardinal, Cardinal>(n.Item5, n.Item6)).First();
            return coord;
        }
        #endregion

        // You've the possibility of changing your own images files (TilesDef.Reset reloaded the initial ones)
        public static void SetImageFromExternalResource(string key, string filePath)
        {
            var result = GetTypeFromKey(key);

            // Image.FromFile throws for a missing or unreadable file before the catalogue is
            // touched. It keeps the file locked while the image lives.
            var file = Image.FromFile(filePath);
            // An unknown key maps to aucun, which has no entry, so Find returns null and this line
            // throws after the file is already open.
            _db.Find(x => x.Item1 == result).Item4 = file;
        }
        

        // Return the image from the stack resource link to...this tile's typeKey that we known is type's string.
        public static Image GetImageFromType(TileType key)
        {
            //  The img of the type.
            Image image = _db.Find(x => x.Item1 == key).Item4;

            // A replacement image wins, and an unregistered type makes the Find above throw.
            // Otherwise the resource name comes from the file name: "conv-eSsN.png" drops its last
            // four characters and swaps '-' for '_', giving "conv_eSsN". "dalle_conv_eSsN" is
            // tried first, then "conv_eSsN". This assumes a four-character extension.
            if (image == null)
            {
                // name of the type, concatenated with extension
                string fileName = GetImageNameFromType(key);
                // name of the type, extension cuted
                fileName = fileName.Remove(fileName.Length - 4);
                // palceholder into the fileName

                fileName = fileName.Replace('-', '_');

                // use Image from ressources due to namedat'tribut of the object.
                Bitmap resrc = null;

                // if exist, try 'dalle_' concatenated with the fileName
                resrc = Properties.Resources.ResourceManager.GetObject("dalle_" + fileName) as Bitmap;

                // if exist, try the fileName only
                if (resrc == null)
                {
                    resrc = Properties.Resources.ResourceManager.GetObject(fileName) as Bitmap;
                }

                // Null when neither resource exists. The result is not stored back into the entry.
                image = resrc;
            }

            // we finally return the image.
            return image;
        }

        // Return the image from the stack resource showing the damages of player's lasers.
        public static Image GetLaserDamageImage()
        {
            // Null when the resource is absent.
            string fileName = TilesDef.laserDamages;

            // use Image from ressources due to namedat'tribut of the object.
            Bitmap resrc = null;

            // read the image from ressources
            resrc = Properties.Resources.ResourceManager.GetObject( fileName ) as Bitmap;

            // we finally return the image.
            return resrc;
        }
        #endregion
    }
}
