// Stand-in for the phone (no Android device can be had here), as the tests and the command line use
// it: each Start is a fresh app process (a load context of its own holding the head, the app, the
// stand-ins and Forms), driven as a person drives a phone: taps, typing, dates, Back, dialog
// answers and the network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using Xamarin.Forms.Platform.Android;

namespace Android.Device
{
    public sealed class Phone : IDisposable
    {
        public const string DefaultApi = "http://127.0.0.1:5080/api/";

        static int processes;
        readonly object core;
        readonly bool ownFolder;

        Phone(object core, string dataFolder, bool ownFolder)
        {
            this.core = core;
            this.ownFolder = ownFolder;
            DataFolder = dataFolder;
        }

        /// <summary>The app's data folder, where Application.Properties are kept.</summary>
        public string DataFolder { get; }

        /// <summary>True once the app has called Process.KillProcess.</summary>
        public bool Killed => (bool)Get(nameof(Killed));

        /// <summary>True once Back has finished the last activity.</summary>
        public bool Closed => (bool)Get(nameof(Closed));

        /// <summary>The exception that crashed the app, or null.</summary>
        public string Crash => (string)Get(nameof(Crash));

        /// <summary>True once the app has ended: killed, closed or crashed.</summary>
        public bool Ended => (bool)Get(nameof(Ended));

        /// <summary>
        /// Starts the app as the launcher does, with App.BaseAddress set to apiBaseUrl (default
        /// http://127.0.0.1:5080/api/) and its data in dataFolder (default a new empty folder), and
        /// waits until it has settled.
        /// </summary>
        public static Phone Start(string apiBaseUrl = null, string dataFolder = null)
        {
            bool ownFolder = dataFolder == null;
            dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "bralanix-phone-" + Guid.NewGuid().ToString("N"));
            var context = new ProcessContext(Interlocked.Increment(ref processes));
            var type = context.LoadFromAssemblyPath(typeof(Phone).Assembly.Location).GetType(typeof(Phone).Namespace + ".PhoneCore", true);
            var phone = new Phone(Activator.CreateInstance(type, true), dataFolder, ownFolder);
            try
            {
                phone.Call("Start", apiBaseUrl ?? DefaultApi, dataFolder);
            }
            catch
            {
                phone.Dispose();
                throw;
            }
            return phone;
        }

        /// <summary>The screen now: the open dialog, else the top popup, else the page shown.</summary>
        public string Screen() => (string)Call(nameof(Screen));

        /// <summary>Waits until the app has settled (see Settle in the report) and returns the screen.</summary>
        public string Settle(int timeoutMilliseconds = 10000)
        {
            Call(nameof(Settle), timeoutMilliseconds);
            return Screen();
        }

        /// <summary>Waits until the screen shows the text; throws TimeoutException with the screen if it does not.</summary>
        public string WaitFor(string text, int timeoutMilliseconds = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (true)
            {
                string screen = Settle(Math.Max(1, Math.Min(1000, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)));
                if (screen.Contains(text))
                    return screen;
                if (DateTime.UtcNow >= deadline || Ended)
                    throw new TimeoutException($"'{text}' did not show. The screen:\n{screen}");
            }
        }

        /// <summary>Taps what has the x:Name or shows the text: a button, a tappable view, a check box, a list row, a dialog button.</summary>
        public string Tap(string target) => Act(nameof(Tap), target);

        /// <summary>Types the text into the field with the x:Name or placeholder (the field's text becomes the text).</summary>
        public string Type(string target, string text) => Act(nameof(Type), target, text);

        /// <summary>Picks the date in the date picker with the x:Name (shown, or opened by the app).</summary>
        public string Date(string target, DateTime date) => Act(nameof(Date), target, date);

        /// <summary>The Back key: answers an open dialog no, closes a date dialog or the top popup, else goes to the page and the activity.</summary>
        public string Back() => Act(nameof(Back));

        public string Yes() => Act("Answer", true);

        public string No() => Act("Answer", false);

        public string Offline() => Act("Network", false);

        public string Online() => Act("Network", true);

        /// <summary>Each renderer on the screen: "RendererType name: native control state".</summary>
        public IReadOnlyList<string> Renderers() => (string[])Call(nameof(Renderers));

        /// <summary>The addresses the app has opened in the browser (Device.OpenUri).</summary>
        public IReadOnlyList<string> OpenedUris() => (string[])Call(nameof(OpenedUris));

        /// <summary>
        /// Runs one input line as the command line takes it: tap, type, date, back, yes, no,
        /// offline, online; returns the screen after it.
        /// </summary>
        public string Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "tap":
                    return Tap(Required(rest.Trim('"'), "tap <x:Name or shown text>"));
                case "type":
                {
                    // The field is the longest start of the line that is the x:Name or placeholder
                    // of a field shown; the rest is the text.
                    Required(rest, "type <x:Name> <text>");
                    for (int split = rest.Length; split > 0; split = rest.LastIndexOf(' ', split - 1))
                    {
                        if ((bool)Call("IsField", rest.Substring(0, split)))
                            return Type(rest.Substring(0, split), split < rest.Length ? rest.Substring(split + 1) : "");
                    }
                    int space1 = rest.IndexOf(' ');
                    return Type(space1 < 0 ? rest : rest.Substring(0, space1), space1 < 0 ? "" : rest.Substring(space1 + 1));
                }
                case "date":
                {
                    var parts = rest.Split(' ');
                    if (parts.Length != 2 || !DateTime.TryParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        throw new ArgumentException("date <x:Name> <yyyy-MM-dd>");
                    return Date(parts[0], date);
                }
                case "back":
                    return Back();
                case "yes":
                    return Yes();
                case "no":
                    return No();
                case "offline":
                    return Offline();
                case "online":
                    return Online();
                case "screen":
                    return Settle();
                default:
                    throw new ArgumentException("Commands: tap <x:Name or text>, type <x:Name> <text>, date <x:Name> <yyyy-MM-dd>, back, yes, no, offline, online, screen, quit");
            }
        }

        /// <summary>Reads the Application.Properties the app has saved in a data folder.</summary>
        public static IDictionary<string, object> LoadProperties(string dataFolder)
        {
            return PropertiesFile.Read(dataFolder);
        }

        /// <summary>Ends the app; a data folder the phone made itself goes with it.</summary>
        public void Dispose()
        {
            Call(nameof(Dispose));
            if (ownFolder && Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }

        static string Required(string value, string usage)
        {
            if (value.Length == 0)
                throw new ArgumentException(usage);
            return value;
        }

        string Act(string method, params object[] args)
        {
            Call(method, args);
            return Settle();
        }

        object Get(string property)
        {
            return core.GetType().GetProperty(property).GetValue(core);
        }

        object Call(string method, params object[] args)
        {
            try
            {
                return core.GetType().GetMethod(method).Invoke(core, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// One app process: the assemblies beside this one (the head, the app, the stand-ins,
        /// Forms) load afresh in it, so no static state carries over from an earlier start; the
        /// framework's are shared.
        /// </summary>
        sealed class ProcessContext : AssemblyLoadContext
        {
            public ProcessContext(int number) : base("app process " + number)
            {
            }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                if (name.Name.StartsWith("System.", StringComparison.Ordinal) || !File.Exists(path))
                    return null;
                return LoadFromAssemblyPath(path);
            }
        }
    }
}
