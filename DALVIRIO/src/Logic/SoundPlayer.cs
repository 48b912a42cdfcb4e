/*
 * Plays looping background music through a single Windows Media Player instance and short event
 * clips through one System.Media.SoundPlayer per key, each kind looked up by its own enum after
 * Register supplies a file. The isActivated flag gates Play, PauseAll and ResumeAll, and turning
 * it off stops everything. _mkCurrent holds the selected music key, and StopBackgroundMusic resets
 * it to None.
 */
using System;
using System.Media;
using System.Collections.Generic;
using WMPLib;

namespace DALVIRIO.Logic
{
    /// <summary>
    /// Inside this class the name SoundPlayer refers to itself, so the platform clip player is
    /// always written fully qualified.
    /// </summary>
    public class SoundPlayer
    {
        public enum BackgroundMusicKey
        {
            None = 0,
            HubBackMusic,
            GamePlayMusic,
            GamePlayScores,
        }
        public enum EventSoundKey
        {
            None = 0,
            Laser,
            Conveyor,
            Pusher,
        }
        private BackgroundMusicKey _mkCurrent;
        private WindowsMediaPlayer _wmp;
        private Dictionary<EventSoundKey, System.Media.SoundPlayer> _WavSoundtracks;
        private Dictionary<BackgroundMusicKey, string> _BgSoundtracks;
        public int SoundtracksCount { get { return _BgSoundtracks.Count + _WavSoundtracks.Count; } }

        public SoundPlayer()
        {
            // Capacity is the enum's value count, None included, so four for each dictionary.
            _BgSoundtracks = new Dictionary<BackgroundMusicKey, string>(Enum.GetValues(typeof(BackgroundMusicKey)).Length);
            _WavSoundtracks = new Dictionary<EventSoundKey, System.Media.SoundPlayer>(Enum.GetValues(typeof(EventSoundKey)).Length);
            _mkCurrent = BackgroundMusicKey.None;
            _wmp = new WindowsMediaPlayer();
            // With autoStart off, assigning a URL does not start playback; only controls.play
            // does.
            _wmp.settings.autoStart = false;
        }
        ~SoundPlayer()
        {
            // Nulling the player first makes StopBackgroundMusic, reached through Unregister, skip
            // the player calls and only stop clips.
            _wmp = null;
            Unregister();
        }

        private bool _isActivated;
        public bool isActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                if (value)
                {
                    // Plays again only if music is still selected; any earlier deactivation went
                    // through StopAll and reset the selection to None.
                    if (_mkCurrent != BackgroundMusicKey.None)
                        Play(_mkCurrent);
                }
                else
                    StopAll();
            }
        }

        public void Register(BackgroundMusicKey mk, string filePath)
        {
            if (_BgSoundtracks.ContainsKey(mk))
            {
                // Replacing the file of the selected track stops all sound, event clips included,
                // before the old path is dropped.
                if (_mkCurrent == mk)
                    StopAll();
                _BgSoundtracks.Remove(mk);
            }
            _BgSoundtracks.Add(mk, filePath);
        }
        public void Register(EventSoundKey esk, string filePath)
        {
            if (_WavSoundtracks.ContainsKey(esk))
            {
                StopEventSound(esk);
                _WavSoundtracks.Remove(esk);
            }
            _WavSoundtracks.Add(esk, new System.Media.SoundPlayer(filePath));
            // Load reads the file synchronously, so a missing or bad file fails at registration
            // rather than on first play.
            _WavSoundtracks[esk].Load();
        }
        public void Unregister()
        {
            StopAll();
            _BgSoundtracks.Clear();
            _WavSoundtracks.Clear();
        }

        private void selectSound(BackgroundMusicKey mk)
        {
            _mkCurrent = mk;
        }

        public void Play(BackgroundMusicKey mk = BackgroundMusicKey.None)
        {
            if (!_isActivated) return;
            // The selection is stored even for an unregistered key, and Play(None) clears it
            // without stopping music already playing.
            selectSound(mk);
            if (mk == BackgroundMusicKey.None) return;
            if (_BgSoundtracks.ContainsKey(mk))
            {
                // Stopping before the URL change keeps one track playing; loop mode is set again
                // on every switch.
                _wmp.controls.stop();
                _wmp.URL = _BgSoundtracks[mk];
                _wmp.settings.setMode("loop", true);
                _wmp.controls.play();
            }
        }
        public void Play(EventSoundKey esk = EventSoundKey.None, bool loop = false)
        {
            if (!_isActivated) return;
            if (esk == EventSoundKey.None) return;
            if (_WavSoundtracks.ContainsKey(esk))
            {
                var wav = _WavSoundtracks[esk];
                if (wav != null)
                {
                    // A bool Tag marks the clip as started so PauseAll can find it, and tells
                    // ResumeAll whether it loops; StopEventSound clears it.
                    wav.Tag = loop;
                    if (loop)
                        wav.PlayLooping();
                    else
                        wav.Play();
                }
            }
        }

        public void PauseAll()
        {
            if (!_isActivated) return;
            if (_wmp != null)
                _wmp.controls.pause();
            // SoundPlayer has no pause, so clips flagged as started are stopped but keep their Tag
            // set, letting ResumeAll restart the looping ones from the beginning. A clip played
            // once may have ended, and is not played again.
            foreach (var v in _WavSoundtracks.Values)
                if (v.Tag is bool)
                    v.Stop();
        }
        public void ResumeAll()
        {
            if (!_isActivated) return;
            if (_wmp != null)
                _wmp.controls.play();
            foreach (var v in _WavSoundtracks.Values)
                if (v.Tag is bool && (bool)v.Tag)
                    v.PlayLooping();
        }
        public void StopAll()
        {
            StopBackgroundMusic();
            // StopEventSound changes only the clip, not the dictionary, so enumerating Keys here
            // is allowed.
            foreach (var k in _WavSoundtracks.Keys)
                StopEventSound(k);
        }
        public void StopEventSound(EventSoundKey esk = EventSoundKey.None)
        {
            // The indexer throws for a key that was never registered, including the default None.
            var wav = _WavSoundtracks[esk];
            wav.Stop();
            wav.Tag = null;
        }
        public void StopBackgroundMusic()
        {
            if (_wmp != null)
                _wmp.controls.stop();
            _mkCurrent = BackgroundMusicKey.None;
        }
    }
}
