/*
 * Lets the user pick either one location or all locations, keeping the shared choice in
 * App.locationselected and the "all" state in the view model's IsChecked. Picking a row stores it,
 * resets the view model's list around it and clears IsChecked, while the all checkbox clears the
 * stored location and forces IsChecked on. View model changes to IsChecked are copied onto chkAll
 * through PropertyChanged. Each time the page appears it loads locations, or shows a popup when
 * offline.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using BralaNix.ViewModels.Location;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.Location
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : ContentPage
    {
        private ViewCell lastCell;
        /// <summary>
        /// Set while popups are closing, so repeated back presses are absorbed until PopAllAsync
        /// completes.
        /// </summary>
        private bool IsTap;
        private LocationPageViewModel viewModel;

        public LocationPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new LocationPageViewModel();
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsChecked is mirrored, so chkAll follows the view model, for example when it is
            // unchecked after a single row is picked.
            if(e.PropertyName == "IsChecked")
            {
                chkAll.IsChecked = viewModel.IsChecked;
            }
        }

        //Check All Tapped Event

        void Viewalllocations_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    
                    // Both branches set IsChecked to true, so a tap always turns "all" on and
                    // never off.
                    if (!viewModel.IsChecked)
                    {
                        viewModel.IsChecked = true;

                    }
                    else
                    {
                        viewModel.IsChecked = true;
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (viewModel != null)
                {
                    if (!App.IsConnected)
                    {
                        var userAlertPopUp = new PopUp.UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                        await PopupNavigation.Instance.PushAsync(userAlertPopUp, true);
                        return;
                    }
                    
                    // The load runs on a worker thread and is awaited, so its exceptions reach the
                    // catch below.
                    await Task.Run(async () => { await viewModel.GetLocationsList(); });
                }
            }
            catch (Exception)
            {
            }
        }

        void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    var chk = sender as CheckBox;
                    // Each row's checkbox is bound to its location item, which is what gets stored
                    // as the selection.
                    var binderDataLoc = chk.BindingContext as Models.LocationResponseModel;
                    if (e.Value == true)
                    {
                        
                        if (chk.IsChecked)
                        {
                            App.locationselected = binderDataLoc;
                            viewModel.ResetList(binderDataLoc);
                            viewModel.IsChecked = false;
                        }
                    }
                    else
                    {
                        // Unchecking the row that is currently selected re-checks it, so the
                        // selection cannot be cleared this way: with location 5 selected,
                        // unchecking row 5 snaps back, while unchecking row 7 stays unchecked.
                        if (App.locationselected != null)
                        {
                            if (App.locationselected.locationId == binderDataLoc.locationId)
                            {
                                chk.IsChecked = true;
                            }
                            
                        }
                        else
                        {
                            chk.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        protected override bool OnBackButtonPressed()
        {
            if (IsTap)
            {
                // Returning true consumes the press, so the page stays put while popups close.
                return true;
            }
            IsTap = true;
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAllAsync(true).ContinueWith(t => IsTap = false);
                return true;
            }
            IsTap = false;
            // No popups are open, so default back navigation proceeds.
            return false;
        }
        void CheckBox_CheckedChanged_1(object sender, CheckedChangedEventArgs e)
        {
            var chk = sender as CheckBox;
            // With "all" on, or with chk newly checked, the selection is cleared and both flags
            // end up true, so unchecking chkAll is undone. When both are false, as after a row is
            // picked, nothing changes.
            if (viewModel.IsChecked && chk.IsChecked==false)
            {
                App.locationselected = null;
                viewModel.IsChecked = true;
                chk.IsChecked = true;
            }
            else if (viewModel.IsChecked && chk.IsChecked == true)
            {
                App.locationselected = null;
                viewModel.IsChecked = true;

                chk.IsChecked = true;
            }
            else if (viewModel.IsChecked == false && chk.IsChecked == true)
            {
                App.locationselected = null;
                viewModel.IsChecked = true;
                chk.IsChecked = true;
            }


        }
    }
}
