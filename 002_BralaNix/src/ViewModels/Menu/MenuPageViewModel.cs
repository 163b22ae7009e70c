/*
 * Backs the side menu: it shows the app version and user name, and offers commands that go back or
 * open the change-password, dashboard, contact, terms and privacy pages. A private IsTap field,
 * separate from the base class's IsTap property, ignores taps while a navigation is running.
 * IsBack is shared by the close and sign-out commands, so when it is already set the next trigger
 * only clears it. Sign-out closes all open popups, asks for confirmation through UserDialogs, and
 * on yes clears the stored session and makes the login page the root. Switching IsToggled on
 * dismisses a pending confirmation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using BralaNix.Services;
using BralaNix.ViewModels.ChangePassword;
using BralaNix.ViewModels.LogIn;
using BralaNix.Views.PacePage;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace BralaNix.ViewModels.Menu
{
    public class MenuPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Handle to the open sign-out confirmation dialog. ExecuteNotificationsCommand disposes
        /// it, which closes the dialog, and then sets it to null.
        /// </summary>
        IDisposable disposable;
        /// <summary>
        /// Plain field that hides the base IsTap property, so changing it raises no
        /// PropertyChanged. Every command in this class checks and sets this field.
        /// </summary>
        bool IsTap = false;
        private readonly INavigationService _navigationService;
        bool _IsToggled;
        /// <summary>
        /// Set by a completed close or by a sign-out that showed its dialog. While it is true, the
        /// next close or sign-out only resets it and returns without acting.
        /// </summary>
        bool _IsBack = false;
        bool _IsCloseCmd = false;
        bool _IsSignoutCmd = false;



        public MenuPageViewModel()
        {
            // The shared navigation service is read once here, so App.NavigationService must
            // already be set when this view model is created.
            _navigationService = App.NavigationService;
        }
        public string AppVersion
        {
            // Joins version and build with a dot: version 1.2 and build 5 give "1.2.5".
            get { return AppInfo.VersionString + "." + AppInfo.BuildString; }
        }


        /// <summary>
        /// The setter raises PropertyChanged even when the value does not change, unlike
        /// SetProperty. Setting it to true also closes any open sign-out confirmation.
        /// </summary>
        public bool IsToggled
        {
            get { return _IsToggled; }
            set
            {
                _IsToggled = value;
                OnPropertyChanged(nameof(IsToggled));

                if (value)
                    ExecuteNotificationsCommand();
            }
        }
        public bool IsBack
        {
            get { return _IsBack; }
            set
            {
                _IsBack = value;
                OnPropertyChanged(nameof(IsBack));
            }
        }
        public bool IsCloseCmd
        {
            get { return _IsCloseCmd; }
            set
            {
                _IsCloseCmd = value;
                OnPropertyChanged(nameof(IsCloseCmd));
            }
        }
        public bool IsSignoutCmd
        {
            get { return _IsSignoutCmd; }
            set
            {
                _IsSignoutCmd = value;
                OnPropertyChanged(nameof(IsSignoutCmd));
            }
        }
        public string UserName
        {
            get
            {
                // Returns a single space when App.UserName is null or empty. The value is read
                // again on each get, but nothing here raises a change notification when
                // App.UserName changes.
                if (string.IsNullOrEmpty(App.UserName))
                {
                    return (" ");
                }
                else
                {
                    return App.UserName;
                }

            }

        }
        /// <summary>
        /// Only disposes the stored dialog handle and forgets it. Nothing is awaited, and with no
        /// dialog open the call does nothing.
        /// </summary>
        public async void ExecuteNotificationsCommand()
        {
            if (disposable != null)
            {
                disposable.Dispose();
                disposable = null;
            }
        }
        #region CloseCommand
        private Command _CloseCommand;
        public Command CloseCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned
                // afterwards. Every command property below follows this pattern.
                return _CloseCommand ?? (_CloseCommand = new Command(async () =>
                       await ExecuteCloseCommand()));
            }
        }
        /// <summary>
        /// Alternates between two outcomes. When IsBack is false, it navigates back, leaves IsBack
        /// true and sets IsCloseCmd. The next call sees IsBack true, clears both flags and returns
        /// without navigating.
        /// </summary>
        async Task ExecuteCloseCommand()
        {
            if (IsTap)
                return;
            if (IsBack)
            {
                IsTap = false;
                IsBack = false;
                return;
            }
            IsTap = true;
            IsBack = true;
            // IsBack stays true after this navigation; it is cleared only by the next close or
            // sign-out, or by ConfirmExit.
            await _navigationService.GoBack();
            IsTap = false;
            IsCloseCmd = true;
        }
        #endregion
        #region ChangePasswordCommand
        private Command _ChangePasswordCommand;
        public Command ChangePasswordCommand
        {
            get
            {
                return _ChangePasswordCommand ?? (_ChangePasswordCommand = new Command(async () =>
                       await ExecuteChangePasswordCommand()));
            }
        }
        async Task ExecuteChangePasswordCommand()
        {
            if (IsTap)
                return;
            IsTap = true;

            // Other menu taps are ignored until this navigation task completes, and then IsTap is
            // released.
            await _navigationService.NavigateAsync("ChangePasswordPage", true);
            IsTap = false;
        }
        #endregion
        #region LocationPerCommand
        private Command _LocationPerCommand;
        public Command LocationPerCommand
        {
            get
            {
                return _LocationPerCommand ?? (_LocationPerCommand = new Command(async () =>
                       await ExecuteLocationPerCommand()));
            }
        }
        async Task ExecuteLocationPerCommand()
        {
            if (IsTap)
                return;
            IsTap = true;
            await _navigationService.NavigateAsync("DashboardPage", true);
            IsTap = false;
        }
        #endregion
        #region AboutUsCommand
        private Command _AboutUsCommand;
        public Command AboutUsCommand
        {
            get
            {
                return _AboutUsCommand ?? (_AboutUsCommand = new Command(async () =>
                       await ExecuteAboutUsCommand()));
            }
        }
        async Task ExecuteAboutUsCommand()
        {
            if (IsTap)
                return;
            IsTap = true;
            // Same guard as the other page commands; this entry opens the page registered as
            // ContactUsPage.
            await _navigationService.NavigateAsync("ContactUsPage", true);
            IsTap = false;

        }
        #endregion

        #region TCCommand
        private Command _TCCommand;
        public Command TCCommand
        {
            get
            {
                return _TCCommand ?? (_TCCommand = new Command(async () =>
                       await ExecuteTCCommand()));
            }
        }
        async Task ExecuteTCCommand()
        {
            if (IsTap)
                return;
            IsTap = true;
            await _navigationService.NavigateAsync("TermsOfUsePage", true);
            IsTap = false;


        }
        #endregion
        #region PrivacyPolicyCommand
        private Command _PrivacyPolicyCommand;
        public Command PrivacyPolicyCommand
        {
            get
            {
                return _PrivacyPolicyCommand ?? (_PrivacyPolicyCommand = new Command(async () =>
                       await ExecutePPommand()));
            }
        }
        async Task ExecutePPommand()
        {
            if (IsTap)
                return;
            IsTap = true;
            await _navigationService.NavigateAsync("PrivacyPolicyPage", true);
            IsTap = false;


        }
        #endregion
        #region SignoutCommand
        private Command _signoutCommand;
        public Command SignoutCommand
        {
            get
            {
                // Unlike the other commands, this lambda calls an async void method. The command
                // returns before the confirmation appears, and exceptions stay inside that method.
                return _signoutCommand ?? (_signoutCommand = new Command(() =>
                       ExecuteSignoutCommand()));
            }
        }
        /// <summary>
        /// Shows a yes/no confirmation unless IsBack is already set, in which case it only clears
        /// IsTap and IsBack. The user's answer is handled later in ConfirmExit.
        /// </summary>
        async void ExecuteSignoutCommand()
        {
            try
            {
                if (IsTap)
                    return;
                IsTap = true;
                if (IsBack)
                {
                    IsTap = false;
                    IsBack = false;
                    return;
                }
                IsBack = true;
                // IsBack and IsSignoutCmd are set before the dialog appears, so a second sign-out
                // or close before the answer only clears IsBack.
                IsSignoutCmd = true;
                // All open popups are removed before the confirmation is shown.
                if (PopupNavigation.Instance.PopupStack.Any())
                {
                    await PopupNavigation.Instance.PopAllAsync();
                }
                ConfirmConfig alert = new ConfirmConfig();
                alert.UseYesNo();
                alert.SetTitle("BralaNix");
                alert.Message = "Are you sure you want to logout?";
                // ConfirmExit receives the answer. The returned handle is kept so
                // ExecuteNotificationsCommand can dispose the dialog.
                alert.OnAction = ConfirmExit;
                disposable = UserDialogs.Instance.Confirm(alert);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // IsTap is released once the dialog is shown, not when the user answers. Any
                // exception above is swallowed.
                IsTap = false;
            }
        }
        /// <summary>
        /// On yes, removes the six session keys from Application.Properties and saves them. It then
        /// clears the user name and makes the login page the root. On either answer it resets IsTap
        /// and IsBack so close and sign-out work again.
        /// </summary>
        async void ConfirmExit(bool IsConfirmed)
        {
            if (IsConfirmed)
            {
                Application.Current.Properties.Remove("Widgets");
                Application.Current.Properties.Remove("LocationId");
                Application.Current.Properties.Remove("AccessToken");
                Application.Current.Properties.Remove("LocationName");
                Application.Current.Properties.Remove("userName");
                Application.Current.Properties.Remove("CustomerCode");
                await Application.Current.SavePropertiesAsync();
                App.UserName = string.Empty;
                // The new root NavigationPage comes from the view navigation service.
                // App.AppNavigation is then pointed at its Navigation, so later navigation uses
                // the new stack.
                Application.Current.MainPage = (NavigationPage)((ViewNavigationService)App.NavigationService).SetRootPage("LogInPage");
                Application.Current.MainPage.BackgroundColor = Color.FromHex("#2665BA");
                ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
                App.AppNavigation = Application.Current.MainPage.Navigation;
            }
            IsTap = false;
            IsBack = false;
        }

        #endregion
    }
}
