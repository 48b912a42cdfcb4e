/*
 * Declares the client-connected callback type and a three-level log setting.
 */
using System;

namespace Evtanix.WebSocket
{
    public delegate void ClientConnectedEventHandler(IWSChannel sender, EventArgs e);

    public enum WSLogLevel
    {
        None,
        Info,
        Verbose
    }
}
