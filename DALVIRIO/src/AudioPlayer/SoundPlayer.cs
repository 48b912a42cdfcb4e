/*
 * Maps each sound key to an audio file path and forwards play requests to the base player.
 * Register, Play and PlayOrResume each pick the music or effect table by checking whether the
 * Soundtrack name also appears in MusicKey, and otherwise treat it as an EffectKey. Music goes
 * through playMusic or playOrResumeMusic, and effects go through playEffect. Keys with no
 * registered path play nothing. Disposal and UnregisterAll clear both tables after asking the base
 * player to drop its music and effects.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace DALVIRIO.AudioPlayer
{
    public class SoundPlayer : DXAudioPlayer
    {
        public SoundPlayer(Control swfc)
            : base(swfc)
        {
            // Capacity equals the number of enum names, so a table holding every key never needs
            // to grow.
            _MusicSoundtracks = new Dictionary<MusicKey, string>(System.Enum.GetNames(typeof(MusicKey)).Length);
            _EffectSoundtracks = new Dictionary<EffectKey, string>(System.Enum.GetNames(typeof(EffectKey)).Length);
        }

        /// <summary>
        /// The finalizer passes false, but the override still runs UnregisterAll before the base
        /// call.
        /// </summary>
        ~SoundPlayer()
        {
            // 破棄
            Dispose(false);
        }

        /// <summary>
        /// Registrations are dropped first so that both tables are empty before the base class
        /// disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // サウンドトラックの登録解除
            UnregisterAll();

            // 基底
            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces any earlier path for the key. A null or empty path leaves the key unregistered,
        /// so registering an empty path removes a sound.
        /// </summary>
        private void Register(MusicKey mk, string filePath)
        {
            // サウンドトラックキーが存在している場合
            if (_MusicSoundtracks.ContainsKey(mk))
            {
                // 存在してる情報を削除
                _MusicSoundtracks.Remove(mk);
            }

            // パスが未入力の場合
            if (string.IsNullOrEmpty(filePath))
            {
                // 登録処理させない
                return;
            }

            // 登録実施
            _MusicSoundtracks.Add(mk, filePath);
        }

        /// <summary>
        /// Same replace-or-remove rule as the music overload, applied to the effect table.
        /// </summary>
        private void Register(EffectKey ek, string filePath)
        {
            // サウンドトラックキーが存在している場合
            if (_EffectSoundtracks.ContainsKey(ek))
            {
                // 存在してる情報を削除
                _EffectSoundtracks.Remove(ek);
            }

            // パスが未入力の場合
            if (string.IsNullOrEmpty(filePath))
            {
                // 登録処理させない
                return;
            }

            // 登録実施
            _EffectSoundtracks.Add(ek, filePath);
        }

        /// <summary>
        /// The match is by name: a Soundtrack value counts as music only if a MusicKey member has
        /// exactly the same name.
        /// </summary>
        public void Register(Soundtrack stk, string filePath)
        {
            // 音楽（BGM）種類に含まれている場合
            if (((IEnumerable<string>)(System.Enum.GetNames(typeof(MusicKey)))).Contains(stk.ToString()))
            {
                Register((MusicKey)System.Enum.Parse(typeof(MusicKey), stk.ToString()), filePath);
                return;
            }
            else
            {
                // Anything not named in MusicKey must be named in EffectKey, because Enum.Parse
                // throws ArgumentException for a name found in neither enum.
                Register((EffectKey)System.Enum.Parse(typeof(EffectKey), stk.ToString()), filePath);
                return;
            }
        }

        /// <summary>
        /// The base unregister calls run before the tables are cleared. Afterwards every Play or
        /// PlayOrResume does nothing until keys are registered again.
        /// </summary>
        public void UnregisterAll()
        {
            // サウンドトラックの登録解除
            unregisterAllMusics();      // BGM
            unregisterAllEffects();     // SE

            // 辞書を空っぽに
            if (null != _MusicSoundtracks)
            {
                _MusicSoundtracks.Clear();
            }
            // The null checks keep this callable even if a table was never created.
            if (null != _EffectSoundtracks)
            {
                _EffectSoundtracks.Clear();
            }
        }

        /// <summary>
        /// Only music differs from Play: it resumes instead of restarting. Effects play the same in
        /// both. An unregistered key, or None, does nothing.
        /// </summary>
        public void PlayOrResume(Soundtrack stk)
        {
            // None names no sound: nothing plays.
            if (stk == Soundtrack.None)
                return;

            // 音楽（BGM）種類に含まれている場合
            if (((IEnumerable<string>)(System.Enum.GetNames(typeof(MusicKey)))).Contains(stk.ToString()))
            {
                // サウンドトラックキーを取得
                MusicKey mkCode = (MusicKey)System.Enum.Parse(typeof(MusicKey), stk.ToString());

                // BGMの登録情報がある場合
                if (_MusicSoundtracks.ContainsKey(mkCode))
                {
                    // BGMを再生
                    playOrResumeMusic(_MusicSoundtracks[mkCode]);
                }
            }
            else
            {
                // サウンドトラックキーを取得
                EffectKey ekCode = (EffectKey)System.Enum.Parse(typeof(EffectKey), stk.ToString());

                // SEの登録情報がある場合
                if (_EffectSoundtracks.ContainsKey(ekCode))
                {
                    // SEを再生
                    playEffect(_EffectSoundtracks[ekCode]);
                }
            }
        }

        /// <summary>
        /// Unlike PlayOrResume, music here goes through playMusic instead of resuming. An
        /// unregistered key or None does nothing.
        /// </summary>
        public void Play(Soundtrack stk)
        {
            // None names no sound: nothing plays.
            if (stk == Soundtrack.None)
                return;

            // 音楽（BGM）種類に含まれている場合
            if (((IEnumerable<string>)(System.Enum.GetNames(typeof(MusicKey)))).Contains(stk.ToString()))
            {
                // サウンドトラックキーを取得
                MusicKey mkCode = (MusicKey)System.Enum.Parse(typeof(MusicKey), stk.ToString());

                // BGMの登録情報がある場合
                if (_MusicSoundtracks.ContainsKey(mkCode))
                {
                    // BGMを再生
                    playMusic(_MusicSoundtracks[mkCode]);
                }
            }
            else
            {
                // サウンドトラックキーを取得
                EffectKey ekCode = (EffectKey)System.Enum.Parse(typeof(EffectKey), stk.ToString());

                // SEの登録情報がある場合
                if (_EffectSoundtracks.ContainsKey(ekCode))
                {
                    // SEを再生
                    playEffect(_EffectSoundtracks[ekCode]);
                }
            }
        }

        /// <summary>
        /// Holds at most one path per key. A key whose last registration had an empty path is
        /// absent.
        /// </summary>
        private Dictionary<MusicKey, string> _MusicSoundtracks; // BGMトラック
        private Dictionary<EffectKey, string> _EffectSoundtracks; // SEトラック
    }
}
