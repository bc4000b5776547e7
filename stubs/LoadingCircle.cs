// Stand-in for the MRG LoadingCircle control: Active shows or hides it.
using System.Windows.Forms;

namespace MRG.Controls.UI
{
    public class LoadingCircle : Control
    {
        public bool Active
        {
            get { return Visible; }
            set { Visible = value; }
        }
    }
}
