/*
 * Centred progress window; updateProgressBar sets the bar (0 to 100 by default), repaints at once
 * and brings the window to the front.
 */
using System.Windows.Forms;

namespace Troubleshooter
{
    public partial class ProgressGui : Form
    {
        public ProgressGui()
        {
            InitializeComponent();
            this.CenterToScreen();
            this.Update();
        }

        public void updateProgressBar(int value)
        {
            this.progressBar.Value = value;
            progressBar.Update();
            this.Update();
            this.BringToFront();
        }
    }
}
