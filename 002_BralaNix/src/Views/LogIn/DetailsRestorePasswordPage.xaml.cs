/*
 * A page whose button pops the navigation stack back to its root page, ignoring further clicks
 * while that navigation is still running.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsRestorePasswordPage : ContentPage
    {
        private bool IsTap;

        public DetailsRestorePasswordPage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (IsTap)
                return;

            // Set before the await so a second click during navigation returns early.
            IsTap = true;

            await Navigation.PopToRootAsync();

            IsTap = false;
        }
    }
}
