using System;
using Microcharts;
using SkiaSharp;
using BralaNix.ViewModels.Sales;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.Sales
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesPage : ContentPage
    {
        SalesPageViewModel salesPageViewModel;
        public SalesPage()
        {
            InitializeComponent();
            // The To date cannot go past now and starts at today.
            ToDatepicker.MaximumDate = DateTime.Now;
            ToDatepicker.Date = DateTime.Now;

            // The From picker is held to the window from seven days before the To date up to
            // yesterday, and starts seven days back.
            FromDatepicker.MinimumDate = ToDatepicker.Date.AddDays(-7);
            FromDatepicker.MaximumDate = DateTime.Today.AddDays(-1);
            FromDatepicker.Date = ToDatepicker.Date.AddDays(-7);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            #region bind viewdata with contentpage
            if (BindingContext != null)
            {
                // A binding context of another type leaves the field null, and the fetch below is
                // then skipped.
                salesPageViewModel = (BindingContext as SalesPageViewModel);
            }
            #endregion

            if (salesPageViewModel != null)
            {
                await salesPageViewModel.GetSalesDetailData();
            }
        }

        void FromDatepicker_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            // The limits are set again on each pick because they depend on the current To date and
            // on today.
            FromDatepicker.MinimumDate = ToDatepicker.Date.AddDays(-7);
            FromDatepicker.MaximumDate = DateTime.Today.AddDays(-1);
            var selectedDate = FromDatepicker.Date;

            if (salesPageViewModel != null)
            {
                // Only the view model's text is updated, as MM-dd-yyyy; the chart is not reloaded
                // until the page appears again or reset is used.
                salesPageViewModel.fromDate = selectedDate.ToString("MM-dd-yyyy");
            }
        }
        void ToDatepicker_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            // The To date must be at least seven days after From, and no later than today; a From
            // date within the last week allows today only.
            ToDatepicker.MinimumDate = FromDatepicker.Date.AddDays(7) < DateTime.Today ? FromDatepicker.Date.AddDays(7) : DateTime.Today;
            ToDatepicker.MaximumDate = DateTime.Today;
            var selectedDate = ToDatepicker.Date;
            if (salesPageViewModel != null)
            {
                salesPageViewModel.toDate = selectedDate.ToString("MM-dd-yyyy");
            }
        }
    }
}
