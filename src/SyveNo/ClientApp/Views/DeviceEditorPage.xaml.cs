/*
 * A modal editor for one device model, taken from the BindingContext. It reports through
 * PageClosedTask whether the user confirmed with OK. On each appearance it builds one view per
 * device point from the deviePointDataTemplate resource and adds it to the point container. Either
 * button pops the modal, and OnDisappearing then completes the task with the recorded choice.
 */
using SyveNo.ClientApp.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DeviceEditorPage : ContentPage
    {
        #region Data Members

        /// <summary>
        /// Stays false unless OK is pressed, so leaving the page any other way reports cancel.
        /// </summary>
        private bool hasResult;

        #endregion

        public DeviceEditorPage()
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
            DeviceModel device = this.BindingContext as DeviceModel;
            if (device == null || device.Points == null)
            {
                return;
            }
            foreach (DevicePointModel point in device.Points)
            {
                // Each point gets its own view created from the template, with the point as its
                // binding context; content that is not a ViewCell with a view is skipped.
                ViewCell viewCell = (this.Resources["deviePointDataTemplate"] as DataTemplate).CreateContent() as ViewCell;
                if (viewCell != null && viewCell.View != null)
                {
                    viewCell.View.BindingContext = point;
                    this.devicePointContainer.Children.Add(viewCell.View);
                }
            }
        }


        /// <summary>
        /// Clears the selection at once, so rows act as taps rather than staying highlighted.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // SetResult throws if the task is already completed, so each instance must disappear
            // only once.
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
