/*
 * Modal page that checks a serial number with the device at its DeviceInfo's host name and reports
 * the answer through PageClosedTask. Unlike the PIN pages, it completes the task with TrySetResult
 * as soon as an outcome is known. Whichever of OK, Cancel or disappearing comes first therefore
 * decides the result, and later ones are ignored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Torbelix.Automation.Pcl.Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DradeRix.ClientApp.Communication;
using SyveNo.ClientApp.Models;

 


namespace DradeRix.ClientApp.Views
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated code.")]
    public partial class SerialNumPage : ContentPage
    {
		private bool hasResult;
		private readonly DeviceInfo _deviceInfo;

		public Task<bool> PageClosedTask
		{
			get { return this.tcs.Task; }
		}

		private TaskCompletionSource<bool> tcs { get; set; }

		public SerialNumPage(DeviceInfo deviceInfo)
        {
            InitializeComponent();
			this.tcs = new TaskCompletionSource<bool>();
			this._deviceInfo = deviceInfo;
        }

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Covers closing by Back, where no button has set a result and hasResult is still
			// false.
			this.tcs.TrySetResult(this.hasResult);
		}

		private async void OnOkClicked(object sender, EventArgs args)
		{
            if (string.IsNullOrWhiteSpace(this.txtSerialNum.Text) || this._deviceInfo == null)
			{
				// A false return means another path already finished the page, so this tap neither
				// records a result nor pops again.
				if (!this.tcs.TrySetResult(false)) { return; }
				this.hasResult = false;
                await this.Navigation.PopModalAsync();
			}
			else
			{
				String serialNum = this.txtSerialNum.Text.Trim();
				// HttpService gives false both for an unreachable device and for a refused number,
				// so both close the page with false.
				bool result = await HttpService.ValidateSerialNumber(this._deviceInfo.HostName, serialNum);
				// A second tap, Cancel or Back may have closed the page while the check ran.
				if (!this.tcs.TrySetResult(result)) { return; }
				this.hasResult = result;
                await this.Navigation.PopModalAsync();
			}
		}               

		private async void OnCancelClicked(object sender, EventArgs args)
		{
			this.tcs.TrySetResult(false);
			this.hasResult = false;
			await this.Navigation.PopModalAsync();
		}
    }
}
