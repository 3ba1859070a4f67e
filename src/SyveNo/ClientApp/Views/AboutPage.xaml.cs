/*
 * Shows the XAML-defined About page; OnAppearing only calls the base behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
