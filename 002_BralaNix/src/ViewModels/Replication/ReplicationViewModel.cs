/*
 * Fetches the replication status list and exposes it for binding, with Back and Reset commands
 * guarded by a private IsTap field. GetReplicationlist checks connectivity and the access token,
 * then posts a status request. On HTTP 200 it replaces ReplicationList with a new collection built
 * from the deserialized array. Status 470 logs the session out, and other codes, a null response
 * or an exception show an error popup. Its finally block clears IsBusy and IsTap, which also
 * releases the flag set by ResetCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using BralaNix.Models.ReplicationStatus;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.Replication
{
    public class ReplicationViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        public ReplicationViewModel()
        {
            _navigationService = App.NavigationService;
        }

        /// <summary>
        /// Plain field hiding the base IsTap property; it is not bound and raises no change
        /// notification.
        /// </summary>
        bool IsTap = false;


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
        /// <summary>
        /// Exceptions from navigation are swallowed, and IsTap is then released. When IsTap is
        /// already set, the early return leaves it as it is.
        /// </summary>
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
        private ObservableCollection<ReplicationResponseModel> _ReplicationList = new ObservableCollection<ReplicationResponseModel>();
        public ObservableCollection<ReplicationResponseModel> ReplicationList
        {
            get { return _ReplicationList; }
            // The setter always raises ReplicationList, so replacing the collection refreshes the
            // bound list.
            set { _ReplicationList = value; OnPropertyChanged("ReplicationList"); }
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
        /// IsTap set here is cleared by GetReplicationlist's finally block on every path.
        /// </summary>
        async Task ExecuteResetCommand()
        {
            if (IsTap)
                return;
            IsTap = true;

            await GetReplicationlist();
        }
        #endregion

        public async Task GetReplicationlist()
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
                // Without an access token the method returns without a message, and the old list
                // stays.
                if (string.IsNullOrEmpty(App.AccessToken))
                {
                    IsTap = false;
                    return;
                }
                ReplicationRequestModel req = new ReplicationRequestModel();
                req.Status = "true";
                IsBusy = true;
                await Task.Delay(100);
                
                var url = "Dashboard/GetReplicationStatusList";
                var response = await WebServices.PostData(req, url);


                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        // Unlike the pace list, the old list is not cleared before the request, so
                        // after a failure the previous rows remain.
                        var item = JsonConvert.DeserializeObject<List<ReplicationResponseModel>>(response.response_body);

                        if (item != null)
                        {
                            // A JSON null body deserializes to null and leaves the current list.
                            // Otherwise the whole collection is replaced.
                            ReplicationList = new ObservableCollection<ReplicationResponseModel>(item);
                        }
                    }
                    else if (response.status_code == 470)
                    {
                        // Status 470 is treated as an expired session and handed to the logout
                        // helper without a popup.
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
