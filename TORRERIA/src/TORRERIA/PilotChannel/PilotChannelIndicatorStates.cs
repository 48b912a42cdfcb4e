/*
 * Numbers the pilot-channel indicator states 0 to 9 in declaration order, from Off to ShutDown,
 * and adds two alias names.
 */
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Web.Script.Serialization;
using System.Windows.Forms;
namespace TORRERIA.PilotChannel
{
    public enum PilotChannelIndicatorStates
    {

        Off = 0,
        /// <summary>
        /// Each member is the previous one plus one, so inserting a member mid-chain renumbers
        /// every later one.
        /// </summary>
        Listen = Off+1,
        Connecting = Listen+1,
        ConnectedNoOperation = Connecting+1,
        ConnectedSending = ConnectedNoOperation+1,
        ConnectedSent= ConnectedSending+1,
        ConnectedReceiving = ConnectedSent+1,
        ConnectedReceived = ConnectedReceiving+1,
        Disconnected = ConnectedReceived+1,
        ShutDown = Disconnected+1,

        // names MainView uses for the states above
        NoChannel = Off,
        /// <summary>
        /// UnixSocket equals Listen (1) and NoChannel equals Off (0), so formatting such a value
        /// may yield either name.
        /// </summary>
        UnixSocket = Listen
    }
}
