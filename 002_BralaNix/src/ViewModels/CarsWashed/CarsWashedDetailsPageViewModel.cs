/*
 * Loads car-washed totals for one date range and shows them as a bar chart with a total count, and
 * handles back navigation. ResetCommand calls GetCarWashedDetailsData, which posts the dateRange
 * string and turns each titled series item into a bar. It then publishes barChart, ChartDataList
 * and TotalCars through their setters so the page refreshes. IsTap is shared by BackCommand and
 * the load so that overlapping taps are ignored. The load's finally block clears IsTap and IsBusy
 * on every exit path.
 */
using Microcharts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public class CarsWashedDetailsPageViewModel : BaseViewModel
    {
        #region Private Variable

        /// <summary>
        /// Re-entry guard shared by ExecuteBackCommand and GetCarWashedDetailsData; while it is
        /// true, either method returns at once.
        /// </summary>
        bool IsTap;
        public BarChart _barChart = new BarChart();
        public ObservableCollection<Series> _chartDataList = new ObservableCollection<Series>();
        /// <summary>
        /// Default query text sent on every load, passed unchanged as the first argument of
        /// WebServices.PostDataWithurlencoded.
        /// </summary>
        public string _dateRange = "dateRangeType=1";
        /// <summary>
        /// Kept as text because it is filled from the server's TotalCars string, not from a number.
        /// </summary>
        public string _TotalCars = "0";
        private readonly INavigationService _navigationService;
        #endregion
        #region Public Variable

        /// <summary>
        /// Rebuilt on each load; its entries become the Entries of the published bar chart.
        /// </summary>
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

        public ObservableCollection<Series> ChartDataList
        {
            get
            {
                return _chartDataList;
            }
            set
            {
                _chartDataList = value;
                OnPropertyChanged(nameof(ChartDataList));
            }
        }

        /// <summary>
        /// Gets or sets the dateRange.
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
                OnPropertyChanged(nameof(dateRange));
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
        /// CarsWashedDetailsPageViewModel
        /// </summary>
        public CarsWashedDetailsPageViewModel()
        {
            _navigationService = App.NavigationService;
        }

        Command _BackCommand;
        /// <summary>
        /// Gets the Back command.
        /// </summary>
        public Command BackCommand
        {
            // The command is built once on first read and then reused.
            get { return _BackCommand ?? (_BackCommand = new Command(async () => await ExecuteBackCommand())); }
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

            // Cleared only after GoBack completes, so a second tap during the transition is
            // ignored.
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
            await GetCarWashedDetailsData();
        }

        public async Task GetCarWashedDetailsData()
        {
            try
            {
                // This return is inside the try, so the finally block still runs and resets IsBusy
                // and IsTap.
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage noIntenetPopUpPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(noIntenetPopUpPage);
                    IsTap = false;
                    return;
                }

                // Without a token the load stops silently and shows no popup.
                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }
                IsBusy = true;
                await Task.Delay(100);

                string uri = dateRange;

                string apiurl = "Dashboard/GetOwnerCarWashedData";

                RestResponse resp = await WebServices.PostDataWithurlencoded(uri, apiurl);

                // Emptied before the response is checked, but barChart is only replaced on a
                // successful parse, so a failed call leaves the old chart showing.
                ChartData = new List<ChartEntry>();

                if (resp != null)
                {
                    if (resp.status_code == 200)
                    {
                        CarWashedDetailsResponceModel carwashedDataResultSet = JsonConvert.DeserializeObject<CarWashedDetailsResponceModel>(resp.response_body);

                        if (carwashedDataResultSet != null)
                        {
                            // Strips the unit from the server text by lower-casing it and removing
                            // "cars": "125 Cars" becomes "125 cars" and then "125 ", with the
                            // space kept.
                            TotalCars = carwashedDataResultSet.TotalCars.ToLower().Replace("cars","");
                            // Copies the series into a new collection, and the setter raises the
                            // change. A null series makes the ObservableCollection constructor
                            // throw, which the catch turns into the generic popup.
                            ChartDataList = new ObservableCollection<Series>(carwashedDataResultSet.series);
                            if (ChartDataList.Count > 0)
                            {
                                foreach (var item in ChartDataList)
                                {
                                    // Items without a title get no bar, so the chart can have
                                    // fewer bars than ChartDataList has items.
                                    if (item != null && item.title != null)
                                    {
                                        var value = item.value;
                                        // The value goes through its string form so the same text
                                        // is used both as the bar height and as its label; 42
                                        // becomes "42", then 42f, with ValueLabel "42".
                                        string newValue = Convert.ToString(item.value);
                                        ChartData.Add(new ChartEntry(float.Parse(newValue))
                                        {
                                            Label = item.title,
                                            ValueLabel = newValue,
                                            Color = SKColor.Parse("#2a6fcb"),
                                            TextColor = SKColor.Parse("#666666")

                                        });
                                    }
                                }
                                // If every item was skipped, no chart is built here and the
                                // previous barChart stays on screen.
                                if (ChartData.Count > 0)
                                {
                                    // Gives the value axis explicit bounds of 0 and 400 instead of
                                    // leaving them to the chart.
                                    var chart = new BarChart() { Entries = ChartData, LabelOrientation = Orientation.Horizontal, ValueLabelOrientation = Orientation.Horizontal, LabelTextSize = 20f,
                                    LabelColor=SKColor.Parse("#666666"),MaxValue=400,MinValue=0};
                                    // Two assignments raise PropertyChanged twice; the configured
                                    // chart is the value that remains.
                                    barChart = new BarChart();
                                    barChart = chart;

                                }
                            }
                            else
                            {
                                // An empty series list replaces the chart with one that has no
                                // entries.
                                var chart = new BarChart() { Entries = ChartData, LabelOrientation = Orientation.Horizontal, ValueLabelOrientation = Orientation.Horizontal, LabelTextSize = 20f,
                                LabelColor=SKColor.Parse("#666666"),MaxValue=400,MinValue=0};
                                barChart = new BarChart();
                                barChart = chart;
                            }
                        }
                    }
                    else
                    {
                        // Status 470 is handled as an expired session: the user is logged out, and
                        // the finally block still clears the flags.
                        if (resp.status_code == 470)
                        {
                            await Helper.Helper.SessionOutLogout();
                            return;
                        }
                        else
                        {
                            // Any other non-200 status shows the server's ErrorMessage.
                            UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", resp.ErrorMessage, "OK");
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                        }
                    }
                }
                else
                {
                    // A null response means the call produced nothing, so only the generic message
                    // can be shown.
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                }
                return;
            }
            catch (Exception ex)
            {
                // Any exception, such as a JSON, parse or null-series error, ends in this generic
                // popup.
                UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                return;
            }
            finally
            {
                IsBusy = false;
                IsTap = false;
            }
        }
        #endregion
    }
}
