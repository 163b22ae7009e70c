/*
 * Code-behind for a change-password page that makes its own view model the binding context and
 * copies its IsButtonEnable onto btnCP. A MessagingCenter "ChangePassword" message whose value is
 * true triggers back navigation. Taps toggle masking on both password fields.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BralaNix.ViewModels.ChangePassword;
using System.ComponentModel;
using BralaNix.Services;

namespace BralaNix.Views.ChangePassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        ChangePasswordViewModel viewModel;
        readonly INavigationService _navigationService;

        public ChangePasswordPage()
        {
            InitializeComponent();
            _navigationService = App.NavigationService;
            BindingContext = viewModel = new ChangePasswordViewModel();
            btnCP.BackgroundColor = Color.FromHex("#b3b9c6");
            btnCP.TextColor = Color.White;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Set after the handler is attached, so any PropertyChanged raised here reaches btnCP.
            viewModel.IsButtonEnable = false;

            // Clears an earlier identical subscription first so one message runs GoBack once.
            MessagingCenter.Unsubscribe<object, bool>("Popup", "ChangePassword");
            MessagingCenter.Subscribe<object, bool>("Popup", "ChangePassword", async (obj, val) => 
            {
                if (val)
                {
                    await _navigationService.GoBack();
                }
            });
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsButtonEnable")
            {
                btnCP.IsEnabled = viewModel.IsButtonEnable; 
            }
        }

        void Close_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
            // Stops the message from navigating after the page is closed.
            MessagingCenter.Unsubscribe<object, bool>("Popup", "ChangePassword");
        }

        void Password_Tapped(object sender, EventArgs e)
        {
            // The label names the action the next tap performs: "Hide" while the text is visible.
            if (passwordtxt.IsPassword)
            {
                passwordtxt.IsPassword = false;
                lblShow.Text = "Hide";
            }
            else
            {
                passwordtxt.IsPassword = true;
                lblShow.Text = "Show";
            }
        }

        void ConfirmPassword_Tapped(object sender, EventArgs e)
        {
            if (repasswordtxt.IsPassword)
            {
                repasswordtxt.IsPassword = false;
                lblConfirmShow.Text = "Hide";
            }
            else
            {
                repasswordtxt.IsPassword = true;
                lblConfirmShow.Text = "Show";
            }
        }

		bool IsTap;
		protected override bool OnBackButtonPressed()
		{
			// The first press returns false so default back navigation runs. Later presses return
			// true and are consumed, since IsTap is never reset.
			if (IsTap)
				return true;
			else
				IsTap = true;

			return false;
		}
	}
}
