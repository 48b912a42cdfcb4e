using System;
using System.Net;
using System.Net.Sockets;

namespace Evtanix.WebSocket
{
	/// <summary>
	/// Base for one accepted socket: derived classes frame and parse messages, while this class
	/// owns the receive buffer, the socket and the listener events.
	/// </summary>
	public abstract class IWSChannel : IDisposable
	{
		public delegate void PayloadEventHandler (IWSChannel.PayloadEventArgs e);

		public event PayloadEventHandler PayloadReceived;

        protected byte[] dataBuffer;

		protected Socket ChannelSocket { get; set; }
		protected bool Disposed { get; set; }
        protected string Host { get { return ((IPEndPoint)ChannelSocket.RemoteEndPoint).Address.ToString(); } }
        protected int Port { get { return ((IPEndPoint)ChannelSocket.RemoteEndPoint).Port; } }

        /// <summary>
        /// Arms a single asynchronous receive; the Read override must call this again to keep
        /// receiving.
        /// </summary>
        public void Listen()
        {
            ChannelSocket.BeginReceive(dataBuffer, 0, dataBuffer.Length, SocketFlags.None, Read, null);
        }

        public abstract void Send(string str);

        protected abstract void Read(IAsyncResult ar);

        public abstract void CloseConnection();

        /// <summary>
        /// The buffer size caps how many bytes one receive can hand to Read, so a frame larger than
        /// this is never seen whole.
        /// </summary>
        public IWSChannel(Socket socket, int bufferSize = 1024)
		{
			ChannelSocket = socket;
            dataBuffer = new byte[bufferSize];
		}

		protected void OnDataReceived(PayloadEventArgs e)
		{
            // Throws if no handler is subscribed to PayloadReceived, because this event is invoked
            // without a null check.
            PayloadReceived(e);
        }

        /// <summary>
        /// The finalizer sends a close frame before marking the object disposed, and runs
        /// CloseConnection even when Dispose already ran.
        /// </summary>
        ~IWSChannel()
        {
            CloseConnection();
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Runs once: after Disposed is set, further calls return without touching the socket.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed) {
                if (disposing) {
                    CloseConnection();
                    ChannelSocket.Dispose();
                }
                Disposed = true;
            }
        }

        public class PayloadEventArgs : EventArgs
        {
            /// <summary>
            /// Holds the length of the decoded string in UTF-16 chars, not the byte count of the
            /// frame payload.
            /// </summary>
            public int Len { get; private set; }

            public string Payload { get; private set; }

            public PayloadEventArgs(int len, string payload)
            {
                Len = len;
                Payload = payload;
            }
        }
        
        public event ClientConnectedEventHandler Disconnected;

        protected void RaiseDisconnected(EventArgs e)
        {
            Disconnected?.Invoke(this, e);
        }

        public event FragmentEventHandler FragmentSent;
        public event FragmentEventHandler FragmentReceived;

        public delegate void FragmentEventHandler(IWSFragment fragment);

        protected void RaiseFragmentSent(IWSFragment e)
        {
            FragmentSent?.Invoke(e);
        }

        protected void RaiseFragmentReceived(IWSFragment e)
        {
            FragmentReceived?.Invoke(e);
        }
    }

    public delegate void ClientConnectedEventHandler(IWSChannel sender, EventArgs e);

    public enum WSLogLevel
    {
        None,
        Info,
        Verbose
    }
}
