/*
 * When shown, this page stops the alert service if it is flagged as running, resets the shared
 * connection status to Unknown and replaces the app's root page with a new WelcomePage.
 */
using System.Linq;
using DradeRix.ClientApp.Views;
using SyveNo.ClientApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class ExitPage : ContentPage
	{
		public ExitPage ()
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var controller = DependencyService.Get<IAlertServiceManager>();
            // If no IAlertServiceManager is registered, the stop is skipped, but the status reset
            // and the page swap still happen.
            if (controller != null)
            {
                if (App.IsAlertServiceRunning == true)
                    controller.StopAlertService();
            }
            App.ConnectionStatus = ConnectionStatus.Unknown;
            Application.Current.MainPage = new WelcomePage();
        }

    }
}
