/*
 * Builds the app's side menu and shows how the app is connected. The constructor fills the list
 * with five fixed entries, each with a title, an icon file and the page type to open, and exposes
 * the list through MenuListView. Each appearance rewrites the connection label from
 * App.UseCloudComm.
 */
using Torbelix.Automation.Pcl.Common.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Views
{
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Gives code outside the page access to the menu list, for example to handle its
        /// selection.
        /// </summary>
        public ListView MenuListView { get { return Lvmenu; } }

        public MasterPage()
        {
            InitializeComponent();

            List<TorbelixMenuItem> menuItemList = new List<TorbelixMenuItem>();
            // Entries appear in the order added: Dashboard, Alerts, Settings, About, Exit.
            menuItemList.Add(new TorbelixMenuItem() { Title = "Dashboard", ImageName = "Home_52px.png", TargetPageType = typeof(RoomDevicesPage) });
            menuItemList.Add(new TorbelixMenuItem() { Title = "Alerts", ImageName = "alert_50.png", TargetPageType = typeof(AlertListPage) });
            menuItemList.Add(new TorbelixMenuItem() { Title = "Settings", ImageName = "Settings_48px.png", TargetPageType = typeof(SettingsTabPage) });
            menuItemList.Add(new TorbelixMenuItem() { Title = "About", ImageName = "Info_52px.png", TargetPageType = typeof(AboutPage) });
            menuItemList.Add(new TorbelixMenuItem() { Title = "Exit", ImageName = "stop_50.png", TargetPageType = typeof(ExitPage) });

            Lvmenu.ItemsSource = menuItemList;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Checked on every appearance, so the label follows a change of App.UseCloudComm made
            // while the page was hidden.
            if (App.UseCloudComm)
            {
                lblConnectionStatus.Text = "Connected over Cloud";
            }
            else
            {
                lblConnectionStatus.Text = "Connected over WiFi (Local)";
            }

        }

        private void OnExpenderClicked(object sender, EventArgs args)
        {
        }
    }

    public class TorbelixMenuItem
    {
        public string Title { get; set; }
        public string ImageName { get; set; }
        public Type TargetPageType { get; set; }
    }
}
