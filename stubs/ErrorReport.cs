// Stand-in for the maker's error reporter, which sends the logs to the maker; that is not rebuilt.
// ErrorReport only lists the log files found in the install directory, and ShowErrorForException
// logs the exception and shows its error in a message box.
using System;
using System.IO;
using System.Windows.Forms;
using log4net;

namespace Ixledor.ui
{
    public class ErrorReport : Form
    {
        public ErrorReport(string installDirectory)
        {
            if (!Directory.Exists(installDirectory))
                throw new DirectoryNotFoundException("Install directory not found: " + installDirectory);
            ListBox logs = new ListBox();
            logs.Dock = DockStyle.Fill;
            logs.Items.AddRange(Directory.GetFiles(installDirectory, "*.log"));
            this.Controls.Add(logs);
            this.Text = "Error Report";
        }
    }
}

namespace Ixledor.GenerateLogs
{
    public static class Program
    {
        public static void ShowErrorForException(Errors error, string caption, ILog log, Exception ex)
        {
            log.Error(error.errorText, ex);
            MessageBox.Show(error.errorText + " (" + string.Format("{0:X}", error.errorCode) + ")", caption,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
