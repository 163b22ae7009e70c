/*
 * Builds the cars-washed dashboard from two server calls. GetChartData posts a status request,
 * turns the hourly key/value list into a bar chart and sums the values into TotalCars.
 * GetDonutChartDataModel posts to a second endpoint and replaces CarouselList with the result.
 * ResetCommand checks connectivity and then runs the two calls in that order. Separate commands
 * open the back, details and location pages. A shared IsTap flag guards every command, and the
 * loaders' finally blocks release it.
 */
using Microcharts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BralaNix;
using BralaNix.Helper;
using BralaNix.Models.CarsWashed;
using BralaNix.Models.RestResponse;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.CarsWashed
{
    public class CarsWashedPageViewModel : BaseViewModel
    {
        #region Private Variable

        /// <summary>
        /// Re-entry guard shared by every command in this view model and reset by both loaders.
        /// </summary>
        bool IsTap;
        public BarChart _barChart = new BarChart();        
        public ObservableCollection<WashedByHourDetailDataModel> _ChartDataList = new ObservableCollection<WashedByHourDetailDataModel>();
        /// <summary>
        /// Backing list for the carousel; GetDonutChartDataModel clears it, then replaces it on
        /// success.
        /// </summary>
        public ObservableCollection<CarsWashedResponseModel> _CarouselList = new ObservableCollection<CarsWashedResponseModel>();
        /// <summary>
        /// Shows "0" until GetChartData sums the hourly values.
        /// </summary>
        public string _TotalCars = "0";
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Passed as the navigation parameter when CarsWashedDetailsPage is opened.
        /// </summary>
        public int _totalCarwash;
        #endregion

        #region Public Variable

        public List<ChartEntry> ChartData = new List<ChartEntry>();

        /// <summary>
        /// Gets or sets the bar chart.
        /// </summary>
        public BarChart barChart
        {
            get
            {
                return _barChart;
            }
            set
            {
                _barChart = value;
                OnPropertyChanged(nameof(barChart));
            }
        }
        public ObservableCollection<WashedByHourDetailDataModel> ChartDataList
        {
            get
            {
                return _ChartDataList;
            }
            set
            {
                _ChartDataList = value;
                OnPropertyChanged(nameof(ChartDataList));
            }
        }

        public ObservableCollection<CarsWashedResponseModel> CarouselList
        {
            get
            {
                return _CarouselList;
            }
            set
            {
                _CarouselList = value;
                OnPropertyChanged(nameof(CarouselList));
            }
        }

        /// <summary>
        /// Gets or sets the total number of cars.
        /// </summary>
        public string TotalCars
        {
            get
            {
                return _TotalCars;
            }
            set
            {
                _TotalCars = value;
                OnPropertyChanged(nameof(TotalCars));
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// CarsWashedPageViewModel
        /// </summary>
        public CarsWashedPageViewModel()
        {
            _navigationService = App.NavigationService;
        }

        Command _BackCommand;
        /// <summary>
        /// Gets the Back command.
        /// </summary>
        public Command BackCommand
        {
            // The lambda calls ExecuteBackCommand without awaiting it, so the command returns at
            // the method's first await; IsTap still blocks a repeat tap until GoBack finishes.
            get { return _BackCommand ?? (_BackCommand = new Command(() => ExecuteBackCommand())); }
        }
        /// <summary>
        /// Executes the Back command.
        /// </summary>
        private async Task ExecuteBackCommand()
        {
            if (IsTap)
            {
                return;
            }
            IsTap = true;

            await _navigationService.GoBack();

            IsTap = false;
        }

        Command _ResetCommand;
        /// <summary>
        /// Gets the ResetCommand command.
        /// </summary>
        public Command ResetCommand
        {
            get { return _ResetCommand ?? (_ResetCommand = new Command(async () => await ExecuteResetCommand())); }
        }
        /// <summary>
        /// Executes the ResetCommand command.
        /// </summary>
        private async Task ExecuteResetCommand()
        {
            // IsTap set here is not cleared on the success path of this method; GetChartData's
            // finally clears it.
            if (IsTap)
            {
                return;
            }
            IsTap = true;

            if (!App.IsConnected)
            {
                UserDialogsPopUpPage noIntenetPopUpPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(noIntenetPopUpPage);
                // Offline means neither loader runs, so the flag has to be released here.
                IsTap = false;
                return;
            }

            // The chart loads first and the carousel second; the second call's finally is what
            // lowers IsBusy.
            await GetChartData();
            await GetDonutChartDataModel();
        }
        Command _CarsWashedDetailsCommand;
        /// <summary>
        /// Gets the CarsWashedDetailsCommand command.
        /// </summary>
        public Command CarsWashedDetailsCommand
        {
            get { return _CarsWashedDetailsCommand ?? (_CarsWashedDetailsCommand = new Command(async () => await CarsWashedDetailsExecute())); }
        }
        /// <summary>
        /// Executes the CarsWashedDetailsCommand command.
        /// </summary>
        private async Task CarsWashedDetailsExecute()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                // After navigating, the method waits a further second before releasing IsTap, so
                // taps in that second are ignored.
                await _navigationService.NavigateAsync("CarsWashedDetailsPage", _totalCarwash, true);
                await Task.Delay(1000);

                IsTap = false;
            }
            catch (Exception ex)
            {
                // A navigation error ends the command with no popup.
                return;
            }
        }

        Command _LocationCommand;
        /// <summary>
        /// Gets the LocationCommand command.
        /// </summary>
        public Command LocationCommand
        {
            get { return _LocationCommand ?? (_LocationCommand = new Command(async () => await LocationCommandExecute())); }
        }
        /// <summary>
        /// Executes the LocationCommand command.
        /// </summary>
        private async Task LocationCommandExecute()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                // Same pattern as the details command: navigate, wait one second, then release
                // IsTap.
                await _navigationService.NavigateAsync("LocationPage", true);
                await Task.Delay(1000);

                IsTap = false;
            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// Does not test IsTap itself, so it runs even while ResetCommand holds the flag.
        /// </summary>
        public async Task GetChartData()
        {
            try
            {
                // The connectivity check is repeated so that direct callers also get the offline
                // popup.
                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage noIntenetPopUpPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(noIntenetPopUpPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }

                // The request body carries only Status = "true".
                CarsWashedRequestModel carsWashedData = new CarsWashedRequestModel
                {
                    Status = "true",               
                };

                IsBusy = true;
                await Task.Delay(100);

                string apiurl = "Dashboard/GetCarWashedByHourDetailData";
                RestResponse resp = await WebServices.PostData(carsWashedData, apiurl);

                // Emptied before the response check; the chart itself is only replaced after a
                // successful parse.
                ChartData = new List<ChartEntry>();

                if (resp != null)
                {
                    if (resp.status_code == 200)
                    {
                        // The body is read as a JSON array of hourly items, each with a key and a
                        // value.
                        List<WashedByHourDetailDataModel> carwashedDataResultSet = JsonConvert.DeserializeObject<List<WashedByHourDetailDataModel>>(resp.response_body);

                        if (carwashedDataResultSet != null)
                        {
                            ChartDataList = new ObservableCollection<WashedByHourDetailDataModel>(carwashedDataResultSet);
                            if (ChartDataList.Count > 0)
                            {
                                foreach (var item in ChartDataList)
                                {
                                    // Items without a key get no bar, but they are still counted
                                    // in the TotalCars sum below.
                                    if (item != null && item.key != null)
                                    {
                                        var value = item.value;
                                        // The value goes through its string form so the bar height
                                        // and its label share the same text.
                                        string newValue = Convert.ToString(item.value);
                                        ChartData.Add(new ChartEntry(float.Parse(newValue))
                                        {
                                            Label = item.key,
                                            ValueLabel = newValue,
                                            Color = SKColor.Parse("#2a6fcb"),
                                            TextColor = SKColor.Parse("#666666")

                                        });
                                    }
                                }
                                // If every item was skipped, the previous barChart stays on
                                // screen.
                                if (ChartData.Count > 0)
                                {
                                    var chart = new BarChart() { Entries = ChartData, LabelOrientation = Orientation.Horizontal, ValueLabelOrientation = Orientation.Horizontal, LabelTextSize = 20f,
                                    LabelColor=SKColor.Parse("#666666"),MaxValue=400,MinValue=0 };
                                    barChart = chart;

                                }
                                // Sums every hourly value and formats it with group separators and
                                // no decimals: 120 + 80 + 1050 gives "1,250" under an en-US
                                // culture. The separator follows the current culture.
                                TotalCars = ChartDataList.Select(s => s.value).ToList().Sum().ToString("N0");
                            }
                            else
                            {
                                // ChartData is always empty on this branch, so the chart is
                                // replaced with an empty one while TotalCars drops to "0".
                                var chart = new BarChart() { Entries = ChartData, LabelOrientation = Orientation.Horizontal, ValueLabelOrientation = Orientation.Horizontal, LabelTextSize = 20f,
                                LabelColor=SKColor.Parse("#666666"),MaxValue=400,MinValue=0};
                                barChart = chart;
                                TotalCars = ChartDataList.Select(s => s.value).ToList().Sum().ToString("N0");
                            }
                        }
                    }
                    else
                    {
                        // Status 470 logs the session out; other failure statuses show the
                        // server's ErrorMessage.
                        if (resp.status_code == 470)
                        {
                            await Helper.Helper.SessionOutLogout();
                            return;
                        }
                        else
                        {
                            UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", resp.ErrorMessage, "OK");
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                        }
                    }
                }
                else
                {
                    // A null response gets the generic message.
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                }
                return;
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed with no popup; the finally block still releases IsTap.
                return;
            }
            finally
            {                
                // Only IsTap is cleared here; IsBusy, raised above, stays true until
                // GetDonutChartDataModel's finally.
                IsTap = false;
            }
        }

        /// <summary>
        /// Fetches the carousel items from a second dashboard endpoint and republishes
        /// CarouselList.
        /// </summary>
        public async Task GetDonutChartDataModel()
        {
            try
            {
                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage noIntenetPopUpPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(noIntenetPopUpPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }

                CarsWashedRequestModel dashboardData = new CarsWashedRequestModel();
                dashboardData.Status = "true";

                if (CarouselList.Count > 0)
                {
                    // Clearing before the request empties the carousel while loading, and it stays
                    // empty if the call fails.
                    CarouselList.Clear();
                }
                string apiurl = "Dashboard/GetCarWashedAnSalesByHour";

                RestResponse response = await WebServices.PostData(dashboardData, apiurl);
                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        List<CarsWashedResponseModel> SignInObject = JsonConvert.DeserializeObject<List<CarsWashedResponseModel>>(response.response_body);

                        if (SignInObject != null)
                        {
                            // A new collection is assigned, not filled in place, so the setter's
                            // change notification re-binds the carousel.
                            CarouselList = new ObservableCollection<CarsWashedResponseModel>(SignInObject);
                        }
                    }
                    else
                    {
                        // Failures here use an Acr.UserDialogs alert instead of a popup page, and
                        // no alert is shown when App.IsTestRunning is true; status 470 gets no
                        // special handling.
                        if (!App.IsTestRunning)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert(response.ErrorMessage, null, null);
                        }
                    }
                }
                else
                {
                    if (!App.IsTestRunning)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Unable to process your request.", null, null);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                // Lowers the IsBusy flag raised by GetChartData and releases IsTap at the end of
                // the ResetCommand sequence.
                IsBusy = false;
                IsTap = false;
            }
        }

        #endregion
    }
}
