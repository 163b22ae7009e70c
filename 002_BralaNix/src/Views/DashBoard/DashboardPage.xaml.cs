/*
 * Drives a dashboard page that shows a sales list and a cars list through a DashboardViewModel,
 * which it creates once and uses as the binding context. Filter and time choices arrive as
 * "Filter" and "Time" MessagingCenter messages. Each handler updates the header labels, writes a
 * range key or hour flag and date strings into the view model, clears both lists and starts a
 * reload. Tab taps switch which list is shown and recompute the data flags from that list's count.
 * Column header taps set a pair of sort keys and a direction flag, then ask the view model to
 * refresh.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using BralaNix.ViewModels.DashBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BralaNix.Views.PopUp;

namespace BralaNix.Views.DashBoard
{
    public partial class DashboardPage : ContentPage
    {
        #region VARIABLES
        /// <summary>
        /// Tab currently shown: 1 for sales, 2 for cars. It starts at 1, so tapping the sales tab
        /// first changes nothing until the cars tab has been chosen.
        /// </summary>
        int currentTap = 1;
        /// <summary>
        /// Only assigned in the constructor, so once construction finishes every handler works on
        /// the same instance the bindings read.
        /// </summary>
        private DashboardViewModel vm;
        #endregion
       
        #region CONSTRUCTORS
        public DashboardPage()
        {
            InitializeComponent();
            lstSales.ItemTemplate = CreateSalesDataTemplate();
            lstCars.ItemTemplate = new DataTemplate(() => new am().LoadDataTemplate());

            BindingContext = vm = new DashboardViewModel();

            if (vm != null)
            {
                // fromDate is the current UTC time and toDate one second earlier, both as
                // year-month-day hour:minute:second on a 24-hour clock.
                vm.fromDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                vm.toDate = DateTime.UtcNow.AddSeconds(-1.0).ToString("yyyy-MM-dd HH:mm:ss");
            }

            /* Filter Details on Dashboard */
            MessagingCenter.Subscribe<object, string>(this, "Filter", (s, a) =>
            {
                // Stays empty for any label other than the three matched below, so the view model
                // then receives an empty dateRange.
                string range = string.Empty;

                // The message text is shown as the title as-is; for example "Last Month" gives the
                // title Last Month and the details vs Last Month.
                filterTitle_Year.Text = a;
                filterDetails.Text = $"vs {a}";

                if (a == "Last Week")
                {
                    range = "LastWeek";
                    filterDetails.Text = $"vs Last Week";
                }
                else
                {
                    filterDetails.Text = $"vs {a}";
                }

                // Maps display labels to the compact keys the view model takes: Last Week to
                // LastWeek, Last Month to LastMonth, Last Year to LastYear.
                if (a == "Last Month")
                {
                    range = "LastMonth";
                }
                else if (a == "Last Year")
                {
                    range = "LastYear";
                }

                if (vm != null)
                {
                    vm.dateRange = range;
                    // Both lists are emptied before the reload. GetLocationSummaryData is not
                    // awaited here, so the handler returns before loading ends.
                    vm.SalesList.Clear();
                    vm.CarsList.Clear();
                    vm.GetLocationSummaryData();
                }
            });

            // "Today" clears isThisHour and any other label sets it. Both branches reset the same
            // from and to date strings before the reload.
            MessagingCenter.Subscribe<object, string>(this, "Time", (s, a) =>
            {
                filterTitle_Hour.Text = a;

                if (vm != null)
                {
                    if (a == "Today")
                    {
                        vm.isThisHour = false;
                        vm.fromDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                        vm.toDate = DateTime.UtcNow.AddSeconds(-1.0).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        vm.isThisHour = true;
                        vm.fromDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                        vm.toDate = DateTime.UtcNow.AddSeconds(-1.0).ToString("yyyy-MM-dd HH:mm:ss");
                    }

                    vm.SalesList.Clear();
                    vm.CarsList.Clear();
                    vm.GetLocationSummaryData();
                }
            });
        }
        #endregion

        #region EVENTS

        private void SelectTab_Tapped(object sender, EventArgs e)
        {
            // The gesture parameter carries the tab number; Convert.ToInt16 throws if it is not
            // numeric.
            var selectedTab = Convert.ToInt16(((TappedEventArgs)e).Parameter);

            // A tap on the tab already shown skips every change here but still reaches
            // SetTotalColor below.
            if (selectedTab == 1 && currentTap != selectedTab)
            {
                // The chosen tab gets a white frame with highlighted text, and the other tab gets
                // the reverse.
                frmTS.BackgroundColor = Color.White;
                lblTS.TextColor = Color.FromHex("#2869c1");

                frmTC.BackgroundColor = Color.FromHex("#2869c1");
                lblTC.TextColor = Color.White;

                currentTap = selectedTab;
                lblSCHeader.Text = "Sales $";
                vm.IsShowCars = false;
                vm.IsShowSales = true;

                // The data flags follow the newly shown list; for example, switching to sales with
                // 0 items sets IsNoData true and IsData false.
                if (vm.SalesList.Count == 0)
                {
                    vm.IsNoData = true;
                    vm.IsData = false;
                }
                else
                {
                    vm.IsNoData = false;
                    vm.IsData = true;
                }

                // True only for the sales tab; the cars branch sets it false.
                vm.IsTotalSalesSelected = true;
            }
            else if (selectedTab == 2 && currentTap != selectedTab)
            {
                frmTC.BackgroundColor = Color.White;
                lblTC.TextColor = Color.FromHex("#2869c1");

                frmTS.BackgroundColor = Color.FromHex("#2869c1");
                lblTS.TextColor = Color.White;

                currentTap = selectedTab;
                lblSCHeader.Text = "Cars";
                vm.IsShowSales = false;
                vm.IsShowCars = true;

                if (vm.CarsList.Count == 0)
                {
                    vm.IsNoData = true;
                    vm.IsData = false;
                }
                else
                {
                    vm.IsNoData = false;
                    vm.IsData = true;
                }

                vm.IsTotalSalesSelected = false;
            }
            // Runs on the main thread after every tap, including repeats and parameters other than
            // 1 or 2.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                vm.SetTotalColor();
            });
        }

        private void OpenFilter_Tapped(object sender, EventArgs e)
        {
            try
            {
                // IsTap blocks a second popup from quick repeated taps until the timer in finally
                // clears it.
                if (vm.IsTap)
                {
                    return;
                }

                vm.IsTap = true;
                short param = Convert.ToInt16(((TappedEventArgs)e).Parameter);
                // PushAsync is not awaited, so the guard is released by the timer rather than when
                // the popup closes.
                PopupNavigation.Instance.PushAsync(new FilterPopupPage(param), true);
            }
            catch (Exception)
            {

            }
            finally
            {
                // Returning false makes the timer fire once. Finally also runs on the early
                // return, so a blocked tap schedules another clear two seconds later.
                Device.StartTimer(TimeSpan.FromSeconds(2.0), () =>
                {
                    vm.IsTap = false;
                    return false;
                });

            }
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (vm != null)
                {
                    // Loading is awaited, so the labels and data flags below are set only after
                    // GetLocationSummaryData finishes.
                    await Task.Run(async () => await vm.GetLocationSummaryData());
                }

                // App.selectedFilter and App.selectedTime hold an earlier choice. With none
                // stored, the page falls back to Today and Last Week, with isThisHour false to
                // match.
                if (!String.IsNullOrEmpty(App.selectedFilter))
                {
                    filterTitle_Hour.Text = App.selectedTime;
                    filterTitle_Year.Text = App.selectedFilter;

                    // Stored filters use the compact key form, so only LastWeek becomes a spaced
                    // label; LastMonth shows as vs LastMonth.
                    if (App.selectedFilter == "LastWeek")
                    {
                        filterDetails.Text = "vs Last Week";
                    }
                    else
                    {
                        filterDetails.Text = $"vs {App.selectedFilter}";
                    }
                }
                else
                {
                    filterTitle_Hour.Text = "Today";
                    vm.isThisHour = false;
                    filterTitle_Year.Text = "Last Week";
                    filterDetails.Text = "vs Last Week";
                }
                // Clears the tap guard so the filter can be opened straight away when the page
                // reappears.
                vm.IsTap = false;

                // On appearing, the data flags follow the list of the tab being shown.
                if ((currentTap == 2 ? vm.CarsList.Count : vm.SalesList.Count) == 0)
                {
                    vm.IsNoData = true;
                    vm.IsData = false;
                }
                else
                {
                    vm.IsNoData = false;
                    vm.IsData = true;
                }

            }
            catch (Exception)
            {
                // Any exception while loading or setting labels ends in this one generic
                // notification popup.
                var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(popupPage);
            }
        }

        private async void Locations_Tapped(object sender, EventArgs e)
        {
            // Highlights the location header and greys the other three; the arrows of those three
            // are reset to down.
            lbllocation.TextColor = Color.FromHex("#2869c1");
            frmlocation.BackgroundColor = Color.FromHex("#2869c1");

            lblSCHeader.TextColor = Color.Gray;
            frmSCHeader.BackgroundColor = Color.Gray;

            filterDetails.TextColor = Color.Gray;
            frmfilterDetails.BackgroundColor = Color.Gray;

            lbldiff.TextColor = Color.Gray;
            frmdiff.BackgroundColor = Color.Gray;

            imgSalesArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgLastWeekArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgDiffArrow.Source = ImageSource.FromFile("DownArrow.png");

            if (vm != null)
            {
                // The direction toggles only when location is already the active column. A first
                // tap from another column sets IsShowDescData false with an up arrow, a second
                // sets it true with a down arrow, and a third goes back to false.
                if (vm.IsSalesSortFilter == "sName" && vm.IsCarsSortFilter == "sName" && !vm.IsShowDescData)
                {
                    vm.IsShowDescData = true;
                    imgLocationsArrow.Source = ImageSource.FromFile("DownArrow.png");
                }
                else
                {
                    vm.IsShowDescData = false;
                    imgLocationsArrow.Source = ImageSource.FromFile("UpArrow.png");
                }

                // The sales and cars lists keep separate sort keys; for this column both are
                // sName.
                vm.IsSalesSortFilter = "sName";
                vm.IsCarsSortFilter = "sName";

                // The keys and direction are set before this call, since the refresh takes no
                // arguments.
                await vm.RefreshLocationSummaryData();
            }
        }

        /// <summary>
        /// Follows the same pattern as the location column, with the sales header highlighted and
        /// the three other arrows reset.
        /// </summary>
        private async void Sales_Tapped(object sender, EventArgs e)
        {
            lbllocation.TextColor = Color.Gray;
            frmlocation.BackgroundColor = Color.Gray;

            lblSCHeader.TextColor = Color.FromHex("#2869c1");
            frmSCHeader.BackgroundColor = Color.FromHex("#2869c1");

            filterDetails.TextColor = Color.Gray;
            frmfilterDetails.BackgroundColor = Color.Gray;

            lbldiff.TextColor = Color.Gray;
            frmdiff.BackgroundColor = Color.Gray;

            imgLocationsArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgLastWeekArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgDiffArrow.Source = ImageSource.FromFile("DownArrow.png");

            if (vm != null)
            {
                // This column sorts the sales list by sales and the cars list by carcount. The
                // toggle fires only when both keys already match and IsShowDescData is false.
                if (vm.IsSalesSortFilter == "sales" && vm.IsCarsSortFilter == "carcount" && !vm.IsShowDescData)
                {
                    vm.IsShowDescData = true;
                    imgSalesArrow.Source = ImageSource.FromFile("DownArrow.png");
                }
                else
                {
                    vm.IsShowDescData = false;
                    imgSalesArrow.Source = ImageSource.FromFile("UpArrow.png");
                }

                vm.IsSalesSortFilter = "sales";
                vm.IsCarsSortFilter = "carcount";

                await vm.RefreshLocationSummaryData();
            }
        }

        /// <summary>
        /// Highlights the comparison header, which shows the filter details text, and greys the
        /// rest.
        /// </summary>
        private async void SalesPer_Tapped(object sender, EventArgs e)
        {
            lbllocation.TextColor = Color.Gray;
            frmlocation.BackgroundColor = Color.Gray;

            lblSCHeader.TextColor = Color.Gray;
            frmSCHeader.BackgroundColor = Color.Gray;

            filterDetails.TextColor = Color.FromHex("#2869c1");
            frmfilterDetails.BackgroundColor = Color.FromHex("#2869c1");

            lbldiff.TextColor = Color.Gray;
            frmdiff.BackgroundColor = Color.Gray;

            imgLocationsArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgSalesArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgDiffArrow.Source = ImageSource.FromFile("DownArrow.png");

            if (vm != null)
            {
                // Uses the percentage keys salesPercentage and carcountPercentage, with the same
                // two-step toggle as the other columns.
                if (vm.IsSalesSortFilter == "salesPercentage" && vm.IsCarsSortFilter == "carcountPercentage" && !vm.IsShowDescData)
                {
                    vm.IsShowDescData = true;
                    imgLastWeekArrow.Source = ImageSource.FromFile("DownArrow.png");
                }
                else
                {
                    vm.IsShowDescData = false;
                    imgLastWeekArrow.Source = ImageSource.FromFile("UpArrow.png");
                }

                vm.IsSalesSortFilter = "salesPercentage";
                vm.IsCarsSortFilter = "carcountPercentage";

                await vm.RefreshLocationSummaryData();
            }
        }

        /// <summary>
        /// The difference column works the same way; its header and arrow are the only ones
        /// highlighted.
        /// </summary>
        private async void Diff_Tapped(object sender, EventArgs e)
        {
            lbllocation.TextColor = Color.Gray;
            frmlocation.BackgroundColor = Color.Gray;

            lblSCHeader.TextColor = Color.Gray;
            frmSCHeader.BackgroundColor = Color.Gray;

            filterDetails.TextColor = Color.Gray;
            frmfilterDetails.BackgroundColor = Color.Gray;

            lbldiff.TextColor = Color.FromHex("#2869c1");
            frmdiff.BackgroundColor = Color.FromHex("#2869c1");

            imgLocationsArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgSalesArrow.Source = ImageSource.FromFile("DownArrow.png");
            imgLastWeekArrow.Source = ImageSource.FromFile("DownArrow.png");

            if (vm != null)
            {
                // A repeat tap while both diff keys are active and IsShowDescData is false turns
                // on the descending flag; any other state sets it false with an up arrow.
                if (vm.IsSalesSortFilter == "salesDiff" && vm.IsCarsSortFilter == "carcountDiff" && !vm.IsShowDescData)
                {
                    vm.IsShowDescData = true;
                    imgDiffArrow.Source = ImageSource.FromFile("DownArrow.png");
                }
                else
                {
                    vm.IsShowDescData = false;
                    imgDiffArrow.Source = ImageSource.FromFile("UpArrow.png");
                }

                vm.IsSalesSortFilter = "salesDiff";
                vm.IsCarsSortFilter = "carcountDiff";

                // Refreshes with salesDiff and carcountDiff as the sort keys.
                await vm.RefreshLocationSummaryData();
            }
        }
        #endregion
    }
}
