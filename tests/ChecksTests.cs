/*
 * Drives each check's runTests against service states built from the sample state file. Each test
 * compares the returned value, the finding texts in order and the tab title. A check is built anew
 * in every test, so its error count starts at zero. The static import lets the SettingsValidation
 * message constants be named directly.
 */
using System;
using System.IO;
using Ixledor;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Xunit;
using static Troubleshooter.SettingsValidation;

namespace Troubleshooter.Tests
{
    public class SettingsValidationTests
    {
        /// <summary>
        /// Checks all three visible results at once. The title is the bare tab name when no error
        /// was counted, and "Settings (n)" otherwise.
        /// </summary>
        private static SettingsValidation Run(bool expected, string title, string[] findings)
        {
            SettingsValidation check = new SettingsValidation();
            Assert.Equal(expected, check.runTests());
            Assert.Equal(findings, Setup.Texts(check));
            Assert.Equal(title, check.getReportPage().Text);
            return check;
        }

        [Fact]
        public void UnreachableServiceEndsTheRun()
        {
            // With the service pointed at a file that does not exist, every client call throws.
            // The check then reports SETTINGS_ERROR as its only finding and returns false.
            Environment.SetEnvironmentVariable("IXLEDOR_SERVICE_STATE", Path.Combine(Setup.TempDir(), "missing.xml"));
            Run(false, "Settings (1)", new[] { SETTINGS_ERROR });
        }

        [Fact]
        public void InternetDeviceMissingFromTheAdapterListEndsTheRun()
        {
            // An empty adapter list leaves the internet GUID unmatched, which ends the run right
            // after the service was reached.
            Setup.ServiceState(s => s.state.adaptList = new IxledorNOWInterfaceData[0]);
            Run(false, "Settings (1)", new[] { SETTINGS_SUCCESS, INETDEV_ERROR });
        }

        [Fact]
        public void InternetDeviceIsFoundWithBackslashesAndAnotherCase()
        {
            // Wrapping the GUID in backslashes and lowering its case still finds the adapter named
            // Ethernet in the sample adapter list.
            Setup.ServiceState(s => s.state.data.internetGuid = "\\" + s.state.data.internetGuid.ToLower() + "\\");
            // No adapter of this machine has that GUID: it counts as not connected, and the run goes on.
            Run(true, "Settings (1)", new[] { SETTINGS_SUCCESS, INETDEV_SUCCESS + "Ethernet", INETINT_WARN, APDEV_SUCCESS, HOTSPOT_SUCCESS });
        }

        [Fact]
        public void NoSharingIsOnlyAWarning()
        {
            // With "none" as the internet GUID, the internet device steps give way to
            // INETINT_NO_SHARING, which is not counted, so the title stays "Settings".
            Setup.ServiceState(s => s.state.data.internetGuid = "none");
            Run(true, "Settings", new[] { SETTINGS_SUCCESS, INETINT_NO_SHARING, APDEV_SUCCESS, HOTSPOT_SUCCESS });
        }

        [Fact]
        public void HotspotDeviceWithoutTheChosenEncryptionEndsTheRun()
        {
            // Setting the current mode's enc to 0 leaves the hotspot device without the chosen
            // encryption. The check stops after APDEV_WARN with one error and false.
            Setup.ServiceState(s => { s.state.data.internetGuid = "none"; s.state.data.currentAPMode.enc = 0; });
            Run(false, "Settings (1)", new[] { SETTINGS_SUCCESS, INETINT_NO_SHARING, APDEV_WARN });
        }

        [Fact]
        public void StoppedHotspotIsStartedWithAWarning()
        {
            // Start on a stopped state with no error code sets it running. The check succeeds but
            // counts the restart as one warning.
            Setup.ServiceState(s => { s.state.data.internetGuid = "none"; s.status = IxledorNOWStatus.IxledorStatus_Stopped; });
            Run(true, "Settings (1)", new[] { SETTINGS_SUCCESS, INETINT_NO_SHARING, APDEV_SUCCESS, HOTSPOT_WARN });
        }

        [Fact]
        public void FailedStartShowsTheServiceErrorInHex()
        {
            Setup.ServiceState(s =>
            {
                s.state.data.internetGuid = "none";
                s.status = IxledorNOWStatus.IxledorStatus_Device_Lost;
                // A nonzero errorCode in the last result makes Start leave the hotspot stopped.
                // The run still returns true with one error.
                s.lastResult.err = new Errors() { errorText = "Device failure", errorCode = 255 };
            });
            SettingsValidation check = Run(true, "Settings (1)", new[] { SETTINGS_SUCCESS, INETINT_NO_SHARING, APDEV_SUCCESS, HOTSPOT_ERROR });
            // The fourth finding's description joins the error text with its code in hex, so 255
            // is written as "FF".
            Assert.Equal("Device failure (FF)", ((ReportLabel)Setup.Findings(check.getReportPage())[3]).getDescription());
        }
    }

    public class InstallationChecksTests
    {
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void InstallDirectoryAndDataFolder(bool installed, bool dataFolder)
        {
            // Setting the variable to null removes it, so getInstallDirectory returns null.
            string installDir = installed ? Setup.TempDir() : null;
            Environment.SetEnvironmentVariable("IXLEDOR_INSTALL_DIR", installDir);
            // The data folder lies under the user's local application data and is shared with
            // other tests, so each case creates or deletes it explicitly.
            if (dataFolder)
                Directory.CreateDirectory(Setup.DataFolder);
            else if (Directory.Exists(Setup.DataFolder))
                Directory.Delete(Setup.DataFolder, true);

            InstallationChecks check = new InstallationChecks();
            Assert.Equal(installed, check.runTests());
            // The (false, false) case expects only the install error, because the data folder is
            // never checked after it.
            string[] findings =
                !installed ? new[] { InstallationChecks.INSTALLDIR_ERROR }
                : !dataFolder ? new[] { InstallationChecks.INSTALLDIR_SUCCESS + installDir, InstallationChecks.DATADIR_WARN }
                : new[] { InstallationChecks.INSTALLDIR_SUCCESS + installDir, InstallationChecks.DATADIR_SUCCESS };
            Assert.Equal(findings, Setup.Texts(check));
            Assert.Equal(installed && dataFolder ? "Installation" : "Installation (1)", check.getReportPage().Text);
        }
    }

    public class ConfigurationCheckTests
    {
        [Fact]
        public void HotspotAdapterMissingHereIsAWarning()
        {
            // A newly generated GUID in braces matches no adapter on this machine, so the warning
            // is certain, yet runTests returns true.
            Setup.ServiceState(s => s.state.data.currentAPGuid = Guid.NewGuid().ToString("B"));
            ConfigurationCheck check = new ConfigurationCheck();
            Assert.True(check.runTests());
            Assert.Equal(new[] { ConfigurationCheck.APINT_WARN }, Setup.Texts(check));
            Assert.Equal("Configuration (1)", check.getReportPage().Text);
        }
    }
}
