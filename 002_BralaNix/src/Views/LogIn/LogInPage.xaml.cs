/*
 * Code-behind for a login page that binds to a LogInPageViewModel and mirrors some of its state
 * onto named controls. The constructor wires the view model and listens for its property changes,
 * so the button's enabled state follows IsButtonEnable. Each time the page appears, saved
 * credentials are restored when a RememberMe entry exists, and two messaging subscriptions are
 * cleared. Tap and text-change handlers toggle the remember flag, password masking and per-field
 * check or error icons.
 */
using System;
using System.ComponentModel;
using BralaNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BralaNix.ViewModels.LogIn;

namespace BralaNix.Views.LogIn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInPage : ContentPage
    {
        LogInPageViewModel m_ViewModel;
        public LogInPage()
        {
            InitializeComponent();
            // The same instance serves as the binding context and the field, so bindings and
            // code-behind read and write shared state.
            BindingContext = m_ViewModel = new LogInPageViewModel();

            btnCP.BackgroundColor = Color.FromHex("#b3b9c6");
            btnCP.TextColor = Color.White;

            m_ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // This assignment comes after the subscription, so any change notification it raises
            // reaches ViewModel_PropertyChanged and disables btnCP.
            m_ViewModel.IsButtonEnable = false;
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is matched as a literal string, so renaming the property stops the button
            // from updating.
            if(e.PropertyName == "IsButtonEnable")
            {
                btnCP.IsEnabled = m_ViewModel.IsButtonEnable;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Only the presence of the RememberMe key is tested, not its value; stored fields are
            // read as string and become null if another type was saved. The password is kept in
            // the phone's secure storage, not in the properties.
            if (Application.Current.Properties.ContainsKey("RememberMe"))
            {
                if (Application.Current.Properties.ContainsKey("UserID"))
                {
                    m_ViewModel.userName = Application.Current.Properties["UserID"] as string;
                }
                m_ViewModel.Password = await Xamarin.Essentials.SecureStorage.GetAsync("Password");
                if (Application.Current.Properties.ContainsKey("callingApplication"))
                {
                    m_ViewModel.callingApplication = Application.Current.Properties["callingApplication"] as string;
                }
                radiobtn.IsChecked = true;
            }
            else
            {
                radiobtn.IsChecked = false;
            }

            // Removes subscriptions registered with the string "Filter" or "Time" as subscriber,
            // for messages of the same name.
            MessagingCenter.Unsubscribe<System.Object, String>("Filter", "Filter");
            MessagingCenter.Unsubscribe<System.Object, String>("Time", "Time");
        }

        private void CheckBox_Tapped(object sender, EventArgs e)
        {
            if (m_ViewModel != null)
            {
                m_ViewModel.RememberMe = !m_ViewModel.RememberMe;
                // The checkbox is set from the view model after the flip, so the two stay in step.
                radiobtn.IsChecked = m_ViewModel.RememberMe;
            }
        }

        void ShowPassword_Tapped(object sender, EventArgs e)
        {
            if (passwordtxt.IsPassword)
            {
                passwordtxt.IsPassword = false;
                // The label names the next action: "Hide" while the text is visible.
                lblShow.Text = "Hide";
            }
            else
            {
                passwordtxt.IsPassword = true;
                lblShow.Text = "Show";
            }
        }

        void User_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length > 0)
            {
                entrycheck.IsVisible = true;
                entrycheck.Source = "Check_Icon";
            }
            else
            {
                // This handler never hides the icon, so it appears only after something has been
                // typed.
                entrycheck.Source = "Icon_Error";
            }

        }

        void Organization_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length > 0)
            {
                organizationcheck.IsVisible = true;
                organizationcheck.Source = "Check_Icon";
            }
            else
            {
                organizationcheck.Source = "Icon_Error";
            }

        }

        void Password_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (e.NewTextValue.Length > 0)
            {
                passwordcheck.IsVisible = false;
                lblShow.IsVisible = true;
            }
            else
            {
                // A change from null to empty, such as an initial assignment, shows no error; only
                // clearing typed text does.
                if (e.OldTextValue != null)
                {
                    lblShow.IsVisible = false;
                    passwordcheck.IsVisible = true;
                    passwordcheck.Source = "Icon_Error";
                }
            }
        }

    }
}
