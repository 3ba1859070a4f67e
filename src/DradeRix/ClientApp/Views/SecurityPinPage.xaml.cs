/*
 * Modal page that checks an entered PIN against the stored one and reports the outcome through
 * PageClosedTask when it disappears. Blank input or Cancel closes with false. Otherwise both
 * values are trimmed and upper-cased before comparing, so " abc " matches "ABC". A mismatch shows
 * nothing to the user; the page just closes with false.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyveNo.ClientApp;
using SyveNo.ClientApp.Models;


 
namespace DradeRix.ClientApp.Views
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated code.")]
    public partial class SecurityPinPage : ContentPage
    {
		private bool hasResult;
		public Task<bool> PageClosedTask
		{
			get { return this.tcs.Task; }
		}

		private TaskCompletionSource<bool> tcs { get; set; }

        public SecurityPinPage()
        {
            InitializeComponent();
			tcs = new TaskCompletionSource<bool>();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.tcs.SetResult(this.hasResult);
		}

		private async void OnOkClicked(object sender, EventArgs args)
		{
			if (string.IsNullOrWhiteSpace(this.txtPin.Text))
			{
				this.hasResult = false;
				await this.Navigation.PopModalAsync();
			}
			else
			{
				// The stored PIN is read fresh on each OK tap.
				SecurityPin model = App.Database.GetSecurityPIN();

				// Validate the pin
				if (this.txtPin.Text.ToUpperInvariant().Trim() == model.PIN.ToUpperInvariant().Trim())
				{
					this.hasResult = true;
                    await this.Navigation.PopModalAsync();
                }
				else
				{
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
