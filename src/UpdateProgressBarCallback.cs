/*
 * Declares a void callback that takes one integer value.
 */
namespace Troubleshooter
{
    public delegate void UpdateProgressBarCallback(int value);
}
