/*
 * Lets the user start or stop the background alert service from one toggle button, whose label and
 * colour follow App.IsAlertServiceRunning. The page listens to the static
 * App.AlertServiceStatusChanged event, so the button also refreshes when the status changes
 * elsewhere. It subscribes in the constructor and again on each appearance, each time removing the
 * handler first so that only one is attached. It unsubscribes on disappearing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class AlertServicePage : ContentPage
    {
        public AlertServicePage()
        {
            InitializeComponent();

            // Removing before adding keeps a single subscription even if the handler is already
            // attached.
            App.AlertServiceStatusChanged -= App_AlertServiceStatusChanged;
            App.AlertServiceStatusChanged += App_AlertServiceStatusChanged;
        }

        private void App_AlertServiceStatusChanged(object sender, System.EventArgs e)
        {
            SetButton(App.IsAlertServiceRunning);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Hooked only while shown, so a page that is gone is not kept alive by the static event.
            App.AlertServiceStatusChanged -= App_AlertServiceStatusChanged;
            App.AlertServiceStatusChanged += App_AlertServiceStatusChanged;
            SetButton(App.IsAlertServiceRunning);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.AlertServiceStatusChanged -= App_AlertServiceStatusChanged;
        }

        /// <summary>
        /// Running shows a crimson Stop label; stopped shows a green Start label.
        /// </summary>
        private void SetButton(bool isRunning)
        {
            if (isRunning)
            {
                btnToggleService.Text = "Stop Alert Service";
                btnToggleService.BackgroundColor = Color.Crimson;
            }
            else
            {
                btnToggleService.Text = "Start Alert Service";
                btnToggleService.BackgroundColor = Color.Green;
            }
        }

        /// <summary>
        /// Does nothing when no alert service manager is registered for the platform. Otherwise the
        /// button is updated at once from the intended state rather than waiting for the status
        /// event.
        /// </summary>
        private void StartStopService(object sender, System.EventArgs e)
        {
            var service = DependencyService.Get<IAlertServiceManager>();
            if (service != null)
            {
                if (App.IsAlertServiceRunning)
                {
                    service.StopAlertService();
                    SetButton(false);
                }
                else
                {
                    service.StartAlertService();
                    SetButton(true);
                }
            }
        }
    }
}
