/*
 * Shows a local privacy-policy HTML file in a WebView, with a loading indicator that stays on from
 * the start of each navigation until it finishes. Back navigation comes either from an on-screen
 * image button through the app's navigation service or from the hardware back button.
 */
using System;
using BralaNix.Helper;
using BralaNix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.MenuDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        bool IsTap;
        private readonly INavigationService _navigationService;
        public PrivacyPolicyPage()
        {
            InitializeComponent();
            _navigationService = App.NavigationService;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The page loads privacy.html from the folder path returned by IWebViewService, and
            // reloads it each time the page appears.
            string filePath = System.IO.Path.Combine(DependencyService.Get<IWebViewService>().Get(), "privacy.html");
            browser.Source = new UrlWebViewSource { Url = filePath};
        }
        private void browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Stays on until browser_Navigated clears it.
            loadder.IsLoading = true;
        }

        private void browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            loadder.IsLoading = false;
        }
        private async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // This path leaves IsTap unset, so it does not affect the hardware back-button guard.
            await _navigationService.GoBack();
        }
        protected override bool OnBackButtonPressed()
        {
            // Only the first press falls through to default back handling; nothing in this page
            // clears IsTap, so later presses are swallowed.
            if (IsTap) return true;
            else
            {
                IsTap = true;
                return false;
            }
        }
    }
}
