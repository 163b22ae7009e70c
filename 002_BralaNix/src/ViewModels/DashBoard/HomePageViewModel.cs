/*
 * Drives the dashboard home screen. A reload command posts for the dashboard figures and stores
 * them in dashBoardModel, then fetches the user's widget settings, puts them in
 * App.listDashBordSetting and saves them under the "Widgets" application property. The option and
 * menu commands navigate to detail pages, and three of those pages receive a figure from the
 * loaded model. All three commands share one IsTap flag, so a second tap does nothing until the
 * running command, the settings fetch or a one-second timer clears it.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using BralaNix.Helper;
using BralaNix.Models.CarsWashed;
using BralaNix.Models.DashBoard;
using BralaNix.Models.RestResponse;
using BralaNix.Services;
using BralaNix.ViewModels;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.DashBoard
{
    public class HomePageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared re-entry guard for every command here. A command sets it when it starts, and it
        /// is cleared by that command, by the menu timer, or by the settings fetch that ends each
        /// reload.
        /// </summary>
        bool IsTap;
        readonly INavigationService _navigationService;
        /// <summary>
        /// Stays null until a load succeeds; options 2 to 4 check it before passing a figure to
        /// their page.
        /// </summary>
        DashBoardModel _dashBoardModel;
        bool _IsSettings;
        public DashBoardModel dashBoardModel
        {
            get { return _dashBoardModel; }
            set
            {
                _dashBoardModel = value;
                OnPropertyChanged("dashBoardModel");
            }
        }
        /// <summary>
        /// Set true when the settings fetch ends, whether it succeeded or not; nothing here sets it
        /// back to false.
        /// </summary>
        public bool IsSettings
        {
            get { return _IsSettings; }
            set
            {
                _IsSettings = value;
                OnPropertyChanged("IsSettings");
            }
        }

        #region -------------------Commands Implementation-----------------

        Command _ResetCommand;
        public Command ResetCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always get the
                // same instance.
                return _ResetCommand ?? (_ResetCommand = new Command(async () => await ExecuteResetCommand()));
            }
        }
        /// <summary>
        /// IsTap is left set here. GetDashBoardData clears it on its offline and no-token exits,
        /// and GetDashBoardSettings clears it in its finally block, which every load path reaches.
        /// </summary>
        async Task ExecuteResetCommand()
        {
            if (IsTap)
                return;

            IsTap = true;

            await GetDashBoardData();
        }

        Command _DashboardOptionsCommand;
        public Command DashboardOptionsCommand
        {
            get
            {
                // The binding parameter goes through Convert.ToInt32, so the string "3" and a
                // boxed 3 both select the sales page.
                return _DashboardOptionsCommand ?? (_DashboardOptionsCommand = new Command(async (object x) => await ExecuteDashboardOptionsCommand(Convert.ToInt32(x))));
            }
        }
        /// <summary>
        /// Maps the values 1 to 6 onto pages. Values 2, 3 and 4 need the loaded model and show a
        /// reload prompt when it is null. Any other number navigates nowhere and only clears IsTap.
        /// </summary>
        async Task ExecuteDashboardOptionsCommand(int parameter)
        {
            if (IsTap)
                return;

            IsTap = true;

            if (parameter == 1)
            {

                await _navigationService.NavigateAsync("LocationPage", true);

            }
            else if (parameter == 2)
            {
                // carsAllDay is converted to int before it is passed as the navigation parameter.
                if (dashBoardModel != null)
                    await _navigationService.NavigateAsync("CarsWashedPage", Convert.ToInt32(dashBoardModel.carsAllDay), true);
                else
                {
                    var _unableDataTopPopup = new UserDialogsPopUpPage("Notification_Icon", "Unable to find data, please reload again.", "OK");
                    await PopupNavigation.Instance.PushAsync(_unableDataTopPopup, true);
                }
            }
            else if (parameter == 3)
            {
                if (dashBoardModel != null)
                    await _navigationService.NavigateAsync("SalesPage", dashBoardModel.totalSales, true);
                else
                {
                    var _unableDataTopPopup = new UserDialogsPopUpPage("Notification_Icon", "Unable to find data, please reload again.", "OK");
                    await PopupNavigation.Instance.PushAsync(_unableDataTopPopup, true);
                }
            }
            else if (parameter == 4)
            {
                if (dashBoardModel != null)
                    await _navigationService.NavigateAsync("LaborPage", dashBoardModel.labor, true);
                else
                {
                    var _unableDataTopPopup = new UserDialogsPopUpPage("Notification_Icon", "Unable to find data, please reload again.", "OK");
                    await PopupNavigation.Instance.PushAsync(_unableDataTopPopup, true);
                }
            }
            else if (parameter == 5)
            {
                await _navigationService.NavigateAsync("PacePage", true);
            }
            else if (parameter == 6)
            {

                await _navigationService.NavigateAsync("ReplicationStatusPage", true);

            }
            // Every branch that completes without an exception reaches this line, so taps work
            // again once the navigation or popup has returned.
            IsTap = false;
        }

        Command _MenuCommand;
        public Command MenuCommand
        {
            get
            {
                return _MenuCommand ?? (_MenuCommand = new Command(async () => await ExecuteMenuCommand()));
            }
        }
        async Task ExecuteMenuCommand()
        {
            // Open popups are closed even while another tap is in progress, so a menu tap always
            // dismisses them.
            if (PopupNavigation.Instance.PopupStack.Any())
                await PopupNavigation.Instance.PopAllAsync(true);

            if (!IsTap)
            {
                IsTap = true;

                await _navigationService.NavigateAsync("MenuPage", true);

                // The callback returns false, so the timer fires once and re-enables taps one
                // second after the menu navigation completes.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    IsTap = false;
                    return false;
                });
            }

        }
        #endregion


        #region --------------Constructor-------------
        public HomePageViewModel()
        {
            _navigationService = App.NavigationService;

        }
        #endregion
        #region--------------GetDashBoardData-------------
        /// <summary>
        /// GetDashBoardSettings is called from the finally block, so it runs after every path here.
        /// That includes the offline, missing-token and 470 returns and the caught exception.
        /// </summary>
        async Task GetDashBoardData()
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
                // Without an access token the load stops quietly, with no popup.
                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }
                DashBoardRequestModel req = new DashBoardRequestModel()
                {
                    Status = "true",
                };
                IsBusy = true;


                await Task.Delay(100);
                string url = "Dashboard/GetDashboardData";
                var response = await WebServices.PostData(req, url);

                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        DashBoardModel _dashboard = JsonConvert.DeserializeObject<DashBoardModel>(response.response_body);
                        // If deserialisation gives null, the previously loaded model is kept.
                        if (_dashboard != null)
                            dashBoardModel = _dashboard;
                    }
                    else
                    {
                        // A 470 status is treated as an expired session: the user is logged out
                        // and no error popup is shown.
                        if (response.status_code == 470)
                        {
                            await Helper.Helper.SessionOutLogout();
                            return;
                        }
                        else
                        {
                            var _unableDataTopPopup = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                            await PopupNavigation.Instance.PushAsync(_unableDataTopPopup, true);
                        }
                    }
                   
                }
                else
                {
                    var _APIException = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await PopupNavigation.Instance.PushAsync(_APIException, true);
                }
            }
            catch (Exception)
            {
                var _APIException = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(_APIException, true);
                return;
            }
            finally
            {
                await GetDashBoardSettings();
               
            }

        }

        #endregion

        #region--------------GetDashBoardSettings-------------
        async Task GetDashBoardSettings()
        {


            try
            {
               
                // The current App.UserID is appended to the query string to choose whose widget
                // settings come back.
                var response = await WebServices.GetDashboardData("Dashboard/GetDashboardSetting?userId=" + App.UserID);

                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        DashboardSettingResponse _dashboard = JsonConvert.DeserializeObject<DashboardSettingResponse>(response.response_body);
                        // The existing collection is emptied before App.listDashBordSetting is
                        // pointed at the new widget list.
                        App.listDashBordSetting.Clear();
                        App.listDashBordSetting = _dashboard.dashboardWidgets;

                        // The widgets are also stored as JSON under the "Widgets" key and saved
                        // with SavePropertiesAsync, so they outlast an app restart.
                        Application.Current.Properties["Widgets"] = JsonConvert.SerializeObject(_dashboard.dashboardWidgets);

                        await Application.Current.SavePropertiesAsync();

                    }
                    IsSettings = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {

                // Ends every reload: clears the busy state and the tap guard and sets IsSettings.
                // This also happens when the request failed or threw, since exceptions above are
                // swallowed.
                IsBusy = false;
                IsTap = false;
                IsSettings = true;
            }

        }

        #endregion
    }
}
