/*
 * Two enums name sound and animation tracks with the same members in the same order. Each pair,
 * such as Laser, therefore shares a value, and None is 0.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Web.Script.Serialization;
using System.Windows.Forms;
namespace Media
{
    public enum Soundtrack
    {
        None,
        Laser,
        Conveyor,
        Pusher,
        BoardSwapInOut,
    }
    public enum Animtrack
    {
       None,
        Laser,
        Conveyor,
        Pusher,
        BoardSwapInOut,
    }
}
