// Stand-in for Xamarin.Forms.Platform.Android, Xamarin.Forms' Android platform, which cannot be
// had here: Forms.Init installs Forms' platform services on the device's main thread, and the
// activity and renderer types the head uses do what the head relies on. Written from the
// callers here, not from Xamarin's sources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo(activity);
            // Idiom is always Phone in this stub, whereas Forms on Android picks Phone or Tablet
            // from the screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            // Registers the head's [assembly: ExportRenderer] and, through DependencyService,
            // its [assembly: Dependency] classes.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// This only sets Application.Current, whereas Forms' LoadApplication also builds the
        /// Android platform and shows MainPage in the activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            // The device shows Application.Current.MainPage from here on.
            Application.Current = application ?? throw new ArgumentNullException(nameof(application));
        }

        protected override void OnStart()
        {
            base.OnStart();
            Application.Current?.SendStart();
        }

        /// <summary>Back goes to the page on screen first; only when no page takes it does the activity finish.</summary>
        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : Java.Lang.Object, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public TElement Element { get; private set; }

        protected bool AutoPackage { get; set; } = true;

        VisualElement IVisualElementRenderer.Element => Element;

        /// <summary>
        /// A wrong element type fails the cast with InvalidCastException, where Forms throws
        /// ArgumentException. No property-change handler is hooked either, so later changes to the
        /// element's properties never reach the renderer.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// This only stores the control, whereas Forms also adds it to the renderer's Android view.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Text and input type are read once per element swap, whereas Forms' EntryRenderer keeps
        /// them in step with the element and with what the user types.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new EditText(Context));
            Control.Text = e.NewElement.Text;
            if (e.NewElement.Keyboard == Keyboard.Numeric)
                Control.InputType = global::Android.Text.InputTypes.ClassNumber;
            else if (e.NewElement.IsPassword)
                Control.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationPassword;
            else
                Control.InputType = global::Android.Text.InputTypes.ClassText;
        }

        public override string ToString()
        {
            return Control?.ToString() ?? "no control";
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
        {
            return new global::Android.Graphics.Color(Byte(color.R), Byte(color.G), Byte(color.B), Byte(color.A));
        }

        static int Byte(double value)
        {
            return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
        }
    }

    /// <summary>
    /// The file in the app's data folder that holds Application.Properties. Stand-in only: the
    /// device and the tests read and write it with the same code.
    /// </summary>
    public static class PropertiesFile
    {
        public const string Name = "PropertyStore.forms";

        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public static IDictionary<string, object> Read(string folder)
        {
            string path = Path.Combine(folder, Name);
            if (!File.Exists(path))
                return new Dictionary<string, object>();
            using (var stream = File.OpenRead(path))
                return (Dictionary<string, object>)serializer.ReadObject(stream);
        }

        public static void Write(string folder, IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Name);
            using (var stream = File.Create(path + ".tmp"))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            File.Copy(path + ".tmp", path, true);
            File.Delete(path + ".tmp");
        }
    }

    sealed class Deserializer : IDeserializer
    {
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            try
            {
                // This reads from ActivityThread.DataFolder, whereas Forms' Android deserializer
                // reads the same file name from isolated storage.
                return Task.FromResult(PropertiesFile.Read(ActivityThread.DataFolder));
            }
            catch (SerializationException)
            {
                // A damaged store starts empty, as a fresh install.
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            PropertiesFile.Write(ActivityThread.DataFolder, properties);
            return Task.CompletedTask;
        }
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
            {
                // Each style is an empty Label style, whereas Forms fills these keys with sizes
                // and colors from the device theme.
                resources[key] = new Style(typeof(Label));
            }
            return resources;
        }
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics metrics;

        public AndroidDeviceInfo(Context context)
        {
            metrics = context.Resources.DisplayMetrics;
            // Orientation stays Portrait in this stub, whereas Forms updates it when the device
            // configuration changes.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }

    sealed class AndroidTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            // This uses a 16 ms thread-pool timer that posts to the main looper, whereas Forms'
            // Android ticker is driven by a ValueAnimator.
            timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Assembly[] assemblies;

        public AndroidPlatformServices(Context activity)
        {
            // The head, everything it references (the app, the stand-ins, Forms) and whatever
            // else is loaded: Registrar and DependencyService look for attributes in these.
            var list = new List<Assembly> { activity.GetType().Assembly, typeof(Forms).Assembly };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (var name in list[i].GetReferencedAssemblies())
                {
                    try
                    {
                        var assembly = Assembly.Load(name);
                        if (!list.Contains(assembly))
                            list.Add(assembly);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            assemblies = list.ToArray();
        }

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        /// <summary>
        /// This is always Light here, whereas Forms reads the theme from the device's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            Looper.MainLooper.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var looper = Looper.MainLooper;
            looper.PostDelayed(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, interval);
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker();
        }

        public Assembly[] GetAssemblies()
        {
            // Forms returns the app domain's loaded assemblies, whereas this stub returns the set
            // gathered in the constructor.
            return assemblies;
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("The stand-in has no isolated storage.");
        }

        public void OpenUriAction(Uri uri)
        {
            ActivityThread.OpenedUris.Add(uri);
        }

        public void QuitApplication()
        {
            ActivityThread.Current?.Finish();
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Nothing is drawn, so nothing has a size of its own.
            return new SizeRequest(new Size(0, 0));
        }
    }
}
