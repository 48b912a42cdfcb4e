/*
 * Plays whole games against a remote player that speaks to the program over a WebSocket.
 * RemoteStrategy connects to port 18184 on path /dr2d. Its background loop reassembles each
 * message, records the stgyCall and replies with the call's seq and token plus whatever Answer
 * returns. Each test loads a fresh copy of remote.xgp, waits for the PlayerWS to join the hub,
 * adds an IA and starts the game. It then checks the calls received, the play page's player list
 * and the game logic, and its finally block stops the game for the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using DALVIRIO;
using DALVIRIO.Logic;
using TORRERIA;
using Xunit;

namespace DR2D.Tests
{
    /// <summary>
    /// The device's side of a remote player, as its strategy would be written: it answers each
    /// stgyCall with what Answer returns, or stays silent when Answer returns null.
    /// </summary>
    public sealed class RemoteStrategy : IDisposable
    {
        /// <summary>
        /// Public so that a test can close the socket itself to play a leaving device.
        /// </summary>
        public ClientWebSocket Socket = new ClientWebSocket();
        /// <summary>
        /// Filled on the receive loop's thread and read by tests, so every access locks the list
        /// itself.
        /// </summary>
        public List<Dictionary<string, object>> Calls = new List<Dictionary<string, object>>();
        /// <summary>
        /// By default each call is answered with an empty argsRef.
        /// </summary>
        public Func<string, Dictionary<string, object>, object> Answer = (seq, call) => new { };
        private CancellationTokenSource _cts = new CancellationTokenSource();

        public RemoteStrategy(int port)
        {
            // Blocks up to 5 s for the handshake before the receive loop starts.
            Socket.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/dr2d"), CancellationToken.None).Wait(5000);
            // The loop runs on a pool thread for as long as the socket stays open and no cancel
            // was asked.
            Task.Run(ReceiveLoop);
        }

        /// <summary>
        /// Copies under the lock, so callers can enumerate the copy while new calls arrive.
        /// </summary>
        public List<string> Sequences { get { lock (Calls) return Calls.Select(c => (string)c["seq"]).ToList(); } }

        private async Task ReceiveLoop()
        {
            // One 1 MiB buffer: fragments are appended at count until EndOfMessage, so a message
            // must fit in it.
            byte[] buffer = new byte[1 << 20];
            while (Socket.State == WebSocketState.Open && !_cts.IsCancellationRequested)
            {
                int count = 0;
                WebSocketReceiveResult r;
                do
                {
                    r = await Socket.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), _cts.Token);
                    count += r.Count;
                } while (!r.EndOfMessage);
                // A close frame ends the loop without parsing.
                if (r.MessageType == WebSocketMessageType.Close) break;
                // Each message must be a JSON object with a stgyCall member, and only that inner
                // object is kept.
                var call = (Dictionary<string, object>)((Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(Encoding.UTF8.GetString(buffer, 0, count)))["stgyCall"];
                lock (Calls) Calls.Add(call);
                // Answer runs on the loop's thread, so the next message is not read until Answer
                // and its reply have finished.
                object argsRef = Answer((string)call["seq"], call);
                if (argsRef != null)
                    await Send(new { stgyReply = new { seq = call["seq"], token = call["token"], argsRef = argsRef } });
            }
        }

        public Task Send(object reply)
        {
            // The reply is serialised as JSON and sent as one final text frame.
            byte[] bytes = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(reply));
            return Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        public void Dispose()
        {
            // Cancelling ends a pending receive, and Abort drops the socket without a close
            // handshake.
            _cts.Cancel();
            Socket.Abort();
        }
    }

    public class RemotePlayerTests
    {
        /// <summary>
        /// Single throws unless exactly one PlayerWS is on the play page.
        /// </summary>
        static PlayerWS Remote { get { return PlayPage.Players.OfType<PlayerWS>().Single(); } }

        static void WaitForJoin()
        {
            // The client has joined once the hub holds any PlayerWS.
            PlayPage.WaitFor(() => MainApp.PlayersHub.Players.Values.OfType<PlayerWS>().Any());
        }

        [Fact]
        public void AClientJoinsWhileTheRegistrationIsOpenAndNotAfter()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "remote.xgp"));
            try
            {
                using (RemoteStrategy client = new RemoteStrategy(18184))
                {
                    WaitForJoin();
                    // The row's third column reads "Distant" for a remote player.
                    PlayPage.WaitFor(() => PlayerRow(Remote.UniqueId) != null && PlayerRow(Remote.UniqueId)[2] == "Distant");
                    PlayPage.Click("_addIA");
                    PlayPage.Click("_start");
                    PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.Running);
                    using (RemoteStrategy late = new RemoteStrategy(18184))
                    {
                        // A second client connects after the start. One second later the hub still
                        // counts two players, the first client and the IA.
                        Thread.Sleep(1000);
                        Assert.Equal(2, MainApp.PlayersHub.PlayersCount);
                    }
                }
            }
            finally { PlayPage.StopGame(); }
        }

        /// <summary>
        /// The texts of a player's row on the play page, null while it is not listed.
        /// </summary>
        static string[] PlayerRow(ushort id)
        {
            // Finds the row whose first column is the id and returns all of its column texts.
            return RunningProgram.OnUI(() => PlayPage.Control<System.Windows.Forms.ListView>("_players").Items.Cast<System.Windows.Forms.ListViewItem>()
                .Where(i => i.SubItems[0].Text == id.ToString()).Select(i => i.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(t => t.Text).ToArray()).FirstOrDefault());
        }

        [Fact]
        public void TheClientPlaysItsFeaturesItsPlaceAndItsCartouches()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "remote.xgp"));
            using (RemoteStrategy client = new RemoteStrategy(18184))
            {
                // Written by the Answer lambda on the loop's thread.
                int round = 0;
                Location placed = null;
                client.Answer = (seq, call) =>
                {
                    switch (seq)
                    {
                        case "InitPlayerFeatures":
                            return new { avatar = new { pseudo = "Device", argbBackColor = new { A = "FF", R = "10", G = "20", B = "30" } } };
                        case "InitPlayerLocalization":
                            // A square the game offers (index x - 1 + 6 (y - 1) on this 6x6 board),
                            // three squares or more from the east border.
                            int idx = ((object[])((Dictionary<string, object>)call["argsIn"])["availableTls"]).Cast<int>().First(i => i % 6 < 3 && i < 12);
                            // For example, idx 7 gives X 2 and Y 2.
                            placed = new Location((ushort)(idx % 6 + 1), (ushort)(idx / 6 + 1));
                            return new { locX = placed.X, locY = placed.Y, azimuth = "East" };
                        case "RoundRequireCartouche":
                            round++;
                            if (round == 1)
                                return new { cartouche = new[] { new[] { "0x2101, Walk" }, new string[0], new string[0], new string[0], new string[0] } };
                            if (round == 2)
                                return new { cartouche = new[] { new[] { "Move_Ahead" }, new string[0], new string[0], new string[0], new string[0] } };
                            return new { cartouche = new object[0] };
                        default:
                            return new { };
                    }
                };
                try
                {
                    WaitForJoin();
                    PlayPage.Click("_addIA");
                    PlayPage.Click("_start");
                    PlayPage.WaitFor(() => client.Sequences.Contains("RoundRobotMovement"));
                    // The first nine calls must arrive in this order.
                    Assert.Equal(new[] { "GameInitialisation", "InitDeclareBoard", "InitPlayerFeatures", "InitPlayerLocalization", "InitStatusOfCompetitors", "InitLocateArtefacts", "QuestStart", "RoundRequireCartouche", "RoundRobotMovement" },
                        client.Sequences.Take(9));
                    PlayerWS remote = Remote;
                    Assert.Equal("Device", remote.Avatar.Pseudo);
                    Assert.Equal(System.Drawing.Color.FromArgb(0xFF, 0x10, 0x20, 0x30).ToArgb(), remote.Avatar.BackgroundColor.ToArgb());
                    var competitors = (object[])((Dictionary<string, object>)client.Calls.First(c => (string)c["seq"] == "InitStatusOfCompetitors")["argsIn"])["statusCompetitors"];
                    // Ids are sent with two digits, so id 3 is matched as "03".
                    var me = competitors.Cast<Dictionary<string, object>>().Single(c => (string)c["id"] == string.Format("{0:00}", remote.UniqueId));
                    Assert.Equal(new object[] { (int)placed.X, (int)placed.Y }, new[] { me["locX"], me["locY"] });
                    // East and its alias E share one value, so the name sent may be either.
                    Assert.Equal(Windrose.East, (Windrose)Enum.Parse(typeof(Windrose), (string)me["azimuth"]));

                    // A pushed IA may stand in the way: the robot then pushes it and still walks.
                    PlayPage.WaitFor(() => round >= 3, 60000);
                    // Collects this robot's entries from each RoundRobotMovement, keyed by "mcnd"
                    // plus the two-digit id.
                    string[] moves = client.Calls.Where(c => (string)c["seq"] == "RoundRobotMovement")
                        .SelectMany(c => (object[])((Dictionary<string, object>)c["argsIn"])[string.Format("mcnd{0:00}", remote.UniqueId)]).Cast<string>().ToArray();
                    // The robot's record also lists the pushes the IA gives it.
                    // 0x2101 has four names, and any of them may follow the hex.
                    Assert.Equal(2, moves.Count(m => m.StartsWith("0x2101, ")));
                    // Only forward moves were sent, so the robot still faces East as placed.
                    Assert.Equal(Windrose.East, remote.FacingTo);

                }
                finally { PlayPage.StopGame(); }
            }
        }
    
        [Fact]
        public void ASilentClientIsWaitedForWithACountdownAndTheGameGoesOn()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "remote.xgp"));
            using (RemoteStrategy client = new RemoteStrategy(18184))
            {
                // This client never replies.
                client.Answer = (seq, call) => null;
                try
                {
                    WaitForJoin();
                    PlayPage.Click("_addIA");
                    PlayPage.Click("_start");
                    PlayerWS remote = Remote;
                    PlayPage.WaitFor(() => client.Calls.Count > 0);
                    // The time of the first call, to measure the wait before the second one.
                    DateTime first = DateTime.Now;
                    // The seventh column ending with "%" shows the countdown while the program
                    // waits.
                    PlayPage.WaitFor(() => PlayerRow(remote.UniqueId)[6].EndsWith("%"));
                    PlayPage.WaitFor(() => client.Calls.Count > 1);
                    // At least 1.4 s passed between the first and second calls, so the program
                    // waited before going on.
                    Assert.True(DateTime.Now - first >= TimeSpan.FromMilliseconds(1400));
                    PlayPage.WaitFor(() => PlayPage.Logic.Sequence == GameSequenceStep.RoundRobotMovement, 60000);
                    // The silent player's first round holds no movements.
                    Assert.Empty(PlayPage.Logic._gamePlay.MovementsHistory[0][remote.UniqueId].Item1.Movements);
                }
                finally { PlayPage.StopGame(); }
            }
        }

        [Fact]
        public void AClientThatLeavesIsUnlinkedAndTheGameGoesOn()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "remote.xgp"));
            try
            {
                using (RemoteStrategy client = new RemoteStrategy(18184))
                {
                    WaitForJoin();
                    PlayPage.Click("_addIA");
                    PlayPage.Click("_start");
                    PlayPage.WaitFor(() => client.Sequences.Contains("QuestStart"));
                    // Closing the output side is the device leaving cleanly.
                    client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None).Wait(5000);
                    PlayPage.WaitFor(() => Remote.isUnlinked);
                    // The sixth column then reads "déconnecté".
                    PlayPage.WaitFor(() => PlayerRow(Remote.UniqueId)[5].Contains("déconnecté"));
                    uint round = PlayPage.Logic.TourDeJeu;
                    // Two more rounds must pass within 60 s, so the game goes on without the
                    // client.
                    PlayPage.WaitFor(() => PlayPage.Logic.TourDeJeu >= round + 2, 60000);
                }
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void UnknownOrSecondRepliesAreIgnoredAndAnUnlistedPlayerIsNotWaitedFor()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "remote.xgp"));
            using (RemoteStrategy client = new RemoteStrategy(18184))
            {
                client.Answer = (seq, call) =>
                {
                    if (seq == "InitPlayerFeatures")
                    {
                        // A first reply is sent by hand, and the value returned below sends a
                        // second one with the same token. Only the first counts, as "First" shows.
                        client.Send(new { stgyReply = new { seq = seq, token = call["token"], argsRef = new { avatar = new { pseudo = "First" } } } }).Wait();
                        return new { avatar = new { pseudo = "Second" } };
                    }
                    if (seq == "RoundRequireCartouche")
                    {
                        // A reply under an unknown seq name, while null below sends nothing else,
                        // so the cartouche stays empty.
                        client.Send(new { stgyReply = new { seq = "NoSuchSeq", token = call["token"], argsRef = new { cartouche = new[] { new[] { "Move_Ahead" } } } } }).Wait();
                        return null;
                    }
                    return new { };
                };
                try
                {
                    WaitForJoin();
                    PlayerWS remote = Remote;
                    PlayPage.Click("_addIA");
                    PlayPage.Click("_start");
                    PlayPage.WaitFor(() => PlayPage.Logic.TourDeJeu >= 1 && PlayPage.Logic.Sequence == GameSequenceStep.RoundRobotMovement, 30000);
                    Assert.Equal("First", remote.Avatar.Pseudo);
                    Assert.Empty(PlayPage.Logic._gamePlay.MovementsHistory[0][remote.UniqueId].Item1.Movements);

                    // A player built outside the hub's list, with its arguments as they stand.
                    PlayerWS unlisted = (PlayerWS)PlayerWS.Create(9, -1, 60000);
                    StgyReply reply = null;
                    DateTime before = DateTime.Now;
                    // Although the timeout is 60 s, the call returns within a second with no
                    // reply, since this player is not listed.
                    MainApp.PlayersHub.CallThenWaitForReply(unlisted, new StgyCall(StgyBulk.SeqType.QuestStart), ref reply, 60000, CancellationToken.None);
                    Assert.Null(reply);
                    Assert.True(DateTime.Now - before < TimeSpan.FromSeconds(1));
                }
                finally { PlayPage.StopGame(); }
            }
        }
    }
}
