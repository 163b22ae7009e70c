/*
 * Registered with the Xamarin.Forms dependency service, Get returns the base URL of the Android
 * app's bundled asset folder.
 */
using BralaNix.Helper;
using Xamarin.Forms;

[assembly: Dependency(typeof(BralaNix.Droid.Helper_Droid.WebViewService_Droid))]

namespace BralaNix.Droid.Helper_Droid
{
    public class WebViewService_Droid : IWebViewService
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
