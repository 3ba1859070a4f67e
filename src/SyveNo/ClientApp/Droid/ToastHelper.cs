/*
 * Shows text as a long Android toast through the application context and is registered as the
 * IToastHelper dependency.
 */
using Android.App;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(SyveNo.ClientApp.Droid.ToastHelper))]
namespace SyveNo.ClientApp.Droid
{
    public class ToastHelper : IToastHelper
    {
        public void ShowToast(string text)
        {
            Toast.MakeText(Application.Context, text, ToastLength.Long).Show();
        }
    }
}
