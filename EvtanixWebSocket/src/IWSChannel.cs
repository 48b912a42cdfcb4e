using System;
using System.Text;
using System.Net.Sockets;

using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Evtanix.WebSocket {
    public class IWSChannel : IDisposable {
        public class PayloadEventArgs {
            public int Size { get; private set; }
            public string Data { get; private set; }

            public PayloadEventArgs(int size, string data) {
                Size = size;
                Data = data;
            }
        }

		public class DataFragmentEventArgs {
            public IWSFragment Fragment { get; protected set; }
			public DataFragmentEventArgs(IWSFragment fragment) {
                Fragment = fragment;
			}
		}

		public delegate void DataReceivedEventHandler(IWSChannel sender, PayloadEventArgs e);
		public delegate void FragmentReceivedEventHandler(IWSChannel sender, DataFragmentEventArgs dfea);
		public delegate void FragmentSentEventHandler(IWSChannel sender, DataFragmentEventArgs dfea);
		public delegate void WebSocketDisconnectedEventHandler(IWSChannel sender, EventArgs e);

        public Socket ChannelSocket { get; protected set; }

        /// <summary>
        /// Data has been received via the websocket protocol
        /// </summary>
        public event DataReceivedEventHandler DataReceived = null;

        /// <summary>
        /// A fragment of data has been received via the websocket protocol
        /// </summary>
        public event FragmentReceivedEventHandler FragmentReceived = null;

        /// <summary>
        /// A fragment of data has been sent via the websocket protocol
        /// </summary>
        public event FragmentSentEventHandler FragmentSent = null;

		/// <summary>
		/// Triggered when a websocket has been disconnected, this event is raised after the socket has been disconnected, you cannot ignore any disconnects
		/// </summary>
		public event WebSocketDisconnectedEventHandler Disconnected = null;

        /// <summary>
        /// The buffer must exist before Listen runs, because BeginReceive is handed it. The derived
        /// constructor body runs only after this constructor, so Read may be called first.
        /// </summary>
        public IWSChannel(Socket socket, int bufferSize) {
            // keep socket in global scope
            ChannelSocket = socket;

            // set buffer and string builder
            dataBuffer = new byte[bufferSize];
            dataString = new System.Text.StringBuilder();

            Listen();
        }

        /// <summary>
        /// Uses a 255-byte receive buffer by default.
        /// </summary>
        public IWSChannel(Socket socket)
            :this(socket, 255) {}

        ~IWSChannel() { Dispose(); }

        /// <summary>
        /// Start listening for incoming data
        /// </summary>
        protected void Listen() {
            // start receving data if connected
            if (ChannelSocket.Connected) {
                // Receives into the whole buffer from offset 0 and passes no state to Read. If the
                // socket is not connected, nothing is started and no event is raised.
                ChannelSocket.BeginReceive(dataBuffer, 0, dataBuffer.Length, SocketFlags.None, new AsyncCallback(Read), null);
            }
        }

        /// <summary>
        /// Subclasses must override this and Send, because the base versions throw.
        /// </summary>
        protected virtual void Read(IAsyncResult ar) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Send some data to the connected websocket
        /// </summary>
        public virtual void Send(string str) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Raise the data received event
        /// </summary>
        protected virtual void OnDataReceived(PayloadEventArgs e) { 
            // Handlers run on the thread that runs Read, which is the receive callback thread.
            if (DataReceived != null) { DataReceived(this, e); }
        }

        protected void RaiseDisconnected(EventArgs e) {
			if (Disconnected != null) { Disconnected(this, e); }
        }
        
        /// <summary>
        /// Raise the FragmentReceived event only if anyone is listening 
        /// </summary>
		protected void RaiseFragmentReceived(IWSFragment df) {
			// Event args are only allocated when a handler is attached.
			if (FragmentReceived != null) { FragmentReceived(this, new DataFragmentEventArgs(df)); }
        }

        /// <summary>
        /// Raise the FragmentSent event only if anyone is listening 
        /// </summary>
		protected void RaiseFragmentSent(IWSFragment df) {
			if (FragmentSent != null) { FragmentSent(this, new DataFragmentEventArgs(df)); }
        }

        public virtual void CloseConnection() {
            ChannelSocket.Close();
        }

        #region IDisposable Members
        public void Dispose() {
            Dispose(true);
            // Stops the finalizer from running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Both the Dispose call and the finalizer close the socket here, because disposing is
            // not checked.
            CloseConnection();
        }
        #endregion

        protected byte[] dataBuffer;
        protected bool readingData;
        protected StringBuilder dataString;
    }
}
