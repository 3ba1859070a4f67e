/*
 * A modal page that lists the devices passed in as its BindingContext. It reports through
 * PageClosedTask whether the user left with OK or Cancel. OnAppearing copies the sequence into a
 * list for the ListView. The buttons record the result flag, and it is handed to the task when the
 * page disappears.
 */
using SyveNo.ClientApp.Models;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DeviceList : ContentPage
    {
        #region Data Members

        private bool hasResult;
    
        #endregion

        public DeviceList()
        {
            InitializeComponent();
            tcs = new TaskCompletionSource<bool>();
        }

        #region Properties

        public Task<bool> PageClosedTask => tcs.Task;

        private TaskCompletionSource<bool> tcs { get; set; }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The binding context must be a sequence of DeviceModel; otherwise devices is null and
            // ToList throws.
            System.Collections.Generic.IEnumerable<DeviceModel> devices = this.BindingContext as System.Collections.Generic.IEnumerable<DeviceModel>;

            this.LvDevices.ItemsSource = devices.ToList();
        }
        
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Completes the task the caller awaits. A second completion would throw, so one close
            // per page instance.
            tcs.SetResult(this.hasResult);
        }

        private void OnOkClicked(object sender, System.EventArgs args)
        {
            this.hasResult = true;
            Navigation.PopModalAsync();
        }

        private void OnCancelClicked(object sender, System.EventArgs args)
        {
            this.hasResult = false;
            Navigation.PopModalAsync();
        }
    }
}
