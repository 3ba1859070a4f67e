/*
 * Shows short toast messages through the platform's IToastHelper, resolved once when the class is
 * first used; without a registered helper, toasts are silently dropped.
 */
using Xamarin.Forms;

namespace SyveNo.ClientApp
{
    public static class UserMessageHelper
    {
        private static IToastHelper _helper;

        static UserMessageHelper()
        {
            _helper = DependencyService.Get<IToastHelper>();
        }

        public static void ShowToast(string text)
        {
            if (_helper != null)
            {
                _helper.ShowToast(text);
            }
        }
    }
}
