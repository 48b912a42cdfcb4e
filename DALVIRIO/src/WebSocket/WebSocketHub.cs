/*
 * Runs a WebSocket server that keeps one ClientPlayer per connected channel and reports joins and
 * leaves through WSHubActivityEvent. OpenWSHub must run before clients can connect, and it
 * restarts any server already open. CallThenWaitForReply turns the message channel into a blocking
 * call. It registers a reset event for the client, sends the message and waits until
 * OnDataReceived stores the reply and sets the event, or until a timeout or cancellation ends the
 * wait. The reply events and data are shared between these threads under a lock on the hub.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

using Evtanix.WebSocket;

namespace DALVIRIO.WebSocket
{
  public class WebSocketHub
  {
    /// <summary>
    /// This value only sets the initial capacity of the two reply dictionaries. It does not limit
    /// how many clients may join.
    /// </summary>
    private const int _MaxPlayersCount = 8; //2,4,6,8,10

    private WebSocketServer wss;
    private String _wsServerUri;

    /// <summary>
    /// Returns a new list of the current ids, so later joins or leaves do not change a list already
    /// returned.
    /// </summary>
    public List<int> WSClientUIdList { get { return Enumerable.ToList<int>(_ClientPlayers.Keys); } }
    public String ServiceUri { get { return (_wsServerUri); } }

    public delegate void WSHubActivityEventHandler(object sender, WSHubEventArgs wshea);
    public event WSHubActivityEventHandler WSHubActivityEvent;

    public enum WSHubActivity { ClientJoin, ClientLeave }
    public class WSHubEventArgs : EventArgs
    {
      public int WSClientUId { get; protected set; }
      public WSHubActivity Activity { get; protected set; }
      public WSHubEventArgs(int clientUId, WSHubActivity act) { WSClientUId = clientUId; Activity = act; }
      public static WSHubEventArgs ClientJoin(int uid) { return (new WSHubEventArgs(uid, WSHubActivity.ClientJoin)); }
      public static WSHubEventArgs ClientLeave(int uid) { return (new WSHubEventArgs(uid, WSHubActivity.ClientLeave)); }
    }
    protected void RaiseWSHubActivityJoin(int uid)
    {
      if (this.WSHubActivityEvent != null) { this.WSHubActivityEvent(this, WSHubEventArgs.ClientJoin(uid)); }
    }
    protected void RaiseWSHubActivityLeave(int uid)
    {
      if (this.WSHubActivityEvent != null) { this.WSHubActivityEvent(this, WSHubEventArgs.ClientLeave(uid)); }
    }

    private class ClientPlayer
    {
      protected IWSChannel _WSChannel;

      /// <summary>
      /// The id is the instance's default hash code, which stays fixed while the player lives.
      /// </summary>
      public int UId { get { return GetHashCode(); } }
      /// <summary>
      /// This is non-null only while CallThenWaitForReply waits, which gives CancelWaitForReply a
      /// token to cancel.
      /// </summary>
      public CancellationTokenSource _cts { get; set; }

      public IWSChannel WebChannel { get { return _WSChannel; } set { _WSChannel = value; } }
      public void Send(string msg)
      {
        // A player without a channel drops the message without error.
        if (_WSChannel == null) { return; }
        _WSChannel.Send(msg);
      }
    }

    private Dictionary<int, ManualResetEvent> _syncWs_ReplyEvents = new Dictionary<int, ManualResetEvent>(_MaxPlayersCount);
    private Dictionary<int, string> _syncWs_ReplyData = new Dictionary<int, String>(_MaxPlayersCount);

    // Clients join and leave on the server's threads while callers read it.
    private ConcurrentDictionary<int, ClientPlayer> _ClientPlayers = new ConcurrentDictionary<int, ClientPlayer>();

    public WebSocketHub() { _wsServerUri = "ws://localhost:8181/dr2d"; }

    ~WebSocketHub() { this.CloseWSHub(); }

    #region WSHub methods for a WebSocket server that handle's its clients
    public void OpenWSHub(String uri = null)
    {
      // A null or empty uri keeps the previous address, so reopening without an argument reuses
      // it.
      if (!String.IsNullOrEmpty(uri)) { _wsServerUri = uri; }
      // A server still open is stopped first, which closes its clients' channels; the clients
      // still listed are then forgotten.
      CloseWSHub();
      _ClientPlayers.Clear();
      wss = new WebSocketServer(ServiceUri);
      //To see logs in the console
      wss.Logger = Console.Out;
      wss.LogLevel = WSLogLevel.Info;
      //Client web socket connection event
      wss.ClientConnected += wss_ClientConnected;
      //Start the server
      wss.Start();
    }

    public void CloseWSHub()
    {
      // The server is set to null after stopping, so a second call does nothing.
      if (wss != null)
      {
        wss.Stop();
        wss = null;
      }
    }
    #endregion WSHub methods for a WebSocket server that handle's its clients

    private void wss_ClientConnected(IWSChannel sender, EventArgs e)
    {
      try
      {
        //Keep track on the client
        ClientPlayer player = new ClientPlayer() { WebChannel = sender };
        _ClientPlayers.TryAdd(player.UId, player);
        //Intercept received data
        sender.DataReceived += OnDataReceived;
        //Disconnection
        sender.Disconnected += OnClientDisconnected;
        // Fragments in both directions are only written to the console.
        sender.FragmentReceived += (snd, dfea) =>
        {
          Console.WriteLine(dfea.Fragment.ToString());
        };
        sender.FragmentSent += (snd, dfea) =>
        {
          Console.WriteLine(dfea.Fragment.ToString());
        };
        // The join event is raised after the handlers are attached, so listeners can send to the
        // new uid at once.
        this.RaiseWSHubActivityJoin(player.UId);
      }
      catch (Exception exc) { Console.WriteLine("err: " + exc.ToString()); }
    }

    #region WS siMulation of a synchronous & asynchronous primitive
    public void CancelWaitForReply(int uid)
    {
      // An unknown uid is ignored, and so is a known uid with no wait in progress, since its token
      // source is null between calls.
      if ((_ClientPlayers == null) || (!_ClientPlayers.ContainsKey(uid)))
      { return; }
      // The field is read once: the waiting call may set it to null meanwhile.
      _ClientPlayers[uid]._cts?.Cancel();
    }
    /// <summary>
    /// Blocks the calling thread for up to msReplyTimeout milliseconds. msgReply is left unchanged
    /// unless a reply arrives in time.
    /// </summary>
    public void CallThenWaitForReply(int uid, String msgCall, ref String msgReply, int msReplyTimeout, CancellationToken ct)
    {
      try
      {
        if (!_ClientPlayers.ContainsKey(uid)) { return; }

        var evt = new ManualResetEvent(false);
        lock (this)
        {
          // Any old entry for this uid is replaced first, so Add cannot throw on a leftover key.
          if (_syncWs_ReplyEvents.ContainsKey(uid))
          { _syncWs_ReplyEvents.Remove(uid); }
          _syncWs_ReplyEvents.Add(uid, evt);
        }
        // A reply left over from an earlier call is cleared, so it cannot be read as this call's
        // answer.
        if (_syncWs_ReplyData.ContainsKey(uid))
        { _syncWs_ReplyData.Remove(uid); }

        _ClientPlayers[uid]._cts = new CancellationTokenSource();

        _ClientPlayers[uid].Send(msgCall);
        WaitHandle[] waitHandles = new WaitHandle[] { evt, ct.WaitHandle, _ClientPlayers[uid]._cts.Token.WaitHandle };
        // WaitAny returns 0 for a reply, 1 for the caller's token, 2 for CancelWaitForReply and
        // WaitTimeout when time runs out. A timeout of -1 waits with no limit.
        int iRet = WaitHandle.WaitAny(waitHandles, new TimeSpan(0, 0, 0, 0, msReplyTimeout));

        // The client may have left during the wait, so its entry is checked again before the token
        // source is cleared.
        if (_ClientPlayers.ContainsKey(uid))
        { _ClientPlayers[uid]._cts = null; }

        // Only a signalled reply counts. On a timeout or cancellation, any data is discarded
        // below.
        if ((iRet == 0) && _syncWs_ReplyData.ContainsKey(uid))
        { msgReply = _syncWs_ReplyData[uid]; }

        // With the event removed, a later message from this client finds no waiter and
        // OnDataReceived ignores it.
        lock (this)
        {
          if (_syncWs_ReplyEvents.ContainsKey(uid))
          { _syncWs_ReplyEvents.Remove(uid); }
          if (_syncWs_ReplyData.ContainsKey(uid))
          { _syncWs_ReplyData.Remove(uid); }
        }
        evt.Dispose();
      }
      catch (Exception exc) { Console.WriteLine("err: " + exc.ToString()); }
    }

    public void Send(int uid, string msg)
    {
      ClientPlayer player;
      // An unknown uid drops the message without error.
      if (_ClientPlayers.TryGetValue(uid, out player)) { player.Send(msg); }
    }
    #endregion WS siMulation of a synchronous & asynchronous primitive

    private void OnDataReceived(IWSChannel sender, IWSChannel.PayloadEventArgs e)
    {
      try
      {
        //Find sender
        ClientPlayer player = _ClientPlayers.Single(a => a.Value.WebChannel == sender).Value;

        lock (this)
        {
          // Data is stored only while a call is waiting on this client, and setting the event
          // wakes that call.
          if (_syncWs_ReplyEvents.ContainsKey(player.UId))
          {
            _syncWs_ReplyData.Add(player.UId, e.Data);
            _syncWs_ReplyEvents[player.UId].Set();
          }
        }
      }
      catch (Exception exc) { Console.WriteLine("err: " + exc.ToString()); }
    }

    public void Disconnect(int uid)
    {
      if (_ClientPlayers.ContainsKey(uid))
      {
        // Any pending wait is cancelled first, so the caller returns without sitting out its
        // timeout. The player's entry is removed in OnClientDisconnected, not here.
        CancelWaitForReply(uid);
        _ClientPlayers[uid].WebChannel.CloseConnection();
      }
    }

    private void OnClientDisconnected(IWSChannel sender, EventArgs e)
    {
      try
      {
        //Find this _ClientPlayer
        ClientPlayer player = _ClientPlayers.FirstOrDefault(a => a.Value.WebChannel == sender).Value;
        if (player != null)
        {
          // The wait is cancelled before removal, since CancelWaitForReply only finds players that
          // are still listed.
          CancelWaitForReply(player.UId);

          ClientPlayer removed;
          _ClientPlayers.TryRemove(player.UId, out removed);

          this.RaiseWSHubActivityLeave(player.UId);
        }
      }
      catch (Exception exc) { Console.WriteLine("err: " + exc.ToString()); }
    }

  }
}
