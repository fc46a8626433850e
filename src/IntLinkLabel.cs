using System.Windows.Forms;

namespace Troubleshooter
{
    /// <summary>
    /// A link label that opens its URL in the default handler when clicked.
    /// </summary>
    public class IntLinkLabel : LinkLabel
    {
        private string url;

        public IntLinkLabel(string name, string url)
        {
            this.AutoSize = true;
            this.Text = name;
            this.url = url;
            this.LinkClicked += this.IntLinkLabel_LinkClicked;
        }

        private void IntLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(this.url);
        }
    }
}
