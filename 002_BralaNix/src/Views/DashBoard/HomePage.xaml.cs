/*
 * Drives a dashboard page that shows or hides widget frames according to the app-wide dashboard
 * setting list. The constructor binds a view model and listens to its property changes, and a
 * change to "dashBoardModel" or "IsSettings" reapplies frame visibility on the UI thread. On each
 * appearance, open popups are closed. With no connection a notice popup is shown and work stops.
 * Otherwise the frames are hidden, the location label is filled, the view model's reset command
 * runs on a background thread, and visibility is reapplied. The hardware back button is
 * intercepted so the user must confirm before the app closes.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using BralaNix.Helper;
using BralaNix.ViewModels.DashBoard;
using BralaNix.Views.PopUp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.DashBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// The view model is both the binding context and the source of property-change events, and
        /// is kept so its reset command can be run.
        /// </summary>
        private ViewModels.DashBoard.HomePageViewModel vd;
        /// <summary>
        /// When true, the back button is swallowed without showing the exit dialog.
        /// </summary>
        private bool IsTap = false;

        public HomePage()
        {
            InitializeComponent();
            this.BindingContext = vd = new ViewModels.DashBoard.HomePageViewModel();
            vd.PropertyChanged += Vd_PropertyChanged;
        }

        /// <summary>
        /// Property names are matched as literal strings, so renaming either view model property
        /// would stop this refresh. The event may arrive off the UI thread, for example from the
        /// reset run in Task.Run, which is why frame changes are marshalled to the main thread.
        /// </summary>
        private void Vd_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "dashBoardModel")
            {
                Device.BeginInvokeOnMainThread(() => { ShowWidget(); });
            }
            else if (e.PropertyName == "IsSettings")
            {
                Device.BeginInvokeOnMainThread(() => { ShowWidget(); });
            }

        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Any popup still open is closed first, so the page starts with an empty popup
                // stack.
                if (PopupNavigation.Instance.PopupStack.Any())
                    await PopupNavigation.Instance.PopAllAsync(true);

                if (!App.IsConnected)
                {
                    var popupPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await PopupNavigation.Instance.PushAsync(popupPage);
                    // Returning here skips hiding the frames and the reset, so the frames keep
                    // whatever visibility they had before.
                    return;
                }
                // Every frame starts hidden, and ShowWidget below turns on only those listed in
                // the settings.
                frmASP.IsVisible = false;
                frmCarwashed.IsVisible = false;
                frmlabor.IsVisible = false;
                frmlaborPercentage.IsVisible = false;
                frmMembershipt.IsVisible = false;
                frmPace.IsVisible = false;
                frmReplication.IsVisible = false;
                frmSales.IsVisible = false;

                if (!string.IsNullOrEmpty(App.LocationName))
                {
                    Locationtxt.Text = App.LocationName;
                }

                // Execute runs on a thread-pool thread, and because it is awaited, ShowWidget runs
                // only after Execute returns.
                await Task.Run(() =>
                {
                    vd.ResetCommand.Execute(null);
                });

                ShowWidget();
            }
            catch (Exception ex)
            {
                var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await PopupNavigation.Instance.PushAsync(popupPage);
            }
        }

        /// <summary>
        /// Every path returns true, which cancels the default back navigation. The confirm dialog
        /// does not block, and the answer is delivered to ConfirmExit.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsTap == true)
                return true;
            if (PopupNavigation.Instance.PopupStack.Any())
                PopupNavigation.Instance.PopAllAsync(true);
            var config = new ConfirmConfig();
            config.UseYesNo();
            config.SetTitle("BralaNix");
            config.Message = "Are you sure you want to exit the application?";
            config.OnAction = ConfirmExit;
            UserDialogs.Instance.Confirm(config);
            return true;
        }

        /// <summary>
        /// Only a Yes answer closes the app, through the platform's ICloseApplication service. A No
        /// answer leaves the page as it is.
        /// </summary>
        void ConfirmExit(bool IsConfirmed)
        {
            if (IsConfirmed)
            {
                DependencyService.Get<ICloseApplication>().CloseApp();
            }
        }



        /// <summary>
        /// Removes the first LogInPage found in the navigation stack. The break ends the loop right
        /// after the stack is modified, and any error is ignored.
        /// </summary>
        void RemoveLoginPage()
        {
            try
            {
                foreach (var page in Navigation.NavigationStack)
                {
                    if (page.GetType() == typeof(LogIn.LogInPage))
                    {
                        Navigation.RemovePage(page);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A frame is visible exactly when App.listDashBordSetting has an entry with the matching
        /// widgetId. For example, a list with ids 1 and 5 shows frmSales and frmPace and hides the
        /// other five frames here.
        /// </summary>
        private void ShowWidget()
        {
            try
            {
                if (App.listDashBordSetting.Where(w => w.widgetId == 10).FirstOrDefault() != null)
                    frmCarwashed.IsVisible = true;
                else
                    frmCarwashed.IsVisible = false;


                if (App.listDashBordSetting.Where(w => w.widgetId == 1).FirstOrDefault() != null)
                    frmSales.IsVisible = true;
                else
                    frmSales.IsVisible = false;

                if (App.listDashBordSetting.Where(w => w.widgetId == 8).FirstOrDefault() != null)
                    frmlaborPercentage.IsVisible = true;
                else
                    frmlaborPercentage.IsVisible = false;

                if (App.listDashBordSetting.Where(w => w.widgetId == 12).FirstOrDefault() != null)
                    frmASP.IsVisible = true;
                else
                    frmASP.IsVisible = false;

                if (App.listDashBordSetting.Where(w => w.widgetId == 5).FirstOrDefault() != null)
                    frmPace.IsVisible = true;
                else
                    frmPace.IsVisible = false;

                if (App.listDashBordSetting.Where(w => w.widgetId == 11).FirstOrDefault() != null)
                    frmMembershipt.IsVisible = true;
                else
                    frmMembershipt.IsVisible = false;
                    
                if (App.listDashBordSetting.Where(w => w.widgetId == 4).FirstOrDefault() != null)
                    frmReplication.IsVisible = true;
                else
                    frmReplication.IsVisible = false;
            }
            catch (Exception ex)
            {

            }
        }
    }
}
