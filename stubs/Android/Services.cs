// Stands in for the device: Play services, Firebase, Xamarin.Essentials and the Java base types, as plain state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0, ServiceMissing = 1, ServiceVersionUpdateRequired = 2, ServiceDisabled = 3;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public int Result { get; set; }
        public int IsGooglePlayServicesAvailable(Context context) => Result;
        public bool IsUserResolvableError(int code) => code >= ConnectionResult.ServiceMissing && code <= ConnectionResult.ServiceDisabled;
        public string GetErrorString(int code) => "ConnectionResult " + code;
    }
}

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();
        public void LogEvent(string name, Bundle parameters) => Console.Error.WriteLine("Analytics: " + name);
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get; } = Guid.NewGuid().ToString("N");
    }
}

namespace Firebase.Messaging { public class FirebaseMessagingService { } }
namespace Android.Support.V4.Content { public class ContextCompat { } }
namespace Android.Support.V4.Content.Res { public class ResourcesCompat { } }
namespace Java.Lang { public class Object { } }

namespace Java.Interop
{
    public class ExportAttribute(string name) : Attribute
    {
        public string Name => name;
    }
}

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None = 1, Internet = 4 }
    public static class Connectivity { public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet; }

    // The device's store, kept for the run.
    public static class Preferences
    {
        static readonly ConcurrentDictionary<string, string> store = new ConcurrentDictionary<string, string>();
        public static void Set(string key, string value) => store[key] = value;
        public static string Get(string key, string defaultValue) => store.GetValueOrDefault(key, defaultValue);
        public static void Clear() => store.Clear();
    }

    public static class Clipboard
    {
        public static string Text { get; private set; }

        public static Task SetTextAsync(string text) { Text = text; return Task.CompletedTask; }
    }
}
