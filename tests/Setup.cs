using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixledor.ServiceComms.IxledorNOWServiceClient;
using Xunit;

// The tests share the settings and the data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Troubleshooter.Tests
{
    /// <summary>
    /// Points the stand-in service and the settings at temporary files, and reads the findings.
    /// </summary>
    static class Setup
    {
        public static string DataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixledor");

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes the sample service state, changed by change, to a new file and points the
        /// service at it.
        /// </summary>
        public static void ServiceState(Action<IxledorServiceState> change)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(IxledorServiceState));
            IxledorServiceState state;
            using (TextReader reader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-state.xml")))
                state = (IxledorServiceState)serializer.Deserialize(reader);
            change(state);
            string file = Path.Combine(TempDir(), "state.xml");
            using (TextWriter writer = new StreamWriter(file))
                serializer.Serialize(writer, state);
            Environment.SetEnvironmentVariable("IXLEDOR_SERVICE_STATE", file);
        }

        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        /// <summary>
        /// Starts the thread that shows windows before any test makes a control: Mono's Windows
        /// Forms hands the background worker's completion to the first thread that made one.
        /// </summary>
        static Setup()
        {
            BlockingCollection<Action> work = uiWork;
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            OnUiThread(() => new Control().CreateControl());
        }

        /// <summary>
        /// Runs action on the thread that shows windows, as the program's main thread does.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            ExceptionDispatchInfo error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            uiWork.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                done.Set();
            });
            Assert.True(done.WaitOne(60000), "the windows did not close");
            if (error != null)
                error.Throw();
        }

        public static Control[] Findings(TabPage page) => page.Controls[0].Controls.Cast<Control>().ToArray();

        public static string[] Texts(TShootCheck check) => Findings(check.getReportPage()).Select(c => c.Text).ToArray();

        public static void Click(Form form, string button) =>
            form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
    }
}
