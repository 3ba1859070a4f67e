/*
 * Declares one method that shows a short text message to the user.
 */
namespace SyveNo.ClientApp
{
    public interface IToastHelper
    {
        void ShowToast(string text);
    }
}
