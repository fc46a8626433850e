/*
 * Checks the service's saved settings against this machine one step at a time, and each step adds
 * a coloured line to the report page. runTests calls the steps in a fixed order: reach the
 * service, find the configured Internet adapter, check that it is up, find the access point
 * adapter and its chosen mode, then make sure the hotspot is running. Each step opens its own
 * IxledorWCFClient and fetches a fresh state instead of sharing one. compareGuidStrings is the
 * matching rule behind every adapter lookup, and being internal static it is callable from
 * elsewhere in the assembly.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using System.Windows.Forms;

using System.Net.NetworkInformation;


using Ixledor.ServiceComms.IxledorNOWServiceClient;

namespace Troubleshooter
{
    public class SettingsValidation : AbstractTShootCheck
    {
        public const string SETTINGS_ERROR = "Unable to get settings from WCF server.";
        public const string SETTINGS_SUCCESS = "Received settings from WCF server.";
        public const string SETTINGS_DESC = "";

        public const string INETDEV_ERROR = "No Internet device found.";
        public const string INETDEV_SUCCESS = "Internet device found: ";
        public const string INETDEV_DESC = "No Internet device was found. Is you Internet connection enabled and connected?";

        public const string INETINT_WARN = "The Internet device is not connected.";
        public const string INETINT_NO_SHARING = "Configured to not share internet. Clients will not have access to the Interent.";
        public const string INETINT_SUCCESS = "The Internet device is connected.";
        public const string INETINT_DESC = "No Internet connection detected. Ixledor can work without an Internet connection, but clients will not be able to access the Internet.";

        public const string APDEV_ERROR = "Hotspot device not found.";
        public const string APDEV_SUCCESS = "Hotspot device detected and supports chosen mode.";
        public const string APDEV_WARN = "Hotspot device does not supported chosen mode.";
        public const string APDEV_DESC = "";

        public const string HOTSPOT_ERROR = "Failed to start the hotspot.";
        public const string HOTSPOT_SUCCESS = "The hotspot is successfully running.";
        public const string HOTSPOT_WARN = "The hotspot was not running. Started the hotspot.";
        public const string HOTSPOT_DESC = "The hotspot needs to be running for Ixledor to work. If the hotspot fails to start, please try restarting your computer.";

        public SettingsValidation()
            : base("Settings", 5)
        {
        }

        /// <summary>
        /// Returns false only when a step that later steps depend on fails: the service, the
        /// Internet adapter or the AP adapter. Troubleshooter's execute then skips the checks
        /// listed after this one. A disconnected Internet adapter or a hotspot that had to be
        /// started is counted as an error, but the run still ends with true.
        /// </summary>
        public override bool runTests()
        {
            //Try to connect to WCF server using wcfclient
            if (!PullSettings())
            {
                // Every later step queries the same service, so without it there is nothing
                // further to check.
                errorCount++;
                updateTabErrorCount();
                return false;
            }

            if (!InetDeviceExists())
            {
                errorCount++;
                updateTabErrorCount();
                return false;
            }

            // A missing connection does not end the run; the error is counted and the checks
            // continue.
            if (!InetDeviceHasInet())
            {
                errorCount++;
                updateTabErrorCount();
            }

            //Check consistency between setting and actual device presence
            if (!APDeviceExists())
            {
                errorCount++;
                updateTabErrorCount();
                return false;
            }
            
            //Start hotspot
            if (!StartHotspot())
            {
                // StartHotspot also returns false after starting a stopped hotspot, so this branch
                // counts both a failed start and a late start.
                errorCount++;
                updateTabErrorCount();
            }

            return true;
        }

        /// <summary>
        /// This is the only step that catches a failing service call: an exception here becomes one
        /// error line and a false result. The returned state is discarded, because the call only
        /// has to show that the service answers.
        /// </summary>
        private bool PullSettings()
        {
			Troubleshooter.log.Debug("Attempting to communicate with WCF service.");
            try
            {
                IxledorWCFClient wcfclient = new IxledorWCFClient();
                wcfclient.GetState();
            }
            catch (Exception)
            {
				Troubleshooter.log.Error(SETTINGS_ERROR);
                addReportItem(new ReportLabel(SETTINGS_ERROR, SETTINGS_DESC, TShootReport.ERROR_COLOR));
                return false;
            }
			Troubleshooter.log.Debug(SETTINGS_SUCCESS);
			
            addReportItem(new ReportLabel(SETTINGS_SUCCESS, SETTINGS_DESC, TShootReport.SUCCESS_COLOR));

            return true;
        }

        /// <summary>
        /// "auto" passes with no report line, "none" passes with a warning line, and any other
        /// value must match the Guid of an adapter in the service's adaptList. For example, an
        /// internetGuid written with braces still matches an adapter Guid written without them,
        /// because compareGuidStrings compares parsed values.
        /// </summary>
        private bool InetDeviceExists()
        {
            Troubleshooter.log.Debug("Checking for Internet device.");
            IxledorWCFClient wcfclient = new IxledorWCFClient();

            IxledorState state = wcfclient.GetState();
            string internetGuid = state.data.internetGuid;
            if (internetGuid.Equals("auto"))
            {
                Troubleshooter.log.Debug("In automatic mode.");
                return true;
            }
            else if (internetGuid.Equals("none"))
            {
                Troubleshooter.log.Debug(INETINT_NO_SHARING);
                addReportItem(new ReportLabel(INETINT_NO_SHARING, "", TShootReport.WARNING_COLOR));
                return true;
            }

            //Iterate through list of interfaces and compare each against the currently configured interface
            foreach (IxledorNOWInterfaceData adap in state.adaptList)
            {
                if (compareGuidStrings(adap.Guid, internetGuid))
                {
                    string msg = INETDEV_SUCCESS + adap.Name;
                    Troubleshooter.log.Debug(msg);
                    addReportItem(new ReportLabel(msg, "", TShootReport.SUCCESS_COLOR));
                    return true;
                }
            }

            Troubleshooter.log.Error(INETDEV_ERROR);
            addReportItem(new ReportLabel(INETDEV_ERROR, INETDEV_DESC, TShootReport.ERROR_COLOR));
            return false;
        }

        private bool InetDeviceHasInet()
        {
            Troubleshooter.log.Debug("Checking that the internet device is connected.");
            IxledorWCFClient wcfclient = new IxledorWCFClient();

            IxledorState state = wcfclient.GetState();
            string internetGuid = state.data.internetGuid;

            if (internetGuid.Equals("auto"))
            {
                Troubleshooter.log.Debug("In automatic mode.");
                string guid = IxledorNOWd.IpServices.GetBestIntefaceGuidForRoute("0.0.0.0");
                if (guid == null)
                {
                    Troubleshooter.log.Error(INETINT_WARN);
                    addReportItem(new ReportLabel(INETINT_WARN, INETINT_DESC, TShootReport.WARNING_COLOR));
                    return false;
                }
                return true;
            }
            else if (internetGuid.Equals("none"))
            {
                // With no sharing configured there is no Internet link to test, so the step
                // passes.
                Troubleshooter.log.Debug("In no internet sharing mode.");
                return true;
            }

            //Iterate through list of interfaces and check up status of interface currently set
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adap in adapters)
            {
                // NetworkInterface.Id is compared as a parsed Guid, so differences in braces or
                // letter case between it and the stored value do not matter.
                if (compareGuidStrings(adap.Id, internetGuid))
                {
                    //Check the status of this interface
                    if (adap.OperationalStatus == OperationalStatus.Up)
                    {
                        Troubleshooter.log.Debug(INETINT_SUCCESS);
                        addReportItem(new ReportLabel(INETINT_SUCCESS, "", TShootReport.SUCCESS_COLOR));
                        return true;
                    }
                    else
                    {
                        Troubleshooter.log.Error(INETINT_WARN);
                        addReportItem(new ReportLabel(INETINT_WARN, INETINT_DESC, TShootReport.WARNING_COLOR));
                        return false;
                    }
                }
            }

            Troubleshooter.log.Error(INETINT_WARN);
            addReportItem(new ReportLabel(INETINT_WARN, INETINT_DESC, TShootReport.WARNING_COLOR));
            return false;
        }

        /// <summary>
        /// Finds the adapter in apList whose Guid equals currentAPGuid, then looks for a supported
        /// mode equal to currentAPMode in both mode and enc; matching only one of the two does not
        /// count. An adapter without a matching mode gives a warning line, a missing adapter gives
        /// an error line, and both return false, which stops runTests.
        /// </summary>
        private bool APDeviceExists()
        {
            Troubleshooter.log.Debug("Checking for AP device.");
            IxledorWCFClient wcfclient = new IxledorWCFClient();

            //Get list of interfaces and mode
            IxledorState state = wcfclient.GetState();
            foreach (IxledorNOWInterfaceData adap in state.apList)
            {
                if (compareGuidStrings(adap.Guid, state.data.currentAPGuid))
                {
                    IxledorMode mode = state.data.currentAPMode;
                    //Look for chosen mode in supported modes
                    foreach (IxledorMode supMode in adap.SupportedModes)
                    {
                        if (mode.mode == supMode.mode && mode.enc == supMode.enc)
                        {
                            Troubleshooter.log.Debug(APDEV_SUCCESS);
                            addReportItem(new ReportLabel(APDEV_SUCCESS, "", TShootReport.SUCCESS_COLOR));
                            return true;
                        }
                    }

                    addReportItem(new ReportLabel(APDEV_WARN, "", TShootReport.WARNING_COLOR));
                    Troubleshooter.log.Error(APDEV_WARN);
                    return false;
                }
            }

            addReportItem(new ReportLabel(APDEV_ERROR, "", TShootReport.ERROR_COLOR));
            Troubleshooter.log.Error(APDEV_ERROR);
            return false;
        }

        private bool StartHotspot()
        {
            // Any status other than Stopped or Device_Lost counts as running and is reported as
            // success at once. For those two it calls Start, waits 5 s, then polls every 5 s for
            // at most 24 rounds, a cap of 5 + 24 × 5 = 125 seconds. Polling ends early once the
            // status is Running, Stopped or Device_Lost.
            Troubleshooter.log.Debug("Checking that hotspot is running.");
            IxledorWCFClient wcfclient = new IxledorWCFClient();

            //Check to see if hotspot is running
            if (wcfclient.GetStatus() == IxledorNOWStatus.IxledorStatus_Stopped ||
                wcfclient.GetStatus() == IxledorNOWStatus.IxledorStatus_Device_Lost)
            {
                Troubleshooter.log.Error("Hotspot is not running. Starting it now...");
                //Not running, so attempt to start it
                wcfclient.Start();
                System.Threading.Thread.Sleep(5000);
                for (int i = 0; i < 24; i++)
                {
                    System.Threading.Thread.Sleep(5000);
                    IxledorNOWStatus status = wcfclient.GetStatus();
                    if (status == IxledorNOWStatus.IxledorStatus_Running ||
                        status == IxledorNOWStatus.IxledorStatus_Stopped ||
                        status == IxledorNOWStatus.IxledorStatus_Device_Lost)
                        break;
                }


                // Stopped after polling means the start failed. The service's last result supplies
                // the text and the code is shown in hex, so an errorCode of 255 appears as "(FF)".
                if (wcfclient.GetStatus() == IxledorNOWStatus.IxledorStatus_Stopped)
                {
                    IxledorNOWResult result = wcfclient.GetLastResult();
                    string msg = result.err.errorText + " (" + string.Format("{0:X}", result.err.errorCode) + ")";

                    Troubleshooter.log.Error(HOTSPOT_ERROR);
                    addReportItem(new ReportLabel(HOTSPOT_ERROR, msg, TShootReport.ERROR_COLOR));
                    return false;
                }
                else if (wcfclient.GetStatus() == IxledorNOWStatus.IxledorStatus_Running)
                {
                    // After a confirmed start, waits another 5 s before the next check runs.
                    System.Threading.Thread.Sleep(5000);
                }

                // Reached after a successful start, after Device_Lost, or when polling ran out in
                // some other state. All of these give a warning line and false, which runTests
                // counts without stopping.
                Troubleshooter.log.Debug(HOTSPOT_WARN);
                addReportItem(new ReportLabel(HOTSPOT_WARN, HOTSPOT_DESC, TShootReport.WARNING_COLOR));
                return false;
            }

            Troubleshooter.log.Debug(HOTSPOT_SUCCESS);
            addReportItem(new ReportLabel(HOTSPOT_SUCCESS, "", TShootReport.SUCCESS_COLOR));
            return true;

        }

        /*
         * Compare two guid strings to tell if they are equal. Accounts for bad formatting. Uses Guid.Equals
         * method.
         */
        internal static bool compareGuidStrings(string guid1, string guid2)
        {
            try
            {
                // Empty strings never match, not even each other. A null argument throws inside
                // the try and also gives false.
                if (!guid1.Equals("") && !guid2.Equals(""))
                {
                    // Only backslashes at either end are trimmed. The Guid constructor then
                    // accepts the usual forms with or without braces and hyphens, in either letter
                    // case.
                    Guid id1 = new Guid(guid1.Trim(new char[] {'\\'}));
                    Guid id2 = new Guid(guid2.Trim(new char[] { '\\' }));
                    return id1.Equals(id2);
                }
            }
            catch (Exception)
            {
                // Text that does not parse as a Guid makes the constructor throw, and that is
                // returned as a non-match instead of an error.
                return false;
            }
            return false;
        }
        
    }
}
