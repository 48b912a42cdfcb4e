/*
 * Tracks positions keyed by a ushort id: SpacialPosition pairs a location with a facing, and
 * McndLocalizations maps ids to positions and renders them as an XML fragment, one element per
 * entry, from each position's ToString.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

using TORRERIA;
using TORRERIA.AnR;


namespace DR2DSTG_LIB.Strategy {
    public class SpacialPosition {

        public Location LocXY {
            get;
            set;
        }

        public Windrose FacingTo {
            get;
            set;
        }

        public Windrose RearTo {
            get {
                // Rear is the opposite of the eight-point facing, found by adding 4 modulo 8:
                // value 6 gives 2 and value 3 gives 7, while Invalid stays Invalid.
                return (FacingTo == Windrose.Invalid ? Windrose.Invalid: (Windrose)( (4 + (int)this.FacingTo )%8));
            }
        }

        /// <summary>
        /// A default position sits at (0,0) with no valid facing.
        /// </summary>
        public SpacialPosition() {
            LocXY = new Location(0,0);
            FacingTo = Windrose.Invalid;
        }

        /// <summary>
        /// Builds a new Location from the source coordinates, so the copy and the source do not
        /// share one Location object.
        /// </summary>
        public SpacialPosition(SpacialPosition sp) {
            LocXY = new Location(sp.LocXY.X, sp.LocXY.Y);
            FacingTo = sp.FacingTo;
        }

        public SpacialPosition Clone() {
            return new SpacialPosition(this);
        }
        /// <summary>
        /// Each Set overload calls Set on the existing LocXY instead of assigning a new Location.
        /// </summary>
        public void Set(UInt16 x, UInt16 y, Windrose facingTo) {
            LocXY.Set(x, y);
            this.FacingTo = facingTo;
        }

        public void Set(Location locXY, Windrose facingTo) {
            LocXY.Set(locXY);
            this.FacingTo = facingTo;
        }

        public void Set(SpacialPosition sp) {
            LocXY.Set(sp.LocXY);
            FacingTo = sp.FacingTo;
        }

        public override string ToString() {
            // A null LocXY prints as "[? ?]".
            return string.Format( "{0} {1}", ( this.LocXY==null ? "[? ?]" : this.LocXY.ToString()), this.FacingTo.ToString());
        }

        public string ToXmlString() {
            return "";
        }

    }

    [Serializable()]
    public class McndLocalizations: Dictionary<UInt16, SpacialPosition> {
        /// <summary>
        /// Starts with capacity for 8 entries.
        /// </summary>
        public McndLocalizations(): base(8) {
        }

        public override string ToString() {
            return this.ToXmlString();
        }

        public string ToXmlString() {
            XmlDocument xDoc = new XmlDocument();
            XmlDocumentFragment xFrag = xDoc.CreateDocumentFragment();
            XmlElement xroot;

            foreach (KeyValuePair<UInt16, SpacialPosition> kvp in this) {
                // The element name is Mcnd plus the key padded to two digits, e.g. key 3 gives
                // Mcnd03.
                xroot = xDoc.CreateElement(string.Format("Mcnd{0:00}", kvp.Key));
                xroot.SetAttribute("spacialPosition", kvp.Value.ToString());
                xFrag.AppendChild(xroot);
            }
            return xFrag.InnerXml;

        }
    }
}
