/*
 * Reads the hotspot adapter's GUID from the service state, then searches this machine's network
 * interfaces for one with that Id whose status is Up. A match adds a success finding. No match
 * adds a warning, raises errorCount and retitles the tab. runTests still returns true in both
 * cases, so the run goes on. Each call builds a new client, so the state is read afresh, and
 * nothing here catches the exception a client call throws when the service cannot be reached.
 */
using System.Net.NetworkInformation;

using Ixledor.ServiceComms.IxledorNOWServiceClient;

namespace Troubleshooter
{
    /// <summary>
    /// Checks that the hotspot adapter is present on this machine and up. It runs after
    /// SettingsValidation has reached the service and started the hotspot.
    /// </summary>
    public class ConfigurationCheck : AbstractTShootCheck
    {
        public const string APINT_WARN = "The hotspot device is not connected.";
        public const string APINT_SUCCESS = "The hotspot device is connected.";
        public const string APINT_DESC = "The hotspot device was not found or is not up. Please restart the hotspot, or restart your computer if that does not help.";

        public ConfigurationCheck()
            : base("Configuration", 1)
        {
        }

        /// <summary>
        /// Always returns true: this is the last check.
        /// </summary>
        public override bool runTests()
        {
            // A missing or down adapter is only counted here. APDeviceIsUp has already added its
            // finding, and updateTabErrorCount turns the title into "Configuration (1)".
            if (!APDeviceIsUp())
            {
                errorCount++;
                updateTabErrorCount();
            }
            return true;
        }

        private bool APDeviceIsUp()
        {
            Troubleshooter.log.Debug("Checking that the hotspot device is up.");
            // GetState throws when the service cannot be reached, and the exception passes out of
            // runTests.
            IxledorWCFClient wcfclient = new IxledorWCFClient();
            string apGuid = wcfclient.GetState().data.currentAPGuid;

            foreach (NetworkInterface adap in NetworkInterface.GetAllNetworkInterfaces())
            {
                // An adapter with the right Id that is not Up does not match, so the loop goes on
                // and, with no other match, ends in the warning below.
                if (SettingsValidation.compareGuidStrings(adap.Id, apGuid) &&
                    adap.OperationalStatus == OperationalStatus.Up)
                {
                    Troubleshooter.log.Debug(APINT_SUCCESS);
                    // The empty description means that clicking this finding leaves the report's
                    // default description text, as ReportTests checks.
                    addReportItem(new ReportLabel(APINT_SUCCESS, "", TShootReport.SUCCESS_COLOR));
                    return true;
                }
            }

            Troubleshooter.log.Error(APINT_WARN);
            addReportItem(new ReportLabel(APINT_WARN, APINT_DESC, TShootReport.WARNING_COLOR));
            return false;
        }
    }
}
