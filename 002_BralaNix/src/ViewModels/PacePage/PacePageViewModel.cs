/*
 * Loads per-location pace figures from the web service and turns each into a progress value for
 * display. GetPaceList first checks connectivity and the access token, then clears the bound list
 * and posts a status request. On HTTP 200 it refills the same collection with items whose
 * percentage is clamped to 0–100. Status 470 logs the session out, and any other failure shows a
 * popup. The Reset and Back commands share a private IsTap field, and GetPaceList's finally block
 * clears it along with IsBusy.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using BralaNix.Helper;
using BralaNix.Models.Pace;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.PacePage
{
    public class PacePageViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        public PacePageViewModel()
        {
            _navigationService = App.NavigationService;
        }

        /// <summary>
        /// Plain field that hides the base IsTap property. ResetCommand sets it and GetPaceList's
        /// finally block clears it, so a second reset is ignored until the load ends.
        /// </summary>
        bool IsTap = false;
        /// <summary>
        /// Public field and property refer to one collection, which GetPaceList clears and refills
        /// in place.
        /// </summary>
        public ObservableCollection<LocationPaceInfo> _dashboardPaceData = new ObservableCollection<LocationPaceInfo>();
       
        public ObservableCollection<LocationPaceInfo> DashboardPaceData
        {
            get { return _dashboardPaceData; }
            set { _dashboardPaceData = value; OnPropertyChanged("DashboardPaceData"); }
        }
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
        /// Does not clear IsTap itself; GetPaceList releases it on every exit path through its
        /// finally block.
        /// </summary>
        async Task ExecuteResetCommand()
        {
            if (IsTap)
                return;
            IsTap = true;

            await GetPaceList();
        }
        #endregion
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
            if (IsTap)
                return;
            IsTap = true;
            await _navigationService.GoBack();
            IsTap = false;
        }
        #endregion
        public async Task GetPaceList()
        {
            try
            {
                // Offline: shows a popup and returns. The list is left untouched, and the finally
                // block still clears IsBusy and IsTap.
                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await PopupNavigation.Instance.PushAsync(page);
                    IsTap = false;
                    return;
                }
                // With no access token the method returns without a message and leaves the current
                // list as it is.
                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }
                DashboardPaceRequestModel req = new DashboardPaceRequestModel();
                req.status = "true";
                IsBusy = true;
                await Task.Delay(100);
                // The list is emptied before the request is sent, so after any failure below the
                // page shows no rows.
                if (_dashboardPaceData.Count > 0)
                {
                    _dashboardPaceData.Clear();
                }
                var url = "Dashboard/GetDashboardPaceData";
                var response = await WebServices.PostData(req, url);

                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        var item = JsonConvert.DeserializeObject<PaceResponseModel>(response.response_body);

                        if (item != null)
                        {
                            // A null locationPaceInfo makes this constructor throw, and the catch
                            // turns that into the generic error popup.
                            var paceList = new ObservableCollection<LocationPaceInfo>(item.locationPaceInfo);
                            if (paceList != null)
                            {
                                foreach (var data in paceList)
                                {

                                    Helper.Helper.GetDevidedValue(data.pace.ToString().Length);
                                    // Pace is divided by 100 and kept to two decimals: pace 85.4
                                    // gives "0.85", which is stored as AnimatedProgress.
                                    string percentage =(Convert.ToDecimal(data.pace)/100).ToString("0.00");
                                    decimal finalPercentage = Convert.ToDecimal(percentage);
                                    // Scaling back by 100 gives 85.00. A pace of 150 gives "1.50"
                                    // and 150, clamped to 100; a pace of -5 gives -5, clamped to
                                    // 0.
                                    finalPercentage = (finalPercentage * 100);
                                    if (finalPercentage < 0)
                                        finalPercentage = 0;
                                    else if (finalPercentage > 100)
                                        finalPercentage = 100;
                                    // AnimatedProgress keeps the unclamped two-decimal fraction,
                                    // while percentage holds the clamped 0–100 value.
                                    _dashboardPaceData.Add(new LocationPaceInfo() { locationCode = data.locationCode, pace = data.pace, AnimatedProgress = Convert.ToString(percentage), percentage = Convert.ToDouble(finalPercentage) });
                                }
                                // Assigning the same instance back raises a DashboardPaceData
                                // change notification after the in-place refill.
                                DashboardPaceData = _dashboardPaceData;
                            }
                        }
                    }
                    else if (response.status_code == 470)
                    {
                        // Status 470 is treated as an expired session. The helper logs out and no
                        // popup is shown here.
                        await Helper.Helper.SessionOutLogout();
                    }
                    else
                    {
                        UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", response.ErrorMessage, "OK");
                        await PopupNavigation.Instance.PushAsync(page);
                    }
                }
                else
                {
                    UserDialogsPopUpPage page = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await PopupNavigation.Instance.PushAsync(page);
                }
            }
            catch(Exception ex)
            {
                // Any exception, including a JSON or conversion failure, ends in the generic
                // popup. IsBusy and IsTap are still cleared in the finally block.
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
