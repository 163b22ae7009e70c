/*
 * Code-behind for a contact page that shows the app version, goes back through the shared
 * navigation service, opens a website in the browser, and lets the hardware back button work only
 * once.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BralaNix.Services;

namespace BralaNix.Views.MenuDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        private readonly INavigationService _navigationService;
        private bool IsTap;

        public ContactUsPage()
        {
            InitializeComponent();
            _navigationService = App.NavigationService;
            // Version and build are joined by a dot, so 1.2 and 45 show "App Version: 1.2.45".
            lblVersion.Text = "App Version: " + AppInfo.VersionString + "." + AppInfo.BuildString;

        }

        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await _navigationService.GoBack();
        }

        [Obsolete]
        void ButtonWebsite_Clicked(System.Object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri("http://www.brightline.example/"));
        }

        protected override bool OnBackButtonPressed()
        {
            // IsTap is never reset, so every press after the first returns true and is swallowed.
            if (IsTap)
            {
                return true;
            }
            IsTap = true;
            return false;
        }
    }
}
