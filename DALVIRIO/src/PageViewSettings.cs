/*
 * Shows the loaded game's preferences in checkboxes and a number box each time the page becomes
 * visible, and writes every change the user makes straight into the Preferences of MasterLogic's
 * current game. While ShowPrefs copies values into the controls, it raises the _showing flag. The
 * change handlers those assignments fire then skip, so the shown values are not written back.
 */
using System;
using System.Windows.Forms;

using TORRERIA;
using DALVIRIO.Games;

namespace DALVIRIO
{
    /// <summary>
    /// The loaded game's preferences as plain controls; each change is written to them at once.
    /// </summary>
    public class PageViewSettings : UserControl
    {
        private FlowLayoutPanel _panel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(20) };
        private Label _noGame = new Label() { Text = "LB_SET_NO_GAME", AutoSize = true };
        private CheckBox _music = new CheckBox() { Text = "LB_SET_MUSIC", AutoSize = true };
        private CheckBox _effects = new CheckBox() { Text = "LB_SET_EFFECTS", AutoSize = true };
        private CheckBox _replay = new CheckBox() { Text = "LB_SET_REPLAY", AutoSize = true };
        private CheckBox _replicators = new CheckBox() { Text = "LB_SET_REPLICATORS", AutoSize = true };
        private Label _timeoutLabel = new Label() { Text = "LB_SET_TIMEOUT", AutoSize = true };
        /// <summary>
        /// The box accepts 0 to 600000, in steps of 1000.
        /// </summary>
        private NumericUpDown _timeout = new NumericUpDown() { Minimum = 0, Maximum = 600000, Increment = 1000, Width = 120 };
        private bool _showing;

        /// <summary>
        /// Prefs is null whenever no game is loaded.
        /// </summary>
        private Preferences Prefs { get { return MainApp.MasterLogic._gamePlay != null ? MainApp.MasterLogic._gamePlay.Prefs : null; } }

        public PageViewSettings()
        {
            _panel.Controls.AddRange(new Control[] { _noGame, _music, _effects, _replay, _replicators, _timeoutLabel, _timeout });
            Controls.Add(_panel);

            _music.CheckedChanged += (s, e) => { if (!_showing) Prefs.AudioMusic_OnOff = _music.Checked; };
            _effects.CheckedChanged += (s, e) => { if (!_showing) Prefs.AudioEffect_OnOff = _effects.Checked; };
            _replay.CheckedChanged += (s, e) => { if (!_showing) Prefs.Replay_OnOff = _replay.Checked; };
            _replicators.CheckedChanged += (s, e) => { if (!_showing) Prefs.Replicators_OnOff = _replicators.Checked; };
            _timeout.ValueChanged += (s, e) => { if (!_showing) Prefs.PlayerNoReplyTimeout = (uint)_timeout.Value; };
            // Preferences are read again on each show, so changes made elsewhere appear.
            VisibleChanged += (s, e) => { if (Visible) ShowPrefs(); };
        }

        private void ShowPrefs()
        {
            Preferences prefs = Prefs;
            _showing = true;
            _noGame.Visible = prefs == null;
            // Without a game the controls are disabled, so the user cannot fire a handler that
            // would write through a null Prefs.
            foreach (Control c in new Control[] { _music, _effects, _replay, _replicators, _timeout })
                c.Enabled = prefs != null;
            if (prefs != null)
            {
                _music.Checked = prefs.AudioMusic_OnOff;
                _effects.Checked = prefs.AudioEffect_OnOff;
                _replay.Checked = prefs.Replay_OnOff;
                _replicators.Checked = prefs.Replicators_OnOff;
                // Setting Value above Maximum throws, so a stored value is clamped: 900000 shows
                // as 600000. The clamped value is not written back while _showing is set.
                _timeout.Value = Math.Min(prefs.PlayerNoReplyTimeout, _timeout.Maximum);
            }
            _showing = false;
        }
    }
}
