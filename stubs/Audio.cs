// STAND-IN for Managed DirectX's Microsoft.DirectX.AudioVideoPlayback.Audio, a sound device that
// cannot be had here. Only the members DALVIRIO's DXAudioPlayer calls: it keeps the state (playing,
// paused, stopped), and plays nothing.
using System;
using System.IO;

namespace Microsoft.DirectX
{
    /// <summary>
    /// Raised when a sound cannot be opened.
    /// </summary>
    public class DirectXException : Exception
    {
        public DirectXException(string message) : base(message) { }
    }
}

namespace Microsoft.DirectX.AudioVideoPlayback
{
    public class Audio : IDisposable
    {
        public bool Playing { get; private set; }
        public bool Paused { get; private set; }

        public Audio(string fileName)
        {
            if (!File.Exists(fileName))
                throw new DirectXException("Sound file not found: " + fileName);
        }

        public void Play()
        {
            Playing = true;
            Paused = false;
        }

        public void Pause()
        {
            if (Playing)
            {
                Playing = false;
                Paused = true;
            }
        }

        public void Stop()
        {
            Playing = false;
            Paused = false;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
