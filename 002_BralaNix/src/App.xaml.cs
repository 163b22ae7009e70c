/*
 * Starts the app by tracking whether the device has internet access, registering each page type
 * under a string key with the shared navigation service, and choosing the first page from saved
 * properties. When a stored access token key exists, the saved session values and widget settings
 * are loaded into static fields and the app opens on the home page; otherwise it opens on the
 * login page. These static fields act as shared session state for the rest of the app. IsConnected
 * is kept current by a connectivity handler that is attached at construction, start and resume.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System.Collections.Generic;
using BralaNix.Models;
using BralaNix.Models.DashBoard;
using BralaNix.Services;
using BralaNix.Views.CarsWashed;
using BralaNix.Views.ChangePassword;
using BralaNix.Views.DashBoard;
using BralaNix.Views.LogIn;
using BralaNix.Views.Labor;
using BralaNix.Views.Location;
using BralaNix.Views.Menu;
using BralaNix.Views.MenuDetails;
using BralaNix.Views.Pace;
using BralaNix.Views.ReplicationStatus;
using BralaNix.Views.Sales;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace BralaNix
{
    public partial class App : Application
    {
        public static string UserName = string.Empty;
        public static string LocationName { get; set; }
        public static string UserID = "";
        /// <summary>
        /// Created once when the class initialises, so every page shares the key-to-type
        /// registrations made in the constructor.
        /// </summary>
        public static INavigationService NavigationService { get; } = new ViewNavigationService();
        public static bool IsPopUpOpen = false;
        public static string AccessToken = "";
        /// <summary>
        /// Stays "all" unless a saved LocationId replaces it during startup.
        /// </summary>
        public static string LocationId = "all";
        public static string CustomerCode = "quavavex";
        public static bool IsConnected { get; set; }
        public static LocationResponseModel locationselected { get; set; }
        public static bool IsTestRunning = false;
        public static string selectedFilter { get; set; } = "Last Week";
        public static string selectedTime { get; set; } = "Today";
        /// <summary>
        /// Empty until it is replaced by the list deserialised from the saved "Widgets" JSON.
        /// </summary>
        public static List<DashboardWidget> listDashBordSetting = new List<DashboardWidget>();
        public static string BaseAddress = "https://mobileapi.carwash-dashboard.example/api/";
        public static INavigation AppNavigation
        {
            get;
            set;
        }
        public App()
        {
            InitializeComponent();
            // Only full internet access counts as connected; any other NetworkAccess value sets
            // this to false.
            App.IsConnected = (Connectivity.NetworkAccess == NetworkAccess.Internet);
            // Removing the handler before adding it keeps it attached at most once per App
            // instance, even though OnStart and OnResume repeat these steps.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // Keys must be registered here before SetRootPage, or any navigation by name, looks
            // them up.
            NavigationService.Configure("LogInPage", typeof(LogInPage));
            NavigationService.Configure("RestorePasswordPage", typeof(RestorePasswordPage));
            NavigationService.Configure("DetailsRestorePasswordPage", typeof(DetailsRestorePasswordPage));
            NavigationService.Configure("CarsWashedPage", typeof(CarsWashedPage));
            NavigationService.Configure("CarsWashedDetailsPage", typeof(CarsWashedDetailsPage));
            NavigationService.Configure("ChangePasswordPage", typeof(ChangePasswordPage));
            NavigationService.Configure("LaborPage", typeof(LaborPage));
            NavigationService.Configure("LocationPage", typeof(LocationPage));
            NavigationService.Configure("HomePage", typeof(HomePage));
            NavigationService.Configure("MenuPage", typeof(MenuPage));
            NavigationService.Configure("ContactUsPage", typeof(ContactUsPage));
            NavigationService.Configure("PrivacyPolicyPage", typeof(PrivacyPolicyPage));
            NavigationService.Configure("TermsOfUsePage", typeof(TermsOfUsePage));
            NavigationService.Configure("PacePage", typeof(PacePage));
            NavigationService.Configure("ReplicationStatusPage", typeof(ReplicationStatusPage));
            NavigationService.Configure("SalesPage", typeof(SalesPage));
            NavigationService.Configure("DashboardPage", typeof(DashboardPage));

            // Only the presence of the key is checked, not its value, so a stored empty or null
            // token still opens the home page.
            if (Current.Properties.ContainsKey("AccessToken"))
            {
                if (Current.Properties.ContainsKey("AccessToken"))
                {
                    // The as cast yields null rather than throwing when a stored value is not a
                    // string; the same holds for each value read below.
                    AccessToken = Current.Properties["AccessToken"] as string;
                }
                if (Current.Properties.ContainsKey("LocationId"))
                {
                    LocationId = Current.Properties["LocationId"] as string;
                }
                if (Current.Properties.ContainsKey("userName"))
                {
                    UserName = Current.Properties["userName"] as string;
                }
                if (Current.Properties.ContainsKey("LocationName"))
                {
                    LocationName = Current.Properties["LocationName"] as string;
                }
                if (Current.Properties.ContainsKey("LoginUID"))
                {
                    UserID = Current.Properties["LoginUID"] as string;
                }
                if (Current.Properties.ContainsKey("Widgets"))
                {
                    // Replaces the whole list with the saved JSON rather than merging it into the
                    // existing list.
                    listDashBordSetting = JsonConvert.DeserializeObject<List<DashboardWidget>>(Current.Properties["Widgets"] as string);
                }
                if (Current.Properties.ContainsKey("CustomerCode"))
                {
                    CustomerCode = Current.Properties["CustomerCode"] as string;
                }
                // If SetRootPage returns something other than a NavigationPage, the as cast gives
                // null and the next line throws.
                var rootpage = ((ViewNavigationService)NavigationService).SetRootPage("HomePage") as NavigationPage;
                rootpage.BackgroundColor = Color.FromHex("#2665BA");
                rootpage.BarTextColor = Color.White;
                MainPage = rootpage;
            }
            else
            {
                var rootpage = ((ViewNavigationService)NavigationService).SetRootPage("LogInPage") as NavigationPage;
                rootpage.BackgroundColor = Color.FromHex("#2665BA");
                rootpage.BarTextColor = Color.White;
                MainPage = rootpage;
            }
            // Must follow the MainPage assignment in both branches so that it captures the
            // navigation of the chosen root page.
            AppNavigation = MainPage.Navigation;
            // Analytics and crash reporting start only after the first page has been set.
            AppCenter.Start("ios={Your iOS App secret};android={Your Android App secret}",
                  typeof(Analytics), typeof(Crashes));
        }

        protected override void OnStart()
        {
            // Repeats the constructor's connectivity setup; the remove-then-add pair prevents a
            // second subscription.
            App.IsConnected = (Connectivity.NetworkAccess == NetworkAccess.Internet);
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Re-reads the current network state on resume instead of waiting for the next change
            // event.
            App.IsConnected = (Connectivity.NetworkAccess == NetworkAccess.Internet);
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Uses the state carried by the event, with the same rule as at startup: only Internet
            // counts as connected.
            App.IsConnected = (e.NetworkAccess == NetworkAccess.Internet);
        }
    }
}
