using System;
using System.Windows.Forms;

namespace Troubleshooter
{
    /// <summary>
    /// Base of the checks. Each check adds its findings, from top to bottom, to the panel on its
    /// own report tab. Clicking a finding shows its description in the parent report.
    /// </summary>
    public abstract class AbstractTShootCheck : TShootCheck
    {
        protected FlowLayoutPanel panel;
        protected int errorCount;
        private string displayName;
        private int numTests;
        private TabPage reportPage;
        private TShootReport parent;

        public AbstractTShootCheck(string displayName, int numTests)
        {
            this.displayName = displayName;
            this.numTests = numTests;
            this.panel = new FlowLayoutPanel();
            this.panel.Dock = DockStyle.Fill;
            this.panel.FlowDirection = FlowDirection.TopDown;
            this.panel.WrapContents = false;
            this.panel.AutoScroll = true;
            this.reportPage = new TabPage(displayName);
            this.reportPage.Controls.Add(this.panel);
        }

        public abstract bool runTests();

        public int getNumTests()
        {
            return this.numTests;
        }

        public String getDisplayName()
        {
            return this.displayName;
        }

        public TabPage getReportPage()
        {
            return this.reportPage;
        }

        public void setParent(TShootReport report)
        {
            this.parent = report;
        }

        public void setDescriptionText(String text)
        {
            this.parent.updateDescription(text);
        }

        /// <summary>
        /// Shows the error count in the tab's title, for example "Settings (2)".
        /// </summary>
        protected void updateTabErrorCount()
        {
            this.reportPage.Text = this.displayName + " (" + this.errorCount + ")";
        }

        protected void addReportItem(ReportLabel item)
        {
            item.Click += delegate { this.setDescriptionText(item.getDescription()); };
            this.panel.Controls.Add(item);
        }
    }
}
