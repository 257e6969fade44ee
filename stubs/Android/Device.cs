// Stand-in for the device (no Android here): plain state, printing what the screen shows.
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher, HardwareAccelerated;
        public string Theme;
        public ConfigChanges ConfigurationChanges;
        public SoftInput WindowSoftInputMode;
    }

    public class Activity : Context
    {
        View content;
        public Intent Intent { get; set; }
        public void PerformCreate(Bundle bundle) => OnCreate(bundle);
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        protected virtual void OnCreate(Bundle bundle) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) Finish(); return keyCode == Keycode.Back; }
        public void Finish() => Console.WriteLine("Activity finished");
        public void SetTheme(int resId) { }
        /// <summary>
        /// Any service name gives a new NotificationManager in this stub, unlike Android, which
        /// returns the service matching the name.
        /// </summary>
        public object GetSystemService(string name) => new NotificationManager();
        public T FindViewById<T>(int id) where T : View => content.Find(id) as T;

        public void SetContentView(int layoutResId)
        {
            var resource = GetType().Assembly.GetTypes().First(t => t.Name == "Resource");
            var name = resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == layoutResId).Name;
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml");
            content = Inflate(XElement.Load(path));

            View Inflate(XElement element)
            {
                string Read(string name) => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName), this);
                view.Name = Read("id")?[5..];
                if (view.Name != null) view.Id = (int)resource.GetNestedType("Id").GetField(view.Name).GetValue(null);
                view.visibility = Enum.Parse<ViewStates>(Read("visibility") ?? "visible", true);
                view.Children.AddRange(element.Elements().Select(Inflate));
                return view;
            }
        }
    }

    public enum NotificationImportance { Default }
    public class NotificationChannel(string id, string name, NotificationImportance importance) { public string Description; public string Id => id; }
    public class NotificationManager { public void CreateNotificationChannel(NotificationChannel channel) => Console.WriteLine("Channel: " + channel.Id); }

    public class AlertDialog
    {
        public class Builder(Context context)
        {
            string message;
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler handler) => this;
            public void Show() => Console.WriteLine("Dialog: " + message);
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        readonly List<(BroadcastReceiver Receiver, string Action)> registrations = new();
        public ApplicationInfo ApplicationInfo { get; } = new();
        public Context ApplicationContext => this;
        public ContentResolver ContentResolver => new();
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => registrations.Add((receiver, filter.Action));
        /// <summary>
        /// Receivers run at once on the calling thread in this stub, unlike Android, which delivers
        /// broadcasts asynchronously on the main thread.
        /// </summary>
        public void SendBroadcast(Intent intent) => registrations.Where(r => r.Action == intent.Action).ToList().ForEach(r => r.Receiver.OnReceive(this, intent));

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (registrations.RemoveAll(r => r.Receiver == receiver) == 0) throw new ArgumentException("Receiver not registered");
        }
    }

    public class ContentResolver { }
    public class IntentFilter(string action) { public string Action => action; }
    public abstract class BroadcastReceiver : Java.Lang.Object { public abstract void OnReceive(Context context, Intent intent); }

    public class Intent(string action = null)
    {
        public string Action => action;
        public Bundle Extras { get; private set; }
        public void PutExtra(string name, object value) => (Extras ??= new()).Values[name] = value;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.Values.GetValueOrDefault(name) as bool? ?? defaultValue;
        public string GetStringExtra(string name) => Extras?.GetString(name);
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    [Flags] public enum ApplicationInfoFlags { Debuggable = 2 }
    public class ApplicationInfo { public ApplicationInfoFlags Flags; }
}

namespace Android.OS
{
    public enum BuildVersionCodes { O = 26, P = 28 }
    public static class Build { public static class VERSION { public static BuildVersionCodes SdkInt = BuildVersionCodes.P; } }

    public class Bundle
    {
        internal readonly Dictionary<string, object> Values = new();
        public ICollection<string> KeySet() => Values.Keys;
        public string GetString(string key) => Values.GetValueOrDefault(key) as string;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Debug(string tag, string msg) => Console.Error.WriteLine($"D/{tag}: {msg}");
        public static void Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Gives the machine name for android_id in this stub, unlike Android, which returns an
            /// identifier kept for the device.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Environment.MachineName : null;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }
    public enum Keycode { Back = 4 }
    [Flags] public enum SoftInput { AdjustPan = 0x20 }
    public class KeyEvent { }

    public class View(Context context) : Java.Lang.Object
    {
        internal string Name;
        internal ViewStates visibility;
        internal readonly List<View> Children = new();
        public int Id { get; set; }
        public ViewStates Visibility { get => visibility; set => Console.WriteLine($"{Name}: {visibility = value}"); }
        public void SetBackgroundColor(Color color) { }
        /// <summary>
        /// The action runs at once on the caller's thread in this stub, unlike Android, which
        /// queues it on the UI thread.
        /// </summary>
        public bool Post(Action action) { action(); return true; }
        internal View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }
}

namespace Android.Webkit
{
    public class JavascriptInterfaceAttribute : Attribute { }
    public class WebSettings { public bool JavaScriptEnabled; }

    public class WebView(Context context) : View(context)
    {
        readonly List<string> history = new();
        readonly Dictionary<string, object> exposed = new();
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        public WebSettings Settings { get; } = new();
        public string Url => history.LastOrDefault();
        public bool CanGoBack() => history.Count > 1;
        public void Destroy() => history.Clear();
        public void LoadUrl(string url) { history.Add(url); Console.WriteLine("WebView loads " + url); }
        public void GoBack() { history.RemoveAt(history.Count - 1); Console.WriteLine("WebView goes back to " + Url); }
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => exposed[name] = obj;
        /// <summary>
        /// The script is only printed, not run, in this stub, unlike Android, which runs it in the
        /// loaded page.
        /// </summary>
        public void EvaluateJavascript(string script, object resultCallback) => Console.WriteLine("Page runs: " + script);

        // The page calls window.NAME.METHOD, as "METHOD ARG...", the last ARG taking the rest.
        public void CallFromPage(string name, string call)
        {
            var words = call.Split(' ', 2);
            var method = exposed.GetValueOrDefault(name)?.GetType().GetMethods().FirstOrDefault(m =>
                m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == words[0]);
            if (method == null || !Settings.JavaScriptEnabled) Console.WriteLine($"Page error: {name}.{words[0]} is not a function");
            else method.Invoke(exposed[name], words.Length > 1 ? words[1].Split(' ', method.GetParameters().Length) : null);
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout(Context context) : View(context) { }
    public class FrameLayout(Context context) : View(context) { }

    public class Button(Context context) : View(context)
    {
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public enum ToastLength { Short, Long }

    public class Toast(string text)
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public void Show() => Console.WriteLine("Toast: " + text);
    }
}

namespace Android.Graphics
{
    public record struct Color(int R, int G, int B) { public static Color Rgb(int r, int g, int b) => new(r, g, b); }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult { public const int Success = 0; }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new();
        public int Result;
        /// <summary>
        /// Returns the settable Result field in this stub, unlike Google Play services, which
        /// checks the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => Result;
        public bool IsUserResolvableError(int code) => code is 1 or 2 or 3;
        public string GetErrorString(int code) => "ConnectionResult " + code;
    }
}

namespace Firebase
{
    public class FirebaseApp { public static FirebaseApp InitializeApp(Context context) => new(); }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        public static FirebaseAnalytics GetInstance(Context context) => new();
        public void LogEvent(string name, Bundle parameters) => Console.WriteLine("Analytics: " + name);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new();
        /// <summary>
        /// The token is a random value per process in this stub, unlike Firebase, which issues it
        /// through its messaging service.
        /// </summary>
        public string Token { get; } = Guid.NewGuid().ToString("N");
    }
}

namespace Firebase.Messaging { public class FirebaseMessagingService { } }
namespace Android.Support.V4.Content { public class ContextCompat { } }
namespace Android.Support.V4.Content.Res { public class ResourcesCompat { } }
namespace Java.Lang { public class Object { } }
namespace Java.Interop { public class ExportAttribute(string name) : Attribute { public string Name => name; } }

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }
    /// <summary>
    /// A writable field in this stub, unlike Xamarin.Essentials, where NetworkAccess is a read-only
    /// property reflecting the device.
    /// </summary>
    public static class Connectivity { public static NetworkAccess NetworkAccess = NetworkAccess.Internet; }

    public static class Preferences
    {
        /// <summary>
        /// Values live only in memory for the process in this stub, unlike Xamarin.Essentials,
        /// which persists them on the device.
        /// </summary>
        static readonly Dictionary<string, string> store = new();
        public static void Set(string key, string value) => store[key] = value;
        public static string Get(string key, string defaultValue) => store.GetValueOrDefault(key, defaultValue);
        public static void Clear() => store.Clear();
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text) { Console.WriteLine("Clipboard: " + text); return Task.CompletedTask; }
    }
}
