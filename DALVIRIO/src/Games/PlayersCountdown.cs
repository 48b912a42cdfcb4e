/*
 * Tracks a reply deadline for each player id and reports how far each one has run, as a fraction
 * of its timeout. start creates or restarts a player's countdown and starts the one-second
 * auto-reset timer that this class itself is. stop drops the player and halts the timer once no
 * countdowns remain. All access to the player table goes through one lock.
 */
using System;
using System.Collections.Generic;
using DALVIRIO;

namespace DALVIRIO.Games
{
    #region PlayersCountdown
    public class PlayersCountdown : System.Timers.Timer
    {
        public PlayersCountdown()
            : base(1000.0)
        {
            _playersInCountdown = new Dictionary<ushort, DataCountdown>(8);
            _countdownTimer = this;
            _countdownTimer.AutoReset = true;
            _countdownTimer.Enabled = false;
        }
        /// <summary>
        /// Calling this again for a player who is already counting restarts that countdown from now
        /// with the new timeout; it does not add a second entry.
        /// </summary>
        public void start(ushort playerId, int msReplyTimeout)
        {
            lock (_syncRoot)
            {
                if (!_playersInCountdown.ContainsKey(playerId))
                    _playersInCountdown.Add(playerId, new DataCountdown(msReplyTimeout));
                else
                    _playersInCountdown[playerId].set_ms(msReplyTimeout);
                if (_playersInCountdown.Count > 0)
                    if (!_countdownTimer.Enabled)
                        _countdownTimer.Start();
            }
        }
        public void stop(ushort playerId)
        {
            lock (_syncRoot)
            {
                if (_playersInCountdown.ContainsKey(playerId))
                    _playersInCountdown.Remove(playerId);
                if (_playersInCountdown.Count == 0)
                    if (_countdownTimer.Enabled)
                        _countdownTimer.Stop();
            }
        }
        /// <summary>
        /// Returns -1 for a player with no running countdown, otherwise a value that is never above
        /// 1.
        /// </summary>
        public float percentElapsed(ushort playerId)
        {
            lock (_syncRoot)
            {
                if (_playersInCountdown.ContainsKey(playerId))
                    return _playersInCountdown[playerId].percentElapsed;
                return -1.0f;
            }
        }

        #region Internals
        private Dictionary<ushort, DataCountdown> _playersInCountdown;
        private System.Timers.Timer _countdownTimer;
        private readonly object _syncRoot = new object();
        #endregion
    }
    class DataCountdown
    {
        public DateTime startTime;
        public DateTime endTime;
        public DataCountdown(int msReplyTimeout)
        {
            set_ms(msReplyTimeout);
        }
        public void set_ms(int msReplyTimeout)
        {
            startTime = DateTime.Now;
            endTime = startTime.AddMilliseconds(msReplyTimeout);
        }
        public int elapsedMilliseconds
        {
            get
            {
                DateTime now = DateTime.Now;
                return (int)now.Subtract(startTime).TotalMilliseconds;
            }
        }
        public float percentElapsed
        {
            get {
                DateTime now = DateTime.Now;
                // Example: a 4000 ms timeout read 1000 ms after start gives 0.25. With a 0 ms
                // timeout the divisor is zero, which gives NaN or infinity, and the cap below
                // turns both into 1.
                float result = (float)(now.Ticks - startTime.Ticks) / (float)(endTime.Ticks - startTime.Ticks);
                return result <= 1.0f ? result : 1.0f;
            }
        }
    }
    #endregion
}
