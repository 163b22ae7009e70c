/*
 * Loads sales details for a date range and shapes them into a bar chart, a carousel of pace cards
 * and a total. GetSalesDetailData posts fromDate and toDate as a url-encoded form. It adds one
 * chart entry per carwash item that has a key, sums those values into totalSales, and turns each
 * sales detail into a card whose percentage is clamped to 0–100. The page sets fromDate and toDate
 * as strings. Back, Reset and Location commands share a private IsTap field that
 * GetSalesDetailData's finally block releases. Status 470 logs the session out, and other failures
 * show a popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microcharts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using BralaNix.Models.Sales;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.Sales
{
    public class SalesPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Replaced with a new list on every load, before the response is checked. The chart built
        /// below uses this list as its Entries.
        /// </summary>
        public List<ChartEntry> ChartData = new List<ChartEntry>();
        /// <summary>
        /// Each successful load with entries assigns a new BarChart here. Every property in this
        /// group raises PropertyChanged on each set, even when the value is the same.
        /// </summary>
        public BarChart barChart { get { return _barChart; } set { _barChart = value; OnPropertyChanged("barChart"); } }
        /// <summary>
        /// The dates are plain strings sent as given. Both start empty, which produces the body
        /// "fromDate=&amp;toDate=".
        /// </summary>
        public string fromDate { get { return _fromDate; } set { _fromDate = value; OnPropertyChanged("fromDate"); } }
        public string toDate { get { return _toDate; } set { _toDate = value; OnPropertyChanged("toDate"); } }

        public BarChart _barChart = new BarChart();
        public string _fromDate = string.Empty;
        public string _toDate = string.Empty;
        public ObservableCollection<CarwashList> _CarwashDataList = new ObservableCollection<CarwashList>();

        public ObservableCollection<CarwashList> CarwashDataList
        {
            get { return _CarwashDataList; }
            set { _CarwashDataList = value; OnPropertyChanged("CarwashDataList"); }
        }

        /// <summary>
        /// Field and property share one collection. GetSalesDetailData clears it before the request
        /// and refills it in place.
        /// </summary>
        public ObservableCollection<SalesDetail> _CarouselList = new ObservableCollection<SalesDetail>();

        public ObservableCollection<SalesDetail> CarouselList
        {
            get { return _CarouselList; }
            set { _CarouselList = value; OnPropertyChanged("CarouselList"); }
        }
        /// <summary>
        /// Holds the formatted total, for example "$2,501". It starts as "0" without a dollar sign.
        /// </summary>
        public string _totalSales = "0";
        public string totalSales
        {
            get { return _totalSales; }
            set { _totalSales = value; OnPropertyChanged("totalSales"); }
        }



        /// <summary>
        /// Plain field hiding the base IsTap property, shared by all three commands and the loader.
        /// </summary>
        bool IsTap = false;
        private readonly INavigationService _navigationService;
        public SalesPageViewModel()
        {
            _navigationService = App.NavigationService;
        }

        #region BackCommand
        private Command _BackCommand;
        public Command BackCommand
        {
            get
            {
                return _BackCommand ?? (_BackCommand = new Command(async () =>
                       await ExecuteBackCommand()));
            }
        }
        async Task ExecuteBackCommand()
        {
            try
            {
                if (IsTap)
                    return;
                IsTap = true;
                await _navigationService.GoBack();
            }
            catch (Exception ex)
            {

            }
            IsTap = false;
        }
        #endregion

        #region ResetCommand
        private Command _ResetCommand;
        public Command ResetCommand
        {
            get
            {
                return _ResetCommand ?? (_ResetCommand = new Command(async () =>
                       await ExecuteResetCommand()));
            }
        }
        /// <summary>
        /// IsTap set here is cleared by GetSalesDetailData's finally block, so further resets are
        /// ignored until the load ends.
        /// </summary>
        async Task ExecuteResetCommand()
        {
            if (IsTap)
                return;
            IsTap = true;

            await GetSalesDetailData();
        }
        #endregion

        #region LocationCommand
        private Command _LocationCommand;
        public Command LocationCommand
        {
            get
            {
                return _LocationCommand ?? (_LocationCommand = new Command(async () =>
                       await LocationCommandExecute()));
            }
        }
        /// <summary>
        /// IsTap stays set for one more second after the navigation task completes, so taps during
        /// that second are ignored. Exceptions are swallowed.
        /// </summary>
        async Task LocationCommandExecute()
        {
            try
            {
                if (IsTap)
                    return;
                IsTap = true;

                await _navigationService.NavigateAsync("LocationPage", true);
                await Task.Delay(1000);
                IsTap = false;
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        public async Task GetSalesDetailData()
        {
            try
            {
                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await PopupNavigation.Instance.PushAsync(page);
                    IsTap = false;
                    return;
                }
                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }
                IsBusy = true;
                await Task.Delay(100);
                // Form body built from the two strings: dates 03-01-2024 and 03-08-2024 give
                // "fromDate=03-01-2024&toDate=03-08-2024".
                string reqJson = "fromDate=" + fromDate + "&toDate=" + toDate;
                // The carousel is emptied before the request, so after a failure it shows no
                // cards.
                if (CarouselList.Count > 0)
                {
                    CarouselList.Clear();
                }
                string url = "Dashboard/GetTotalSalesDetailData";
                var response = await WebServices.PostDataWithurlencoded(reqJson,url);
                // Because ChartData is replaced before the response is checked, a failed request
                // leaves it empty while barChart still shows the previous chart.
                ChartData = new List<ChartEntry>();
                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        var _response = JsonConvert.DeserializeObject<SalesDetailResonseModel>(response.response_body);
                        if (_response != null)
                        {
                            double total = 0;
                            // A null carwashList makes this constructor throw, which the catch
                            // turns into the generic popup.
                            CarwashDataList = new ObservableCollection<CarwashList>(_response.carwashList);
                            if (CarwashDataList.Count > 0)
                            {
                                foreach (var data in CarwashDataList)
                                {
                                    // Null items and items without a key are skipped; they add
                                    // neither a bar nor anything to the total.
                                    if (data != null && data.key != null)
                                    {
                                        // Each bar uses the value rounded to a whole number:
                                        // 1234.6 becomes 1235, with the label "$1,235" under the
                                        // current culture's grouping.
                                        var _label = "$"+Convert.ToString(Math.Round(data.value).ToString("N0"));
                                        ChartData.Add(new ChartEntry(float.Parse(Convert.ToString(Math.Round(data.value))))
                                        {
                                            Label = data.key,
                                            ValueLabel = _label,
                                            Color = SKColor.Parse("#2a6fcb"),
                                            TextColor = SKColor.Parse("#666666")
                                        });
                                        // The total adds the unrounded value, so it can differ
                                        // from the bar labels. Two values of 10.4 give two bars
                                        // labelled $10 but a total of $21.
                                        total = total + data.value;
                                    }
                                }
                                // If items exist but none has a key, no chart is assigned and the
                                // previous one stays. An empty list gets an empty chart in the
                                // else branch.
                                if (ChartData.Count > 0)
                                {
                                    // Every load uses the same fixed scale settings, MinValue 0
                                    // and MaxValue 30.
                                    BarChart chart = new BarChart()
                                    {
                                        Entries = ChartData,
                                        LabelOrientation = Orientation.Vertical,
                                        ValueLabelOrientation = Orientation.Vertical,
                                        LabelTextSize = 20,
                                        LabelColor = SKColor.Parse("#666666"),
                                        MaxValue = 30,
                                        MinValue = 0
                                    };
                                    barChart = chart;
                                }
                            }
                            else
                            {
                                BarChart chart = new BarChart()
                                {
                                    Entries = ChartData,
                                    LabelOrientation = Orientation.Vertical,
                                    ValueLabelOrientation = Orientation.Vertical,
                                    LabelTextSize = 20,
                                    LabelColor = SKColor.Parse("#666666"),
                                    MaxValue = 30,
                                    MinValue = 0
                                };
                                barChart = chart;
                            }
                            // A null salesDetails makes this constructor throw, ending in the
                            // generic popup.
                            var salesDetails = new ObservableCollection<SalesDetail>(_response.salesDetails);
                            foreach (var data in salesDetails)
                            {
                                // The divisor comes from the length of toPace's text. toPace is
                                // divided by it, kept to two decimals and multiplied back: with a
                                // divisor of 10, toPace 72.345 gives "7.23" and then 72.3.
                                int DvidingValue = Helper.Helper.GetDevidedValue(data.toPace.ToString().Length);
                                string percentage = (Convert.ToDecimal(data.toPace) / DvidingValue).ToString("0.00");
                                decimal _percentage = Convert.ToDecimal(percentage);
                                _percentage = (_percentage * DvidingValue);
                                // The result is clamped so percentage always lies between 0 and
                                // 100. AnimatedProgress keeps the unclamped two-decimal quotient.
                                if (_percentage < 0)
                                    _percentage = 0;
                                else if (_percentage > 100)
                                    _percentage = 100;
                                string value = string.Empty;
                                // This one title from the service is shown as "Sales $ / Car";
                                // every other title is used unchanged.
                                if(data.title == "Sales $/Cars")
                                {
                                    value = "Sales $ / Car";
                                }
                                else
                                {
                                    value = data.title;
                                }
                                // Cards are added to the field's collection, which is the same one
                                // bound through CarouselList.
                                _CarouselList.Add(new SalesDetail()
                                {
                                    title = value,
                                    toPace = data.toPace,
                                    salesCar = data.salesCar,
                                    AnimatedProgress = Convert.ToString(percentage),
                                    percentage = Convert.ToDouble(_percentage)
                                });
                            }
                            // Assigning the same instance back raises a CarouselList change
                            // notification after the in-place refill.
                            CarouselList = _CarouselList;
                            // Reached only when the response body deserialized to a non-null
                            // object. The total of keyed values is formatted with no decimals, so
                            // 2500.75 becomes "$2,501".
                            totalSales = "$" + total.ToString("N0");
                        }
                    }
                    else if (response.status_code == 470)
                    {
                        await Helper.Helper.SessionOutLogout();
                    }
                    else
                    {
                        UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", Convert.ToString(response.ErrorMessage), "OK");
                        await PopupNavigation.Instance.PushAsync(page);
                    }
                }
                else
                {
                    UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await PopupNavigation.Instance.PushAsync(page);
                }
                return;
            }
            catch (Exception ex)
            {
                UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(page);
                return;
            }
            finally
            {
                IsBusy = false;
                IsTap = false;
            }
        }
    }
}
