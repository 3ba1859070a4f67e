/*
 * Opens ChangePinPage modally when tapped and waits for its PageClosedTask; the result of that
 * task is not used.
 */
using DradeRix.ClientApp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    public partial class ChangePinTabPage : ContentPage
    {
        public ChangePinTabPage()
        {
            InitializeComponent();
        }

        private async void OnChangePin(object sender, System.EventArgs e)
        {
            var pinPage = new ChangePinPage();
            await Navigation.PushModalAsync(pinPage);
            await pinPage.PageClosedTask;
        }
    }
}
