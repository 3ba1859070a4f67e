/*
 * Two connection states: Unknown, the default value, and Connected.
 */
namespace SyveNo.ClientApp
{
    public enum ConnectionStatus
    {
        Unknown,

        Connected
    }
}
