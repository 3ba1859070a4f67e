/*
 * Plain data holder for an IR profile's type, protocol and bit count, with no logic.
 */
using Torbelix.Automation.Pcl.Common.IR.STB;

namespace SyveNo.ClientApp.Models
{
    public class IrDeviceProfile : ModelBase
    {
        public IRProfileType ProfileType { get; set; }
        public StbIRProtocolType Protocol { get; set; }
        public int Bits { get; set; }
    }
}
