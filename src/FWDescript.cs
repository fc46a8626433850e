using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace Troubleshooter
{
    /// <summary>
    /// Describes one known conflicting program and the processes and services that show it is
    /// loaded. Public fields and the parameterless constructor let a list of these round-trip
    /// through XmlSerializer (conflict_progs.xml).
    /// </summary>
    public class FWDescript
    {
        private const string SUPPORT_URL = "http://www.support.example/links/";

        public enum ProcOrServ
        {
            PROCESS,
            SERVICE,
        }

        public class Check
        {
            public string name;
            public ProcOrServ type;
        }

        public string name;
        public ProgramType type;
        public bool flagged;
        public List<Check> checks = new List<Check>();

        public FWDescript()
        {
        }

        public FWDescript(string name, ProgramType type)
        {
            this.name = name;
            this.type = type;
        }

        public void addCheck(string name, ProcOrServ type)
        {
            this.checks.Add(new Check() { name = name, type = type });
        }

        /// <summary>
        /// A flagged program has a support page of its own.
        /// </summary>
        public void setFlag()
        {
            this.flagged = true;
        }

        /// <summary>
        /// True when any of the processes runs or any of the services is running.
        /// </summary>
        public bool isLoaded()
        {
            foreach (Check check in this.checks)
            {
                if (check.type == ProcOrServ.PROCESS && Process.GetProcessesByName(check.name).Length > 0)
                    return true;
                if (check.type == ProcOrServ.SERVICE && isServiceRunning(check.name))
                    return true;
            }
            return false;
        }

        private static bool isServiceRunning(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    return service.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception)
            {
                // Not installed, or no services on this platform.
                return false;
            }
        }

        public string getDescName()
        {
            switch (this.type)
            {
                case ProgramType.AV:
                    return this.name + " (Antivirus)";
                case ProgramType.FW:
                    return this.name + " (Firewall)";
                default:
                    return this.name + " (Antivirus and Firewall)";
            }
        }

        public string getURL()
        {
            if (this.flagged)
                return SUPPORT_URL + new string(this.name.ToLower().Where(char.IsLetterOrDigit).ToArray());
            return SUPPORT_URL + "conflicting";
        }
    }
}
