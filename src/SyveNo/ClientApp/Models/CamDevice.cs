/*
 * Plain data holder for a camera's name, local and public IP addresses and port, with no logic or
 * change notification.
 */
namespace SyveNo.ClientApp.Models
{
    public class CamDevice : ModelBase
    {
        public string CamName
        {
            get;set;
        }
        public string LocalIp
        {
            get;
            set;
        }

        public string PublicIp
        {
            get;
            set;
        }
        public int Port
        {
            get;set;
        }
    }
}
