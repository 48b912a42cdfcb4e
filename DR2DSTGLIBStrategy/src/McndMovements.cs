/*
 * Maps ushort ids to movements and renders them as an XML fragment with one element per entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

using TORRERIA;
using TORRERIA.AnR;


namespace DR2DSTG_LIB.Strategy {
    [Serializable()]
    public class McndMovements: Dictionary<UInt16,IMovement> {

        /// <summary>
        /// Starts with capacity for 8 entries.
        /// </summary>
        public McndMovements(): base(8) {
        }

        public override string ToString() {
            return this.ToXmlString();
        }

        public string ToXmlString() {
            XmlDocument xDoc = new XmlDocument();
            XmlDocumentFragment xFrag = xDoc.CreateDocumentFragment();
            XmlElement xroot;

            foreach (KeyValuePair<UInt16,IMovement> kvp in this) {
                xroot = xDoc.CreateElement(string.Format("Mcnd{0:00}", kvp.Key));
                // The mvt text comes from the ToString of the concrete movement class.
                xroot.SetAttribute("mvt", kvp.Value.ToString());
                xFrag.AppendChild(xroot);
            }
            // The fragment has no root element, so an empty dictionary yields an empty string.
            return xFrag.InnerXml;
        
        }
    }
}
