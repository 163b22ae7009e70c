/*
 * Backs a password-restore form by binding a new RestorePasswordViewModel, colouring the submit
 * button grey and copying the view model's IsButtonEnable flag onto the button through a
 * PropertyChanged handler. Two text-changed handlers show a check or error icon beside the name
 * and email entries, and the email one also checks the address format.
 */
using System.ComponentModel;
using BralaNix.Helper;
using BralaNix.ViewModels.LogIn;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BralaNix.CustomControl;
using Color = Xamarin.Forms.Color;

namespace BralaNix.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestorePasswordPage : ContentPage
    {
        bool IsTap;

        RestorePasswordViewModel viewModel;
        public RestorePasswordPage()
        {
            InitializeComponent();
            // A typed reference is kept so the handler can read IsButtonEnable without casting
            // BindingContext.
            this.BindingContext = viewModel = new RestorePasswordViewModel();
            btnCP.BackgroundColor = Color.FromHex("#b3b9c6");
            btnCP.TextColor = Color.White;


            // Removing the handler before adding it keeps it attached only once.
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // This is set after subscribing, so any PropertyChanged it raises reaches the handler
            // and disables btnCP.
            viewModel.IsButtonEnable = false;
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsButtonEnable")
            {
                btnCP.IsEnabled = viewModel.IsButtonEnable;
            }
        }
        void User_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Length > 0)
            {
                nameChk.IsVisible = true;
                nameChk.Source = "Check_Icon";
            }
            else
            {
                // Clearing the text swaps the icon to error but leaves its visibility as it was,
                // so the icon shows only if earlier input made it visible.
                nameChk.Source = "Icon_Error";
            }
        }
        void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Length > 0)
            {
                // A non-empty address that fails the format check gets the error icon rather than
                // the check.
                if (!Helper.Helper.CheckEmailFormat(e.NewTextValue))
                {
                    emailChk.IsVisible = true;
                    emailChk.Source = "Icon_Error";
                }
                else
                {
                    emailChk.IsVisible = true;
                    emailChk.Source = "Check_Icon";
                }
            }
            else
            {
                emailChk.Source = "Icon_Error";
            }
        }
    }
}
