// Stand-in for the Ixledor daemon's route lookup, done here with System.Net.NetworkInformation.
using System.Net.NetworkInformation;

namespace IxledorNOWd
{
    public static class IpServices
    {
        /// <summary>
        /// Only the default route ("0.0.0.0") is looked up: the Id of the first interface that is
        /// Up and has a gateway, or null when there is none.
        /// </summary>
        public static string GetBestIntefaceGuidForRoute(string destination)
        {
            foreach (NetworkInterface adap in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adap.OperationalStatus == OperationalStatus.Up &&
                    adap.GetIPProperties().GatewayAddresses.Count > 0)
                    return adap.Id;
            }
            return null;
        }
    }
}
