/*
 * Launcher activity shown with the splash theme that immediately starts MainActivity; NoHistory
 * keeps it off the back stack, so Back never returns to it.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;

namespace BralaNix.Droid
{
    [Activity(Label = "BralaNix", MainLauncher = true, NoHistory = true, Icon = "@drawable/icon", Theme = "@style/splashscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            StartActivity(typeof(MainActivity));
        }
    }
}
