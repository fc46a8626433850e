using System.Drawing;
using System.Windows.Forms;

namespace Troubleshooter
{
    /// <summary>
    /// One finding of a check, in the report colour of its outcome, carrying its description.
    /// </summary>
    public class ReportLabel : Label
    {
        private string description;

        public ReportLabel(string text, string description, Color color)
        {
            this.AutoSize = true;
            this.Text = text;
            this.ForeColor = color;
            this.description = description;
        }

        public string getDescription()
        {
            return this.description;
        }
    }
}
