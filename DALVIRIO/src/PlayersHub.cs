/*
 * Runs the player side of a game session over a WebSocket hub. Up to eight players, whether
 * WebSocket clients, replay players or AI players, are kept under ids 1 to 8, and changes are
 * reported through HubActivity. OpenTheHub must come first, since it opens the socket hub and
 * creates the player table, and StartRegistration must be called before any player can be added.
 * WebSocket clients join and leave through the hub's event, while replay and AI players are added
 * directly. CloseTheHub unplugs every player and drops the table, after which the hub counts as
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DALVIRIO.WebSocket;
using DR2DSTG_LIB.Strategy;
using System.Threading;

namespace DALVIRIO
{
    public class PlayersHub
    {
        public event HubActivityEventHandler HubActivity;
        public int SyncWs_msReplyTimeout { get; set; }
        public uint HubPort { get; set; }
        public string HubIPAddress { get { return CurrentIPAddress(); } }
        public string HubUri { get { return String.Format("ws://{0}:{1}/dr2d", HubIPAddress, HubPort); } }
        /// <summary>
        /// Does nothing unless the WebSocket hub knows the player's client id. Listeners get a
        /// countdown event carrying the timeout before the call and one carrying 0 after it
        /// returns. stgyReply is replaced only when a non-empty reply came back.
        /// </summary>
        public void CallThenWaitForReply(PlayerWS playerWs, StgyCall stgyCall, ref StgyReply stgyReply, int msReplyTimeout, CancellationToken ct)
        {
            if (_wsh != null)
                if (_wsh.WSClientUIdList.Count > 0)
                    if (_wsh.WSClientUIdList.Contains(playerWs.WScUniqueId))
                    {
                        string jsCall = stgyCall.JSonStringify();
                        string jsReply = null;
                        if (HubActivity != null)
                            HubActivity(this, HubEventArgs.PlayerReplyCountdown(playerWs.UniqueId, msReplyTimeout));
                        _wsh.CallThenWaitForReply(playerWs.WScUniqueId, jsCall, ref jsReply, msReplyTimeout, ct);
                        if (HubActivity != null)
                            HubActivity(this, HubEventArgs.PlayerReplyCountdown(playerWs.UniqueId, 0));
                        if (!String.IsNullOrEmpty(jsReply)) stgyReply = StgyReply.Parse(jsReply);
                    }
        }
        public PlayersHub()
        {
            // The default reply timeout is 60000 ms, one minute, and is handed to each WebSocket
            // client that joins.
            SyncWs_msReplyTimeout = 60000;
            _players = null;
            _wsh = new WebSocketHub();
            _wsh.WSHubActivityEvent += new WebSocketHub.WSHubActivityEventHandler((object sender, WebSocketHub.WSHubEventArgs wshea) =>
            {
                if (wshea.Activity == WebSocketHub.WSHubActivity.ClientJoin)
                {
                    // The timeout is read when the client joins, so changing SyncWs_msReplyTimeout
                    // affects only later joins.
                    this.AddWSPlayer(wshea.WSClientUId, SyncWs_msReplyTimeout);
                }
                else if (wshea.Activity == WebSocketHub.WSHubActivity.ClientLeave)
                {
                    // A departing client is only marked unlinked and keeps its slot and id.
                    // SingleOrDefault throws if two players share the client id. The drop event is
                    // raised asynchronously through BeginInvoke.
                    PlayerWS pWS = _players.Where(p => { PlayerWS pWS0 = p.Value as PlayerWS; return pWS0 != null && pWS0.WScUniqueId == wshea.WSClientUId; })
                        .Select(p => p.Value as PlayerWS)
                        .SingleOrDefault();
                    if (pWS != null)
                    {
                        pWS.isUnlinked = true;
                        if (HubActivity != null)
                            HubActivity.BeginInvoke(this, HubEventArgs.PlayerDrop(pWS.UniqueId), null, null);
                    }
                }
            });
        }
        /// <summary>
        /// Closes the hub if it is still open when the object is collected.
        /// </summary>
        ~PlayersHub()
        {
            if (this.isTheHubOpened)
                CloseTheHub();
        }

        #region join
        /// <summary>
        /// A hub not yet open or full ignores the request silently, and a closed registration only
        /// prints a message.
        /// </summary>
        public void AddWSPlayer(int wscUniqueId, int msReplyTimeout)
        {
            // The limit of 8 matches the id range of getNextFreePlayerId, so a free id is always
            // found when this check passes.
            if (_players != null && _players.Count < 8)
            {
                if (_isActiveRegistration)
                {
                    ushort nextFreeId = getNextFreePlayerId();
                    if (_players.ContainsKey(nextFreeId) == false)
                    {
                        _players.Add(nextFreeId, PlayerWS.Create(nextFreeId, wscUniqueId, msReplyTimeout));
                        if (HubActivity != null)
                            HubActivity(this, HubEventArgs.PlayerJoin(nextFreeId));
                    }
                }
                else System.Console.WriteLine("You'r not in the mooring time! Operation aborted.");
            }
        }
        /// <summary>
        /// OpenTheHub must have been called first, as the player table is used directly.
        /// </summary>
        public void AddPlayerReplay()
        {
            if (_players.Count < 8)
            {
                if (_isActiveRegistration)
                {
                    ushort nextFreeId = getNextFreePlayerId();
                    if (_players.ContainsKey(nextFreeId) == false)
                    {
                        _players.Add(nextFreeId, PlayerReplay.Create(nextFreeId));
                        if (HubActivity != null)
                            HubActivity(this, HubEventArgs.PlayerJoin(nextFreeId));
                    }
                }
                else System.Console.WriteLine("You'r not in the mooring time! Operation aborted.");
            }
        }
        public void AddPlayerIA()
        {
            if (_players.Count < 8)
            {
                if (_isActiveRegistration)
                {
                    ushort nextFreeId = getNextFreePlayerId();
                    if (_players.ContainsKey(nextFreeId) == false)
                    {
                        _players.Add(nextFreeId, PlayerIA.Create(nextFreeId));
                        if (HubActivity != null)
                            HubActivity(this, HubEventArgs.PlayerJoin(nextFreeId));
                    }
                }
                else System.Console.WriteLine("You'r not in the mooring time! Operation aborted.");
            }
        }
        #endregion

        #region remove
        public void UnplugPlayer(ushort playerId)
        {
            if (_players.ContainsKey(playerId))
            {
                // The leave event is queued asynchronously before removal, so its handlers may run
                // after the player is already gone from Players.
                if (HubActivity != null)
                    HubActivity.BeginInvoke(this, HubEventArgs.PlayerLeave(playerId), null, null);
                if (_players.ContainsKey(playerId))
                {
                    if (_players[playerId] is PlayerWS)
                    {
                        PlayerWS pws = _players[playerId] as PlayerWS;
                        // A WebSocket player also has its client connection closed through the
                        // hub.
                        _wsh.Disconnect(pws.WScUniqueId);
                    }

                    _players.Remove(playerId);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the lowest id from 1 to max that is not yet in use, or 0 when all are taken.
        /// Example: with players 1 and 3 present, candidates 2, 4, 5, 6, 7 and 8 remain, and 2 is
        /// returned.
        /// </summary>
        private ushort getNextFreePlayerId( ushort max = 8)
        {
            List<ushort> list = new List<ushort>(max);
            for (ushort pid = 0; pid < max; ++pid)
                list.Add((ushort)(1 + pid));
            System.Collections.Generic.IEnumerable<ushort> r = list.Except(_players.Keys);
            return r.OrderBy(i => i).FirstOrDefault();
        }
        /// <summary>
        /// Open means the player table exists, which holds from OpenTheHub until CloseTheHub.
        /// </summary>
        public bool isTheHubOpened { get { return _players != null; } }
        public void OpenTheHub()
        {
            _wsh.OpenWSHub(this.HubUri);
            this._players = new Dictionary<ushort, Player>();
        }
        public void StartRegistration() { _isActiveRegistration = true; }
        public void StopRegistration() { _isActiveRegistration = false; }
        public void CloseTheHub()
        {
            if (_players != null)
            {
                // The keys are copied first because UnplugPlayer removes entries, and removing
                // entries while enumerating the dictionary itself would throw.
                List<ushort> playerIds = _players.Keys.ToList<ushort>();
                foreach (var pid in playerIds)
                    UnplugPlayer(pid);
            }
            _wsh.CloseWSHub();
            this._players = null;
        }
        /// <summary>
        /// Returns an empty list rather than null while the hub is closed.
        /// </summary>
        public List<ushort> PlayersKeys()
        {
            if (_players == null)
                return new List<ushort>(0);
            else
                return _players.Keys.ToList();
        }
        public ICompetitorsList Competitors
        {
            get {
                // Builds a new list from the players' current values on each read; the hub must be
                // open.
                CompetitorsList cl = new CompetitorsList(_players.Values.Count);
                _players.Values.ToList().ForEach(i => cl.Add(i));
                return cl;
            }
        }
        public Dictionary<ushort, Player> Players { get { return _players; } }
        public List<Player> QuestingPlayers
        {
            get
            {
                // Returns the players whose quest has not ended, in the dictionary's enumeration
                // order.
                return _players.Where(p => p.Value.questEnded == false)
                    .Select(p => p.Value)
                    .ToList();
            }
        }
        public ushort PlayersCount { get { return (ushort)(this._players == null ? 0 : _players.Count); } }
        #region Internals
        private WebSocketHub _wsh;
        private Dictionary<ushort, Player> _players;
        private bool _isActiveRegistration;
        #endregion
        #region Utils
        public String CurrentIPAddress()
        {
            IPHostEntry host;
            string localIP = String.Empty;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                    localIP = ip.ToString();
            return localIP;
        }
        #endregion

        #region HubEventArgs
        public delegate void HubActivityEventHandler(object sender, HubEventArgs hea);
        public class HubEventArgs : EventArgs
        {
            public ushort _PlayerId { get; protected set; }
            public Activity _Activity { get; protected set; }
            public int _msReplyTimeout { get; protected set; }
            public HubEventArgs(ushort playerId, Activity act)
            {
                this._PlayerId = playerId;
                this._Activity = act;
                this._msReplyTimeout = 0;
            }
            /// <summary>
            /// Only countdown events carry a timeout; the other factories leave it at 0, and a
            /// countdown of 0 is also sent when a call has finished.
            /// </summary>
            public HubEventArgs(ushort playerId, Activity act, int msReplyTimeout)
            {
                this._PlayerId = playerId;
                this._Activity = act;
                this._msReplyTimeout = msReplyTimeout;
            }
            public static HubEventArgs PlayerJoin(ushort id) { return new HubEventArgs(id, Activity.PlayerJoin); }
            public static HubEventArgs PlayerReplyCountdown(ushort id, int msReplyTimeout) { return new HubEventArgs(id, Activity.PlayerCountdown, msReplyTimeout); }
            public static HubEventArgs PlayerLeave(ushort id) { return new HubEventArgs(id, Activity.PlayerLeave); }
            public static HubEventArgs PlayerDrop(ushort id) { return new HubEventArgs(id, Activity.PlayerDrop); }
            #region Activity
            public enum Activity
            {
                PlayerJoin,
                PlayerCountdown,
                PlayerDrop,
                PlayerLeave,
            }
            #endregion
        }
        #endregion
    }
}
