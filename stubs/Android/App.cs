// Stands in for the device: Android's activity, content, OS and log calls, as plain objects. Not Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool HardwareAccelerated { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Activity : Context
    {
        View content;
        public Intent Intent { get; set; }
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        public void SetTheme(int resId) { }
        public void Finish() => Console.WriteLine("Activity finished");
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : null;
        public T FindViewById<T>(int id) where T : View => content?.Find(id) as T;

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) Finish(); return keyCode == Keycode.Back; }

        // Inflates Resources/layout/NAME.axml from the output folder; ids are the app's Resource.Id values.
        public void SetContentView(int layoutResId)
        {
            var resource = GetType().Assembly.GetTypes().First(t => t.Name == "Resource");
            var name = resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == layoutResId).Name;
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml");
            content = File.Exists(path) ? Inflate(XElement.Load(path)) : null;

            View Inflate(XElement element)
            {
                string Read(string attribute) => (string)element.Attribute((XNamespace)"http://schemas.android.com/apk/res/android" + attribute);
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName), this);
                view.Name = Read("id")?.Replace("@+id/", "");
                if (view.Name != null) view.Id = (int)resource.GetNestedType("Id").GetField(view.Name).GetValue(null);
                if (Read("visibility") != null) view.visibility = Enum.Parse<ViewStates>(Read("visibility"), true);
                view.Children.AddRange(element.Elements().Select(Inflate));
                return view;
            }
        }
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel(string id, string name, NotificationImportance importance)
    {
        public string Description { get; set; }
    }

    public class NotificationManager
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Console.Error.WriteLine("Notification channel " + channel.Description);
    }

    public class AlertDialog
    {
        public class Builder
        {
            string message;
            public Builder(Context context) { }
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
        readonly List<(BroadcastReceiver Receiver, string Action)> registrations = new List<(BroadcastReceiver, string)>();
        public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();
        public Context ApplicationContext => this;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => registrations.Add((receiver, filter.Action));
        public void SendBroadcast(Intent intent) => registrations.Where(r => r.Action == intent.Action).ToList().ForEach(r => r.Receiver.OnReceive(this, intent));

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (registrations.RemoveAll(r => r.Receiver == receiver) == 0) throw new ArgumentException("Receiver not registered");
        }
    }

    public class ContentResolver { }

    public class Intent(string action = null)
    {
        public string Action => action;
        public Bundle Extras { get; private set; }
        public void PutExtra(string name, object value) => (Extras ??= new Bundle()).Values[name] = value;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.Values.GetValueOrDefault(name) as bool? ?? defaultValue;
        public string GetStringExtra(string name) => Extras?.GetString(name);
    }

    public class IntentFilter(string action)
    {
        public string Action => action;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    [Flags] public enum ApplicationInfoFlags { Debuggable = 2 }

    public class ApplicationInfo
    {
        public ApplicationInfoFlags Flags { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public ICollection<string> KeySet() => Values.Keys;
        public string GetString(string key) => Values.GetValueOrDefault(key) as string;
    }

    public enum BuildVersionCodes { O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
        }
    }
}

namespace Android.Util
{
    // Logcat, on standard error.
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
            static readonly string androidId = Guid.NewGuid().ToString("N").Substring(16);
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? androidId : null;
        }
    }
}
