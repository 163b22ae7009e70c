// Stand-in for the phone's side of Xamarin.Essentials (the served netstandard build throws on every
// call the app makes): the network state that the device sets, the app package's version read
// from the head's manifest, and the phone's secure storage.
using System;
using System.IO;
using System.Threading.Tasks;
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

    /// <summary>
    /// The phone's secure storage, which on a phone the keystore guards: here each value is a file
    /// of its own in the device's data folder, apart from the app's properties. The device sets
    /// Folder.
    /// </summary>
    public static class SecureStorage
    {
        public static string Folder { get; set; }

        static string PathOf(string key) => Path.Combine(Folder, "SecureStorage", key);

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);
        }

        public static Task SetAsync(string key, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(key)));
            File.WriteAllText(PathOf(key), value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            bool stored = File.Exists(PathOf(key));
            if (stored)
                File.Delete(PathOf(key));
            return stored;
        }
    }

    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }
    }
}
