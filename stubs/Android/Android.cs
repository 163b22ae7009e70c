// Stand-in for Mono.Android, Xamarin.Android's binding of the Android SDK, which cannot be had
// here. Only the members the head calls, each doing what the head relies on, plus the few
// stand-in-only members the device (stubs/Android.Device) needs to run the app: the main thread
// (Looper) and the process side that launches activities (ActivityThread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The generated Resource class calls this; the ids here never change.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Process
    {
        public static int MyPid()
        {
            return global::System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        /// <summary>Ends the app's process: the device is told, and the main thread stops.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                App.ActivityThread.Kill();
        }
    }

    /// <summary>
    /// The app's one main thread and its message queue, as Android's main Looper: posted work runs
    /// in order on it, and it carries a SynchronizationContext, so `await` continues on it. An
    /// exception that escapes a message ends the app, as on Android. Stand-in only: the device
    /// prepares it and waits on it.
    /// </summary>
    public sealed class Looper
    {
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();
        readonly Thread thread;
        bool running = true;
        bool busy;

        public static Looper MainLooper { get; private set; }

        /// <summary>Starts the main thread of a new app process.</summary>
        public static Looper PrepareMainLooper()
        {
            MainLooper = new Looper();
            return MainLooper;
        }

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public Thread Thread => thread;

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public bool IsRunning
        {
            get { lock (gate) return running; }
        }

        /// <summary>True while nothing is queued or running on the main thread.</summary>
        public bool IsIdle
        {
            get { lock (gate) return queue.Count == 0 && !busy; }
        }

        /// <summary>The exception that ended the app, if one did.</summary>
        public Exception Crash { get; private set; }

        /// <summary>Runs on the main thread each time its queue runs empty (MessageQueue.IdleHandler).</summary>
        public event Action Idle;

        public void Post(Action action)
        {
            lock (gate)
            {
                if (!running)
                    return;
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (gate) timers.Remove(timer);
                timer.Dispose();
                Post(action);
            });
            lock (gate)
            {
                if (!running)
                    return;
                timers.Add(timer);
            }
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Runs the function on the main thread and waits for its result; its exception is the caller's.</summary>
        public T Send<T>(Func<T> function)
        {
            if (IsCurrentThread)
                return function();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(50))
                {
                    if (!IsRunning)
                        throw new InvalidOperationException("The app is not running.");
                }
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Quit()
        {
            lock (gate)
            {
                running = false;
                queue.Clear();
                foreach (var timer in timers)
                    timer.Dispose();
                timers.Clear();
                Monitor.PulseAll(gate);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (running && queue.Count == 0)
                        Monitor.Wait(gate);
                    if (!running)
                        return;
                    action = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                    bool empty;
                    lock (gate) empty = queue.Count == 0;
                    if (empty)
                        Idle?.Invoke();
                }
                catch (Exception e)
                {
                    Crash = e;
                    Quit();
                }
                finally
                {
                    lock (gate) busy = false;
                }
            }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Looper looper;

            public MainThreadContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                looper.Send(() =>
                {
                    d(state);
                    return true;
                });
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>Back with nothing left to go back to finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void StartActivity(Type type)
        {
            ActivityThread.Start(type, this);
        }

        public void Finish()
        {
            IsFinishing = true;
            ActivityThread.Finished(this);
        }

        internal void Create()
        {
            OnCreate(null);
            OnStart();
            OnResume();
        }
    }

    /// <summary>
    /// Stand-in for the process side of Android that launches activities on the main thread and
    /// keeps the task's back stack. Stand-in only: the device sets the data folder and launches
    /// the launcher activity; it is told when the process is killed or the last activity goes.
    /// </summary>
    public static class ActivityThread
    {
        static readonly List<Activity> activities = new List<Activity>();

        /// <summary>The app's private files folder, where Application.Properties are kept.</summary>
        public static string DataFolder { get; set; }

        /// <summary>The activity on top, the one on screen.</summary>
        public static Activity Current => activities.LastOrDefault();

        public static bool Killed { get; private set; }

        /// <summary>True once the last activity has finished: the app has left the screen.</summary>
        public static bool Closed { get; private set; }

        /// <summary>The addresses handed to the browser (Device.OpenUri), oldest first.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static event Action ProcessKilled;

        /// <summary>Starts an activity as the launcher does: created on the main thread, then OnCreate, OnStart, OnResume.</summary>
        public static void Launch(Type activityType)
        {
            Start(activityType, null);
        }

        internal static void Start(Type activityType, Activity from)
        {
            Looper.MainLooper.Post(() =>
            {
                var activity = (Activity)System.Activator.CreateInstance(activityType);
                activities.Add(activity);
                activity.Create();
                // A NoHistory activity leaves the back stack once another takes the screen.
                if (from != null && !from.IsFinishing && from.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    from.Finish();
            });
        }

        internal static void Finished(Activity activity)
        {
            activities.Remove(activity);
            if (activities.Count == 0)
                Closed = true;
        }

        internal static void Kill()
        {
            Killed = true;
            ProcessKilled?.Invoke();
            Looper.MainLooper.Quit();
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Res.Resources Resources { get; } = new Res.Resources();
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The stand-in phone: 720 x 1280 pixels at density 2.0 (xhdpi).</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics
        {
            Density = 2f,
            WidthPixels = 720,
            HeightPixels = 1280
        };
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1
    }

    public static class TypedValue
    {
        /// <summary>Converts a value in the given unit to pixels for the screen's metrics.</summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 0x1,
        ClassNumber = 0x2,
        ClassPhone = 0x3,
        TextVariationPassword = 0x80,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public Graphics.Color? Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public Graphics.Color? StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }

        public void SetShape(ShapeType shape)
        {
            Shape = shape;
        }

        public void SetColor(Graphics.Color color)
        {
            Color = color;
        }

        public void SetStroke(int width, Graphics.Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public override string ToString()
        {
            string stroke = StrokeColor == null ? "" : $", stroke {StrokeWidth} {StrokeColor}";
            string corners = CornerRadius == 0 ? "" : $", corners {CornerRadius}";
            return $"GradientDrawable({Shape}, color {Color?.ToString() ?? "none"}{stroke}{corners})";
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public Drawable Background { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }
    }
}

namespace Android.Widget
{
    public class EditText : Views.View
    {
        public EditText(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public InputTypes InputType { get; set; }

        public override string ToString()
        {
            return $"EditText(padding {PaddingLeft},{PaddingTop},{PaddingRight},{PaddingBottom}; background {Background?.ToString() ?? "default"}; input {InputType})";
        }
    }
}
