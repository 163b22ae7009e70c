/*
 * Shows car-wash details for a selectable date range in a Xamarin.Forms page, with a view model
 * created in the constructor that serves as the binding context. When the page appears it asks the
 * view model to load data. Each of the four tap handlers sets the view model's dateRange query
 * fragment, reloads, and then highlights its own tab: white frame, blue text, with the other three
 * reset to transparent frames and white text. The back-button override lets the first press
 * through and swallows every later one.
 */
using System;
using System.Threading.Tasks;
using BralaNix.ViewModels.CarsWashed;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.CarsWashed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarsWashedDetailsPage : ContentPage
    {
        /// <summary>
        /// Set by the first back-button press. Once it is true, OnBackButtonPressed reports each
        /// later press as handled.
        /// </summary>
        bool IsTap;
        CarsWashedDetailsPageViewModel vm;
        /// <summary>
        /// Opens with the Today tab styled as selected and its chart visible, using the same
        /// styling that TapGestureRecognizer_Tapped applies.
        /// </summary>
        public CarsWashedDetailsPage(int totalCarwash)
        {
            InitializeComponent();
            BindingContext = vm = new CarsWashedDetailsPageViewModel();
            TodayChartData.IsVisible = true;
            TodayFrameBg.BackgroundColor = Color.White;
            TodayTextColor.TextColor = Color.FromHex("#2665BA");
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                await Task.Run(() =>
                {
                    // The load is queued back onto the main thread, so GetCarWashedDetailsData
                    // runs on the UI thread. The awaited Task.Run completes once the work is
                    // queued, not when the load finishes.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm.GetCarWashedDetailsData();
                    });
                });
            }
            catch (Exception)
            {
            }
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Removes this page from the navigation stack without awaiting the pop.
            Navigation.PopAsync();
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The numbers follow the tab order, judged by which frame each handler highlights: 1
            // is Today, 2 This Week, 3 Last Week and 4 This Month.
            vm.dateRange = "dateRangeType=1";
            // The load is awaited before restyling, so the highlight moves only after the data
            // returns.
            await vm.GetCarWashedDetailsData();
            // This is the only handler that sets TodayChartData visible. The other three leave its
            // visibility as it was.
            TodayChartData.IsVisible = true;
            TodayFrameBg.BackgroundColor = Color.White;
            TodayTextColor.TextColor = Color.FromHex("#2665BA");
            ThisWeekFrameBg.BackgroundColor = Color.Transparent;
            ThisWeekTextColor.TextColor = Color.White;
            LastWeekFrameBg.BackgroundColor = Color.Transparent;
            LastWeekTextColor.TextColor = Color.White;
            ThisMonthFrameBg.BackgroundColor = Color.Transparent;
            ThisMonthTextColor.TextColor = Color.White;
        }
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            vm.dateRange = "dateRangeType=2";
            await vm.GetCarWashedDetailsData();
            TodayFrameBg.BackgroundColor = Color.Transparent;
            TodayTextColor.TextColor = Color.White;
            ThisWeekFrameBg.BackgroundColor = Color.White;
            ThisWeekTextColor.TextColor = Color.FromHex("#2665BA");
            LastWeekFrameBg.BackgroundColor = Color.Transparent;
            LastWeekTextColor.TextColor = Color.White;
            ThisMonthFrameBg.BackgroundColor = Color.Transparent;
            ThisMonthTextColor.TextColor = Color.White;
        }
        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            vm.dateRange = "dateRangeType=3";
            await vm.GetCarWashedDetailsData();
            TodayFrameBg.BackgroundColor = Color.Transparent;
            TodayTextColor.TextColor = Color.White;
            ThisWeekFrameBg.BackgroundColor = Color.Transparent;
            ThisWeekTextColor.TextColor = Color.White;
            LastWeekFrameBg.BackgroundColor = Color.White;
            LastWeekTextColor.TextColor = Color.FromHex("#2665BA");
            ThisMonthFrameBg.BackgroundColor = Color.Transparent;
            ThisMonthTextColor.TextColor = Color.White;
        }
        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            vm.dateRange = "dateRangeType=4";
            await vm.GetCarWashedDetailsData();
            TodayFrameBg.BackgroundColor = Color.Transparent;
            TodayTextColor.TextColor = Color.White;
            ThisWeekFrameBg.BackgroundColor = Color.Transparent;
            ThisWeekTextColor.TextColor = Color.White;
            LastWeekFrameBg.BackgroundColor = Color.Transparent;
            LastWeekTextColor.TextColor = Color.White;
            ThisMonthFrameBg.BackgroundColor = Color.White;
            ThisMonthTextColor.TextColor = Color.FromHex("#2665BA");
        }

        /// <summary>
        /// Returning false lets the default back navigation run, and returning true cancels it. So
        /// the first press navigates back, and any press after that is ignored.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsTap)
            {
                return true;
            }
            else
            {
                IsTap = true;
                return false;
            }
        }


    }

}
