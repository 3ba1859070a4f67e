/*
 * Lets the user pick one image from items supplied as the binding context, and reports through
 * PageClosedTask whether the choice was confirmed. Selecting a row clears IsSelected on every item
 * and sets it on the chosen one. OK or Cancel records the outcome and pops the modal page, and
 * OnDisappearing completes the task with that outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyveNo.ClientApp.Controls;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Views
{
    public partial class ImageSelectionPage : ContentPage
    {
        public ImageSelectionPage()
        {
            InitializeComponent();
            // Created here so callers can await PageClosedTask before the page is shown.
            tcs = new TaskCompletionSource<bool>();
        }

        public Task<bool> PageClosedTask { get { return tcs.Task; } }
        private TaskCompletionSource<bool> tcs { get; set; }

        private bool hasResult = false;


        protected override void OnAppearing()
        {
            base.OnAppearing();
            IEnumerable<ImageSelectionItem> imgSelItems = this.BindingContext as IEnumerable<ImageSelectionItem>;
            if (imgSelItems != null)
            {
                this.lvImages.ItemsSource = imgSelItems;
                // Preselects the first item already marked IsSelected, or no item if none is
                // marked.
                this.lvImages.SelectedItem = imgSelItems.FirstOrDefault(i => { return i.IsSelected; });
            }
        }

        private void OnImageSelected(object sender, SelectedItemChangedEventArgs e)
        {
            IEnumerable<ImageSelectionItem> imgSelItems = this.BindingContext as IEnumerable<ImageSelectionItem>;
            if (imgSelItems != null)
            {
                //reset all to false
                foreach (var itm in imgSelItems)
                {
                    itm.IsSelected = false;
                }
            }

            var args = e.SelectedItem as ImageSelectionItem;
            if (args != null)
            {
                args.IsSelected = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            tcs.SetResult(hasResult);
        }

        private void OnOkClicked(object sender, EventArgs args)
        {
            // Set before popping because OnDisappearing reads it; leaving the page any other way
            // keeps it false.
            hasResult = true;
            this.Navigation.PopModalAsync();
        }

        private void OnCancelClicked(object sender, EventArgs args)
        {
            hasResult = false;
            this.Navigation.PopModalAsync();
        }
    }
}
