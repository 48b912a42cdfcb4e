using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.AudioVideoPlayback;

namespace DALVIRIO.AudioPlayer
{
    /// <summary>
    /// Plays one background music at a time, until another music or a stop, and sound effects
    /// once each, through DirectX Audio objects kept per file. A muted kind does not play.
    /// </summary>
    public class DXAudioPlayer : IDisposable
    {
        protected Control _owner;
        protected Dictionary<string, Audio> _musics = new Dictionary<string, Audio>();
        protected Dictionary<string, Audio> _effects = new Dictionary<string, Audio>();
        protected Audio _music;
        private bool _muteMusic;

        public DXAudioPlayer(Control owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Muting pauses the music playing, so playOrResumeMusic continues it once unmuted.
        /// </summary>
        public bool muteMusic
        {
            get { return _muteMusic; }
            set
            {
                _muteMusic = value;
                if (_muteMusic && _music != null) _music.Pause();
            }
        }

        public bool muteEffect { get; set; }

        public void playMusic(string filePath)
        {
            if (_music != null) _music.Stop();
            _music = Open(_musics, filePath);
            if (_music != null && !muteMusic) _music.Play();
        }

        public void playOrResumeMusic(string filePath)
        {
            Audio music = _musics.ContainsKey(filePath) ? _musics[filePath] : null;
            if (music == null || music != _music)
                playMusic(filePath);
            else if (!muteMusic && !music.Playing)
                music.Play();
        }

        public void playEffect(string filePath)
        {
            if (muteEffect) return;
            Audio effect = Open(_effects, filePath);
            if (effect != null)
            {
                effect.Stop();
                effect.Play();
            }
        }

        public void unregisterAllMusics()
        {
            Close(_musics);
            _music = null;
        }

        public void unregisterAllEffects()
        {
            Close(_effects);
        }

        /// <summary>
        /// The sound of filePath, opened on first use; null when it cannot be opened.
        /// </summary>
        private static Audio Open(Dictionary<string, Audio> sounds, string filePath)
        {
            if (!sounds.ContainsKey(filePath))
            {
                try { sounds.Add(filePath, new Audio(filePath)); }
                catch (DirectXException exc)
                {
                    Console.WriteLine(exc.Message);
                    return null;
                }
            }
            return sounds[filePath];
        }

        private static void Close(Dictionary<string, Audio> sounds)
        {
            foreach (Audio sound in sounds.Values) sound.Dispose();
            sounds.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            unregisterAllMusics();
            unregisterAllEffects();
        }
    }
}
