/*
 * Tests the WebSocket server end to end against a System.Net.WebSockets client on the loopback
 * address. The server hands each connection to the test through ClientConnected, where the test
 * keeps the channel and attaches its handlers. Texts go both ways at several lengths, including
 * one in two fragments. Once the server is stopped, a new connection fails. Events raised on the
 * server's threads are met with ManualResetEventSlim waits of 5 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evtanix.WebSocket;
using Xunit;

namespace DR2D.Tests
{
    public class WebSocketServerTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick a free port. The port is read and the listener
        /// released so the server can bind it.
        /// </summary>
        static int FreePort()
        {
            TcpListener l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Each receive writes after the bytes already read, until EndOfMessage. Decoding once at
        /// the end keeps a character split between frames whole. The buffer holds the largest text
        /// sent here, 70000 one-byte letters.
        /// </summary>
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
            // The channel is stored and its handlers attached before connected is set, so once the
            // wait returns, channel is assigned and listening.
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
                    // The letter depends on the length: 5 % 26 = 5 gives 'f', 300 % 26 = 14 gives
                    // 'o', and 70000 % 26 = 8 gives 'i'. A reply to the wrong send therefore would
                    // not match.
                    string text = new string((char)(0x61 + length % 26), length);
                    channel.Send(text);
                    Assert.Equal(text, await ReceiveText(client));
                }

                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes("{\"stgyReply\":1}")), WebSocketMessageType.Text, true, CancellationToken.None);
                Assert.True(gotData.Wait(5000));
                // Single also shows the first message was raised exactly once.
                Assert.Equal("{\"stgyReply\":1}", received.Single());
                // Each Reset before a send makes the next wait return only for the new message.
                gotData.Reset();
                string longer = new string('b', 300);
                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(longer)), WebSocketMessageType.Text, true, CancellationToken.None);
                Assert.True(gotData.Wait(5000));
                Assert.Equal(longer, received.Last());

                // A message longer than the channel's buffer, and one sent in two fragments, arrive
                // whole.
                gotData.Reset();
                string large = new string('c', 100000);
                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(large)), WebSocketMessageType.Text, true, CancellationToken.None);
                Assert.True(gotData.Wait(5000));
                Assert.Equal(large, received.Last());
                gotData.Reset();
                // With endOfMessage false on the first part, the server has to join both fragments
                // before raising DataReceived.
                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes("{\"stgy")), WebSocketMessageType.Text, false, CancellationToken.None);
                await client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes("Reply\":2}")), WebSocketMessageType.Text, true, CancellationToken.None);
                Assert.True(gotData.Wait(5000));
                Assert.Equal("{\"stgyReply\":2}", received.Last());

                // Closing the client's output is enough for the server to raise Disconnected.
                await client.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                Assert.True(disconnected.Wait(5000));
            }
            finally { server.Stop(); }

            ClientWebSocket late = new ClientWebSocket();
            // After Stop, connecting to the same port must fail; ThrowsAnyAsync accepts any
            // exception type.
            await Assert.ThrowsAnyAsync<Exception>(() => late.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/dr2d"), CancellationToken.None));
        }
    }
}
