/*
 * Shows labor figures for a one-week range that ends on the date chosen in a date picker. Both the
 * constructor and the date-selected handler compute the range the same way, show it in a label,
 * and store both ends on the view model as MM-dd-yyyy strings before data is loaded. On appearing,
 * the page checks connectivity first, showing a popup and stopping if offline, then loads the
 * data. Back presses are let through once and swallowed afterwards.
 */
using Microcharts;
using Rg.Plugins.Popup.Services;
using System;
using BralaNix.Views.PopUp;
using BralaNix.ViewModels.Sales;
using BralaNix.ViewModels.Labor;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.Labor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaborPage : ContentPage
    {
        /// <summary>
        /// Set by the first back press and never cleared in this page.
        /// </summary>
        bool IsTap;
        LaborPageViewModel vm;

        public LaborPage(double totalLab)
        {
            InitializeComponent();
            BindingContext = vm = new LaborPageViewModel();
            // Capping the picker at the current time keeps the range from ending in the future.
            datepicker.MaximumDate = DateTime.Now;
            // For example, a picked date of Mar 10 gives the label "Week Mar 03 To Mar 10", which
            // spans eight calendar days counting both ends.
            var Frmdate = datepicker.Date.AddDays(-7);
            var toDate = datepicker.Date;
            lbldatepicker.Text = "Week" + " " + Frmdate.ToString("MMM dd") + " " + "To" + " " + toDate.ToString("MMM dd");
            vm.fromDate = Frmdate.ToString("MM-dd-yyyy");
            vm.toDate = toDate.ToString("MM-dd-yyyy");
        }


        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (this.vm != null)
                {
                    if (!App.IsConnected)
                    {
                        UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                        await PopupNavigation.Instance.PushAsync(page, true);
                        return;
                    }

                    // The load is queued on the main thread and not awaited here, so the location
                    // label below is set before the data arrives.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.vm.GetLaborDetailData();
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

        /// <summary>
        /// This event handles opening the Week DatePicker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dropdown_Tapped(object sender, EventArgs e)
        {
            try
            {
                var picker = (datepicker as DatePicker);
                picker.Focus();
            }
            catch (Exception ex)
            {

            }
        }



        private async void datepicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                var Frmdate = datepicker.Date.AddDays(-7);
                var toDate = datepicker.Date;
                lbldatepicker.Text = "Week" + " " + Frmdate.ToString("MMM dd") + " " + "To" + " " + toDate.ToString("MMM dd");
                vm.fromDate = Frmdate.ToString("MM-dd-yyyy");
                vm.toDate = toDate.ToString("MM-dd-yyyy");
                datepicker.Unfocus();
                // Dropdown_Tapped gives the hidden picker focus so its dialog can open again.
                datepicker.IsVisible = false;
                await vm.GetLaborDetailData();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// The first press returns false so default back navigation runs, and every later press
        /// returns true and is consumed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsTap)
                return true;
            IsTap = true;
            return false;
        }
    }
}
