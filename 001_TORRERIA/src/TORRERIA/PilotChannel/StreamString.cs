using System.IO;
using System.Text;

namespace TORRERIA.PilotChannel
{
    /// <summary>
    /// Reads and writes messages on the pilot channel's framing: raw UTF-8, and a read shorter
    /// than 255 bytes ends a message (see PilotChannelServer).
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
            StringBuilder message = new StringBuilder();
            int readBytes;
            do
            {
                readBytes = _ioStream.Read(buffer, 0, 255);
                message.Append(Encoding.UTF8.GetString(buffer, 0, readBytes));
            } while (readBytes == 255);
            return message.ToString();
        }

        public int WriteString(string outString)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(outString);
            _ioStream.Write(buffer, 0, buffer.Length);
            _ioStream.Flush();
            return buffer.Length;
        }
    }
}
