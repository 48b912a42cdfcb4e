using System.Windows.Forms;

namespace DALVIRIO
{
    public class PageViewSettings : UserControl
    {
    }
}
