/*
 * Backs the restore-password screen. The constructor and the setters of the user name and email
 * fields rerun CheckAllFields, so IsButtonEnable is true only when both fields are non-empty.
 * RestorePasswordCommand checks connectivity, both fields and the email format through
 * Helper.CheckEmailFormat. On success it sets IsRestorePwd and navigates to
 * DetailsRestorePasswordPage; no request is sent from here. BackCommand returns to the previous
 * page, and both commands share the IsTap guard.
 */
using System;
using System.Threading.Tasks;
using BralaNix.Services;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.ViewModels.LogIn
{
    public class RestorePasswordViewModel : BaseViewModel
    {
        readonly INavigationService _navigationService;

        /// <summary>
        /// Re-entry guard; while it is set, both commands return at once.
        /// </summary>
        private bool IsTap;

        public RestorePasswordViewModel()
        {
            _navigationService = App.NavigationService;
            // Starts the button disabled, since both fields begin empty.
            CheckAllFields();
        }

        private string _Email = string.Empty;
        public string Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                OnPropertyChanged(nameof(Email));
                CheckAllFields();
            }
        }

        private string _UserName = string.Empty;
        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged(nameof(UserName));
                CheckAllFields();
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

        /// <summary>
        /// Set to true just before moving to the details page; nothing here sets it back to false.
        /// </summary>
        private bool _IsRestorePwd;
        public bool IsRestorePwd
        {
            get { return _IsRestorePwd; }
            set
            {
                _IsRestorePwd = value;
                OnPropertyChanged(nameof(IsRestorePwd));
            }
        }

        Command _RestorePasswordCommand;
        public Command RestorePasswordCommand => _RestorePasswordCommand ?? (_RestorePasswordCommand = new Command(() => ExecuteRestorePasswordCommand()));

        /// <summary>
        /// Checks run in this order: connectivity, user name, empty email, then email format. Each
        /// failure shows a popup and releases IsTap. Example: a filled user name with an email that
        /// CheckEmailFormat rejects ends at the "valid email address" popup with a Try Again
        /// button.
        /// </summary>
        private async void ExecuteRestorePasswordCommand()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                string email = Email;
                // The format result is computed up front, before the connectivity and empty-field
                // checks, and is only read in the last step.
                bool validEmail = Helper.Helper.CheckEmailFormat(email);

                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage popupPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(UserName))
                {
                    var userinput_popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter username.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userinput_popupPage);
                    IsTap = false;
                    return;
                }

                if (string.IsNullOrEmpty(Email))
                {
                    var userinput_popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter email.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userinput_popupPage);
                    IsTap = false;
                    return;
                }

                if (!string.IsNullOrEmpty(Email))
                {
                    if (validEmail)
                    {
                        IsRestorePwd = true;
                        // IsTap is released only after NavigateAsync completes.
                        await _navigationService.NavigateAsync("DetailsRestorePasswordPage", true);
                        IsTap = false;
                    }
                    else
                    {
                        var popupPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter valid email address", "Try Again");
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
                        IsTap = false;
                    }
                }
                else
                {
                    var popupPage = new UserDialogsPopUpPage("Notification_Icon", "The username does not match with the records in our database.", "Try Again");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupPage);
                    IsTap = false;
                }
                return;
            }
            catch (Exception ex)
            {
                // An exception only releases the guard; no popup is shown.
                IsTap = false;
            }
        }

        Command _BackCommand;
        public Command BackCommand => _BackCommand ?? (_BackCommand = new Command(async () => await ExecuteBackCommand()));

        /// <summary>
        /// IsTap is cleared after the try, whether GoBack succeeds or throws.
        /// </summary>
        private async Task ExecuteBackCommand()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                await _navigationService.GoBack();
            }
            catch (Exception ex)
            {

            }
            IsTap = false;
        }

        /// <summary>
        /// Enables the button only when both user name and email are non-empty. The email format is
        /// checked only when the command runs, not here.
        /// </summary>
        private void CheckAllFields()
        {
            try
            {
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Email))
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
