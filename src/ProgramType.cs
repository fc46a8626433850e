/*
 * Enumerates the program kinds AV, FW and AV_FW.
 */
namespace Troubleshooter
{
    public enum ProgramType
    {
        AV,
        FW,
        AV_FW,
    }
}
