/*
 * Drives a location picker. It loads locations from the dashboard web service into LocationList
 * and preselects the one matching App.LocationId. The user then chooses either a single list item
 * or the all-locations toggle exposed as IsChecked. The two choices exclude each other: checking
 * the toggle unchecks every item and clears App.locationselected, while picking an item turns the
 * toggle off and stores the item in App.locationselected. Continue commits that pending choice
 * into App.LocationId and App.LocationName and goes back. Back, Continue and the load share the
 * IsTap flag, so a second tap is ignored while one is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using BralaNix.Helper;
using BralaNix.Models;
using BralaNix.Models.RestResponse;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.Location
{
    public class LocationPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Re-entry guard shared by the commands and GetLocationsList. It is set at the start of a
        /// command and cleared when the command ends, including on early returns.
        /// </summary>
        private bool IsTap;
        readonly INavigationService _navigationService;

        private bool _IsChecked;
        /// <summary>
        /// All-locations toggle. Setting it to true unchecks every list item and clears
        /// App.locationselected, so Continue then resolves to "all". Setting it to false only
        /// raises the change notification and leaves the items and App.locationselected alone.
        /// </summary>
        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                _IsChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                try
                {
                    if (value)
                    {
                        if (_locationList != null)
                        {
                            foreach (var listitem in _locationList)
                            {
                                if (listitem.IsChecked)
                                {
                                    listitem.IsChecked = false;
                                }
                            }
                        }
                        App.locationselected = null;
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Starts as an empty collection, so the setter loops run without a null check failing
        /// before any load. GetLocationsList adds into this same instance.
        /// </summary>
        private ObservableCollection<LocationResponseModel> _locationList = new ObservableCollection<LocationResponseModel>();
        public ObservableCollection<LocationResponseModel> LocationList
        {
            get => _locationList;
            set
            {
                _locationList = value;
                OnPropertyChanged(nameof(LocationList));
            }
        }

        private LocationResponseModel _SelectedLocation;
        /// <summary>
        /// Bound to the list's selected row. A non-null value turns the toggle off, makes the
        /// matching row the only checked one, and records it as the pending choice.
        /// </summary>
        public LocationResponseModel SelectedLocation
        {
            set
            {
                _SelectedLocation = value;
                OnPropertyChanged(nameof(SelectedLocation));
                try
                {
                    if (value != null)
                    {
                        if (IsChecked)
                        {
                            IsChecked = false;
                        }
                        if (_locationList != null)
                        {
                            // The first pass unchecks every checked row. The second pass flips the
                            // rows whose locationId equals the new value, which are all unchecked
                            // by now, so they end up checked. Example: with rows A (checked) and
                            // B, tapping B unchecks A and then checks B.
                            foreach (var listitem in _locationList)
                            {
                                if (listitem.IsChecked)
                                {
                                    listitem.IsChecked = !listitem.IsChecked;
                                }
                            }
                            foreach (var listitem in _locationList)
                            {
                                if (value.locationId == listitem.locationId)
                                {
                                    listitem.IsChecked = !listitem.IsChecked;
                                }
                            }
                        }
                        // The getter still returns the value just assigned, so this stores the
                        // tapped row before the selection is cleared.
                        App.locationselected = SelectedLocation;
                        // Re-enters this setter with null, which only raises the change
                        // notification and skips the block above. Clearing the bound selection
                        // lets the same row be tapped again and raise a new selection.
                        SelectedLocation = null;
                    }

                }
                catch (Exception ex)
                {

                }
            }
            get
            {
                return _SelectedLocation;
            }
        }

        public LocationPageViewModel()
        {
            // Starts with no pending choice; GetLocationsList fills it in from App.LocationId.
            App.locationselected = null;
            _navigationService = App.NavigationService;
        }

        Command _BackCommand;
        public Command BackCommand => _BackCommand ?? (_BackCommand = new Command(async () => await ExecuteBackCommand()));

        async Task ExecuteBackCommand()
        {
            if (IsTap)
            {
                return;
            }
            IsTap = true;

            // Closes any popup still on screen before leaving the page.
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAllAsync();
            }

            await _navigationService.GoBack();
            IsTap = false;
        }

        Command _ContinueCommand;
        public Command ContinueCommand => _ContinueCommand ?? (_ContinueCommand = new Command(async () => await ExecuteContinueCommand()));

        /// <summary>
        /// Continue has three outcomes. A pending list item is committed by its id and name.
        /// Otherwise, an on toggle commits id "all" with name "All Location". With neither, a popup
        /// asks for a selection and the page stays open.
        /// </summary>
        async Task ExecuteContinueCommand()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                if (App.locationselected == null && !IsChecked)
                {
                    var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please Select the location", "OK");
                    await PopupNavigation.Instance.PushAsync(popupPage);
                    IsTap = false;
                    return;
                }
                else if (App.locationselected != null)
                {
                    // Setting the toggle to false here only notifies; it does not touch the
                    // pending choice that is committed next.
                    if (IsChecked)
                    {
                        IsChecked = false;
                    }
                    App.LocationId = App.locationselected.locationId;
                    App.LocationName = App.locationselected.name;
                    await _navigationService.GoBack();
                }
                else
                {
                    if (IsChecked)
                    {
                        App.LocationId = "all";
                        App.LocationName = "All Location";
                        await _navigationService.GoBack();
                    }
                }
            }
            catch (Exception ex)
            {

            }
            IsTap = false;
        }

        /// <summary>
        /// Fetches locations and applies the default choice. When offline it shows a popup and
        /// stops; an empty App.AccessToken stops it silently. The finally block resets IsTap and
        /// IsBusy on every exit path, including the early returns inside the try.
        /// </summary>
        public async Task GetLocationsList()
        {
            try
            {
                string URL;
                RestResponse response;

                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage popupPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await PopupNavigation.Instance.PushAsync(popupPage);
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


                LocationRequestModel locationrequestModel = new LocationRequestModel();
                locationrequestModel.Status = "true";
                URL = "Dashboard/GetdashboardLocationsDetails";
                response = await WebServices.PostData(locationrequestModel, URL);
                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        List<LocationResponseModel> LocationData = JsonConvert.DeserializeObject<List<LocationResponseModel>>(response.response_body);
                        if (LocationData != null)
                        {
                            if (LocationData != null)
                            {
                                // Keeps one row per locationId, taking the first occurrence.
                                // Example: if the body yields ids A, B, A, Distinct gives A, B, so
                                // the first A row is added, followed by B.
                                List<String> LocationDataSelect = LocationData.Select(x => x.locationId).Distinct().ToList();
                                if (LocationDataSelect.Count > 0)
                                {
                                    foreach (var LocationId in LocationDataSelect)
                                    {
                                        _locationList.Add(LocationData.Where(x => x.locationId == LocationId).FirstOrDefault());
                                    }
                                }
                            }
                            LocationList = _locationList;
                            if (LocationList != null)
                            {
                                // Preselects the row whose id matches App.LocationId. When none
                                // matches, for example when App.LocationId is "all" after a login
                                // that returned no location, the all-locations toggle is turned on
                                // instead.
                                var GetDefaultlocation = LocationList.Where(x => x.locationId == App.LocationId).ToList().FirstOrDefault();
                                if (GetDefaultlocation != null)
                                {
                                    SetDefaultLocation(GetDefaultlocation);
                                    // Set here because SetDefaultLocation assigns
                                    // App.locationselected from SelectedLocation rather than from
                                    // its argument.
                                    App.locationselected = GetDefaultlocation;
                                }
                                else
                                {
                                    IsChecked = true;
                                }
                            }
                        }
                        if (!App.IsTestRunning)
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    else
                    {
                        // Status 470 ends the session through Helper.SessionOutLogout. Any other
                        // non-200 status shows the response's ErrorMessage in a popup.
                        if (response.status_code == 470)
                        {
                            await Helper.Helper.SessionOutLogout();
                        }
                        else
                        {
                            var popupPage = new UserDialogsPopUpPage("Notification_Icon", response.ErrorMessage, "OK");
                            await PopupNavigation.Instance.PushAsync(popupPage);
                        }
                    }
                }
                else
                {
                    var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "Try Again");
                    await PopupNavigation.Instance.PushAsync(popupPage);
                    IsBusy = false;
                }
                return;
            }
            catch (Exception ex)
            {
                var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "Try Again");
                await PopupNavigation.Instance.PushAsync(popupPage);
                return;
            }
            finally
            {
                IsTap = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks only the row matching value, using the same two passes as the SelectedLocation
        /// setter, then resets SelectedLocation to null. The all-locations toggle is not changed
        /// here.
        /// </summary>
        public void SetDefaultLocation(LocationResponseModel value)
        {
            try
            {
                if (_locationList != null)
                {
                    foreach (var listitem in _locationList)
                    {
                        if (listitem.IsChecked)
                        {
                            listitem.IsChecked = !listitem.IsChecked;
                        }
                    }
                    foreach (var listitem in _locationList)
                    {
                        if (value.locationId == listitem.locationId)
                        {
                            listitem.IsChecked = !listitem.IsChecked;
                        }
                    }
                }
                App.locationselected = SelectedLocation;
                SelectedLocation = null;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Unchecks every row except those whose locationId equals value's, leaving the matching
        /// rows' state untouched.
        /// </summary>
        public void ResetList(LocationResponseModel value)
        {
            try
            {
                foreach (var listitem in _locationList)
                {
                    if (value.locationId != listitem.locationId)
                    {
                        if (listitem.IsChecked)
                        {
                            listitem.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
