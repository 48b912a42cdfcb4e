using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DR2DSTG_LIB.Strategy;
using Evtanix.WebSocket;
using TORRERIA;
using Xunit;

namespace DR2D.Tests
{
    public class WebSocketServerTests
    {
        static int FreePort()
        {
            TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static async Task<string> ReceiveText(ClientWebSocket client)
        {
            byte[] buffer = new byte[100000];
            int count = 0;
            WebSocketReceiveResult r;
            do
            {
                r = await client.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), CancellationToken.None);
                count += r.Count;
            } while (!r.EndOfMessage);
            return Encoding.UTF8.GetString(buffer, 0, count);
        }

        [Fact]
        public async Task AClientConnectsExchangesTextsAndDisconnects()
        {
            int port = FreePort();
            WebSocketServer server = new WebSocketServer("ws://" + System.Net.Dns.GetHostName() + ":" + port + "/dr2d");
            IWSChannel channel = null;
            ManualResetEventSlim connected = new ManualResetEventSlim(), disconnected = new ManualResetEventSlim();
            List<string> received = new List<string>();
            ManualResetEventSlim gotData = new ManualResetEventSlim();
            server.ClientConnected += (ch, e) =>
            {
                channel = ch;
                ch.DataReceived += (s, pea) => { received.Add(pea.Data); gotData.Set(); };
                ch.Disconnected += (s, ea) => disconnected.Set();
                connected.Set();
            };
            server.Start();
            try
            {
                ClientWebSocket client = new ClientWebSocket();
                await client.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/dr2d"), CancellationToken.None);
                Assert.True(connected.Wait(5000));

                foreach (int length in new[] { 5, 300, 70000 })
                {
                    string text = new string((char)(0x61 + length % 26), length);
                    channel.Send(text);
                    Assert.Equal(text, await ReceiveText(client));
                }

                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes("{\"stgyReply\":1}")), WebSocketMessageType.Text, true, CancellationToken.None);
                Assert.True(gotData.Wait(5000));
                Assert.Equal("{\"stgyReply\":1}", received.Single());
                gotData.Reset();
                string longer = new string('b', 300);
                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(longer)), WebSocketMessageType.Text, true, CancellationToken.None);
                Assert.True(gotData.Wait(5000));
                Assert.Equal(longer, received.Last());

                await client.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                Assert.True(disconnected.Wait(5000));
            }
            finally { server.Stop(); }

            ClientWebSocket late = new ClientWebSocket();
            await Assert.ThrowsAnyAsync<Exception>(() => late.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/dr2d"), CancellationToken.None));
        }

        [Fact]
        public void APlainHttpRequestIsRefused()
        {
            int port = FreePort();
            WebSocketServer server = new WebSocketServer("ws://localhost:" + port + "/dr2d");
            bool connected = false;
            server.ClientConnected += (ch, e) => connected = true;
            server.Start();
            try
            {
                using (TcpClient tcp = new TcpClient("127.0.0.1", port))
                {
                    NetworkStream stream = tcp.GetStream();
                    byte[] request = Encoding.ASCII.GetBytes("GET /dr2d HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                    stream.Write(request, 0, request.Length);
                    byte[] buffer = new byte[1024];
                    stream.ReadTimeout = 5000;
                    string answer = Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    Assert.StartsWith("HTTP/1.1 400", answer);
                }
                Assert.False(connected);
            }
            finally { server.Stop(); }
        }
    }

    public class StrategyLibraryTests
    {
        class Competitor : ICompetitor
        {
            public ushort UniqueId { get; set; }
            public Location LocXY { get; set; }
            public Windrose FacingTo { get; set; }
            public ushort Energy { get; set; }
            public bool questAchieved { get; set; }
        }

        [Fact]
        public void ACompetitorsListEnumeratesAsCompetitors()
        {
            CompetitorsList list = new CompetitorsList(2);
            list.Add(new Competitor() { UniqueId = 1 });
            list.Add(new Competitor() { UniqueId = 2 });
            ICompetitorsList competitors = list;
            Assert.Equal(new ushort[] { 1, 2 }, competitors.Select(c => c.UniqueId));
        }

        [Fact]
        public void LawsCombineAsBitFlags()
        {
            Assert.Equal(LawAcq.law1, LawAcq.red);
            Assert.Equal(LawAcq.law3, LawAcq.ThirdAcquiredLaw);
            Assert.Equal(0x05, (int)(LawAcq.law1 | LawAcq.law3));
            Assert.Equal(LawAcq.ThreeLaws, LawAcq.red | LawAcq.green | LawAcq.blue);
            Assert.Equal(StrategyEventsType.InitThreeLawsOfRoboticsTilesLocations, StrategyEventsType.InitRoboticsLaws);
        }
    }
}
