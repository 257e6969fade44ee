/*
 * Hosts a web app inside an Android activity and connects it to native services. On creation the
 * activity reads push-related extras from its launch intent, initializes Firebase and shared
 * configuration, then builds the web view at a route chosen from those extras, with a
 * no-connection panel and retry button for the offline case. Resume and pause register and
 * unregister a broadcast receiver and forward the lifecycle change to the page as events. The
 * bridge class exposes methods the page's JavaScript calls for device registration, privacy
 * consent, clipboard and key-value storage.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.Content.Res;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Firebase;
using Firebase.Analytics;
using Firebase.Iid;
using Firebase.Messaging;
using Java.Interop;
using ServiceStack.Text;
using TPIXamarin.Android;
using TPIXamarin.Android.Libraries;
using TPIXamarin.Shared;
using Xamarin.Essentials;


namespace MidaBex.Android
{
    /// <summary>
    /// Declaring screen-size and orientation changes means Android does not recreate the activity
    /// on rotation, so the web view and its page state survive.
    /// </summary>
    [Activity(MainLauncher = true,
        Theme = "@style/Theme.Splash",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, HardwareAccelerated = true,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MainActivity : Activity
    {
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        /// <summary>
        /// Static so the back-key handler and other code share one instance; it is replaced every
        /// time CreateWebView runs, including on each retry.
        /// </summary>
        public static WebView web_view;

        /// <summary>
        /// Set once from the launch intent in OnCreate and read by CheckNetworkConnection to choose
        /// the start route; cmsPushId is null when the extra is absent.
        /// </summary>
        private bool cmsRedirectToOffers;
        private string cmsPushId = "";
        private Button btnNoConnectionTryAgain;
        private FirebaseAnalytics firebaseAnalytics;
        private TPIServiceReceiver receiver;

        protected override async void OnCreate(Bundle bundle)
        {
            System.Console.Out.WriteLine("App Creating...");

            base.OnCreate(bundle);

            cmsRedirectToOffers = Intent.GetBooleanExtra("redirectToOffers", false);
            cmsPushId = Intent.GetStringExtra("pushpage");

            // REACH_CONFIG
            FirebaseApp.InitializeApp(this);
            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

            // REACH_CONFIG
            REACH_CONFIG.SetConnectionConfiguration(REACH_CONFIG.Customer.CUST_1, REACH_CONFIG.RunningEnvironment.Staging);
            MasterColors.SetMasterBackgroundColor(0, 0, 0);

            // REACH_CONFIG
            // PASSED TO THE WEB-VIEW INSTANCE (TAKES THESE PARAMETERS)
            MainActivitySettings.activityType = typeof(MainActivity);
            MainActivitySettings.activityContext = this;
            MainActivitySettings.drawableIcon = Resource.Drawable.tpix;
            TPIXamarin.Shared.Preferences.LoadPreferences();

            // FOR ANDROID
            WebView.SetWebContentsDebuggingEnabled(IsDebuggableBuild());

            // The layout must be inflated before CheckNetworkConnection, which looks up its views
            // by id.
            SetContentView(Resource.Layout.Main);

            // False on first launch so no retry message is shown.
            CheckNetworkConnection(false);

            btnNoConnectionTryAgain = FindViewById<Button>(Resource.Id.no_connection_tryagain_btn);
            btnNoConnectionTryAgain.Click += (sender, e) =>
            {
                CheckNetworkConnection(true);
            };

            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var value = Intent.Extras.GetString(key);
                    Log.Debug("MainActivity", "Key: {0} Value: {1}", key, value);
                }
            }

            // If Play Services is missing and the error is not user-resolvable, this check
            // finishes the activity.
            IsPlayServicesAvailable();
            CreateNotificationChannel();

            // Reading the token can throw; catching it lets startup continue.
            try
            {
                Console.Out.WriteLine("Firebase Instance Id token: " + FirebaseInstanceId.Instance.Token);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine(e);
            }

            // Created here and registered in OnResume, which Android calls after OnCreate.
            receiver = new TPIServiceReceiver();

            FATracking.FATrackEvent("app_open");
        }

        protected override void OnResume()
        {
            // Registration on every resume is paired with the unregister in OnPause.
            RegisterReceiver(receiver, new IntentFilter("com.service.tpi.GarraBex"));
            System.Console.Out.WriteLine("App Resuming...");

            base.OnResume();

            TPIWebView.FireEvent("OnAppResume", "");
        }

        protected override void OnPause()
        {
            // Android throws when unregistering a receiver that is not registered; the catch logs
            // it so the pause still completes.
            try
            {
                UnregisterReceiver(receiver);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("UNREGISTER ERROR: " + e.Message);
            }

            System.Console.Out.WriteLine("App Pausing...");
            base.OnPause();

            TPIWebView.FireEvent("OnAppPause", "");
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back first walks the page's history; only with no history left does the key fall
            // through to the default, which leaves the activity.
            if (keyCode == Keycode.Back && web_view.CanGoBack())
            {
                web_view.GoBack();
                return true;
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Picks the route, rebuilds the web view whatever the connectivity, then toggles panels.
        /// Example: redirect flag true and push id "a b" gives "/tab/offers/null/null/a%20b"; flag
        /// false with id "42" gives "/tab/push/42"; neither gives "/tab/home".
        /// </summary>
        private void CheckNetworkConnection(bool tryAgain)
        {
            string frwdPgUrl = "/tab/home";

            if (cmsRedirectToOffers)
            {
                frwdPgUrl = "/tab/offers/null/null/" + EscapePathSegment(cmsPushId);

                // Run this in the background, off the UI thread.
                Task.Run(async () =>
                {
                    await AzurePush.UpdatePushViewedAsync(cmsPushId);
                });
            }
            else if (!string.IsNullOrEmpty(cmsPushId))
            {
                frwdPgUrl = "/tab/push/" + EscapePathSegment(cmsPushId);

                // Run this in the background, off the UI thread.
                Task.Run(async () =>
                {
                    await AzurePush.UpdatePushViewedAsync(cmsPushId);
                });
            }

            CreateWebView(frwdPgUrl);

            // Offline keeps the no-connection panel up; the message is only shown for a
            // button-press retry, not on launch.
            if (TPIConnectivity.IsNetworkConencted() == false)
            {
                ShowNoConnectionLayout();

                if (tryAgain)
                {
                    NativeMsgBox.Show("Sorry, try again.");
                }
            }
            else
            {
                // A successful retry swaps the panel for the web container; on first launch with a
                // connection, visibility is left as the layout defines it.
                if (tryAgain)
                {
                    LinearLayout no_connection_layout = FindViewById<LinearLayout>(Resource.Id.no_connection_layout);
                    LinearLayout web_container_layout = FindViewById<LinearLayout>(Resource.Id.web_container_layout);

                    no_connection_layout.Visibility = ViewStates.Gone;
                    web_container_layout.Visibility = ViewStates.Visible;
                }
            }
        }

        private void ShowNoConnectionLayout()
        {
            this.SetTheme(Resource.Style.Theme_No_Connection);
            LinearLayout no_connection_layout = FindViewById<LinearLayout>(Resource.Id.no_connection_layout);
            no_connection_layout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Null and empty pass through unchanged; anything else is percent-encoded so characters in
        /// the id cannot alter the route, e.g. "x/y" becomes "x%2Fy".
        /// </summary>
        private static string EscapePathSegment(string value)
        {
            return string.IsNullOrEmpty(value) ? value : Uri.EscapeDataString(value);
        }

        private bool IsDebuggableBuild()
        {
            // Tests the debuggable bit so remote inspection of web contents is enabled only for
            // debuggable builds.
            return (ApplicationInfo.Flags & ApplicationInfoFlags.Debuggable) != 0;
        }

        private void CreateWebView(string url)
        {
            WebView.SetWebContentsDebuggingEnabled(IsDebuggableBuild());
            web_view = new WebView(ApplicationContext);
            // CreateClient receives the layout's web view, route, bridge and container; its result
            // goes into both the static field and MainActivitySettings so all callers reach the
            // same instance.
            web_view = TPIWebView.CreateClient(
                url, true, FindViewById<WebView>(Resource.Id.Web_View), TPIWebView.BrowserType.ANDRIOD_DEFAULT,
                new GarraBexJSBridge(this), FindViewById<LinearLayout>(Resource.Id.web_container_layout));
            MainActivitySettings.web_view = web_view;
        }

        private void DestroyWebView()
        {
            web_view.Destroy();
            web_view = null;
        }

        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // On repeat launches the same id is reused, which Android treats as an update of the
            // existing channel, not a second one.
            var channel = new NotificationChannel(CHANNEL_ID,
                                                  "FCM Notifications",
                                                  NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        public bool IsPlayServicesAvailable()
        {
            // Returns true only on Success; user-resolvable errors are logged and the activity
            // stays open, any other error finishes it.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);

            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Log.Debug("User Resolvable Error occured: ", GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                    Finish();

                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Each method needs both Export and JavascriptInterface to be callable from the page's
    /// JavaScript.
    /// </summary>
    public class GarraBexJSBridge : JSBridge
    {
        public GarraBexJSBridge(Context context) : base(context)
        {
        }

        [Export("RegisterDevice")]
        [JavascriptInterface]
        public void RegisterDevice()
        {
            // Offline calls do nothing and report nothing back to the page.
            if (TPIConnectivity.IsNetworkConencted())
            {
                FCMInstanceIDService.SendRegistrationToAppServer(Telephony.TelephonyId(MainActivitySettings.activityContext));
            }
        }

        [Export("AgreeToPrivacyPolicy")]
        [JavascriptInterface]
        public void AgreeToPrivacyPolicy()
        {
            // Consent is recorded before the registration check, and registration is sent only
            // when online and push is enabled in the stored tokens.
            TPIXamarin.Shared.Preferences.AgreeToLatestPrivacyPolicy();

            if (TPIConnectivity.IsNetworkConencted() && TPIXamarin.Shared.Preferences.appCommunicationTokens.device.pushEnabled)
            {
                FCMInstanceIDService.SendRegistrationToAppServer(Telephony.TelephonyId(MainActivitySettings.activityContext));
            }
        }

        [Export("CopyToClipboard")]
        [JavascriptInterface]
        public void CopyToClipboard(string item)
        {
            // Not awaited, so the toast appears before the copy has necessarily finished.
            Clipboard.SetTextAsync(item);
            Toast.MakeText(MainActivitySettings.activityContext, "Copied to clipboard", ToastLength.Long).Show();
        }

        [Export("SaveDataToDevice")]
        [JavascriptInterface]
        public void SaveDataToDevice(string name, string data)
        {
            Xamarin.Essentials.Preferences.Set(name, data);
        }

        [Export("RetrieveDataFromDevice")]
        [JavascriptInterface]
        public void RetrieveDataFromDevice(string name)
        {
            // A missing key yields an empty string; only "userName" sends its value back to the
            // page as an event, other names are read and dropped.
            var savedData = Xamarin.Essentials.Preferences.Get(name, "");

            if (name.Equals("userName"))
            {
                TPIWebView.FireEvent("RetrieveUserName", savedData);
            }
        }
    }
}
