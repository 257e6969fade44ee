/*
 * Static helpers that bind the app's WebView to the server page and to native services.
 * CreateClient turns scripting on as asked, exposes the bridge object under the name JSBridge,
 * paints both views with the shared MasterColors background and loads the server page with the
 * privacy flag appended. Broadcasts reach the page through TPIServiceReceiver, which hands the
 * event name and data to FireEvent, which dispatches a DOM CustomEvent on the WebView held in
 * MainActivitySettings.web_view. That field and activityContext must be set before events, dialogs
 * or analytics are used.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Firebase.Analytics;
using Firebase.Iid;
using ServiceStack;
using TPIXamarin.Android.Libraries;
using TPIXamarin.Shared;

namespace TPIXamarin.Android;

public static class MainActivitySettings
{
    public static Type activityType;
    public static Activity activityContext;
    public static int drawableIcon;
    public static WebView web_view;
}

public static class MasterColors
{
    public static Color BackgroundColor;
    public static void SetMasterBackgroundColor(int r, int g, int b) => BackgroundColor = Color.Rgb(r, g, b);
}

public static class TPIWebView
{
    public enum BrowserType { ANDRIOD_DEFAULT }

    public static WebView CreateClient(string url, bool javaScriptEnabled, WebView webView, BrowserType browserType, JSBridge bridge, View container)
    {
        webView.Settings.JavaScriptEnabled = javaScriptEnabled;
        webView.AddJavascriptInterface(bridge, "JSBridge");
        webView.SetBackgroundColor(MasterColors.BackgroundColor);
        container.SetBackgroundColor(MasterColors.BackgroundColor);
        webView.LoadUrl(REACH_CONFIG.ServerUrl + url + "?privacyPolicyAgreed=" + (Preferences.PrivacyPolicyAgreed ? "true" : "false"));
        return webView;
    }

    public static void FireEvent(string eventName, string data)
    {
        var webView = MainActivitySettings.web_view;
        // ToJson turns both strings into quoted, escaped JSON literals, so quotes in data stay
        // inside the string. For example, event OnOffer with data 7 dispatches new
        // CustomEvent("OnOffer", { detail: "7" }).
        webView.Post(() => webView.EvaluateJavascript($"document.dispatchEvent(new CustomEvent({eventName.ToJson()}, {{ detail: {data.ToJson()} }}))", null));
    }
}

public class TPIServiceReceiver : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent) => TPIWebView.FireEvent(intent.GetStringExtra("event"), intent.GetStringExtra("data"));
}

public static class NativeMsgBox
{
    public static void Show(string message) => new AlertDialog.Builder(MainActivitySettings.activityContext).SetMessage(message).SetPositiveButton("OK", null).Show();
}

public static class Telephony
{
    public static string TelephonyId(Context context) => Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
}

public static class FCMInstanceIDService
{
    public static void SendRegistrationToAppServer(string deviceId)
    {
        try
        {
            var registration = new { deviceId, token = FirebaseInstanceId.Instance.Token, privacyPolicyAgreed = Preferences.PrivacyPolicyAgreed };
            // Result blocks until the post completes. Any failure, including a non-success status,
            // goes to the catch, skipping Save and leaving the stored record unchanged.
            Preferences.appCommunicationTokens.device = REACH_CONFIG.PostAsync("/api/device/register", registration).Result.FromJson<DeviceRecord>();
            Preferences.Save();
        }
        catch (Exception e)
        {
            Log.Debug("FCMInstanceIDService", e.Message);
        }
    }
}

public static class FATracking
{
    public static void FATrackEvent(string name) => FirebaseAnalytics.GetInstance(MainActivitySettings.activityContext).LogEvent(name, null);
}
