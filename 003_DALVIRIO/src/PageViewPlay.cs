using System.Windows.Forms;

namespace DALVIRIO
{
    public class PageViewPlay : UserControl
    {
    }
}
