/*
 * Registered with the Xamarin.Forms dependency service, CloseApp ends the app by killing the
 * current process outright.
 */
[assembly: Xamarin.Forms.Dependency(typeof(BralaNix.Droid.Helper_Droid.CloseApplication))]

namespace BralaNix.Droid.Helper_Droid
{
    public class CloseApplication : BralaNix.Helper.ICloseApplication
    {
        public void CloseApp()
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
