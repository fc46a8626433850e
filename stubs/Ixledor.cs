// Stand-in for the maker's shared Ixledor assembly: the error record and the install directory
// lookup. The install directory is taken from the setting IXLEDOR_INSTALL_DIR (null when unset).
using System;

namespace Ixledor
{
    public class Errors
    {
        public string errorText;
        public uint errorCode;
    }

    public static class Exceptions
    {
        public static string getInstallDirectory()
        {
            return Environment.GetEnvironmentVariable("IXLEDOR_INSTALL_DIR");
        }
    }
}
