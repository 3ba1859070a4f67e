/*
 * Tabbed container that only loads its XAML; its async OnAppearing awaits nothing and just calls
 * the base.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class SettingsTabPage : TabbedPage
	{
		public SettingsTabPage ()
		{
			InitializeComponent ();
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
