using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace BralaNix.Droid
{
    /// <summary>
    /// The main screen: hosts the Forms app. SplashScreen starts it.
    /// </summary>
    [Activity(Label = "BralaNix", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            UserDialogs.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
