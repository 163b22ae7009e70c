/*
 * Backs a change-password form that checks a username, password and confirmation and reports the
 * outcome through popups. Every field setter re-runs CheckAllFields, so IsButtonEnable tracks
 * whether all three fields are filled. The command checks connectivity, then each field, then that
 * the two passwords match. On success it sets IsChangedpwd, copies UserName into App.UserName and
 * shows a success popup.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using BralaNix;
using BralaNix.Services;
using BralaNix.Views.PopUp;

namespace BralaNix.ViewModels.ChangePassword
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        #region Private Variable

        string _UserName = string.Empty;
        string _Password = string.Empty;
        string _VerifyPassword = string.Empty;
        /// <summary>
        /// Re-entry guard for the change-password command, cleared in its finally block.
        /// </summary>
        bool IsTap;
        bool _IsButtonEnable;
        bool _IsChangedpwd;

        Command _ChangePasswordCommand;

        #endregion

        #region Public Property        
            
        public ChangePasswordViewModel()
        {
            // With all three fields empty this sets IsButtonEnable to false and raises its change
            // notification.
            CheckAllFields();
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
                OnPropertyChanged(nameof(UserName));
                // Re-evaluates the button state on every keystroke in any of the three fields.
                CheckAllFields();
            }
        }

        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
                OnPropertyChanged(nameof(Password));
                CheckAllFields();
            }
        }

        public string VerifyPassword
        {
            get
            {
                return _VerifyPassword;
            }
            set
            {
                _VerifyPassword = value;
                OnPropertyChanged(nameof(VerifyPassword));
                CheckAllFields();
            }
        }

        public bool IsButtonEnable
        {
            get
            {
                return _IsButtonEnable;
            }
            set
            {
                _IsButtonEnable = value;
                OnPropertyChanged(nameof(IsButtonEnable));
            }
        }

        public bool IsChangedpwd
        {
            get
            {
                return _IsChangedpwd;
            }
            set
            {
                _IsChangedpwd = value;
                OnPropertyChanged(nameof(IsChangedpwd));
            }
        }
        #endregion
        #region Command

        /// <summary>
        /// Gets the change password command.
        /// </summary>
        public Command ChangePasswordCommand
        {
            // The handler is async void, so the command does not wait for it; exceptions are
            // caught inside it.
            get { return _ChangePasswordCommand ?? (_ChangePasswordCommand = new Command(() => ExecuteChangePasswordCommand())); }
        }
        /// <summary>
        /// Executes the change password command.
        /// </summary>
        async void ExecuteChangePasswordCommand()
        {
            try
            {
                if (IsTap)
                {
                    return;
                }
                IsTap = true;

                if (!App.IsConnected)
                {
                    UserDialogsPopUpPage noIntenetPopUpPage = new UserDialogsPopUpPage("Notification_Icon", " Internet not available", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(noIntenetPopUpPage);
                    // This return is inside the try, so the finally block releases IsTap and the
                    // user can tap again.
                    return;
                }

                // The checks repeat the button rule so the command rejects empty input on its own.
                // They run in order, so only the first missing field (username, then password,
                // then verify) is reported.
                if (string.IsNullOrEmpty(UserName))
                {
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter username.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                    return;
                }
                if (string.IsNullOrEmpty(Password))
                {
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter password.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                    return;
                }
                if (string.IsNullOrEmpty(VerifyPassword))
                {
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter verify password.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                    return;
                }

                // Ordinal, case-sensitive comparison: "Secret1" and "secret1" do not match.
                if (Password != VerifyPassword)
                {
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Please enter correct confirm password.", "OK");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                    return;
                }
                else
                {
                    IsChangedpwd = true;
                    // Stores the entered username globally so it is available outside this view
                    // model.
                    App.UserName = UserName;
                    UserDialogsPopUpPage userDialogsPopUpPage = new UserDialogsPopUpPage("Notification_Icon", "Your password has been changed successfully!", "OK")
                    {
                        IsSuccessAlert = true,
                    };
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(userDialogsPopUpPage);
                    return;
                }    

            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsTap = false;
            }
        }

        /// <summary>
        /// Enables the button only when all fields are filled in.
        /// </summary>
        void CheckAllFields()
        {
            try
            {
                // string.IsNullOrEmpty counts whitespace as filled, so a field holding only " "
                // still enables the button.
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(VerifyPassword))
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
                return;
            }
        }
        #endregion
    }
}
