/*
 * Holds the app-wide static state the pages share, and shows StartupPage as the first page. The
 * database manager and the network info service are created on first read and then reused.
 * IsAlertServiceRunning raises AlertServiceStatusChanged only when its value actually changes.
 * UseCloudComm and ConnectionStatus are plain flags that pages read and reset.
 */
using System;
using Torbelix.Automation.Pcl.Common.Communication.Messages;
using Torbelix.Automation.Pcl.Common.Models;
using DradeRix.ClientApp;
using DradeRix.ClientApp.Views;
using SyveNo.ClientApp.Communication.Mqtt;
using SyveNo.ClientApp.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyveNo.ClientApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Backing field for Database. It is created on the first read of that property and
        /// returned on every later read.
        /// </summary>
        private static TorbelixSqliteManager database;
        private static bool isAlertServiceRunning;
        private static INetworkInfoService _networkInfoService;
        
        public App ()
        {
            // Loads the XAML-defined resources before MainPage is assigned.
            InitializeComponent();
            MainPage = new StartupPage();
        }

        protected override void OnStart ()
        {
            // Handle when your app starts
        }

        protected override void OnSleep ()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume ()
        {
            // Handle when your app resumes
        }

        public static TorbelixSqliteManager Database
        {
            get
            {
                if (database == null)
                {
                    database = new TorbelixSqliteManager();
                }
                return database;
            }
        }

        public static bool UseCloudComm { get; internal set; }


        public static ConnectionStatus ConnectionStatus { get; set; }
        
        /// <summary>
        /// Assigning the value it already holds does nothing, so listeners see only real start and
        /// stop transitions.
        /// </summary>
        public static bool IsAlertServiceRunning
        {
            get { return isAlertServiceRunning; }
            set
            {
                if (isAlertServiceRunning != value)
                {
                    isAlertServiceRunning = value;
                    RaiseAlertServiceStatusChanged();
                }
            }
        }
        public static event EventHandler AlertServiceStatusChanged;

        private static void RaiseAlertServiceStatusChanged()
        {
            // The event is static, so the sender is null and the args are empty; handlers must
            // read IsAlertServiceRunning to learn the new state.
            AlertServiceStatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler<CommModeChangedArgs> CommModeChanged;

        private static void RaiseCommModeChanged(bool isCloudMode)
        {
            // Handlers get the new mode in CommModeChangedArgs; the sender is null because the
            // event is static.
            CommModeChanged?.Invoke(null, new CommModeChangedArgs(isCloudMode));
        }

        public static INetworkInfoService NetworkInfoService
        {
            get
            {
                if (_networkInfoService == null)
                {
                    // Looked up once as the global instance. If the lookup yields null, the field
                    // stays null and the next read tries again.
                    _networkInfoService = DependencyService.Get<INetworkInfoService>(DependencyFetchTarget.GlobalInstance);
                }

                return _networkInfoService;
            }
        }
    }
}
