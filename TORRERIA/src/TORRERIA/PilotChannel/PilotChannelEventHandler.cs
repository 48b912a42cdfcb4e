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
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/aa645738%28v=vs.71%29.aspx
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void PilotChannelEventHandler(object sender, PilotChannelEventArgs e);

}
