/*
 * Shows a popup with an icon, a message and one button, and marks the app as having a popup open
 * until the button is tapped. The tap clears that flag, closes the popup, and sends a
 * "ChangePassword" message if IsSuccessAlert was set. It then raises OkayEvent.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaNix.Views.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDialogsPopUpPage : PopupPage
    {
        public bool IsSuccessAlert = false;

        public event EventHandler OkayEvent;

        public UserDialogsPopUpPage(string IconName, string info, string buttontxt)
        {
            InitializeComponent();
            App.IsPopUpOpen = true;
            IconSource.Source = IconName;
            txtInfo.Text = info;
            OkButton.Text = buttontxt;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            App.IsPopUpOpen = false;
            // This call is not awaited, so the message and OkayEvent can run before the close
            // animation ends.
            PopupNavigation.Instance.PopAsync(true);
            if (IsSuccessAlert)
            {
                MessagingCenter.Send<object, bool>("Popup", "ChangePassword", true);
                MessagingCenter.Unsubscribe<object, bool>("Popup", "ChangePassword");
            }
            if (OkayEvent != null)
                OkayEvent(sender, e);
        }
    }
}
