/*
 * Accepts TCP clients on every interface, at the port of the given uri, and performs the WebSocket
 * opening handshake with each. Each resulting channel is handed to ClientConnected. Accepting is a
 * chain of asynchronous callbacks: Start begins the first accept, and each OnAccept begins the
 * next before handling its own socket. Live channels sit in a locked list. Each channel removes
 * itself when it disconnects, and Stop closes whatever remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Evtanix.WebSocket
{
    /// <summary>
    /// Listens on the port of its uri on every interface, answers the RFC 6455 opening handshake,
    /// wraps each accepted socket in a WebSocketChannel and raises ClientConnected with it.
    /// </summary>
    public class WebSocketServer
    {
        /// <summary>
        /// This is the fixed RFC 6455 GUID that is appended to the client's key before hashing.
        /// </summary>
        private const string _acceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private const int _channelBufferSize = 65536;

        private TcpListener _listener;
        private readonly List<IWSChannel> _channels = new List<IWSChannel>();

        public TextWriter Logger { get; set; }
        public WSLogLevel LogLevel { get; set; }

        public event ClientConnectedEventHandler ClientConnected;

        public WebSocketServer(string uri)
        {
            // Only the port is taken from the uri; its host and path play no part in listening.
            _listener = new TcpListener(IPAddress.Any, new Uri(uri).Port);
            // The players hub reopens the same port for every game.
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginAcceptSocket(OnAccept, _listener);
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_channels)
            {
                _channels.ForEach(ch => ch.CloseConnection());
                _channels.Clear();
            }
        }

        private void OnAccept(IAsyncResult ar)
        {
            Socket socket;
            try
            {
                socket = ((TcpListener)ar.AsyncState).EndAcceptSocket(ar);
                // The next accept begins before this client's handshake, so a slow client does not
                // hold up others. Once Stop has stopped the listener, the exceptions below end the
                // chain.
                _listener.BeginAcceptSocket(OnAccept, _listener);
            }
            catch (ObjectDisposedException) { return; }
            catch (SocketException) { return; }

            try
            {
                string key = ReadHandshakeKey(socket);
                if (key == null)
                {
                    socket.Close();
                    return;
                }
                // The accept value is the Base64 of the SHA-1 of the client's key followed by the
                // GUID, as RFC 6455 requires.
                string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + _acceptGuid)));
                socket.Send(Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n"));

                WebSocketChannel channel = new WebSocketChannel(socket, _channelBufferSize);
                lock (_channels) { _channels.Add(channel); }
                // Removal takes the same lock as Stop and as the adding above, since disconnects
                // arrive on other threads.
                channel.Disconnected += (sender, e) => { lock (_channels) { _channels.Remove(sender); } };
                Log(WSLogLevel.Info, "client connected from " + socket.RemoteEndPoint);
                // With no subscriber the channel still stays in the list until it disconnects or
                // Stop runs.
                ClientConnected?.Invoke(channel, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                Log(WSLogLevel.Info, "handshake failed: " + exc.Message);
                // A failed handshake or send closes only this socket; the accept chain goes on.
                socket.Close();
            }
        }

        /// <summary>
        /// Reads the HTTP request up to its blank line; the Sec-WebSocket-Key of an upgrade to
        /// websocket, else null.
        /// </summary>
        private static string ReadHandshakeKey(Socket socket)
        {
            StringBuilder request = new StringBuilder();
            byte[] buffer = new byte[1024];
            // Reading goes on until the blank line that ends the headers; a zero-byte read means
            // the client closed first.
            while (!request.ToString().Contains("\r\n\r\n"))
            {
                int received = socket.Receive(buffer);
                if (received == 0) return null;
                request.Append(Encoding.ASCII.GetString(buffer, 0, received));
            }
            string header = request.ToString();
            // Multiline lets ^ and $ match each header line, and \s* takes up the trailing \r.
            if (!Regex.IsMatch(header, @"^Upgrade:\s*websocket\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                return null;
            Match key = Regex.Match(header, @"^Sec-WebSocket-Key:\s*(\S+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return key.Success ? key.Groups[1].Value : null;
        }

        private void Log(WSLogLevel level, string line)
        {
            // A line is written only when a Logger is set and LogLevel is at or above the line's
            // level.
            if (Logger != null && LogLevel >= level)
                Logger.WriteLine("# WebSocketServer: " + line);
        }
    }
}
