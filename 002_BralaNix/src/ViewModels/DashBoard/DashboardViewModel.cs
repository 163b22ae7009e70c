/*
 * Backs a dashboard screen that fetches one day of per-location sales and car figures from the
 * server and exposes them, with totals and trend colors, as bindable properties.
 * GetLocationSummaryData checks connectivity and builds a query from the local day's bounds in
 * UTC, dateRange and App.selectedTime. It deserializes the reply into the sales and cars lists,
 * stripes the rows, computes totals, then queues SetTotalColor on the main thread.
 * RefreshLocationSummaryData re-sorts the already loaded lists in memory by the keys in
 * IsSalesSortFilter and IsCarsSortFilter, in the direction given by IsShowDescData. SetTotalColor
 * picks arrow images and gradient colors for the two summary cards from either the sales or the
 * car figures, depending on IsTotalSalesSelected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BralaNix.Helper;
using BralaNix.Models.DashBoard;
using BralaNix.Models.RestResponse;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.DashBoard
{
    /// <summary>
    /// OnPropertyChanged, IsBusy and IsTap are not declared in this class, so they come from
    /// BaseViewModel; every setter below passes its own property name so bindings on that name
    /// refresh.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Taken from App.NavigationService once, in the constructor, and used only by the back
        /// command.
        /// </summary>
        readonly INavigationService _navigationService;
        /// <summary>
        /// Backing field for BackCommand, filled on first read and reused afterwards.
        /// </summary>
        private Command _BackCommand;

        /// <summary>
        /// Holds whatever list was last assigned through SalesList; RefreshLocationSummaryData
        /// sorts from this field, so it always starts from the order currently shown.
        /// </summary>
        private List<LocationSale> _SalesList = new List<LocationSale>();
        private string _sName;
        private string _sales;
        private string _salesDiff;
        private string _salesPercentage;

        /// <summary>
        /// These three texts are placeholders shown until the first successful load overwrites
        /// them.
        /// </summary>
        private string _Totalsales = "$0.0";
        private string _TotalSalesPer = "0.0%";
        private string _TotalSalesDiff = "$0.0";
        private bool _IsShowSales = true;
        private List<LocationCar> _CarsList = new List<LocationCar>();
        private string _carcount;
        private string _carcountDiff;
        private string _carcountPercentage;
        /// <summary>
        /// Field initializers run when the view model is constructed, so this captures
        /// App.selectedFilter once with every space removed, for example "A B" becomes "AB". Later
        /// changes to App.selectedFilter are not seen unless dateRange is set again.
        /// </summary>
        private  string _dateRange = App.selectedFilter.Replace(" ", "");
        /// <summary>
        /// Placeholders like the sales ones; after a load the car total is formatted with N0 and
        /// the car difference with N2, both without a dollar sign.
        /// </summary>
        private string _TotalCarCount = "$0.0";
        private string _TotalCarCountPer = "0.0%";
        private string _TotalCarCountDiff = "$0.0";
        private string _fromDate = string.Empty;
        private string _toDate = string.Empty;
        private bool _IsShowCars;
        private bool _isThisHour;
        private bool _IsNoData;
        private bool _IsData;

        /// <summary>
        /// True by default, so the first SetTotalColor call colors the cards from the sales
        /// figures.
        /// </summary>
        private bool _IsTotalSalesSelected = true;
        /// <summary>
        /// Empty by default; an empty key matches no branch in RefreshLocationSummaryData, so
        /// nothing is re-sorted until a key is set.
        /// </summary>
        private string _IsSalesSortFilter = string.Empty;
        private string _IsCarsSortFilter = string.Empty;
        private bool _IsShowDescData;

        /// <summary>
        /// The initial card colors match the down colors used in SetTotalColor, while both arrows
        /// start as up arrows until SetTotalColor runs.
        /// </summary>
        private Color _TotalSalesTopColor = Color.FromHex("#e4052d");
        private Color _TotalSalesBottomColor = Color.FromHex("#b10020");
        private Color _TotalDiffTopColor = Color.FromHex("#e4052d");
        private Color _TotalDiffBottomColor = Color.FromHex("#b10020");
        private string _SalesArrow = "List_upArrow";
        private string _DiffArrow = "List_upArrow";

        public DashboardViewModel()
        {
            _navigationService = App.NavigationService;
        }

        public Command BackCommand
        {
            get
            {
                // The command is created on the first read and cached, so every binding that reads
                // BackCommand gets the same instance.
                return _BackCommand ?? (_BackCommand = new Command(async () => await ExecuteBackCommand()));
            }
        }

        public async Task ExecuteBackCommand()
        {
            await _navigationService.GoBack();
        }
        /// <summary>
        /// The setter does not compare old and new values, so assigning the same reference still
        /// raises PropertyChanged; the unsorted branch of RefreshLocationSummaryData uses this to
        /// force a redraw.
        /// </summary>
        public List<LocationSale> SalesList
        {
            get
            {
                return _SalesList;
            }
            set
            {
                _SalesList = value;
                OnPropertyChanged("SalesList");
            }
        }

        public string sName
        {
            get
            {
                return _sName;
            }
            set
            {
                _sName = value;
                OnPropertyChanged("sName");
            }
        }
        public string sales
        {
            get
            {
                return _sales;
            }
            set
            {
                _sales = value;
                OnPropertyChanged("sales");
            }
        }
        public string salesDiff
        {
            get
            {
                return _salesDiff;
            }
            set
            {
                _salesDiff = value;
                OnPropertyChanged("salesDiff");
            }
        }
        public string salesPercentage
        {
            get
            {
                return _salesPercentage;
            }
            set
            {
                _salesPercentage = value;
                OnPropertyChanged("salesPercentage");
            }
        }

        public string TotalSales
        {
            get
            {
                return _Totalsales;
            }
            set
            {
                _Totalsales = value;
                OnPropertyChanged("TotalSales");
            }
        }
        public string TotalSalesPer
        {
            get
            {
                return _TotalSalesPer;
            }
            set
            {
                _TotalSalesPer = value;
                OnPropertyChanged("TotalSalesPer");
            }
        }
        public string TotalSalesDiff
        {
            get
            {
                return _TotalSalesDiff;
            }
            set
            {
                _TotalSalesDiff = value;
                OnPropertyChanged("TotalSalesDiff");
            }
        }

        /// <summary>
        /// Starts true while IsShowCars starts false, so the sales list is the one shown first.
        /// </summary>
        public bool IsShowSales
        {
            get { return _IsShowSales; }
            set
            {
                _IsShowSales = value;
                OnPropertyChanged("IsShowSales");
            }
        }


        /// <summary>
        /// Assigned straight from the server reply, so unlike SalesList it keeps the order in which
        /// the server sent the cars.
        /// </summary>
        public List<LocationCar> CarsList
        {
            get
            {
                return _CarsList;
            }
            set
            {
                _CarsList = value;
                OnPropertyChanged("CarsList");
            }
        }

        public string carcount
        {
            get
            {
                return _carcount;
            }
            set
            {
                _carcount = value;
                OnPropertyChanged("carcount");
            }
        }
        public string carcountDiff
        {
            get
            {
                return _carcountDiff;
            }
            set
            {
                _carcountDiff = value;
                OnPropertyChanged("carcountDiff");
            }
        }
        public string carcountPercentage
        {
            get
            {
                return _carcountPercentage;
            }
            set
            {
                _carcountPercentage = value;
                OnPropertyChanged("carcountPercentage");
            }
        }

        /// <summary>
        /// Sent unchanged as dateRangeType in the summary request.
        /// </summary>
        public string dateRange
        {
            get
            {
                return _dateRange;
            }
            set
            {
                _dateRange = value;
                OnPropertyChanged("dateRange");
            }
        }

        public string TotalCarCount
        {
            get
            {
                return _TotalCarCount;
            }
            set
            {
                _TotalCarCount = value;
                OnPropertyChanged("TotalCarCount");
            }
        }

        public string TotalCarCountPer
        {
            get
            {
                return _TotalCarCountPer;
            }
            set
            {
                _TotalCarCountPer = value;
                OnPropertyChanged("TotalCarCountPer");
            }
        }

        public string TotalCarCountDiff
        {
            get
            {
                return _TotalCarCountDiff;
            }
            set
            {
                _TotalCarCountDiff = value;
                OnPropertyChanged("TotalCarCountDiff");
            }
        }

        public bool IsShowCars
        {
            get { return _IsShowCars; }
            set
            {
                _IsShowCars = value;
                OnPropertyChanged("IsShowCars");
            }
        }

        public string fromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value;
                OnPropertyChanged("fromDate");
            }
        }
        public string toDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                _toDate = value;
                OnPropertyChanged("toDate");
            }
        }

        /// <summary>
        /// Set by GetLocationSummaryData just before each request and sent as the isThisHour query
        /// value.
        /// </summary>
        public bool isThisHour
        {
            get { return _isThisHour; }
            set
            {
                _isThisHour = value;
                OnPropertyChanged("isThisHour");
            }
        }

        public bool IsNoData
        {
            get { return _IsNoData; }
            set
            {
                _IsNoData = value;
                OnPropertyChanged("IsNoData");
            }
        }

        public bool IsData
        {
            get { return _IsData; }
            set
            {
                _IsData = value;
                OnPropertyChanged("IsData");
            }
        }

        /// <summary>
        /// Changing this does not recolor the cards by itself; SetTotalColor must be called again
        /// after toggling it.
        /// </summary>
        public bool IsTotalSalesSelected
        {
            get { return _IsTotalSalesSelected; }
            set
            {
                _IsTotalSalesSelected = value;
                OnPropertyChanged("IsTotalSalesSelected");
            }
        }

        /// <summary>
        /// Recognized keys are "sName", "sales", "salesPercentage" and "salesDiff"; any other
        /// non-null value leaves the sales list as it is.
        /// </summary>
        public string IsSalesSortFilter
        {
            get { return _IsSalesSortFilter; }
            set
            {
                _IsSalesSortFilter = value;
                OnPropertyChanged("IsSalesSortFilter");
            }
        }

        /// <summary>
        /// Recognized keys are "sName", "carcount", "carcountPercentage" and "carcountDiff"; any
        /// other non-null value leaves the cars list as it is.
        /// </summary>
        public string IsCarsSortFilter
        {
            get { return _IsCarsSortFilter; }
            set
            {
                _IsCarsSortFilter = value;
                OnPropertyChanged("IsCarsSortFilter");
            }
        }

        /// <summary>
        /// One flag sets the direction for both lists, so sales and cars are always sorted the same
        /// way round.
        /// </summary>
        public bool IsShowDescData
        {
            get { return _IsShowDescData; }
            set
            {
                _IsShowDescData = value;
                OnPropertyChanged("IsShowDescData");
            }
        }

        public Color TotalSalesTopColor
        {
            get
            {
                return _TotalSalesTopColor;
            }
            set
            {
                _TotalSalesTopColor = value;
                OnPropertyChanged("TotalSalesTopColor");
            }
        }

        public Color TotalSalesBottomColor
        {
            get
            {
                return _TotalSalesBottomColor;
            }
            set
            {
                _TotalSalesBottomColor = value;
                OnPropertyChanged("TotalSalesBottomColor");
            }
        }

        public Color TotalDiffTopColor
        {
            get
            {
                return _TotalDiffTopColor;
            }
            set
            {
                _TotalDiffTopColor = value;
                OnPropertyChanged("TotalDiffTopColor");
            }
        }

        public Color TotalDiffBottomColor
        {
            get
            {
                return _TotalDiffBottomColor;
            }
            set
            {
                _TotalDiffBottomColor = value;
                OnPropertyChanged("TotalDiffBottomColor");
            }
        }

        /// <summary>
        /// Holds an image name, "List_upArrow" or "List_downArrow", chosen by SetTotalColor for the
        /// first card.
        /// </summary>
        public string SalesArrow
        {
            get { return _SalesArrow; }
            set
            {
                _SalesArrow = value;
                OnPropertyChanged("SalesArrow");
            }
        }


        /// <summary>
        /// Same image names as SalesArrow, chosen from the difference total for the second card.
        /// </summary>
        public string DiffArrow
        {
            get { return _DiffArrow; }
            set
            {
                _DiffArrow = value;
                OnPropertyChanged("DiffArrow");
            }
        }

        /// <summary>
        /// Loads the summary for the current local day, fills both lists and totals, and reports
        /// any failure through a popup; IsBusy stays true for the whole request.
        /// </summary>
        public async Task GetLocationSummaryData()
        {

            try
            {
                // When offline it shows a popup and returns before IsBusy is set; the finally
                // block still runs and clears IsBusy.
                if (!App.IsConnected)
                {
                    var dialog = new UserDialogsPopUpPage("Notification_Icon", " Internet not available",
                        "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog, true);
                    IsTap = false;
                    return;
                }

                IsBusy = true;
                // The offset is read for the current instant, and subtracting it from local
                // midnight gives that midnight in UTC. For example, at UTC+05:30 local midnight
                // becomes 18:30:00 on the previous day.
                var UTCoffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);

                var date = DateTime.Now.Date;
                DateTime sdate = date.Subtract(UTCoffset);


                // Only the exact text "Today" sends false; any other value, null included, sends
                // true. String.Format writes the flag as "True" or "False".
                if (App.selectedTime == "Today")
                {
                    isThisHour = false;
                }
                else
                {
                    isThisHour = true;
                }

                // The end bound is the start plus one day minus one second, so the window is
                // inclusive on both ends. For example, 05:00:00 to 04:59:59 the next day. Both
                // bounds use a 24-hour "yyyy-MM-dd HH:mm:ss" format in the invariant culture, so
                // any device calendar gives the same text, and dateRange goes out as
                // dateRangeType.
                var response = await WebServices.GetLocationData(String.Format("Locations/GetLocationSummaryData?StartDate={0}&EndDate={1}&dateRangeType={2}&isThisHour={3}", sdate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), sdate.AddDays(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), dateRange, isThisHour));

                // A null response, a status other than 200 or 470, and any thrown exception all
                // end in the same generic popup.
                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        // A null result skips both lists and the color update, leaving the
                        // previous figures on screen.
                        var _SalesCarsList = JsonConvert.DeserializeObject<Models.DashBoard.ResponseSalesCarsList>(response.response_body);

                        if (_SalesCarsList != null)
                        {

                            if (_SalesCarsList.locationSales != null)
                            {
                                // The reply is assigned first and then replaced by a copy sorted
                                // by name, descending, which is the same order
                                // RefreshLocationSummaryData gives for "sName" with IsShowDescData
                                // true.
                                SalesList = _SalesCarsList.locationSales;

                                SalesList = _SalesList.OrderByDescending(x => x.sName).ToList();

                                // Stripes follow display order: row 1 gets WhiteSmoke, row 2
                                // White, row 3 WhiteSmoke, and so on. The color lives on each
                                // item, so every re-sort must restripe.
                                int count = 1;
                                foreach (var list in SalesList)
                                {
                                    if (count % 2 == 0)
                                        list.AlternateSalesBgColor = Color.White;
                                    else
                                        list.AlternateSalesBgColor = Color.WhiteSmoke;
                                    count = count + 1;
                                }




                                // N2 uses the current culture, so in an en-US culture a total of
                                // 1234.5 shows as "$1,234.50" and -12 as "$-12.00".
                                var totalSales = SalesList.ToList().Sum(s => s.sales);
                                TotalSales = "$" + Math.Round(totalSales, 2).ToString("N2");

                                var totalSalesPer = SalesList.ToList().Sum(s => s.salesPercentage);
                                // This is a plain average of the per-location percentages, not
                                // weighted by sales. For example, locations at 10% and 20% give
                                // 15% however different their sales are. No locations give 0%.
                                TotalSalesPer = Math.Round(totalSalesPer / Math.Max(1, _SalesCarsList.locationSales.Count), 2).ToString() + "%";

                                // Summed and formatted the same way as the sales total, so a net
                                // drop shows with a minus sign after the dollar sign.
                                var totalSalesDiff = SalesList.ToList().Sum(s => s.salesDiff);
                                TotalSalesDiff = "$" + Math.Round(totalSalesDiff, 2).ToString("N2");
                            }


                            if (_SalesCarsList.locationCars != null)
                            {
                                // The stripes are applied to the same item objects that CarsList
                                // now references, so they match the received order.
                                CarsList = _SalesCarsList.locationCars;

                                int countCars = 1;
                                foreach (var cars in _SalesCarsList.locationCars)
                                {
                                    if (countCars % 2 == 0)
                                        cars.AlternateCarsBgColor = Color.White;
                                    else
                                        cars.AlternateCarsBgColor = Color.WhiteSmoke;
                                    countCars = countCars + 1;
                                }

                                // If carcount is text, Convert parses it with the current culture,
                                // and text that does not parse throws into the catch below and
                                // shows the error popup.
                                var totalCarCount = CarsList.ToList().Sum(s => Convert.ToDouble(s.carcount));
                                // N0 rounds to a whole number with group separators, for example
                                // 1234.6 shows as "1,235".
                                TotalCarCount = totalCarCount.ToString("N0");

                                var totalCarCountPer = CarsList.ToList().Sum(s => s.carcountPercentage);
                                // A plain average like the sales percentage, with no fixed format:
                                // 12.345 rounds to 12.35 and shows "12.35%", while 10 shows "10%".
                                TotalCarCountPer = Math.Round(totalCarCountPer / Math.Max(1, _SalesCarsList.locationCars.Count), 2).ToString() + "%";

                                var totalCarCountDiff = CarsList.ToList().Sum(s => Convert.ToDouble(s.carcountDiff));
                                // Unlike the car total this keeps two decimals, for example -3
                                // shows as "-3.00".
                                TotalCarCountDiff = totalCarCountDiff.ToString("N2");
                            }

                            // The update is queued to the UI thread, so it may run after the
                            // finally block has already cleared IsBusy. It reads the lists as they
                            // are then, which are the previous ones if the reply had null lists.
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                            {
                                SetTotalColor();
                            });
                        }
                    }
                    else if (response.status_code == 470)
                    {
                        // Status 470 goes to Helper.SessionOutLogout instead of the popup.
                        await Helper.Helper.SessionOutLogout();
                    }
                    else
                    {
                        var dialog = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog, true);
                    }
                }
                else
                {
                    var dialog = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog, true);
                }
            }
            catch (Exception e)
            {
                // The exception detail is not shown; the user sees the same message as for a bad
                // status.
                var dialog = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(dialog, true);
            }
            finally
            {
                // Runs on every path, including the early offline return, so the busy indicator
                // cannot stay on.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reorders the already loaded lists without any network call, and contains no await, so it
        /// runs to completion synchronously. Sales and cars are handled independently, each by its
        /// own key.
        /// </summary>
        public async Task RefreshLocationSummaryData()
        {
            try
            {
                if (IsSalesSortFilter != null)
                {
                    if (IsSalesSortFilter == "sName")
                    {
                        if (IsShowDescData)
                        {
                            // OrderBy and OrderByDescending are stable, so rows with equal keys
                            // keep the order they had before this sort.
                            SalesList = _SalesList.OrderByDescending(x => x.sName).ToList();
                        }
                        else
                        {
                            SalesList = _SalesList.OrderBy(x => x.sName).ToList();
                        }

                        int count = 1;
                        foreach (var list in SalesList)
                        {
                            if (count % 2 == 0)
                                list.AlternateSalesBgColor = Color.White;
                            else
                                list.AlternateSalesBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }
                    }
                    else if (IsSalesSortFilter == "sales")
                    {
                        if (IsShowDescData)
                        {
                            SalesList = _SalesList.OrderByDescending(x => x.sales).ToList();
                        }
                        else
                        {
                            SalesList = _SalesList.OrderBy(x => x.sales).ToList();
                        }

                        int count = 1;
                        foreach (var list in SalesList)
                        {
                            if (count % 2 == 0)
                                list.AlternateSalesBgColor = Color.White;
                            else
                                list.AlternateSalesBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }

                    }
                    else if (IsSalesSortFilter == "salesPercentage")
                    {
                        if (IsShowDescData)
                        {
                            SalesList = _SalesList.OrderByDescending(x => x.salesPercentage).ToList();
                        }
                        else
                        {
                            SalesList = _SalesList.OrderBy(x => x.salesPercentage).ToList();
                        }

                        int count = 1;
                        foreach (var list in SalesList)
                        {
                            if (count % 2 == 0)
                                list.AlternateSalesBgColor = Color.White;
                            else
                                list.AlternateSalesBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }
                    }
                    else if (IsSalesSortFilter == "salesDiff")
                    {
                        if (IsShowDescData)
                        {
                            SalesList = _SalesList.OrderByDescending(x => x.salesDiff).ToList();
                        }
                        else
                        {
                            SalesList = _SalesList.OrderBy(x => x.salesDiff).ToList();
                        }

                        int count = 1;
                        foreach (var list in SalesList)
                        {
                            if (count % 2 == 0)
                                list.AlternateSalesBgColor = Color.White;
                            else
                                list.AlternateSalesBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }

                    }
                }
                else
                {
                    // Reassigns the same list, so no reordering happens; the setter still raises
                    // PropertyChanged and bound views redraw.
                    SalesList = _SalesList;
                }

                // Runs whatever the sales branch did, unless that branch threw, because both are
                // in one try block.
                if (IsCarsSortFilter != null)
                {
                    if (IsCarsSortFilter == "sName")
                    {
                        if (IsShowDescData)
                        {
                            CarsList = _CarsList.OrderByDescending(x => x.sName).ToList();
                        }
                        else
                        {
                            CarsList = _CarsList.OrderBy(x => x.sName).ToList();
                        }

                        int count = 1;
                        foreach (var cars in CarsList)
                        {
                            if (count % 2 == 0)
                                cars.AlternateCarsBgColor = Color.White;
                            else
                                cars.AlternateCarsBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }
                    }
                    else if (IsCarsSortFilter == "carcount")
                    {
                        if (IsShowDescData)
                        {
                            CarsList = _CarsList.OrderByDescending(x => x.carcount).ToList();
                        }
                        else
                        {
                            CarsList = _CarsList.OrderBy(x => x.carcount).ToList();
                        }

                        int count = 1;
                        foreach (var cars in CarsList)
                        {
                            if (count % 2 == 0)
                                cars.AlternateCarsBgColor = Color.White;
                            else
                                cars.AlternateCarsBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }
                    }
                    else if (IsCarsSortFilter == "carcountPercentage")
                    {
                        if (IsShowDescData)
                        {
                            CarsList = _CarsList.OrderByDescending(x => x.carcountPercentage).ToList();
                        }
                        else
                        {
                            CarsList = _CarsList.OrderBy(x => x.carcountPercentage).ToList();
                        }

                        int count = 1;
                        foreach (var cars in CarsList)
                        {
                            if (count % 2 == 0)
                                cars.AlternateCarsBgColor = Color.White;
                            else
                                cars.AlternateCarsBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }
                    }
                    else if (IsCarsSortFilter == "carcountDiff")
                    {
                        if (IsShowDescData)
                        {
                            CarsList = _CarsList.OrderByDescending(x => x.carcountDiff).ToList();
                        }
                        else
                        {
                            CarsList = _CarsList.OrderBy(x => x.carcountDiff).ToList();
                        }

                        int count = 1;
                        foreach (var cars in CarsList)
                        {
                            if (count % 2 == 0)
                                cars.AlternateCarsBgColor = Color.White;
                            else
                                cars.AlternateCarsBgColor = Color.WhiteSmoke;
                            count = count + 1;
                        }
                    }
                }
                else
                {
                    // Same redraw-only reassignment as for the sales list, with no restriping.
                    CarsList = _CarsList;
                }
            }
            catch (Exception e)
            {
               
            }
        }

        /// <summary>
        /// Both branches set the same Sales and Diff arrow and color properties, so the two cards
        /// show either the sales trend or the car trend, never both. The test is strictly greater
        /// than zero, so a total of exactly zero shows a down arrow and the red pair.
        /// </summary>
        public void SetTotalColor()
        {
            if (IsTotalSalesSelected)
            {
                var totalSalesDiff = SalesList.ToList().Sum(s => s.salesDiff);
                // The sum has the same sign as the average shown in TotalSalesPer, since the
                // location count is positive. For example, percentages -5 and 3 sum to -2 and give
                // the down arrow.
                var totalSalesPer = SalesList.ToList().Sum(s => s.salesPercentage);
                if (totalSalesPer > 0)
                {
                    SalesArrow = "List_upArrow";
                    TotalSalesTopColor = Color.FromHex("#64C653");
                    TotalSalesBottomColor = Color.FromHex("#479539");
                }
                else
                {
                    SalesArrow = "List_downArrow";
                    TotalSalesTopColor = Color.FromHex("#e4052d");
                    TotalSalesBottomColor = Color.FromHex("#b10020");
                }

                if (totalSalesDiff > 0)
                {
                    DiffArrow = "List_upArrow";
                    TotalDiffTopColor = Color.FromHex("#64C653");
                    TotalDiffBottomColor = Color.FromHex("#479539");
                }
                else
                {
                    DiffArrow = "List_downArrow";
                    TotalDiffTopColor = Color.FromHex("#e4052d");
                    TotalDiffBottomColor = Color.FromHex("#b10020");
                }

            }
            else
            {
                // Despite the variable name this sums the car percentages, not the car counts, and
                // its sign picks the first card's arrow and colors.
                var totalCarCount = CarsList.ToList().Sum(s => s.carcountPercentage);
                var totalCarCountDiff = CarsList.ToList().Sum(s => Convert.ToDouble(s.carcountDiff));
                if (totalCarCount > 0)
                {
                    SalesArrow = "List_upArrow";
                    TotalSalesTopColor = Color.FromHex("#64C653");
                    TotalSalesBottomColor = Color.FromHex("#479539");
                }
                else
                {
                    SalesArrow = "List_downArrow";
                    TotalSalesTopColor = Color.FromHex("#e4052d");
                    TotalSalesBottomColor = Color.FromHex("#b10020");
                }

                // The car difference total drives the second card, just as the sales difference
                // does in the other branch.
                if (totalCarCountDiff > 0)
                {
                    DiffArrow = "List_upArrow";
                    TotalDiffTopColor = Color.FromHex("#64C653");
                    TotalDiffBottomColor = Color.FromHex("#479539");
                }
                else
                {
                    DiffArrow = "List_downArrow";
                    TotalDiffTopColor = Color.FromHex("#e4052d");
                    TotalDiffBottomColor = Color.FromHex("#b10020");
                }
            }
        }
    }
}
