namespace Evtanix.WebSocket {
    /// <summary>
    /// One frame sent or received on a channel; its ToString gives the frame's details.
    /// </summary>
    public interface IWSFragment {
    }
}
