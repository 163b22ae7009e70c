/*
 * Sets up a page that hands a car-wash total to its view model, shows today's date, and on each
 * appearance reruns the view model's reset command and shows the stored location name. Appearance
 * stops early with a popup when offline, and any exception there ends in a generic error popup. A
 * shared IsTap flag guards the back button and the image button.
 */
using System;
using BralaNix.Helper;
using BralaNix.ViewModels.CarsWashed;
using BralaNix.Views.PopUp;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.CarsWashed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarsWashedPage : ContentPage
    {
        bool IsTap = false;
        CarsWashedPageViewModel vm;

        int _totalCarwash;
        public CarsWashedPage(int totalCarwash)
        {
            InitializeComponent();
            // The view model is kept in vm as well, so OnAppearing can run its reset command.
            BindingContext = vm = new CarsWashedPageViewModel();
            vm._totalCarwash = totalCarwash;

            // Abbreviated month, two-digit day and four-digit year, in the current culture.
            lblDate.Text = DateTime.Now.ToString("MMM dd, yyyy");
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (vm != null)
                {
                    if (!App.IsConnected)
                    {
                        UserDialogsPopUpPage popup = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                        await PopupNavigation.Instance.PushAsync(popup);
                        return;
                    }
                    // On iOS the reset is queued on the main thread and not awaited; elsewhere it
                    // is awaited on a thread-pool task.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        Device.BeginInvokeOnMainThread(() => { vm.ResetCommand.Execute(null); });
                    }
                    else
                    {
                        await System.Threading.Tasks.Task.Run(() => { vm.ResetCommand.Execute(null); });
                    }
                    if (!string.IsNullOrEmpty(App.LocationName))
                    {
                        LocationTxt.Text = App.LocationName;
                    }
                }
            }
            catch (Exception)
            {
                var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(popupPage);
            }
        }

        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (IsTap)
                return;
            IsTap = true;

            Navigation.PopAsync();

            IsTap = false;
        }
        protected override bool OnBackButtonPressed()
        {
            if (IsTap)
                return true;
            // Returning false lets the default back navigation run; later presses return true and
            // are consumed while IsTap stays set.
            IsTap = true;
            return false;
        }
    }
}
