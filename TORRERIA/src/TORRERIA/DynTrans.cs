/*
 * Translates interface text at run time through one shared instance that holds a list of installed
 * Translator dictionaries. dynTR looks a string up by source text across the translators and
 * returns the first translation found, or the input unchanged. The retranslate methods walk a
 * form, its controls and its tool strip items recursively and apply that lookup to each Text.
 * Controls that implement IDynTrans translate themselves, and the before and after hooks run
 * around each control. Setting usedCulture only stores the culture and raises CultureChanged;
 * nothing is retranslated there.
 */
using System.Windows.Forms;

namespace TORRERIA
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class DynTrans
    {
        private static DynTrans _instance = new DynTrans();
        private List<Translator> _translators;

        public static DynTrans instance
        {
            get { return _instance; }
        }

        public static string dynTR(string tr)
        {
            if (string.IsNullOrEmpty(tr))
                return tr;
            if (_instance._translators != null && _instance._translators.Count > 0)
            {
                // Matches the exact source text, case-sensitive and whatever its context. Entries
                // come in installation order, so the first installed translator wins when several
                // have the text.
                var match = _instance._translators.SelectMany(tsl => tsl.dictionary, (tsl, dic) => new {tsl, dic}).Where(e=>e.dic.Value.key==tr).Select(e=>e.dic.Value.singularValue);
                string ret = (match!=null && match.Count()>0) ? match.First() : tr;
                // The two characters backslash and n become a real line break. This happens in
                // untranslated text too, but only while at least one translator is installed.
                ret = ret.Replace("\\n","\n");
                return ret;
            }
            else
                return tr;
        }

        public static void dynTR(Control ctrl)
        {
            // The control's current Text is the lookup key, so it must still hold the source text
            // for a match.
            ctrl.Text = dynTR(ctrl.Text);
        }

        public event CultureChangedHandler CultureChanged;

        public class CultureChangedEventArgs : EventArgs
        {
            private CultureInfo _ci;

            public CultureChangedEventArgs(CultureInfo cultureInfo)
            {
                _ci = cultureInfo;
            }

            public CultureInfo cultureInfo
            {
                get { return _ci; }
            }
        }

        public delegate void CultureChangedHandler(object sender, CultureChangedEventArgs e);

        protected DynTrans()
        {
            _usedCulture = CultureInfo.InstalledUICulture;
            _translators = new List<Translator>();
        }

        protected CultureInfo _usedCulture;
        public static CultureInfo usedCulture
        {
            get
            {
                return _instance._usedCulture;
            }
            set
            {
                _instance._usedCulture = value;
                if (_instance.CultureChanged != null)
                    _instance.CultureChanged(_instance, new CultureChangedEventArgs(_instance._usedCulture));
            }
        }

        public static void installTranslator(Translator t)
        {
            _instance._translators.Add(t);
        }

        public static void removeTranslator(Translator t)
        {
            _instance._translators.Remove(t);
        }

        public static void retranslateForm(Form frm)
        {
            dynTR(frm);
            foreach (Control ctrl in frm.Controls)
            {
                retranslateControl(ctrl,recurs: true);
            }
        }

        public static void retranslateToolStrip(ToolStripItem tsi, bool recurs = true)
        {
            tsi.Text= dynTR(tsi.Text);
            if(tsi.ToolTipText!=null)
                tsi.ToolTipText = dynTR(tsi.ToolTipText);
            if (tsi is ToolStripDropDownItem)
            {
                // With recurs false, only this item's own texts change.
                if (recurs)
                {
                    ToolStripDropDownItem tsdi = tsi as ToolStripDropDownItem;
                    if (tsdi.HasDropDownItems)
                    {
                        foreach (ToolStripItem item in tsdi.DropDownItems)
                        {
                            retranslateToolStrip(item,recurs: true);
                        }
                    }
                }
            }
        }

        public static void retranslateControl(Control ctrl, bool recurs = true)
        {
            // Per control the order is before-hook, translation, then after-hook, which runs after
            // all children.
            if (ctrl is IDynTransBefore)
                (ctrl as IDynTransBefore).onRetranslateBefore();

            // An IDynTrans control's own Text and its children are left to its onRetranslate.
            if (ctrl is IDynTrans)
                (ctrl as IDynTrans).onRetranslate();
            else
            {
                switch (ctrl)
                {
                    // A tool strip's own Text stays as it is. Only its items are translated, and
                    // only when recurs is set.
                    case ToolStrip _:
                        ToolStrip ts = ctrl as ToolStrip;
                        if (ts.Items.Count > 0)
                        {
                            if (recurs)
                            {
                                foreach (ToolStripItem tsi in ts.Items)
                                {
                                    retranslateToolStrip(tsi,recurs: true);
                                }
                            }
                        }
                        break;
                    default:
                        dynTR(ctrl);
                        if (ctrl.HasChildren)
                        {
                            if (recurs)
                            {
                                foreach (Control innerCtrl in ctrl.Controls)
                                    retranslateControl(innerCtrl, recurs: true);
                            }
                        }
                        break;
                }
            }
            if (ctrl is IDynTransAfter)
                (ctrl as IDynTransAfter).onRetranslateAfter();
        }
    }
}
