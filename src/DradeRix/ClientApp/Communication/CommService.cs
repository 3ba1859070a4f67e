/*
 * Declares an empty class with a parameterless constructor that does nothing and holds no state.
 */
using DradeRix.ClientApp.Communication;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using Newtonsoft.Json;

namespace DradeRix.ClientApp.Communication
{
    public class CommService
    {
        public CommService()
        {
        }
    }


}
