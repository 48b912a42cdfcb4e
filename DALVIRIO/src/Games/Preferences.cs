/*
 * Holds the game's user options. The two audio switches are not stored here: they are read and
 * written straight through to the shared sound player, inverted from its mute flags.
 */
using System;
using DALVIRIO.AudioPlayer;

using TORRERIA;

namespace DALVIRIO.Games
{
    public class Preferences
    {
        private uint _Options_PlayerNoReplyTimeout;
        public bool AudioMusic_OnOff
        {
            get { return !_sp.muteMusic; }
            set { _sp.muteMusic = !value; }
        }
        public bool AudioEffect_OnOff
        {
            get { return !_sp.muteEffect; }
            set { _sp.muteEffect = !value; }
        }
        public uint PlayerNoReplyTimeout
        {
            get { return _Options_PlayerNoReplyTimeout; }
            set
            {
                if (_Options_PlayerNoReplyTimeout != value)
                    _Options_PlayerNoReplyTimeout = value;
            }
        }
        public String Replay_FilePathPattern { get; set; }
        public bool Replay_OnOff { get; set; }
        public bool Replicators_OnOff { get; set; }

        #region Internals
        /// <summary>
        /// Captured from MainView when the Preferences object is constructed, so later replacement
        /// of MainView.SndPlayer is not followed.
        /// </summary>
        SoundPlayer _sp = MainView.SndPlayer;
        public Preferences()
        {
        }
        #endregion
    }
}
