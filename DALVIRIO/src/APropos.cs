/*
 * Builds a fixed-size about dialog: a centred label with the translated program title and the
 * executing assembly's version above a close button docked along the bottom.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TORRERIA;

namespace DALVIRIO
{
    /// <summary>
    /// The about box: the program's name and version, and a close button.
    /// </summary>
    public class APropos : Form
    {
        public APropos()
        {
            Label label = new Label()
            {
                Text = String.Format("{0}\n{1}", DynTrans.dynTR("LB_MAIN_VIEW"), Assembly.GetExecutingAssembly().GetName().Version),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            };
            // Carrying DialogResult.OK and serving as both accept and cancel button, this one
            // button closes the modal dialog with OK on Enter, on Escape or on a click.
            Button close = new Button() { Text = DynTrans.dynTR("LB_CLOSE"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The Fill label is added before the Bottom button because docking lays out the
            // later-added control first, so the label fills only the space the button leaves.
            Controls.Add(label);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
            Text = DynTrans.dynTR("LB_ABOUT");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 160);
            MaximizeBox = false;
            MinimizeBox = false;
        }
    }
}
