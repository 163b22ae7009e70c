/*
 * Shows sales data for a one-week window chosen through a date picker. The constructor and each
 * picked date derive the window the same way and write formatted from and to dates into the view
 * model, which GetSalesDetailData then loads. OnAppearing reloads each time the page shows, unless
 * App.IsConnected is false, in which case a notice popup appears instead. The back button lets
 * navigation through only once.
 */
using System;
using System.Threading.Tasks;
using BralaNix.ViewModels.Sales;
using BralaNix.Views.PopUp;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.Sales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPage : ContentPage
    {
        SalesPageViewModel vm;
        /// <summary>
        /// Set by the first back press; nothing shown here clears it.
        /// </summary>
        bool IsTap;
        public SalesPage(double model)
        {
            vm = new SalesPageViewModel();
            InitializeComponent();
            this.BindingContext = vm = new SalesPageViewModel();
            // Capping the picker at today keeps the window from reaching future days.
            datepicker.MaximumDate = DateTime.Now;
            // The window ends on the picked day and starts seven days earlier, so picking the 15th
            // gives a label ending "08 To" and then the month and 15.
            var date = datepicker.Date.AddDays(-7);
            var date1 = datepicker.Date;
            lbldatepicker.Text = "Week " + date.ToString("MMM dd") + " To " + date1.ToString("MMM dd");
            // The view model receives month-day-year strings, not DateTime values.
            vm.fromDate = date.ToString("MM-dd-yyyy");
            vm.toDate = date1.ToString("MM-dd-yyyy");

        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (vm != null)
                {
                    if (!App.IsConnected)
                    {
                        var page = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                        await PopupNavigation.Instance.PushAsync(page);

                        return;
                    }
                    // Awaiting Task.Run only waits until the load is queued on the main thread, so
                    // the location label below is set without waiting for the sales data.
                    await Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await vm.GetSalesDetailData();
                        });
                    });
                    if (!string.IsNullOrEmpty(App.LocationName))
                    {
                        LocationTxt.Text = App.LocationName;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void Dropdown_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Focusing the picker opens its selection dialog from the tapped dropdown.
                datepicker.Focus();
            }
            catch (Exception ex)
            {
            }
        }

        private async void datepicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                var date = datepicker.Date.AddDays(-7);
                var date1 = datepicker.Date;
                lbldatepicker.Text = "Week " + date.ToString("MMM dd") + " To " + date1.ToString("MMM dd");
                vm.fromDate = date.ToString("MM-dd-yyyy");
                vm.toDate = date1.ToString("MM-dd-yyyy");
                // The picker is unfocused and hidden before the reload, so only the label shows
                // the new week.
                datepicker.Unfocus();
                datepicker.IsVisible = false;
                await vm.GetSalesDetailData();
            }
            catch (Exception ex)
            {
                // Any failure while updating or loading is shown as a generic notice.
                var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(popupPage);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // After the first press, each later press returns true, which consumes it so no back
            // navigation happens.
            if (IsTap)
                return true;
            else
            {
                // The first press returns false, letting normal back navigation go ahead.
                IsTap = true;
                return false;
            }

        }

    }
}
