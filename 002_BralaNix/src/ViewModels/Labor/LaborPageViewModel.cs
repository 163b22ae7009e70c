/*
 * Loads labor details for the date range in fromDate and toDate and turns the reply into two
 * views. One is a bar chart of the cars-per-man-hour rows; the other is a carousel of labor items,
 * each with a percentage derived from its toPace. The sum of the per-hour values becomes
 * totalLabor. GetLaborDetailData is public, so the page can start a load directly, while
 * ResetCommand starts it through the IsTap guard, which the load's finally block clears. The other
 * two commands only navigate: back, or to the location page.
 */
using Acr.UserDialogs;
using MicroCharts = Microcharts;
using Microcharts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BralaNix.Helper;
using BralaNix.Models.Labor;
using BralaNix.Models.RestResponse;
using BralaNix.Services;
using BralaNix.ViewModels;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.Labor
{
    public class LaborPageViewModel : BaseViewModel
    {
        readonly INavigationService _navigationService;
        /// <summary>
        /// Guards ResetCommand and LocationCommand; BackCommand does not check it.
        /// </summary>
        bool IsTap;
        /// <summary>
        /// Replaced by a new list on every load once the request returns, then given to the new
        /// chart as its Entries.
        /// </summary>
        public List<ChartEntry> ChartData = new List<ChartEntry>();
        /// <summary>
        /// Backing field of barChart; assigning it directly raises no change notification.
        /// </summary>
        public BarChart _barChart = new BarChart();
        public BarChart barChart
        {
            get { return _barChart; }
            set
            {
                _barChart = value;
                OnPropertyChanged("barChart");
            }
        }


        /// <summary>
        /// Backing field of CarsperManhour; a successful load replaces the whole collection through
        /// the property.
        /// </summary>
        public ObservableCollection<CarsperManhourList> _CarsperManhour = new ObservableCollection<CarsperManhourList>();

        public ObservableCollection<CarsperManhourList> CarsperManhour
        {
            get { return _CarsperManhour; }
            set
            {
                _CarsperManhour = value;
                OnPropertyChanged("CarsperManhour");
            }
        }

        /// <summary>
        /// The load adds items to this field directly, then assigns the same instance back through
        /// CarouselList to raise a change notification.
        /// </summary>
        public ObservableCollection<LabourData> _CarouselList = new ObservableCollection<LabourData>();

        public ObservableCollection<LabourData> CarouselList
        {
            get { return _CarouselList; }
            set
            {
                _CarouselList = value;
                OnPropertyChanged("CarouselList");
            }
        }

        /// <summary>
        /// Sent as the fromDate form value just as it is; it stays empty unless the page sets it.
        /// </summary>
        public string _fromDate = string.Empty;
        public string fromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value;
                OnPropertyChanged("fromDate");
            }
        }
        public string _toDate = string.Empty;
        public string toDate
        {
            get { return _toDate; }
            set
            {
                _toDate = value;
                OnPropertyChanged("toDate");
            }
        }

        /// <summary>
        /// Shown until a successful load writes the new total.
        /// </summary>
        public string _totalLabor = "$0";
        public string totalLabor
        {
            get { return _totalLabor; }
            set
            {
                _totalLabor = value;
                OnPropertyChanged("totalLabor");
            }
        }

        public LaborPageViewModel()
        {
            _navigationService = App.NavigationService;
        }

        #region -------------------Commands Implementation-----------------

        Command _ResetCommand;
        public Command ResetCommand
        {
            get
            {
                return _ResetCommand ?? (_ResetCommand = new Command(async () => await ExecuteResetCommand()));
            }
        }
        /// <summary>
        /// IsTap stays set here; GetLaborDetailData clears it in its finally block or on its
        /// offline and no-token exits. Exceptions from the load are swallowed.
        /// </summary>
        async Task ExecuteResetCommand()
        {
            try
            {
                if (IsTap)
                    return;

                IsTap = true;


                await GetLaborDetailData();

            }
            catch (Exception)
            {
            }
        }

        Command _BackCommand;
        public Command BackCommand
        {
            get
            {
                return _BackCommand ?? (_BackCommand = new Command(async () => await ExecuteBackCommand()));
            }
        }
        /// <summary>
        /// Has no IsTap check, so going back works even while a load is running.
        /// </summary>
        async Task ExecuteBackCommand()
        {
            try
            {
                await _navigationService.GoBack();

            }
            catch (Exception)
            {
            }
        }

        Command _LocationCommand;
        public Command LocationCommand
        {
            get
            {
                return _LocationCommand ?? (_LocationCommand = new Command(async () => await LocationCommandExecute()));
            }
        }
        async Task LocationCommandExecute()
        {
            try
            {
                if (IsTap)
                    return;

                IsTap = true;

                await _navigationService.NavigateAsync("LocationPage", true);

                // The half-second wait keeps IsTap set after navigation returns, so a quick repeat
                // tap is ignored.
                await Task.Delay(500);

                IsTap = false;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region--------------GetLaborDetailData--------------
        /// <summary>
        /// Posts the date range as form data. On success it rebuilds the chart, the carousel and
        /// the total. A 470 status logs the user out, and any other failure shows a popup. Every
        /// exit clears the busy state and the tap guard.
        /// </summary>
        public async Task GetLaborDetailData()
        {
            try
            {
                if (!App.IsConnected)
                {
                    var _logInPopUpPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await PopupNavigation.Instance.PushAsync(_logInPopUpPage, true);
                    IsTap = false;
                    return;
                }
                // Running total of the per-hour values that becomes totalLabor.
                int countCar = 0;
                // Without an access token the load stops quietly, with no popup.
                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }
                IsBusy = true;


                await Task.Delay(100);

                string postParameters = "fromDate=" + fromDate + "&toDate=" + toDate;

                // The carousel is emptied before the request, so it stays empty if the request
                // fails or returns no data.
                if (CarouselList.Count > 0)
                {
                    CarouselList.Clear();
                }

                string url;
                url = "Dashboard/GetLabourDetailData";

                var response = await WebServices.PostDataWithurlencoded(postParameters, url);
                ChartData = new List<ChartEntry>();
                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        LabourDataResponseModel _labourDataModel = JsonConvert.DeserializeObject<LabourDataResponseModel>(response.response_body);
                        if (_labourDataModel != null)
                        {
                            CarsperManhour = new ObservableCollection<CarsperManhourList>(_labourDataModel.carsperManhour);
                            if (CarsperManhour.Count > 0)
                            {
                                foreach (var item in CarsperManhour)
                                {

                                    // Rows with a null key are left out of both the chart and the
                                    // total.
                                    if (item != null && item.key != null)
                                    {
                                        // The value goes through its string form, so the same text
                                        // gives the bar its height and its label: a value of 12
                                        // draws a bar 12 high labelled "12".
                                        string valuestring = Convert.ToString(item.value);
                                        ChartData.Add(new ChartEntry((float.Parse(valuestring)))
                                        { Label = item.key, ValueLabel = valuestring, Color = SKColor.Parse("#2a6fcb"), TextColor = SKColor.Parse("#666666") });

                                        // Each value is added through Convert.ToInt16; with values
                                        // 3, 4 and 5 countCar becomes 12 and totalLabor later
                                        // shows "$12".
                                        countCar = countCar + Convert.ToInt16(item.value);
                                    }

                                }
                                // If every row has a null key, ChartData is empty and the previous
                                // chart stays on screen.
                                if (ChartData.Count > 0)
                                {
                                    // The axis runs from a fixed 0 to a fixed 30, whatever the
                                    // largest value is.
                                    barChart = new BarChart
                                    {
                                        Entries = ChartData,
                                        LabelOrientation = Orientation.Vertical,
                                        ValueLabelOrientation = Orientation.Horizontal,
                                        LabelTextSize = 20,
                                        LabelColor = SKColor.Parse("#666666"),
                                        MaxValue = 30,
                                        MinValue = 0

                                    };
                                }
                            }
                            else
                            {
                                // With no per-hour rows, an empty chart replaces the old one, so
                                // old bars are not left showing.
                                barChart = new BarChart
                                {
                                    Entries = ChartData,
                                    LabelOrientation = Orientation.Vertical,
                                    ValueLabelOrientation = Orientation.Vertical,
                                    LabelTextSize = 20,
                                    LabelColor = SKColor.Parse("#666666"),
                                    MaxValue = 30,
                                    MinValue = 0

                                };
                            }
                            var ItemList = new ObservableCollection<LabourData>(_labourDataModel.labourData);

                            foreach (var item in ItemList)
                            {
                                // The divisor turns toPace into a fraction. With a decimal point
                                // it is ten to the number of digits before the point: 7.5 gives
                                // 10, so 0.75; 72.5 gives 100, so 0.725.
                                int devidedValue = 10;
                                if (item.toPace.ToString().Contains("."))
                                {
                                    string[] ArraytoString = item.toPace.ToString().Split('.');
                                    if (ArraytoString.Length > 0)
                                    {
                                        devidedValue = (int)Math.Pow(10, ArraytoString[0].ToString().Length);
                                    }
                                }
                                else
                                {
                                    // A toPace with no decimal point gets its divisor from
                                    // Helper.GetDevidedValue, which is passed the length of
                                    // toPace's text form.
                                    devidedValue = Helper.Helper.GetDevidedValue(item.toPace.ToString().Length);
                                }


                                // The quotient is rounded to two places as text: 7.5 with divisor
                                // 10 gives "0.75".
                                var roundedValue = (Convert.ToDecimal(item.toPace) / devidedValue).ToString("0.00");

                                // Parsing the rounded text back keeps percentage and
                                // AnimatedProgress in step: "0.75" becomes 75.
                                decimal _perCentage = Convert.ToDecimal(roundedValue);
                                _perCentage = _perCentage * 100;
                                // The percentage is clamped to 0..100: a negative toPace gives 0,
                                // and a quotient above 1 gives 100.
                                if (_perCentage < 0)
                                    _perCentage = 0;
                                else if (_perCentage > 100)
                                    _perCentage = 100;
                                _CarouselList.Add(new LabourData
                                {
                                    title = item.title,
                                    value = item.value,
                                    toPace = item.toPace,
                                    percentage = Convert.ToDouble(_perCentage),
                                    AnimatedProgress = Convert.ToString(roundedValue)
                                });
                            }
                            // Same instance as the field just filled; the assignment only raises
                            // the change notification.
                            CarouselList = _CarouselList;
                            // N0 adds group separators and drops decimals, so a total of 1234
                            // shows as "$1,234" in a culture that groups with commas.
                            totalLabor = "$" + countCar.ToString("N0");
                            // The loading dialog is not hidden while App.IsTestRunning is set.
                            if (!App.IsTestRunning)
                                UserDialogs.Instance.HideLoading();

                        }

                    }
                    else
                    {
                        // A 470 status means the session has ended: the user is logged out, and
                        // the finally block still clears the flags.
                        if (response.status_code == 470)
                        {
                            await Helper.Helper.SessionOutLogout();
                            return;
                        }
                        else
                        {
                            // Shows the server's own error message rather than the generic text.
                            var _APIException = new UserDialogsPopUpPage("Notification_Icon", Convert.ToString(response.ErrorMessage), "OK");
                            await PopupNavigation.Instance.PushAsync(_APIException, true);
                        }

                    }
                }
                else
                {
                    var _APIException = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await PopupNavigation.Instance.PushAsync(_APIException, true);
                    IsBusy = false;
                }
            }
            catch (Exception)
            {
                IsBusy = false;
                var _APIException = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(_APIException, true);
            }
            finally
            {
                // Runs on every exit, including the 470 return and the offline and no-token
                // returns, so the busy indicator and the tap guard are always cleared.
                IsBusy = false;
                IsTap = false;
            }

        }
        #endregion

    }
}
