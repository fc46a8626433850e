/*
 * Looks for running programs known to conflict and lists them on the Software report page. The
 * list of known programs is read from conflict_progs.xml under the local application data folder
 * when that file exists. Otherwise GenerateSoftwareList builds it and it is written to that file,
 * so later runs read the file. checkLoadedFW asks each entry whether it is loaded and keeps list
 * order. SoftwareConflicts turns the matches into a red heading with one link per program, or a
 * single green line when nothing matched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.ServiceProcess;
using System.Management;

namespace Troubleshooter
{
    /**
     * This class checks for known conflicting software.
     */
    public class SoftwareChecks : AbstractTShootCheck
    {
        /// <summary>
        /// Stays null until initKnownFW fills it, from the file or the built-in list, on each
        /// SoftwareConflicts call.
        /// </summary>
        public List<FWDescript> fwList;
        /// <summary>
        /// Location of the saved list. If its folder does not exist, saving fails and is only
        /// logged, so the built-in list is generated again on every run.
        /// </summary>
        private static string xmlFile = Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData) + "\\Ixledor\\conflict_progs.xml";
        /// <summary>
        /// The folder that holds xmlFile. InstallationChecks warns when it is missing.
        /// </summary>
        internal static string dataFolder = Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData) + "\\Ixledor";

        public SoftwareChecks() : base("Software", 1){}

        /// <summary>
        /// Always returns true: a detected conflict is shown in the report but never stops the run.
        /// </summary>
        public override bool runTests()
        {
            SoftwareConflicts();
            return true;
        }

        /// <summary>
        /// Puts the heading on the panel first, then one link per detected program in fwList order.
        /// </summary>
        public void SoftwareConflicts()
        {
            //Initialize list of known firewalls
            Troubleshooter.log.Debug("Initializing software list...");
            initKnownFW();
            Troubleshooter.log.Debug("Done initializing.");

            //Get list of third party firewalls
            Troubleshooter.log.Debug("Checking for software conflicts.");
            List<FWDescript> conflictList = checkLoadedFW();
            Troubleshooter.log.Debug("Finished checking. Generating report.");

            //Generate a report from the list using the panel from AbstractTShootCheck
            Label descLabel = new Label();
            descLabel.AutoSize = true;
            if (conflictList.Count > 0)
            {
                descLabel.ForeColor = Color.Red;
                descLabel.Text = "The following potentially conflicting programs were detected:";
                panel.Controls.Add(descLabel);
                foreach (FWDescript desc in conflictList)
                {
                    // Each link shows the entry's display name and carries the URL from its
                    // FWDescript.
                    panel.Controls.Add(new IntLinkLabel(desc.getDescName(), desc.getURL()));
                }
            }
            else
            {
                descLabel.ForeColor = Color.Green;
                descLabel.Text = "No conflicting programs detected.";
                panel.Controls.Add(descLabel);
            }
        }

        /// <summary>
        /// Writes the whole fwList as XML. Any failure, such as a missing Ixledor folder, is logged
        /// and otherwise ignored; the in-memory list is still used for this run.
        /// </summary>
        private void serializeToXml()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<FWDescript>));
                TextWriter writer = new StreamWriter(xmlFile);
                serializer.Serialize(writer, fwList);
                writer.Close();
            }
            catch (Exception)
            {
                Troubleshooter.log.Error("Unable to serialize to file: " + xmlFile);
            }
        }

        /// <summary>
        /// Any failure (unreadable file, bad XML or the wrong shape) falls back to the built-in
        /// list. The file is not rewritten, so the same fallback happens on the next run.
        /// </summary>
        private void deserializeFromXml()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<FWDescript>));
                // Disposing the reader closes the file when deserialization throws too.
                using (TextReader reader = new StreamReader(xmlFile))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // With DTDs prohibited and no resolver, a file that contains a DOCTYPE throws
                    // and takes the fallback path below.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    XmlReader xmlReader = XmlReader.Create(reader, settings);
                    fwList = (List<FWDescript>)serializer.Deserialize(xmlReader);
                    xmlReader.Close();
                }
            }
            catch (Exception)
            {
                Troubleshooter.log.Error("Unable to deserialize from file: " + xmlFile);
                GenerateSoftwareList();
            }
        }

        /// <summary>
        /// A file that is present takes precedence over the built-in list, so its entries are the
        /// ones checked. The file is written only when it is missing; an existing but broken file
        /// is left as it is.
        /// </summary>
        private void initKnownFW()
        {
            if (File.Exists(xmlFile))
            {
                Troubleshooter.log.Debug("Initializing from file.");
                deserializeFromXml();
                return;
            }
            else
            {
                Troubleshooter.log.Debug("File not found. Generating conflict list.");
                GenerateSoftwareList();
                // Has to come after GenerateSoftwareList, since it saves whatever fwList holds.
                serializeToXml();
            }
        }

        /// <summary>
        /// Each entry has a display name, a program type and one or more names to look for, each
        /// marked as a process or a service. fwList is replaced with a new list, so any earlier
        /// contents are dropped. The variable numbers do not follow list order; only the order of
        /// the Add calls matters, and that is the order entries are checked, saved and listed.
        /// </summary>
        private void GenerateSoftwareList()
        {
            //Clear firewall list before adding elements
            fwList = new List<FWDescript>();

            //BitDefender
            FWDescript fw1 = new FWDescript("BitDefender", ProgramType.AV);
            fw1.addCheck("lmgui", FWDescript.ProcOrServ.PROCESS);
            fw1.addCheck("bdswitch", FWDescript.ProcOrServ.PROCESS);
            fw1.addCheck("vsserv", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw1);

            //BlackICE
            FWDescript fw2 = new FWDescript("BlackICE", ProgramType.FW);
            fw2.addCheck("blackd", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw2);

            //Comodo
            FWDescript fw3 = new FWDescript("Comodo", ProgramType.AV_FW);
            fw3.addCheck("cfp", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw3);

            //eEye Digital Security
            FWDescript fw4 = new FWDescript("eEye Digital Security", ProgramType.FW);
            fw4.addCheck("blinksvc", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw4);

            //ESET NOD32
            FWDescript fw6 = new FWDescript("ESET Antivirus", ProgramType.AV);
            fw6.addCheck("egui", FWDescript.ProcOrServ.PROCESS);
            fw6.addCheck("ekrn", FWDescript.ProcOrServ.PROCESS);
            fw6.setFlag();
            fwList.Add(fw6);

            //ezTrust
            FWDescript fw9 = new FWDescript("ezTrust", ProgramType.AV);
            fw9.addCheck("ca", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw9);

            //F-Secure
            FWDescript fw8 = new FWDescript("F-Secure", ProgramType.AV);
            fw8.addCheck("fsdfwd", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw8);

            //Fritz!dsl Firewall
            FWDescript fw10 = new FWDescript("Fritz!dsl Firewall", ProgramType.FW);
            fw10.addCheck("igdctrl", FWDescript.ProcOrServ.PROCESS);
            fw10.addCheck("fwebprot", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw10);

            //Kaspersky
            FWDescript fw5 = new FWDescript("Kaspersky", ProgramType.AV);
            fw5.addCheck("kasvc", FWDescript.ProcOrServ.PROCESS);
            fw5.addCheck("kavpf", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw5);

            //Kerio
            FWDescript fw11 = new FWDescript("Kerio", ProgramType.FW);
            fw11.addCheck("kpfss", FWDescript.ProcOrServ.PROCESS);
            fw11.addCheck("persfw", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw11);

            //McAfee
            FWDescript fw12 = new FWDescript("McAfee", ProgramType.AV);
            fw12.addCheck("mpfagent", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw12);

            // Norton Internet Security
            FWDescript fw14 = new FWDescript("Norton Internet Security", ProgramType.AV_FW);
            fw14.addCheck("npfsvc32", FWDescript.ProcOrServ.PROCESS);
            fw14.addCheck("issvc", FWDescript.ProcOrServ.PROCESS);
            // Norton is the one entry that is also matched by service names, nis and SYMTDI,
            // alongside its process names.
            fw14.addCheck("nis", FWDescript.ProcOrServ.SERVICE);
            fw14.addCheck("nisserv", FWDescript.ProcOrServ.PROCESS);
            fw14.addCheck("nscsrvce", FWDescript.ProcOrServ.PROCESS);
            fw14.addCheck("SYMTDI", FWDescript.ProcOrServ.SERVICE);
            fw14.setFlag();
            fwList.Add(fw14);

            //NVidia Firewall
            FWDescript fw15 = new FWDescript("NVidia", ProgramType.FW);
            fw15.addCheck("nSvcIp", FWDescript.ProcOrServ.PROCESS);
            fw15.addCheck("nSvcAppFlt", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw15);

            //Online Armor
            FWDescript fw17 = new FWDescript("Online Armor", ProgramType.AV_FW);
            fw17.addCheck("oasrv", FWDescript.ProcOrServ.PROCESS);
            fw17.setFlag();
            fwList.Add(fw17);

            //Outpost
            FWDescript fw16 = new FWDescript("Outpost", ProgramType.FW);
            fw16.addCheck("outpost", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw16);

            //Panda Anti-Virus Firewall
            FWDescript fw21 = new FWDescript("Panda Anti-Virus Firewall", ProgramType.AV_FW);
            fw21.addCheck("pavfires", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw21);

            //PC Tools
            FWDescript fw18 = new FWDescript("PC Tools", ProgramType.FW);
            fw18.addCheck("fwservice", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw18);

            //PCSecurityShield/BitGuard Personal Firewall
            FWDescript fw20 = new FWDescript("PCSecurityShield/BitGuard Personal Firewall", ProgramType.AV_FW);
            fw20.addCheck("firewall", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw20);

            //Sophos
            FWDescript fw7 = new FWDescript("Sophos", ProgramType.AV);
            fw7.addCheck("scfservice", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw7);

            //Sygate / Symantec
            FWDescript fw13 = new FWDescript("Sygate/Symantec", ProgramType.AV);
            fw13.addCheck("smc", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw13);

            //Trend Micro
            FWDescript fw19 = new FWDescript("Trend Micro", ProgramType.AV_FW);
            fw19.addCheck("tmpfw", FWDescript.ProcOrServ.PROCESS);
            fw19.addCheck("ofcpfwsvc", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw19);

            //ZoneAlarm
            FWDescript fw22 = new FWDescript("ZoneAlarm", ProgramType.FW);
            fw22.addCheck("vsmon", FWDescript.ProcOrServ.PROCESS);
            fwList.Add(fw22);
        }

        /// <summary>
        /// Returns the detected entries in fwList order. An empty list gives the green line in
        /// SoftwareConflicts.
        /// </summary>
        private List<FWDescript> checkLoadedFW()
        {
            List<FWDescript> detectedFW = new List<FWDescript>();

            foreach (FWDescript desc in fwList)
            {
                if (desc.isLoaded())
                {
                    // Detections are logged at error level and misses at debug level, so a log
                    // filtered to errors still lists every conflict found.
                    Troubleshooter.log.Error("Checking " + desc.getDescName() + "...DETECTED");
                    detectedFW.Add(desc);
                }
                else
                {
                    Troubleshooter.log.Debug("Checking " + desc.getDescName() + "...");
                }
            }

            return detectedFW;
        }
    }
}
