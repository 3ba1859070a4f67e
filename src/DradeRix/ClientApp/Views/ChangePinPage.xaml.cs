/*
 * Modal page that sets a new PIN and reports through PageClosedTask whether it was saved. Blank
 * input or a refused update shows an alert and closes with false, an accepted update shows a
 * confirmation and closes with true, and Cancel closes with false. Each path records hasResult
 * before popping, and OnDisappearing completes the task with it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyveNo.ClientApp;
using SyveNo.ClientApp.Models;
 

namespace DradeRix.ClientApp.Views
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated code.")]
    public partial class ChangePinPage : ContentPage
    {
		private bool hasResult;

        public ChangePinPage()
        {
            InitializeComponent();
			tcs = new TaskCompletionSource<bool>();
		}

		public Task<bool> PageClosedTask
		{
			get { return tcs.Task; }
		}

		private TaskCompletionSource<bool> tcs { get; set; }

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// SetResult completes the task once, with whatever outcome a button last recorded;
			// closing without a button gives false.
			this.tcs.SetResult(this.hasResult);
		}

		private async void OnOkClicked(object sender, EventArgs args)
		{
			if (string.IsNullOrWhiteSpace(this.txtPin.Text))
			{
				await this.DisplayAlert("Change PIN", "Invalid Security PIN! Please enter a valid numeric PIN.", "Ok");
				this.hasResult = false;
                await this.Navigation.PopModalAsync();
			}
			else
			{
				// Validate the pin
				string pin = this.txtPin.Text.ToUpperInvariant().Trim();

				// The trimmed, upper-cased text is what gets stored, so " 1234 " is saved as
				// "1234", and the return value alone decides which alert follows.
				bool result = App.Database.UpdatePIN(pin);
				if (result)
				{
					await this.DisplayAlert("Change PIN", "New Security PIN has been set!", "Ok");
					this.hasResult = true;
                    await this.Navigation.PopModalAsync();
				}
				else
				{
                    await this.DisplayAlert("Change PIN", "Invalid Security PIN! Please enter a valid numeric PIN.", "Ok");
					this.hasResult = false;
                    await this.Navigation.PopModalAsync();
				}
			}
		}

		private async void OnCancelClicked(object sender, EventArgs args)
		{
			this.hasResult = false;
			await this.Navigation.PopModalAsync();
		}
    }
}
