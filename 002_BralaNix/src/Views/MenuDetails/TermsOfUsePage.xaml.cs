/*
 * Shows a bundled terms HTML file in a web view each time the page appears, using a folder path
 * from a platform service. A loading indicator runs from each navigation start to its end, and the
 * app's navigation service handles going back.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using BralaNix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BralaNix.Helper;

namespace BralaNix.Views.MenuDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsOfUsePage : ContentPage
    {
        public TermsOfUsePage()
        {
            InitializeComponent();
            _navigationService = App.NavigationService;
        }

        /// <summary>
        /// Set on the first hardware back press and never cleared, so only that first press gets
        /// default back handling.
        /// </summary>
        private bool IsTap;
        private readonly INavigationService _navigationService;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            string htmlFile = Path.Combine(DependencyService.Get<IWebViewService>().Get(), "terms.html");
            var webViewSource = new UrlWebViewSource { Url = htmlFile };
            browser.Source = webViewSource;
        }

        private void browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            loadder.IsLoading = true;
        }

        private void browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            loadder.IsLoading = false;
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            await _navigationService.GoBack();
        }

        protected override bool OnBackButtonPressed()
        {
            if (IsTap)
            {
                // Returning true marks the press handled, so the page stays put.
                return true;
            }
            IsTap = true;
            return false;
        }
    }
}
