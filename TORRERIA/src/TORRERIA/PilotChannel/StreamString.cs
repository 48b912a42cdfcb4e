using System.IO;
using System.Text;

namespace TORRERIA.PilotChannel
{
    /// <summary>
    /// Reads and writes messages on the pilot channel's framing: raw UTF-8, and a read shorter
    /// than 255 bytes ends a message, so a message whose length is a multiple of 255 is sent with a
    /// space at its end (see PilotChannelServer).
    /// </summary>
    public class StreamString
    {
        private Stream _ioStream;

        public StreamString(Stream ioStream)
        {
            _ioStream = ioStream;
        }

        /// <summary>
        /// Empty when the stream has ended.
        /// </summary>
        public string ReadString()
        {
            byte[] buffer = new byte[255];
            MemoryStream message = new MemoryStream();
            int readBytes;
            do
            {
                readBytes = _ioStream.Read(buffer, 0, 255);
                message.Write(buffer, 0, readBytes);
            } while (readBytes == 255);
            // Decoded whole, so that a character split between two reads stays whole.
            return Encoding.UTF8.GetString(message.ToArray());
        }

        public int WriteString(string outString)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(outString);
            if (buffer.Length % 255 == 0)
                buffer = Encoding.UTF8.GetBytes(outString + " ");
            _ioStream.Write(buffer, 0, buffer.Length);
            _ioStream.Flush();
            return buffer.Length;
        }
    }
}
