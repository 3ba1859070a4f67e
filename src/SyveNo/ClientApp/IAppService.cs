/*
 * Declares one operation that closes the running application.
 */
namespace SyveNo.ClientApp
{
    public interface IAppService
    {
        void CloseApp();
    }
}
