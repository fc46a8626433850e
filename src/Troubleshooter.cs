/*
 * Runs every check on a background worker behind a progress window, shows the results in a report
 * window, and repeats the whole pass when the report asks for it. The checks list, the progress
 * form and the software check are static fields shared by runTroubleshooter, the worker's execute
 * and workComplete, and each pass replaces them. The ordered checks run first, and the software
 * conflict check runs after them even when a check stops the sequence.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using log4net;
using System.ComponentModel;

// Reads the log4net settings from App.config.
[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace Troubleshooter
{
    static class Troubleshooter
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(Troubleshooter));
        static ProgressGui progress;
        private static List<TShootCheck> checks;
        static SoftwareChecks swChecks;

        /// <summary>
        /// Windows Forms needs the main thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            runTroubleshooter();
        }

        public static void runTroubleshooter()
        {
            bool runAgain = false;
            // Each pass builds new checks, a new progress form and a new report, so nothing from
            // an earlier pass is reused.
            do
            {
                runAgain = false;
                // Reset SoftwareChecks (avoid duplication on rerun)
                swChecks = new SoftwareChecks();
                log.Debug("Starting troubleshooter.");

                //Initialize the checks performed
                checks = initChecks();

                Application.EnableVisualStyles();
                log.Debug("Creating progress gui and background worker.");
                progress = new ProgressGui();
                // The worker keeps the UI thread free to paint the progress form while the checks
                // run.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(execute);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workComplete);

                log.Debug("Executing tests...");

                //Run the tests once the form is shown, so its window handle exists for the
                //worker's progress updates
                progress.Shown += delegate { bw.RunWorkerAsync(); };

                // Blocks until workComplete closes the form. The report is therefore built only
                // after all checks, including the software checks, have finished. workComplete
                // clears progress, so the form is disposed through its own reference.
                using (ProgressGui shown = progress)
                    shown.ShowDialog();

                log.Debug("Tests finished");

                //Open report
                log.Debug("Creating report window");
                TShootReport report = new TShootReport();
                report.clearTabs();
                // Tabs follow check order, and the software tab is added last.
                foreach (TShootCheck check in checks)
                {
                    check.setParent(report);
                    report.addTab(check.getReportPage());
                }
                swChecks.setParent(report);
                report.addTab(swChecks.getReportPage());
                report.ShowDialog();

                log.Debug("Troubleshooter finished.");

                //Determine if we're running it again
                runAgain = report.getRunAgain();
                report.Dispose();
                if (runAgain)
                {
                    log.Debug("Running again...");
                }
            } while (runAgain);
        }

        private static List<TShootCheck> initChecks()
        {
            List<TShootCheck> checks = new List<TShootCheck>();
            checks.Add(new InstallationChecks());
            checks.Add(new SettingsValidation());
            checks.Add(new ConfigurationCheck());

            return checks;
        }

        /// <summary>
        /// Runs on the worker thread. Progress is weighted by each check's getNumTests and set
        /// before that check runs, so the bar already counts it as done. With example counts 2, 5
        /// and 3 (total 10), the bar shows 20%, 70% and then 100%. The software check is not part
        /// of the count.
        /// </summary>
        private static void execute(object sender, DoWorkEventArgs e)
        {
            int numTests = 0;
            int testsRan = 0;

            foreach (TShootCheck check in checks)
            {
                numTests += check.getNumTests();
            }
            for (int i = 0; i < checks.Count; i++)
            {
                TShootCheck check = checks[i];
                testsRan += check.getNumTests();

                int percent = (int)Math.Round(testsRan * 100.0f / numTests);
                Console.WriteLine("Progress: {0}", percent);
                // The form belongs to the UI thread, so Invoke runs the update there and waits
                // until it has finished.
                progress.Invoke((UpdateProgressBarCallback)(progress.updateProgressBar), percent);
                log.Debug("Running " + check.GetType().ToString() + "...");
                // A false result skips the remaining ordered checks but not the software check
                // below.
                if (!check.runTests())
                {
                    log.Error("Detected an error. Stopping the checks.");
                    break;
                }
                log.Debug(check.GetType().ToString() + " finished.");
            }

            log.Debug("Running the software conflict checks");
            swChecks.runTests();
            log.Debug("Finished the software conflict checks");
        }

        /// <summary>
        /// Raised on the UI thread once execute ends, whether it finished normally or threw.
        /// Closing the form returns control to runTroubleshooter, which then builds the report.
        /// </summary>
        private static void workComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                log.Error("A check failed with an exception.", e.Error);
            if (progress != null)
            {
                progress.Close();
                progress = null;
            }
        }
    }
}
