/*
 * Carries text over a connected socket as WebSocket frames. Send turns a string into one unmasked
 * text frame, writes it to the socket, and raises a sent event with the frame parsed back from
 * those bytes. Read ends a pending asynchronous receive. It gathers bytes in _pending, cuts whole
 * frames off with DataFrame.ParseFrom, answers pings, joins fragments in _message and hands
 * finished messages to listeners, then calls Listen to arm the next receive. CloseConnection sends
 * a close frame, closes the socket and raises the disconnected event; it runs on a received close
 * frame, on a zero-byte receive and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace Evtanix.WebSocket
{
    /// <summary>
    /// Members such as ChannelSocket, dataBuffer, Listen and the Raise methods come from the
    /// IWSChannel base.
    /// </summary>
    public class WebSocketChannel : IWSChannel
    {
        public WebSocketChannel(Socket socket, int bufferSize = 1024) : base(socket, bufferSize) {}

        /// <summary>
        /// Nothing is sent when the socket is not connected. Exceptions from sending or from
        /// parsing the bytes back are reported as a disconnect rather than thrown to the caller.
        /// </summary>
        public override void Send(string str)
        {
            if (ChannelSocket.Connected) {
                var bytes = DataFrame.GetBytesFrom(str);
                try {
                    ChannelSocket.Send(bytes);

                    // The sent bytes are parsed back so that the sent event receives a DataFrame
                    // object.
                    var frame = DataFrame.ParseFrom(bytes, (uint)bytes.Length);
                    RaiseFragmentSent(frame);
                }
                catch {
                    RaiseDisconnected(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A failed EndReceive is only logged and leaves received at 0, so it takes the same close
        /// path as a zero-byte receive.
        /// </summary>
        protected override void Read(IAsyncResult ar)
        {
            var received = 0;
            try {
                received = ChannelSocket.EndReceive(ar);
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
            }

            if (received > 0) {
                // A receive may end inside a frame or hold several: each whole frame is handled in
                // turn, and the bytes of an unfinished one wait for the next receive.
                _pending.AddRange(new ArraySegment<byte>(dataBuffer, 0, received));
                // Each pass copies the whole pending buffer and tries to parse one frame from its
                // start. ParseFrom throws ArgumentException while the bytes so far are too short,
                // which ends the loop and keeps those bytes.
                while (true) {
                    DataFrame frame;
                    try {
                        var bytes = _pending.ToArray();
                        frame = DataFrame.ParseFrom(bytes, (uint)bytes.Length);
                    } catch (ArgumentException) {
                        break;
                    }
                    // FrameLength is header plus payload, so only the parsed frame's bytes are
                    // dropped. For example, a masked frame with a 5-byte payload takes 2 + 4 + 5 =
                    // 11 bytes; with 15 bytes pending, 4 remain for the next pass.
                    _pending.RemoveRange(0, (int)frame.FrameLength);

                    // Raised for every whole frame, control frames included, before any handling
                    // below.
                    RaiseFragmentReceived(frame);

                    // Returning here skips Listen, so no further receive is armed and any bytes
                    // still pending are left unhandled.
                    if (frame.OpCode == DataFrame.FrameOpcode.connectionClose) {
                        CloseConnection();

                        return;
                    }

                    // A ping is answered with a pong carrying its data; a pong is not passed on.
                    if (frame.OpCode == DataFrame.FrameOpcode.connectionPing) {
                        try {
                            // A failure to send the pong is ignored, and the loop goes on with the
                            // next pending frame.
                            ChannelSocket.Send(DataFrame.GetBytesFrom(frame.ApplicationData, DataFrame.FrameOpcode.connectionPong));
                        } catch (Exception) {
                        }
                        continue;
                    }
                    if (frame.OpCode == DataFrame.FrameOpcode.connectionPong)
                        continue;

                    // The fragments of a message are joined until its last one (FIN). Text and binary
                    // messages are decoded as UTF-8 text and passed to listeners.
                    _message.AddRange(frame.ApplicationData);
                    // Until a frame with FIN set arrives, its data stays in _message across frames
                    // and across receives. For example, a text frame "Hel" without FIN followed by
                    // a continuation "lo" with FIN yields "Hello".
                    if (!frame.FIN)
                        continue;
                    var payload = Encoding.UTF8.GetString(_message.ToArray());
                    _message.Clear();

                    // The length passed is the string's char count, not its byte count.
                    OnDataReceived(new PayloadEventArgs(payload.Length, payload));
                }
            } else {
                // A zero-byte receive, or one whose EndReceive failed, closes the channel without
                // arming another receive.
                CloseConnection();

                return;
            }

            // Arms the next receive only after the frames received have been fully handled.
            Listen();
        }

        /// <summary>
        /// _pending holds received bytes not yet parsed as a whole frame; _message holds the data
        /// of a message whose FIN frame has not yet arrived. Both are used only from Read.
        /// </summary>
        private readonly List<byte> _pending = new List<byte>();
        private readonly List<byte> _message = new List<byte>();

        /// <summary>
        /// The disconnected event is raised even when the socket is already disconnected, so it can
        /// fire again, for example after a close frame and then Dispose.
        /// </summary>
        public override void CloseConnection()
        {
            if (ChannelSocket.Connected) {
                // The close frame has an empty payload, so it is only the two header bytes.
                var frame = DataFrame.GetBytesFrom(new byte[0], DataFrame.FrameOpcode.connectionClose, DataFrame.FrameFragment.Single);
                try {
                    ChannelSocket.Send(frame);
                }
                catch (Exception) {
                }

                // A failure to send the close frame is ignored, so the socket is still closed.
                ChannelSocket.Close();
            }

            RaiseDisconnected(EventArgs.Empty);
        }

        /// <summary>
        /// Closes the connection before the base releases its resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CloseConnection();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads and writes one WebSocket frame. The first two header bytes live in _header as a
        /// 16-bit big-endian value, and the bit properties below read and write its fields in
        /// place; the full length, masking key and data are kept alongside.
        /// </summary>
        private class DataFrame : IWSFragment
        {
            protected DataFrame() : base() {}

            /// <summary>
            /// Single and MultipleLast set FIN; Single and MultipleFirst keep the given opcode, and
            /// the other two write continuation.
            /// </summary>
            public enum FrameFragment
            {
                Single,
                MultipleFirst,
                MultipleNext,
                MultipleLast
            }

            public enum FrameOpcode
            {
                continuation = 0,	// Payload is a continuation frame
                text = 1,			// Payload is text
                binary = 2,			// Payload is binary object
                reserved3 = 3,		//< Reserved
                reserved4 = 4,		//< Reserved
                reserved5 = 5,		//< Reserved
                reserved6 = 6,		//< Reserved
                reserved7 = 7,		//< Reserved
                connectionClose = 8,	// Close connection
                connectionPing = 9,		// Ping request
                connectionPong = 10,	// Pong request
                reserved_B = 11,	//< Reserved
                reserved_C = 12,	//< Reserved
                reserved_D = 13,	//< Reserved
                reserved_E = 14,	//< Reserved
                reserved_F = 15		//< Reserved
            }

            /// <summary>
            /// Bits 15 to 12 hold FIN and RSV1 to RSV3, bits 11 to 8 the opcode, bit 7 the mask
            /// flag and bits 6 to 0 the short payload length.
            /// </summary>
            protected UInt16 _header;

            protected byte[] _payloadData;
            protected byte[] _maskingKey = new byte[4];

            /// <summary>
            /// Parses one frame from the start of dataBuffer, using only its first len bytes, and
            /// throws ArgumentException whenever those bytes hold less than a whole frame. Example:
            /// 0x81 0x85 gives FIN set, opcode 1 (text), mask set and length 5; with the 4-byte
            /// key, the frame needs 2 + 4 + 5 = 11 bytes.
            /// </summary>
            public static DataFrame ParseFrom(byte[] dataBuffer, uint len)
            {
                DataFrame dataFrame = new DataFrame();
                uint readPosition = 0;

                if (len < 2 || len > (uint)dataBuffer.Length)
                    throw new ArgumentException("Incomplete frame.", "len");

                // Byte 0 gives FIN, the RSV bits and the opcode; byte 1 gives the mask bit and the
                // 7-bit length.
                dataFrame._header = (UInt16)((dataBuffer[0] << 8) + dataBuffer[1]);

                UInt16 tmpPayloadLength = (UInt16)(dataFrame._header & 0x007f);
                readPosition = 2;

                // 126 means a 16-bit length follows and 127 a 64-bit one; for example, 0x00 0xC8
                // after 126 gives 200.
                if (tmpPayloadLength == 126)
                {
                    if (len - readPosition < 2)
                        throw new ArgumentException("Incomplete frame.", "len");
                    dataFrame.PayloadLength = (UInt32)_convert<UInt16>(dataBuffer, readPosition);
                    readPosition += 2;
                }
                else if (tmpPayloadLength == 127)
                {
                    if (len - readPosition < 8)
                        throw new ArgumentException("Incomplete frame.", "len");
                    dataFrame.PayloadLength = (UInt64)_convert<ulong>(dataBuffer, readPosition);
                    readPosition += 8;
                }
                else
                {
                    dataFrame.PayloadLength = tmpPayloadLength;
                }

                if (dataFrame.Mask)
                {
                    if (len - readPosition < 4)
                        throw new ArgumentException("Incomplete frame.", "len");
                    Buffer.BlockCopy(dataBuffer, (int)readPosition, dataFrame._maskingKey, 0, 4);
                    readPosition += 4;
                }

                // The comparison is done in 64 bits, so an oversized declared length is rejected
                // before any cast to int.
                if (dataFrame.PayloadLength > (UInt64)(len - readPosition))
                    throw new ArgumentException("Frame payload length exceeds received data.", "len");

                // Read uses FrameLength to know how many pending bytes this frame consumed.
                dataFrame.FrameLength = readPosition + (uint)dataFrame.PayloadLength;
                dataFrame._payloadData = new byte[dataFrame.PayloadLength];
                Buffer.BlockCopy(dataBuffer, (int)readPosition, dataFrame._payloadData, 0, (int)dataFrame.PayloadLength);
                // XOR with the key removes the client's mask; ApplicationData then refers to that
                // same array.
                dataFrame.ApplyMaskingKeyToPayload();
                dataFrame.ApplicationData = dataFrame._payloadData;

                return dataFrame;
            }

            /// <summary>
            /// Builds multi-line debug text; the payload is shown only for text frames.
            /// </summary>
            public override string ToString()
            {
                string str = "Frame details:";
                str += string.Format("\n  Fin\t\t:{0}", FIN);
                str += string.Format("\n  OpCode\t:{0}", OpCode);
                str += string.Format("\n  PayloadLen\t:{0}", PayloadLen);
                str += string.Format("\n  PayloadLength\t:{0}", PayloadLength);

                if (OpCode == FrameOpcode.text)
                    str += string.Format("\n  Payload\t:{0}", Encoding.UTF8.GetString(ApplicationData));

                str += "\n";

                return str;
            }

            //
            // Server to client.
            //
            public static byte[] GetBytesFrom(string appData)
            {
                // The result is always a single final text frame with the UTF-8 bytes as payload.
                return GetBytesFrom(Encoding.UTF8.GetBytes(appData), FrameOpcode.text, FrameFragment.Single);
            }

            //
            // Server to client.
            //
            public static byte[] GetBytesFrom(byte[] bynaryData, FrameOpcode opCode = FrameOpcode.binary, FrameFragment ff = FrameFragment.Single )
            {
                // Writes the header, any extended length and the payload into a new array. Five
                // data bytes sent as Single text give 0x81 0x05 and then the data; 300 bytes give
                // 0x81 0x7E 0x01 0x2C and then the data.
                DataFrame dataFrame = new DataFrame();
                dataFrame._header = 0;

                //
                // Only need to set this when it is a single or first frame
                //
                dataFrame.OpCode = (ff == FrameFragment.Single || ff == FrameFragment.MultipleFirst) ? opCode : FrameOpcode.continuation;
                dataFrame.PayloadLength = (UInt64)bynaryData.Length;
                dataFrame.ExtensionData = new byte[0];
                dataFrame.ApplicationData = bynaryData;
                dataFrame.Mask = false;  // No mask for data to client
                dataFrame._maskingKey = new byte[4];
                // A random key is set, but with Mask false it is neither written nor applied.
                Buffer.BlockCopy(Guid.NewGuid().ToByteArray(), 0, dataFrame._maskingKey, 0, 4);
                dataFrame.FIN = (ff == FrameFragment.Single || ff == FrameFragment.MultipleLast);

                // Lengths below 126 go directly in the 7-bit field. Lengths from 126 to 65535 use
                // marker 126 with two more bytes, and larger ones use 127 with eight.
                if (dataFrame.PayloadLength < 126)
                {
                    dataFrame.PayloadLen = (UInt16)dataFrame.PayloadLength;
                }
                else if (dataFrame.PayloadLength <= UInt16.MaxValue)
                {
                    dataFrame.PayloadLen = (byte)126;
                }
                else
                {
                    dataFrame.PayloadLen = (byte)127;
                }

                List<byte> tmpBytes = new List<byte>();
                // The header is written high byte first, matching how ParseFrom reads it.
                tmpBytes.Add((byte)((dataFrame._header & 0xFF00) >> 8));
                tmpBytes.Add((byte)(dataFrame._header & 0x00FF));

                if (dataFrame.PayloadLen == 126)
                {
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0xFF00) >> 8));
                    tmpBytes.Add((byte)(dataFrame.PayloadLength & 0x00FF));
                }
                else if (dataFrame.PayloadLen == 127)
                {
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0xFF00000000000000) >> 56));
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0x00FF000000000000) >> 48));
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0x0000FF0000000000) >> 40));
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0x000000FF00000000) >> 32));
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0x00000000FF000000) >> 24));
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0x0000000000FF0000) >> 16));
                    tmpBytes.Add((byte)((dataFrame.PayloadLength & 0x000000000000FF00) >> 8));
                    tmpBytes.Add((byte)(dataFrame.PayloadLength & 0x00000000000000FF));
                }

                //
                //  We dont send Mask to client, but just for the correct format.
                if (dataFrame.Mask)
                {
                    tmpBytes.AddRange(dataFrame._maskingKey);
                }

                // PayloadLen is the 7-bit field, which is 0 only for an empty payload; then no
                // data bytes follow.
                if (dataFrame.PayloadLen > 0)
                {
                    dataFrame._payloadData = new byte[dataFrame.ExtensionData.Length + dataFrame.ApplicationData.Length];

                    if (dataFrame.ExtensionData.Length > 0)
                        dataFrame.ExtensionData.CopyTo(dataFrame._payloadData, 0);

                    dataFrame.ApplicationData.CopyTo(dataFrame._payloadData, dataFrame.ExtensionData.Length);

                    if (dataFrame.Mask)
                    {
                        dataFrame.ApplyMaskingKeyToPayload();
                    }

                    tmpBytes.AddRange(dataFrame._payloadData);
                }

                return tmpBytes.ToArray();
            }

            /// <summary>
            /// XORs each byte with the key, cycling every 4 bytes, and changes _payloadData in
            /// place. Applying it twice restores the data, so the same method masks and unmasks.
            /// </summary>
            public void ApplyMaskingKeyToPayload()
            {
                for (int i = 0; i < _payloadData.Length; i++)
                {
                    _payloadData[i] = (byte)(_payloadData[i] ^ _maskingKey[i % 4]);
                }
            }

            //
            // Frame Member
            //
            public bool FIN { get { return (_header & (1 << 15)) == (1 << 15); } set { changeBit(value, ref _header, (1 << 15)); } }
            protected bool RSV1 { get { return (_header & (1 << 14)) == (1 << 14); } set { changeBit(value, ref _header, (1 << 14)); } }
            protected bool RSV2 { get { return (_header & (1 << 13)) == (1 << 13); } set { changeBit(value, ref _header, (1 << 13)); } }
            protected bool RSV3 { get { return (_header & (1 << 12)) == (1 << 12); } set { changeBit(value, ref _header, (1 << 12)); } }
            /// <summary>
            /// The setter clears bits 11 to 8 before OR-ing in the new value, so an old opcode does
            /// not linger.
            /// </summary>
            public FrameOpcode OpCode { get { return (FrameOpcode)((_header & (15 << 8)) >> 8); } protected set { _header &= unchecked((UInt16)~(15 << 8)); _header |= (UInt16)((UInt16)value << 8); } }
            protected bool Mask { get { return (_header & (1 << 7)) == (1 << 7); } set { changeBit(value, ref _header, (1 << 7)); } }
            /// <summary>
            /// Only the low 7 bits are kept; for example, setting 200 stores 200 &amp; 127 = 72.
            /// </summary>
            protected UInt16 PayloadLen { get { return (UInt16)(_header & (127 << 0)); } set { _header &= unchecked((UInt16)~(127 << 0)); _header |= (UInt16)(value & 127); } }

            /// <summary>
            /// The full payload length, which may exceed the 7-bit PayloadLen field.
            /// </summary>
            public UInt64 PayloadLength { get;  set; }
            /// <summary>
            /// The bytes the parsed frame takes: its header and its payload.
            /// </summary>
            public uint FrameLength { get; private set; }

            public byte[] ExtensionData { get;  set; }
            public byte[] ApplicationData { get;  set; }
            //
            // Frame Member -end
            //

            #region Help methods.
            /// <summary>
            /// Reads a big-endian unsigned integer of T's size (UInt16 or UInt64) at position.
            /// </summary>
            private static T _convert<T>(byte[] buffer, uint position)
            {
                // Marshal.SizeOf gives 2 for UInt16 and 8 for UInt64, so that many bytes are read;
                // for example, 0x01 0x2C as UInt16 gives 300.
                int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
                UInt64 value = 0;
                for (int i = 0; i < size; i++)
                    value = (value << 8) | buffer[position + i];
                return (T)Convert.ChangeType(value, typeof(T));
            }

            /// <summary>
            /// val is passed by ref, so the caller's field itself gets the pattern bits set or
            /// cleared.
            /// </summary>
            private void changeBit(bool b, ref UInt16 val, UInt16 pattern)
            {
                if (b)	setBit(ref val, pattern);
                else	unsetBit(ref val, pattern);
            }

            private void setBit(ref UInt16 val, UInt16 pattern)
            {
                val = (UInt16)(val | (UInt16)pattern);
            }
            private void unsetBit(ref UInt16 val, UInt16 pattern)
            {
                val = (UInt16)(val & ~((UInt16)pattern));
            }
            #endregion
        }
    }
}
