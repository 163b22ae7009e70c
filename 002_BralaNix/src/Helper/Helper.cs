/*
 * Small static helpers: a power-of-ten builder, an email pattern test and the session-expiry flow.
 * SessionOutLogout only shows a popup and attaches Popuppage_OkayEvent to its OkayEvent. The
 * sign-out work runs later, when the user taps OK. That handler clears the saved session keys from
 * Application.Current.Properties and persists the change. It then replaces the main page with the
 * login page and points App.AppNavigation at it.
 */
using System;
using System.Threading.Tasks;
using BralaNix.Views.PopUp;
using Xamarin.Forms;

namespace BralaNix.Helper
{
    public class Helper
    {
        public Helper()
        {
            
        }

        /// <summary>
        /// Builds the number as text, "1" followed by count+1 zeros, so the result is 10^(count+1).
        /// Count 0 gives 10, count 2 gives 1000, and any negative count gives 10. Count 9 gives
        /// "10000000000", which is past int.MaxValue, so Convert.ToInt32 throws OverflowException
        /// outside the try.
        /// </summary>
        public static int GetDevidedValue(int count)
        {
            string divide = "10";

            try
            {
                for (int i = 0; i < count; i++)
                {
                    divide = divide + "0";
                }
            }
            catch (Exception)
            {

            }

            return Convert.ToInt32(divide);
        }

        /// <summary>
        /// The domain must end in one or more dot-separated parts of 2 or more word characters, and
        /// the name before the @ may hold a plus sign. A null
        /// email throws inside the try and returns false.
        /// </summary>
        public static bool CheckEmailFormat(string email)
        {

            try
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^([\w\.\-\+]+)@([\w\-]+)((\.(\w){2,})+)$");
                var match = regex.Match(email);
                return match.Success;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static async Task SessionOutLogout()
        {
            UserDialogsPopUpPage popup = new UserDialogsPopUpPage("Notification_Icon", "Session has been expired, please login again.", "OK");
            popup.OkayEvent += Popuppage_OkayEvent;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Runs when the user taps OK. Properties are saved before the page swap so the removed
        /// keys stay removed. App.AppNavigation is read from MainPage after the assignment, so it
        /// refers to the new login page's navigation.
        /// </summary>
        private static async void Popuppage_OkayEvent(object sender, EventArgs e)
        {
            if (Application.Current.Properties.ContainsKey("Widgets"))
            {
                Application.Current.Properties.Remove("Widgets");
            }
            if (Application.Current.Properties.ContainsKey("LocationId"))
            {
                Application.Current.Properties.Remove("LocationId");
            }
            if (Application.Current.Properties.ContainsKey("AccessToken"))
            {
                Application.Current.Properties.Remove("AccessToken");
            }
            if (Application.Current.Properties.ContainsKey("LocationName"))
            {
                Application.Current.Properties.Remove("LocationName");
            }
            if (Application.Current.Properties.ContainsKey("userName"))
            {
                Application.Current.Properties.Remove("userName");
            }
            await App.Current.SavePropertiesAsync();
            App.UserName = string.Empty;
            var page = (NavigationPage)((Services.ViewNavigationService)App.NavigationService).SetRootPage("LogInPage");
            page.BackgroundColor = Xamarin.Forms.Color.FromHex("#2665BA");
            page.BarTextColor = Color.White;
            Application.Current.MainPage = page;
            App.AppNavigation = Application.Current.MainPage.Navigation;
        }
    }
}
