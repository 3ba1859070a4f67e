using System.Linq;
using SyveNo.ClientApp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DradeRix.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartupPage : ContentPage
    {
        public StartupPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Check for a device and start the MainPage or the Setup Page!

            var devices = App.Database.GetAllDevices();

            // With no stored lock, null or empty, the user must register one first; otherwise go
            // straight to the connection choice.
            if (devices == null || !devices.Any())
            {
                // Go to Page with a button to configure!
                Application.Current.MainPage = new SetupPage();

            }
            else
            {
                // Go to welcome Page for connection type!
                Application.Current.MainPage = new WelcomePage();
            }
        }
    }
}
