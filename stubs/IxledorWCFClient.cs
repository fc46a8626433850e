// Stand-in for the Ixledor service and its client. The real service drives the hotspot device and
// is not rebuilt: this one keeps the service's state (settings, adapters, hotspot status, last
// result) in the XML file named by the setting IXLEDOR_SERVICE_STATE. An unset setting or a
// missing or unreadable file makes every call throw, as an unreachable service does.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Ixledor.ServiceComms.IxledorNOWServiceClient
{
    public enum IxledorNOWStatus
    {
        IxledorStatus_Stopped,
        IxledorStatus_Running,
        IxledorStatus_Device_Lost,
    }

    public class IxledorMode
    {
        public int mode;
        public int enc;
    }

    public class IxledorNOWInterfaceData
    {
        public string Guid;
        public string Name;
        public IxledorMode[] SupportedModes;
    }

    public class IxledorStateData
    {
        public string internetGuid;
        public string currentAPGuid;
        public IxledorMode currentAPMode;
    }

    public class IxledorState
    {
        public IxledorStateData data;
        public IxledorNOWInterfaceData[] adaptList;
        public IxledorNOWInterfaceData[] apList;
    }

    public class IxledorNOWResult
    {
        public Errors err;
    }

    /// <summary>
    /// The root of the state file.
    /// </summary>
    public class IxledorServiceState
    {
        public IxledorState state;
        public IxledorNOWStatus status;
        public IxledorNOWResult lastResult;
    }

    public class IxledorWCFClient
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(IxledorServiceState));

        public IxledorState GetState()
        {
            return Load().state;
        }

        public IxledorNOWStatus GetStatus()
        {
            return Load().status;
        }

        public IxledorNOWResult GetLastResult()
        {
            return Load().lastResult;
        }

        /// <summary>
        /// Starts a stopped or lost hotspot, unless the last result holds an error code: then the
        /// start fails and the hotspot stays stopped.
        /// </summary>
        public void Start()
        {
            IxledorServiceState service = Load();
            if (service.status == IxledorNOWStatus.IxledorStatus_Running)
                return;
            if (service.lastResult != null && service.lastResult.err != null && service.lastResult.err.errorCode != 0)
            {
                service.status = IxledorNOWStatus.IxledorStatus_Stopped;
            }
            else
            {
                service.status = IxledorNOWStatus.IxledorStatus_Running;
            }
            using (TextWriter writer = new StreamWriter(StateFile()))
            {
                serializer.Serialize(writer, service);
            }
        }

        private static IxledorServiceState Load()
        {
            using (TextReader reader = new StreamReader(StateFile()))
            {
                return (IxledorServiceState)serializer.Deserialize(reader);
            }
        }

        private static string StateFile()
        {
            string file = Environment.GetEnvironmentVariable("IXLEDOR_SERVICE_STATE");
            if (file == null)
                throw new InvalidOperationException("The Ixledor service cannot be reached: IXLEDOR_SERVICE_STATE is not set.");
            return file;
        }
    }
}
