// Stand-in for the AdvancedWizard control library: a panel that shows one of its child pages at a
// time, in the order they were added.
using System;
using System.Windows.Forms;

namespace AdvancedWizardControl.WizardPages
{
    public class AdvancedWizardPage : Panel { }
}

namespace AdvancedWizardControl.EventArguments
{
    public class WizardEventArgs : EventArgs { }
}

namespace AdvancedWizardControl.Wizard
{
    public class AdvancedWizard : Panel
    {
        private int pageIndex;

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Visible = Controls.Count - 1 == pageIndex;
        }

        public void ClickNext()
        {
            ShowPage(pageIndex + 1);
        }

        public void ClickBack()
        {
            ShowPage(pageIndex - 1);
        }

        private void ShowPage(int index)
        {
            if (index < 0 || index >= Controls.Count)
                return;
            Controls[pageIndex].Visible = false;
            pageIndex = index;
            Controls[pageIndex].Visible = true;
        }
    }
}
