/*
 * Three enums, each holding only the member None, which has value 0.
 */
namespace Torbelix.Automation.Pcl.Common.IR.STB
{
    public enum IRProfileType
    {
        None
    }

    public enum StbIRProtocolType
    {
        None
    }

    public enum STbIrButtonType
    {
        None
    }
}
