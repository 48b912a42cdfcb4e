/*
 * Plays sound effects through one COM media player per Soundtrack key. LoadFromFile creates an
 * effect for an existing file and stores it in a static map, replacing any earlier effect under
 * the same key. The static Play looks the key up and calls that effect's own Play. The static mute
 * flag is pushed to every stored player when set and copied into each new player, so it also holds
 * for effects loaded later.
 */
namespace Media
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Diagnostics;

    public class SoundEffect
    {
        static Dictionary<Soundtrack, SoundEffect> _Soundtracks;
        string _soundtrackPath;

        WMPLib.WindowsMediaPlayer _wmp;

        static SoundEffect()
        {
            // Capacity is the number of Soundtrack names. Setting MuteAll here runs its setter
            // over the still empty map.
            _Soundtracks = new Dictionary<Soundtrack, SoundEffect>(Enum.GetNames(typeof(Soundtrack)).Length);
            MuteAll = false;
        }

        

        public static bool LoadFromFile(Soundtrack stKey, string filePath)
        {
            if(System.IO.File.Exists(filePath))
            {
                SoundEffect st = new SoundEffect(filePath);
                if (_Soundtracks.ContainsKey(stKey))
                {
                    // The replaced effect's player is closed.
                    _Soundtracks[stKey]._wmp.close();
                    _Soundtracks.Remove(stKey);
                }
                _Soundtracks.Add(stKey, st);
                return true;
            }
            else
            {
                Trace.TraceError("SoundEffect:LoadFromFile:The file '"+filePath+"' doesn't exist!");
                return false;
            }
        }

        public static bool Play(Soundtrack st)
        {
            // Unloaded keys and None return false without touching a player, even when None has
            // been loaded.
            if (!_Soundtracks.ContainsKey(st) || st==Soundtrack.None)
                return false;
            return _Soundtracks[st].Play();
        }

        static bool _Mute = false;
        public static bool MuteAll {
            get
            {
                return (_Mute);
            }
            set
            {
                _Mute = value;
                foreach (SoundEffect st in _Soundtracks.Values)
                    st.Mute = _Mute;
            }
        }

        protected SoundEffect(string filePath) 
        {
            _soundtrackPath = filePath;
            Type t_wmp = Marshal.GetTypeFromCLSID(new Guid("6BF52A52-394A-11D3-B153-00C04F79FAA6"));
            _wmp = (WMPLib.WindowsMediaPlayer)Activator.CreateInstance(t_wmp);
            // Loop mode is off, so each Play sounds the file once.
            _wmp.settings.setMode("loop", false);
            Mute = MuteAll;
        }

        public bool Play()
        {
            try
            {
                if (_wmp.playState == WMPLib.WMPPlayState.wmppsPlaying)
                    _wmp.controls.stop();
                _wmp.URL = _soundtrackPath;
            }
            catch (Exception)
            {
            }
            // Exceptions from the player are caught above, so a loaded key always yields true.
            return true;
        }

        public bool Mute
        {
            get { return _wmp.settings.mute; }
            set { _wmp.settings.mute = value; }
        }
    }
}
