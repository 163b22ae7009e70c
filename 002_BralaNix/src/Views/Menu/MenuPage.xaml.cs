/*
 * Shows the app menu, sets top padding per platform, binds a MenuPageViewModel and displays the
 * user id. Each time the page appears it closes open popups and drops the "Filter" and "Time"
 * message subscriptions. The back button alternates on the view model's IsBack flag.
 */
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using BralaNix.ViewModels.Menu;

namespace BralaNix.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        bool IsTap;
        private MenuPageViewModel viewModel;
       

        public MenuPage()
        {
           
            InitializeComponent();
            Thickness thickness = On<iOS>().SafeAreaInsets();
            // On iOS the safe-area insets are kept except the top, which is fixed at 24; Android
            // gets zero padding.
            thickness.Top = 24;
            switch (Device.RuntimePlatform)
            {
                case (Device.iOS):
                    this.Padding = thickness;
                    break;
                case (Device.Android):
                    this.Padding = (Thickness)0;
                    break;
            }
            this.BindingContext = viewModel = new MenuPageViewModel();
            // A null or empty user id shows a single space after the label.
            lblUserID.Text = "User Id: " + (!string.IsNullOrEmpty(App.UserID) ? App.UserID : " ");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAllAsync();
            }
            MessagingCenter.Unsubscribe<object, string>("Filter", "Filter");
            MessagingCenter.Unsubscribe<object, string>("Time", "Time");
        }

        //Overriding OnBackButtonPressed to Close popups
        protected override bool OnBackButtonPressed()
        {
            // The first press sets IsBack, and the second resets it and returns false, letting
            // default back navigation run.
            if (viewModel.IsBack)
            {
                IsTap = false;
                viewModel.IsBack = false;
                return false;
            }
            else
            {
                viewModel.IsBack = true;
            }

            if (PopupNavigation.Instance.PopupStack.Any())
            {
                // Started without awaiting because this override must return a bool synchronously;
                // returning true consumes the press.
                PopupNavigation.Instance.PopAllAsync();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
