/*
 * Code-behind that only loads its XAML layout and adds nothing on appearing beyond the base
 * ContentPage behaviour.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class Splash : ContentPage
    {

        public Splash()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

    }
}
