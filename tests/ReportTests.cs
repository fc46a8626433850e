/*
 * Runs the whole troubleshooter on the window thread and inspects each report window it shows,
 * through its tab titles, findings and buttons. RunProgram polls the open forms with a timer,
 * because the test relies on runTroubleshooter not returning while a report is open. The callback
 * is therefore the only place to reach a report. The remaining tests build a report or a check
 * directly to test the Run Again flag and the description box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Troubleshooter.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Runs the troubleshooter as Main does, handing each report window to onReport, which
        /// must close it. Returns how many reports were shown.
        /// </summary>
        private static int RunProgram(Action<TShootReport, int> onReport)
        {
            // Captured by the tick handler. It counts every window handed to onReport, including
            // one whose callback fails, because the increment comes before the call.
            int reports = 0;
            Setup.OnUiThread(() =>
            {
                Exception error = null;
                // A Windows Forms timer ticks on the window thread inside the report's message
                // loop, so onReport can use the form directly. It polls every 200 ms.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 200 };
                TShootReport seen = null;
                timer.Tick += delegate
                {
                    TShootReport report = Application.OpenForms.OfType<TShootReport>().FirstOrDefault();
                    // seen keeps one window from being handed over again on later ticks. A window
                    // not yet visible is left for the next tick.
                    if (report == null || report == seen || !report.Visible)
                        return;
                    seen = report;
                    try
                    {
                        // i is the value before the increment: 0 for the first report, 1 for the
                        // one after Run Again.
                        onReport(report, reports++);
                    }
                    catch (Exception e)
                    {
                        // Without closing, a failed assertion would leave the report open until
                        // OnUiThread's 60 second wait fails. So the window is closed here and the
                        // error rethrown once the run has returned.
                        error = e;
                        report.Close();
                    }
                };
                timer.Start();
                Troubleshooter.runTroubleshooter();
                timer.Dispose();
                if (error != null)
                    throw error;
            });
            return reports;
        }

        private static string[] Tabs(TShootReport report) =>
            report.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();

        private static TabPage Tab(TShootReport report, string name) =>
            report.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Single(t => t.Text.StartsWith(name));

        [Fact]
        public void SampleStateIsReportedAndRunAgainRunsEveryCheckAnew()
        {
            // An empty change keeps the sample state. With the install directory and data folder
            // present, Settings and Configuration each count one error.
            Setup.ServiceState(s => { });
            Environment.SetEnvironmentVariable("IXLEDOR_INSTALL_DIR", Setup.TempDir());
            System.IO.Directory.CreateDirectory(Setup.DataFolder);

            int shown = RunProgram((report, i) =>
            {
                Assert.Equal(new[] { "Installation", "Settings (1)", "Configuration (1)", "Software" }, Tabs(report));
                // Five findings under Settings match the sample-state run in ChecksTests. Software
                // shows one finding when no conflicting program is loaded.
                Assert.Equal(5, Setup.Findings(Tab(report, "Settings")).Length);
                Assert.Single(Setup.Findings(Tab(report, "Software")));
                if (i == 0)
                {
                    // ErrorReport throws unless the install directory exists, which the temporary
                    // directory above ensures. Exactly one must be open, and it is closed before
                    // Run Again.
                    Setup.Click(report, "Send Error Report");
                    Form errorReport = Application.OpenForms.OfType<Ixledor.ui.ErrorReport>().Single();
                    errorReport.Close();
                    // The second report must show the same titles. Checks that were reused would
                    // count their errors again and show "(2)".
                    Setup.Click(report, "Run Again");
                }
                else
                {
                    Setup.Click(report, "Close");
                }
            });
            // Two reports: the first and the one after Run Again. Close on the second ends the
            // program.
            Assert.Equal(2, shown);
        }

        [Fact]
        public void MissingInstallationSkipsTheLaterChecks()
        {
            Setup.ServiceState(s => { });
            // With the install setting removed, InstallationChecks returns false and the later
            // tabs keep no findings and bare titles.
            Environment.SetEnvironmentVariable("IXLEDOR_INSTALL_DIR", null);

            RunProgram((report, i) =>
            {
                Assert.Equal(new[] { "Installation (1)", "Settings", "Configuration", "Software" }, Tabs(report));
                Assert.Empty(Setup.Findings(Tab(report, "Settings")));
                Assert.Empty(Setup.Findings(Tab(report, "Configuration")));
                Setup.Click(report, "Close");
            });
        }

        [Fact]
        public void RunAgainIsSetOnlyByItsButton()
        {
            // Each button is tried on a new report, so one click cannot affect the other's flag.
            foreach (KeyValuePair<string, bool> button in new Dictionary<string, bool>() { { "Run Again", true }, { "Close", false } })
            {
                Setup.OnUiThread(() =>
                {
                    TShootReport report = new TShootReport();
                    report.Show();
                    Setup.Click(report, button.Key);
                    Assert.Equal(button.Value, report.getRunAgain());
                });
            }
        }

        [Fact]
        public void ClickedFindingShowsItsDescriptionOrTheDefaultText()
        {
            Environment.SetEnvironmentVariable("IXLEDOR_INSTALL_DIR", Setup.TempDir());
            // Removing the data folder makes the check add a success with an empty description,
            // then a warning carrying DATADIR_DESC.
            if (System.IO.Directory.Exists(Setup.DataFolder))
                System.IO.Directory.Delete(Setup.DataFolder, true);
            Setup.OnUiThread(() =>
            {
                InstallationChecks check = new InstallationChecks();
                check.runTests();
                TShootReport report = new TShootReport();
                // setParent routes a clicked finding to this report's description box. The check's
                // tab page is never added to the report here.
                check.setParent(report);
                RichTextBox description = report.Controls.OfType<RichTextBox>().Single();
                string defaultText = description.Text;
                Control[] findings = Setup.Findings(check.getReportPage());

                // The warning's click shows its description. Clicking the success afterwards,
                // whose description is empty, puts back the default text.
                Click(findings[1]);
                Assert.Equal(InstallationChecks.DATADIR_DESC, description.Text);
                Click(findings[0]);
                Assert.Equal(defaultText, description.Text);
                report.Dispose();
            });
        }

        /// <summary>
        /// Calls the protected OnClick through reflection, which raises Click as a user's click
        /// does, without the label having to be shown.
        /// </summary>
        private static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
    }
}
