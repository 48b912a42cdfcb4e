/*
 * Keeps an in-memory catalogue of every tile type, each row holding the type, a label, an image
 * file name, an optional override image and two Cardinal values. The static constructor fills the
 * catalogue, and Reset rebuilds it from scratch. String keys resolve to a TileType by enum name
 * first, then by label. A type resolves to its file name, its cardinal pair or its image. Image
 * lookup prefers an override set from a file and otherwise reads the project resources under a
 * name derived from the file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace TORRERIA
{
    /// <summary>
    /// cette classe statique référence les types de tuiles admissibles pour le jeu de dR2D
    /// </summary>
    public static class TilesDef
    {
        //=====Cette classe correspond à la définition d'une tuile de notre jeu.
        private class Item : Tuple<TileType, string, String, Image, Cardinal, Cardinal>
        {
            /// <summary>
            /// The image argument goes only to the base tuple's read-only Item4. The settable Item4
            /// declared below hides it, so every row starts with no override image.
            /// </summary>
            public Item(TileType item1, string item2, string item3, Image item4, Cardinal item5, Cardinal item6) : base(item1, item2, item3, item4, item5, item6)
            {
                
            }

            /// <summary>
            /// Holds the override image loaded by SetImageFromExternalResource. Lookups through an
            /// Item reference read this property, not the tuple's own Item4.
            /// </summary>
            public new Image Item4 { get; set; }
        }

        /// <summary>
        /// The row order matters only for lookups. Each type appears once, and TileType.aucun has
        /// no row, so it counts as an unknown type.
        /// </summary>
        private static List<Item> _db = new List<Item>();

        /// <summary>
        /// Filling the catalogue here ensures every lookup method sees the rows on first use.
        /// </summary>
        static TilesDef()
        {
            Reset();
        }

        /// <summary>
        /// Clearing and re-adding every row also discards all override images loaded since the last
        /// rebuild.
        /// </summary>
        public static void Reset()
        {
            _db.Clear();
            _db.Add(new Item(TileType.neutre,          "neutre",  "dalle-C.png", null, Cardinal.None, Cardinal.None));

            _db.Add(new Item(TileType.conv_eSsN,       "Cnvyr S:N", "conv-eSsN.png", null, Cardinal.South, Cardinal.North));
            _db.Add(new Item(TileType.conv_eOsE,       "Cnvyr O:E", "conv-eOsE.png", null, Cardinal.West, Cardinal.East));
            _db.Add(new Item(TileType.conv_eNsS,       "Cnvyr N:S", "conv-eNsS.png", null, Cardinal.North, Cardinal.South));
            _db.Add(new Item(TileType.conv_eEsO,       "Cnvyr E:O", "conv-eEsO.png", null, Cardinal.East, Cardinal.West));
            _db.Add(new Item(TileType.conv_eNOsE,      "Cnvyr N,O:E", "conv-eNOsE.png", null, Cardinal.NorthWest, Cardinal.East));
            _db.Add(new Item(TileType.conv_eOsS,       "Cnvyr O:S", "conv-eOsS.png", null, Cardinal.West, Cardinal.South));
            _db.Add(new Item(TileType.conv_eOsN,       "Cnvyr O:N", "conv-eOsN.png", null, Cardinal.West, Cardinal.North));
            _db.Add(new Item(TileType.conv_eSsO,       "Cnvyr S:O", "conv-eSsO.png", null, Cardinal.South, Cardinal.West));
            _db.Add(new Item(TileType.conv_eSsE,       "Cnvyr S:E", "conv-eSsE.png", null, Cardinal.South, Cardinal.East));
            _db.Add(new Item(TileType.conv_eEsN,       "Cnvyr E:N", "conv-eEsN.png", null, Cardinal.East, Cardinal.North));
            _db.Add(new Item(TileType.conv_eEsS,       "Cnvyr E:S", "conv-eEsS.png", null, Cardinal.East, Cardinal.South));
            _db.Add(new Item(TileType.conv_eNsE,       "Cnvyr N:E", "conv-eNsE.png", null, Cardinal.North, Cardinal.East));
            _db.Add(new Item(TileType.conv_eNsO,       "Cnvyr N:O", "conv-eNsO.png", null, Cardinal.North, Cardinal.West));
            _db.Add(new Item(TileType.pt_tribord,      "Trnqt dextre", "rot-dextre.png", null, Cardinal.None, Cardinal.None));     // 90 clockwise.
            _db.Add(new Item(TileType.pt_babord,       "Trnqt senestre", "rot-senestre.png", null, Cardinal.None, Cardinal.None)); // 90 counter clockwise.

            _db.Add(new Item(TileType.mur_NESO,        "Mur NESO", "mur-NESO.png", null, Cardinal.All, Cardinal.None));
            _db.Add(new Item(TileType.mur_NEO,         "Mur NEO", "mur-NEO.png", null, Cardinal.NorthEastWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NES,         "Mur NES", "mur-NES.png", null, Cardinal.NorthEastSouth, Cardinal.None));
            _db.Add(new Item(TileType.mur_NSO,         "Mur NSO", "mur-NSO.png", null, Cardinal.NorthSouthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_ESO,         "Mur ESO", "mur-ESO.png", null, Cardinal.EastSouthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NS,          "Mur NS", "mur-NS.png", null, Cardinal.NorthSouth, Cardinal.None));
            _db.Add(new Item(TileType.mur_EO,          "Mur EO", "mur-EO.png", null, Cardinal.EastWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NE,          "Mur NE", "mur-NE.png", null, Cardinal.NorthEast, Cardinal.None));
            _db.Add(new Item(TileType.mur_SE,          "Mur SE", "mur-ES.png", null, Cardinal.SouthEast, Cardinal.None));
            _db.Add(new Item(TileType.mur_SO,          "Mur SO", "mur-SO.png", null, Cardinal.SouthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_NO,          "Mur NO", "mur-NO.png", null, Cardinal.NorthWest, Cardinal.None));
            _db.Add(new Item(TileType.mur_N,           "Mur N", "mur-N.png", null, Cardinal.North, Cardinal.None));
            _db.Add(new Item(TileType.mur_E,           "Mur E", "mur-E.png", null, Cardinal.East, Cardinal.None));
            _db.Add(new Item(TileType.mur_S,           "Mur S", "mur-S.png", null, Cardinal.South, Cardinal.None));
            _db.Add(new Item(TileType.mur_O,           "Mur O", "mur-O.png", null, Cardinal.West, Cardinal.None));

            _db.Add(new Item(TileType.clef_1rep,       "Clef S", "clef-x1.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.clef_2rep,       "Clef D", "clef-x2.png", null, Cardinal.None, Cardinal.None));

            _db.Add(new Item(TileType.murLaser_SN,     "MurLaser S:N", "laser-SN.png", null, Cardinal.South, Cardinal.North));
            _db.Add(new Item(TileType.murLaser_OE,     "MurLaser O:E", "laser-OE.png", null, Cardinal.West, Cardinal.East));
            _db.Add(new Item(TileType.murLaser_NS,     "MurLaser N:S", "laser-NS.png", null, Cardinal.North, Cardinal.South));
            _db.Add(new Item(TileType.murLaser_EO,     "MurLaser E:O", "laser-EO.png", null, Cardinal.East, Cardinal.West));

            _db.Add(new Item(TileType.pous_proue,      "MurPousseur S:N", "pous-SN.png", null, Cardinal.South, Cardinal.North));
            _db.Add(new Item(TileType.pous_tribord,    "MurPousseur O:E", "pous-OE.png", null, Cardinal.West, Cardinal.East));
            _db.Add(new Item(TileType.pous_poupe,      "MurPousseur N:S", "pous-NS.png", null, Cardinal.North, Cardinal.South));
            _db.Add(new Item(TileType.pous_babord,     "MurPousseur E:O", "pous-EO.png", null, Cardinal.East, Cardinal.West));

            _db.Add(new Item(TileType.nid2poule,       "Nid2Poule", "nid2poule.png", null, Cardinal.None, Cardinal.None));

            // The three loi tiles share one image file, so they resolve to the same resource.
            _db.Add(new Item(TileType.loi_r1,       "loi r1", "asimov.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.loi_r2,       "loi r2", "asimov.png", null, Cardinal.None, Cardinal.None));
            _db.Add(new Item(TileType.loi_r3,       "loi r3", "asimov.png", null, Cardinal.None, Cardinal.None));

            _db.Add(new Item(TileType.action,          "Action", "action.png", null, Cardinal.None, Cardinal.None));
        }

        /// <summary>
        /// True when the key resolves either by type name or by label to a catalogued type.
        /// </summary>
        public static bool existsTypeFromKey(string key)
        {
            // A key that resolves to aucun, or to an enum name with no row, gives false.
            TileType tt = TilesDef.GetTypeFromKey(key);
            return _db.Exists(n => n.Item1 == tt);
        }

        //Cette méthode retourne notre objet TypeTuile à partir du nom du type de tuile passé en parametre.
        public static TileType GetTypeFromKey(string key)
        {
            TileType ret;
                        
            // Enum parsing ignores case and turns dashes into underscores, so "Conv-eSsN" gives
            // conv_eSsN. A null key throws.
            if (!TileType.TryParse(key.Replace("-","_"), true, out ret))
            {
                // Fallback to an exact, case-sensitive label match, such as "Cnvyr S:N" to
                // conv_eSsN. With no match it returns TileType.aucun.
                ret = _db.Where(n => (n.Item2 == key)).Select(n => (n.Item1)).DefaultIfEmpty(TileType.aucun).FirstOrDefault();
            }

            return ret;
        }
        
        //Cette méthode retourne le nom du fichier à partir du nom du type de tuile passé en parametre.
        public static string GetImageNameFromType(TileType key)
        {
            // First throws InvalidOperationException for a type with no row.
            return _db.Where(n => (n.Item1 == key)).Select(n => (n.Item3)).First();
        }

        [System.Obsolete("... please use 'GetCardinalPairFromType' instead.")]
        public static Windrose GetWindroseFromType(TileType tt)
        {
            // Only the second value of the cardinal pair is converted.
            return TilesDef.GetCardinalPairFromType(tt).Item2.toWindrose();
        }

        public static Tuple<Cardinal, Cardinal> GetCardinalPairFromType(TileType tt)
        {
            // Conveyor, laser and pusher rows carry two directions, such as (South, North) for
            // conv_eSsN. Wall rows carry a combined Cardinal value and None. A type with no row
            // makes First throw.
            return _db.Where(n => (n.Item1 == tt)).Select(n => (new Tuple<Cardinal, Cardinal>(n.Item5, n.Item6))).First();
        }

        public static void SetImageFromExternalResource(string key, string filePath)
        {
            // The image is loaded before the row is found, and it replaces any earlier override.
            // Images already copied by existing animations keep their old picture.
            TileType tt = TilesDef.GetTypeFromKey(key);
            Image img = Image.FromFile(filePath);
            Item item = _db.Find(x => x.Item1 == tt);
            // An unknown key releases the file before the assignment below throws.
            if (item == null) img.Dispose();
            item.Item4 = img;
        }

        //Cette méthode retourne l'image à partir de la clé passé en paramètre
        //vous devez avoir ajouter l'image a la ressource du projet LIB
        //ex image1.png doit etre present dans dalle_image1.png dans les ressources du projet 
        public static Image GetImageFromType(TileType key)
        {
            // A type with no row makes Find return null, and reading Item4 then throws. A row with
            // no override falls through to the resources.
            Image imagetuile = _db.Find(x => x.Item1 == key).Item4;
            
            if (imagetuile == null)
            {
                string imagedalle = TilesDef.GetImageNameFromType(key);
                // Drops the last four characters, the ".png" extension, and swaps dashes for
                // underscores. So "conv-eSsN.png" becomes "conv_eSsN", looked up first as
                // "dalle_conv_eSsN".
                imagedalle = imagedalle.Remove(imagedalle.Length-4);
                imagedalle = imagedalle.Replace('-', '_');
                System.Drawing.Bitmap ressourceImage = null;
                ressourceImage = TORRERIA.Properties.Resources.ResourceManager.GetObject("dalle_" + imagedalle) as System.Drawing.Bitmap;
                if (ressourceImage == null)
                {
                    // Second try with the bare name. If neither name exists, or the resource is
                    // not a Bitmap, the method returns null.
                    ressourceImage = TORRERIA.Properties.Resources.ResourceManager.GetObject(imagedalle) as System.Drawing.Bitmap;
                }
                // The resource image is returned but not stored in the row, so every call without
                // an override queries the ResourceManager again.
                imagetuile = ressourceImage;
                
            }
            return imagetuile;
        }

        //Cette méthode retourne l'image eclatée du laser (croix)
        public static Image GetLaserDamageImage()
        {
            // Returns null when no "laserDamages" resource exists or it is not a Bitmap.
            return TORRERIA.Properties.Resources.ResourceManager.GetObject("laserDamages") as System.Drawing.Bitmap;
        }
    }
}
