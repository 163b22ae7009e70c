/*
 * Runs the owner login screen: three bound fields (user name, the organization code held in
 * callingApplication, and password) plus a RememberMe flag. The constructor and every field setter
 * rerun CheckAllFields, so IsButtonEnable tracks whether all three fields are non-empty.
 * LoginCommand posts the credentials to Login/OwnerLogin. On success it stores the session in App
 * statics and Application.Current.Properties, then replaces the main page with a HomePage
 * navigation root. The commands share the IsTap flag, so repeated taps are dropped while one runs.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BralaNix.Models;
using BralaNix.Models.RestResponse;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.LogIn
{
    public class LogInPageViewModel : BaseViewModel
    {
        readonly INavigationService _navigationService;

        /// <summary>
        /// Re-entry guard for LoginCommand and ForgotPasswordCommand; while it is true, both
        /// commands return immediately.
        /// </summary>
        private bool IsTap;

        public LogInPageViewModel()
        {
            _navigationService = App.NavigationService;
            // Sets the initial button state; with all fields empty, the button starts disabled.
            CheckAllFields();
        }

        private string _userName = string.Empty;
        public string userName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(userName));
                CheckAllFields();
            }
        }

        private string _callingApplication = string.Empty;
        public string callingApplication
        {
            get { return _callingApplication; }
            set
            {
                _callingApplication = value;
                OnPropertyChanged(nameof(callingApplication));
                CheckAllFields();
            }
        }

        private string _Password = string.Empty;
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged(nameof(Password));
                CheckAllFields();
            }
        }

        /// <summary>
        /// Decides, on a successful login, whether the user name, organization code and password
        /// are kept or removed.
        /// </summary>
        private bool _RememberMe;
        public bool RememberMe
        {
            get { return _RememberMe; }
            set
            {
                _RememberMe = value;
                OnPropertyChanged(nameof(RememberMe));
            }
        }

        private bool _IsButtonEnable;
        public bool IsButtonEnable
        {
            get { return _IsButtonEnable; }
            set
            {
                _IsButtonEnable = value;
                OnPropertyChanged(nameof(IsButtonEnable));
            }
        }

        Command _LoginCommand;
        /// <summary>
        /// The command is created on first access and reused for later bindings.
        /// </summary>
        public Command LoginCommand => _LoginCommand ?? (_LoginCommand = new Command(async () => await ExecuteLoginCommand()));

        /// <summary>
        /// Validation runs in this order: connectivity, user name, organization code, password. The
        /// first failure shows its popup, releases IsTap and returns.
        /// </summary>
        private async Task ExecuteLoginCommand()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                string URL;
                RestResponse response;

                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage popupPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(userName))
                {
                    var userinput_popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter user.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userinput_popupPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(callingApplication))
                {
                    var Org_popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter organization code.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(Org_popupPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(Password))
                {
                    var password_popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter password", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(password_popupPage);
                    IsTap = false;
                    return;
                }

                // The request body carries the three entered values as typed, without trimming.
                LoginModel LoginModel = new LoginModel();
                LoginModel.userName = userName;
                LoginModel.Password = Password;
                LoginModel.callingApplication = callingApplication;


                // IsBusy is set only after validation passes, so validation failures never show
                // the busy state.
                IsBusy = true;
                // App.CustomerCode takes the organization code before the request and is persisted
                // under "CustomerCode" on success.
                App.CustomerCode = callingApplication;
                URL = "Login/OwnerLogin";
                response = await WebServices.PostDataWith_XCustomerCode(LoginModel, URL);
                if (response != null)
                {
                    if (response.status_code == 200)
                    {
                        LoginResponseModel LoginData = JsonConvert.DeserializeObject<LoginResponseModel>(response.response_body);
                        // A 200 response can still be a refusal: when status is false, the body's
                        // message is shown and nothing is stored.
                        if (LoginData.status)
                        {
                            App.AccessToken = LoginData.accessToken;
                            // If the response has no locationId, the session defaults to id "all"
                            // named "All Locations". If it has one, only App.LocationId changes
                            // and App.LocationName keeps its previous value.
                            if (!string.IsNullOrEmpty(LoginData.locationId))
                                App.LocationId = LoginData.locationId;
                            else
                            {
                                App.LocationId = "all";
                                App.LocationName = "All Locations";
                            }

                            App.UserName = userName;
                            // userId is kept as a string, both here and under "LoginUID".
                            App.UserID = LoginData.userId.ToString();

                            // A remembered login stores the password in SecureStorage and the
                            // other values in application properties. With RememberMe off, all
                            // four entries are removed.
                            if (RememberMe)
                            {
                                Application.Current.Properties["UserID"] = userName;
                                await Xamarin.Essentials.SecureStorage.SetAsync("Password", Password);
                                Application.Current.Properties["callingApplication"] = callingApplication;
                                Application.Current.Properties["RememberMe"] = RememberMe;
                            }
                            else
                            {
                                Application.Current.Properties.Remove("UserID");
                                Xamarin.Essentials.SecureStorage.Remove("Password");
                                Application.Current.Properties.Remove("callingApplication");
                                Application.Current.Properties.Remove("RememberMe");
                            }
                            // These session keys are written on every successful login regardless
                            // of RememberMe. SavePropertiesAsync persists them before the page
                            // switch.
                            Application.Current.Properties["userName"] = userName;
                            Application.Current.Properties["LoginUID"] = LoginData.userId.ToString();
                            Application.Current.Properties["AccessToken"] = App.AccessToken;
                            Application.Current.Properties["LocationId"] = App.LocationId;
                            Application.Current.Properties["LocationName"] = App.LocationName;
                            Application.Current.Properties["CustomerCode"] = App.CustomerCode;

                            await Application.Current.SavePropertiesAsync();
                            // Installs HomePage as a new main page rather than pushing it onto the
                            // current stack. App.AppNavigation is then pointed at the new page's
                            // Navigation.
                            var navPage = (NavigationPage)((ViewNavigationService)App.NavigationService).SetRootPage("HomePage");
                            navPage.BackgroundColor = Color.FromHex("#2665BA");
                            navPage.BarTextColor = Color.White;
                            Application.Current.MainPage = navPage;
                            App.AppNavigation = Application.Current.MainPage.Navigation;
                        }
                        else
                        {
                            var error_popupPage = new UserDialogsPopUpPage("Notification_Icon", Convert.ToString(LoginData.message), "OK");
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(error_popupPage);
                        }
                    }
                    else
                    {
                        // Non-200 bodies are read as ErrorResponseModel. Its message is shown when
                        // isError is set; otherwise the popup shows response.ErrorMessage.
                        ErrorResponseModel ErrorData = JsonConvert.DeserializeObject<ErrorResponseModel>(response.response_body);
                        if (ErrorData.isError)
                        {
                            var popupPage = new UserDialogsPopUpPage("Notification_Icon", ErrorData.message, "OK");
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
                        }
                        else
                        {
                            var errorPopupPage = new UserDialogsPopUpPage("Notification_Icon", response.ErrorMessage, "OK");
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(errorPopupPage);
                        }
                    }
                }
                else
                {
                    // A null response, like an exception below, shows the generic failure popup.
                    var errorPopupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(errorPopupPage);
                }
                return;
            }
            catch (Exception ex)
            {
                var errorPopupPage = new UserDialogsPopUpPage("Notification_Icon", "Unable to process your request.", "OK");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(errorPopupPage);
                return;
            }
            finally
            {
                // Runs after every return inside the try, so the guard and the busy state are
                // cleared on all paths.
                IsTap = false;
                IsBusy = false;
            }
        }

        Command _ForgotPasswordCommand;
        public Command ForgotPasswordCommand => _ForgotPasswordCommand ?? (_ForgotPasswordCommand = new Command(() => ExecuteForgotPasswordCommand()));

        /// <summary>
        /// Keeps IsTap set for 1000 ms after navigation completes, so taps during that second are
        /// ignored.
        /// </summary>
        async void ExecuteForgotPasswordCommand()
        {
            if (IsTap)
            {
                return;
            }
            IsTap = true;
            await _navigationService.NavigateAsync("RestorePasswordPage", true);
            await Task.Delay(1000);
            IsTap = false;
        }

        /// <summary>
        /// Enables the login button only when user name, organization code and password are all
        /// non-empty. Whitespace-only values count as filled.
        /// </summary>
        private void CheckAllFields()
        {
            try
            {
                if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(callingApplication) && !string.IsNullOrEmpty(Password))
                {
                    IsButtonEnable = true;
                }
                else
                {
                    IsButtonEnable = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
