/*
 * Runs SoftwareChecks against a fresh conflict list, since the constructor deletes
 * conflict_progs.xml from the data folder before every test. It covers the single finding when
 * nothing conflicts, the heading and link shown for a running listed process, and how the list
 * file is written, edited and read back.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Troubleshooter.Tests
{
    public class SoftwareChecksTests
    {
        private static readonly string xmlFile = Path.Combine(Setup.DataFolder, "conflict_progs.xml");

        private static SoftwareChecks Run()
        {
            SoftwareChecks check = new SoftwareChecks();
            Assert.True(check.runTests());
            return check;
        }

        public SoftwareChecksTests()
        {
            Directory.CreateDirectory(Setup.DataFolder);
            File.Delete(xmlFile);
        }

        [Fact]
        public void NoConflictOnThisMachine()
        {
            Assert.Equal(new[] { "No conflicting programs detected." }, Setup.Texts(Run()));
        }

        [Fact]
        public void RunningConflictingProgramIsReportedWithALink()
        {
            string vsmon = Path.Combine(Setup.TempDir(), "vsmon");
            // A copy of sleep under a process name from the built-in list makes GetProcessesByName
            // find it.
            File.Copy("/bin/sleep", vsmon);
            using (Process process = Process.Start(vsmon, "30"))
            {
                try
                {
                    // Waits up to 5 seconds, in 50 steps of 100 ms, for the process to show up.
                    for (int i = 0; i < 50 && Process.GetProcessesByName("vsmon").Length == 0; i++)
                        System.Threading.Thread.Sleep(100);
                    Control[] findings = Setup.Findings(Run().getReportPage());
                    Assert.Equal("The following potentially conflicting programs were detected:", findings[0].Text);
                    // Exactly one link is expected, named by getDescName, so no other listed
                    // program may be loaded on the test machine.
                    Assert.Equal("ZoneAlarm (Firewall)", Assert.IsType<IntLinkLabel>(findings.Single(f => f is LinkLabel)).Text);
                }
                finally
                {
                    // Killed in finally, so a failed assertion does not leave it running for its
                    // 30 seconds.
                    process.Kill();
                }
            }
        }

        [Fact]
        public void ConflictListIsWrittenThenReadBackAndAnUnreadableOneFallsBack()
        {
            // The first run, with no file, writes the built-in list, and its count is the
            // reference for the fallback below.
            int builtIn = Run().fwList.Count;
            Assert.True(File.Exists(xmlFile));

            File.WriteAllText(xmlFile, File.ReadAllText(xmlFile).Replace("<name>ZoneAlarm</name>", "<name>Edited</name>"));
            // An edited name shows up in the next run, so a readable file takes the place of the
            // built-in list.
            Assert.Contains("Edited (Firewall)", Run().fwList.Select(fw => fw.getDescName()));

            File.WriteAllText(xmlFile, "not xml");
            // Unreadable content gives back the built-in count, and the file is left as it was
            // rather than rewritten.
            Assert.Equal(builtIn, Run().fwList.Count);
            Assert.Equal("not xml", File.ReadAllText(xmlFile));
        }
    }
}
