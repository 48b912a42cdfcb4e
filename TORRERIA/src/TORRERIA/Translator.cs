/*
 * Loads a translation file in XML form into a dictionary keyed by source text, which DynTrans
 * searches. The byte, stream and file overloads each wrap their input in an XmlTextReader and
 * share one streaming parser. The parser keeps a stack of open element names to place each text
 * node. It also keeps a value stack holding the current context name and then each message's
 * source and translation, which it pops into a TransDicItem when the message closes.
 */
namespace TORRERIA
{
    using TORRERIA;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;

    public class Translator
    {
        public Translator()
        {
            // Stays the invariant culture's name until a TS element is read. A TS without a
            // language attribute leaves null.
            _langId = CultureInfo.InvariantCulture.Name;
            _dic=new Dictionary<string, TransDicItem>();
        }

        public bool loadTranslations(byte[] byteStream)
        {
            Stream st = new MemoryStream(byteStream);
            return loadTranslations(st);
        }

        public bool loadTranslations(Stream streamTs)
        {
            XmlTextReader reader = new XmlTextReader(streamTs);
            return loadTranslations(reader);
        }

        public bool loadTranslations(string filePath)
        {
            using (XmlTextReader reader = new XmlTextReader(filePath))
                return loadTranslations(reader);
        }

        protected bool loadTranslations(XmlTextReader reader)
        {
            bool ret = true;
            // No resolver is set, so external resources referenced by the file are not fetched.
            reader.XmlResolver = null;
            Stack<string> stkTag = new Stack<string>();
            Stack<string> stkValue = new Stack<string>();
            // Value stack depth when the current message opened; items above it belong to that
            // message.
            int msgBase = 0;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element: // The node is an element.
                        stkTag.Push(reader.Name);
                        if (reader.Name == "message")
                            msgBase = stkValue.Count;

                        if (reader.Name == "TS")
                            _langId= reader.GetAttribute(name: "language");
                        break;
                    case XmlNodeType.Text:
                        // ToArray lists the stack top first, so [0] is the element holding this
                        // text and [1] is its parent, as with name inside context.
                        string[] stkCtn=stkTag.ToArray();
                        if (stkCtn[0] == "name" && stkCtn[1] == "context")
                        {
                            stkValue.Push(reader.Value);
                        }
                        else if (stkCtn[0] == "source" || stkCtn[0] == "translation")
                        {
                            stkValue.Push(reader.Value);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        stkTag.Pop();
                        // Leaving a context empties the value stack, so its name is not reused by
                        // the next context.
                        if (reader.Name == "context")
                            stkValue.Clear();
                        if (reader.Name == "message")
                        {
                            // Relies on source coming before translation inside each message, so
                            // translation pops first. Peek keeps the context name for the next
                            // message. An empty (unfinished) translation pushes no text: its
                            // source is dropped and stays untranslated.
                            if (stkValue.Count - msgBase < 2)
                            {
                                // Example: with the context name alone below, msgBase is 1. A full
                                // message leaves 3 items, 3 minus 1 is 2, and both are popped. A
                                // source-only message leaves 2 items, 2 minus 1 is 1, so just that
                                // source is popped here.
                                stkValue.Pop();
                                break;
                            }
                            string translation = stkValue.Pop();
                            string source = stkValue.Pop();
                            string context = stkValue.Peek();
                            // A source text found again, in another context, takes the later
                            // translation.
                            _dic[source] = new TransDicItem(key:source,singularValue:translation,context: context);
                        }
                        break;
                    case XmlNodeType.Attribute:
                        break;
                }
            }
            // Stays true; malformed XML shows up as an exception from reader.Read instead.
            return ret;
    }

        /// <summary>
        /// pluralValue is always null, as no member sets it.
        /// </summary>
        public class TransDicItem
        {
            protected string _key;
            protected string _context;
            protected string _singularValue;
            protected string _pluralValue = null;

            public TransDicItem(string key, string singularValue, string context=null)
            {
                _key = key;
                _context = context;
                _pluralValue = null;
                _singularValue = singularValue;
            }

            public string key
            {
                get { return _key; }
            }

            public string context
            {
                get { return _context; }
            }

            public string singularValue
            {
                get { return _singularValue; }
            }

            public string pluralValue
            {
                get { return _pluralValue; }
            }
        }

        private string _langId;
        private Dictionary<string, TransDicItem> _dic;


        public Dictionary<string, TransDicItem> dictionary {
            get { return _dic; }
        }

        public string langId
        {
            get { return _langId; }
        }
    }
}
