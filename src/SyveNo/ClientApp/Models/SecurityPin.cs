/*
 * Plain data holder for a single PIN string, with no checks.
 */
namespace SyveNo.ClientApp.Models
{
    public class SecurityPin : ModelBase
    {
        public string PIN { get; set; }
    }
}
