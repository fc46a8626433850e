/*
 * Makes two checks in order. First, the directory from getInstallDirectory must exist. Then
 * SoftwareChecks.dataFolder should exist. Each check adds exactly one finding, success or failure,
 * and each failure raises errorCount and retitles the tab. A missing install directory returns
 * false at once, so the data folder gets no finding and the later checks get no findings either. A
 * missing data folder only adds a warning and still returns true.
 */
using System.IO;

namespace Troubleshooter
{
    /// <summary>
    /// Checks that Ixledor is installed and that its data folder exists. A missing install
    /// directory ends the run; a missing data folder is only a warning.
    /// </summary>
    public class InstallationChecks : AbstractTShootCheck
    {
        public const string INSTALLDIR_ERROR = "Ixledor installation not found.";
        public const string INSTALLDIR_SUCCESS = "Ixledor is installed in: ";
        public const string INSTALLDIR_DESC = "The Ixledor install directory was not found. Please reinstall Ixledor.";

        public const string DATADIR_WARN = "The Ixledor data folder was not found.";
        public const string DATADIR_SUCCESS = "The Ixledor data folder was found.";
        public const string DATADIR_DESC = "The Ixledor data folder is missing, so the list of conflicting programs cannot be saved. Reinstalling Ixledor creates it.";

        public InstallationChecks()
            : base("Installation", 2)
        {
        }

        public override bool runTests()
        {
            // Without an installation no later check can work.
            if (!InstallDirExists())
            {
                // The data folder is not checked on this path, so the count is 1 and the tab reads
                // "Installation (1)".
                errorCount++;
                updateTabErrorCount();
                return false;
            }

            if (!DataFolderExists())
            {
                // With the install directory found, a missing data folder also counts one error,
                // so both failing cases give the same title "Installation (1)".
                errorCount++;
                updateTabErrorCount();
            }

            return true;
        }

        private bool InstallDirExists()
        {
            Troubleshooter.log.Debug("Checking for the install directory.");
            string installDir = Ixledor.Exceptions.getInstallDirectory();
            // Directory.Exists returns false for null. An unset install setting therefore ends in
            // this error branch rather than throwing.
            if (!Directory.Exists(installDir))
            {
                Troubleshooter.log.Error(INSTALLDIR_ERROR);
                addReportItem(new ReportLabel(INSTALLDIR_ERROR, INSTALLDIR_DESC, TShootReport.ERROR_COLOR));
                return false;
            }

            // The success text is the constant followed by the path, and the tests compare it
            // exactly against the temporary directory they set.
            string msg = INSTALLDIR_SUCCESS + installDir;
            Troubleshooter.log.Debug(msg);
            addReportItem(new ReportLabel(msg, "", TShootReport.SUCCESS_COLOR));
            return true;
        }

        private bool DataFolderExists()
        {
            Troubleshooter.log.Debug("Checking for the data folder.");
            if (!Directory.Exists(SoftwareChecks.dataFolder))
            {
                Troubleshooter.log.Error(DATADIR_WARN);
                addReportItem(new ReportLabel(DATADIR_WARN, DATADIR_DESC, TShootReport.WARNING_COLOR));
                return false;
            }

            Troubleshooter.log.Debug(DATADIR_SUCCESS);
            addReportItem(new ReportLabel(DATADIR_SUCCESS, "", TShootReport.SUCCESS_COLOR));
            return true;
        }
    }
}
