// Stand-in for the phone's side of Xamarin.Essentials (the served netstandard build throws on every
// call the app makes): the network state that the device sets, and the app package's version read
// from the head's manifest.
using System;
using System.IO;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The device's side: the network comes or goes.</summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (NetworkAccess == access)
                return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public static class AppInfo
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static string VersionString => Manifest().Attribute(android + "versionName")?.Value;

        public static string BuildString => Manifest().Attribute(android + "versionCode")?.Value;

        static XElement Manifest()
        {
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;
        }
    }

    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }
    }
}
