using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Content;
using Android.Gms.Common;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MidaBex.Android;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
    static readonly string url = $"http://localhost:{FreePort()}/";
    static readonly AppServer.Server server = new AppServer.Server(url);
    readonly StringWriter screen = new StringWriter();

    public AppTests()
    {
        Environment.SetEnvironmentVariable("REACH_CUST_1_STAGING_URL", url);
        Xamarin.Essentials.Preferences.Clear();
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        GoogleApiAvailability.Instance.Result = ConnectionResult.Success;
        server.Devices.Clear();
        Console.SetOut(screen);
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Launches as Android does, with extras written key=value.
    static MainActivity Launch(params string[] extras)
    {
        var intent = new Intent();
        foreach (var pair in extras.Select(e => e.Split('='))) intent.PutExtra(pair[0], bool.TryParse(pair[1], out var flag) ? flag : pair[1]);
        var activity = new MainActivity { Intent = intent };
        activity.PerformCreate(null);
        activity.PerformResume();
        return activity;
    }

    static void Js(string call) => MainActivity.web_view.CallFromPage("JSBridge", call);
    int Count(string text) => screen.ToString().Split(text).Length - 1;

    [Fact]
    public void PushLaunchOpensThePushPageAndMarksItViewed()
    {
        Launch("pushpage=42");
        Assert.Equal(url + "tab/push/42?privacyPolicyAgreed=false", MainActivity.web_view.Url);
        Assert.Contains("42", server.ViewedPushes);
        Assert.True(MainActivity.web_view.Settings.JavaScriptEnabled);
        Assert.Equal(Color.Rgb(0, 0, 0), MainActivity.web_view.Background);
    }

    [Theory]
    [InlineData("tab/home")]
    [InlineData("tab/push/a%2Fb", "pushpage=a/b")]
    [InlineData("tab/offers/null/null/7", "pushpage=7", "redirectToOffers=true")]
    public void LaunchRoutesToThePage(string page, params string[] extras)
    {
        Launch(extras);
        Assert.Equal(url + page + "?privacyPolicyAgreed=false", MainActivity.web_view.Url);
    }

    [Fact]
    public void PushLaunchOpensThePageWithTheServerDown()
    {
        Environment.SetEnvironmentVariable("REACH_CUST_1_STAGING_URL", $"http://localhost:{FreePort()}/");
        Launch("pushpage=42");
        Assert.EndsWith("tab/push/42?privacyPolicyAgreed=false", MainActivity.web_view.Url);
    }

    [Fact]
    public void OfflineShowsNoConnectionUntilTryAgainFindsTheNetwork()
    {
        Connectivity.NetworkAccess = NetworkAccess.None;
        var tryAgain = Launch().FindViewById<Button>(Resource.Id.no_connection_tryagain_btn);
        Assert.Equal(1, Count("no_connection_layout: Visible"));
        tryAgain.PerformClick();
        Assert.Equal(1, Count("Dialog: Sorry, try again."));
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        tryAgain.PerformClick();
        Assert.Equal(1, Count("no_connection_layout: Gone"));
        Assert.Equal(1, Count("web_container_layout: Visible"));
    }

    [Fact]
    public void BackStepsThroughTheHistoryThenCloses()
    {
        var activity = Launch();
        MainActivity.web_view.LoadUrl(url + "tab/other");
        Assert.True(activity.OnKeyDown(Keycode.Back, new KeyEvent()));
        Assert.Equal(url + "tab/home?privacyPolicyAgreed=false", MainActivity.web_view.Url);
        Assert.Equal(0, Count("Activity finished"));
        activity.OnKeyDown(Keycode.Back, new KeyEvent());
        Assert.Equal(1, Count("Activity finished"));
    }

    [Fact]
    public void PageHearsResumePauseAndTheServiceOnlyInFront()
    {
        var activity = Launch();
        var offer = new Intent("com.service.tpi.GarraBex");
        offer.PutExtra("event", "OnOffer");
        offer.PutExtra("data", "7");
        activity.SendBroadcast(offer);
        Assert.Equal(1, Count("CustomEvent(\"OnAppResume\", { detail: \"\" })"));
        Assert.Equal(1, Count("CustomEvent(\"OnOffer\", { detail: \"7\" })"));
        activity.PerformPause();
        activity.SendBroadcast(offer);
        Assert.Equal(1, Count("CustomEvent(\"OnAppPause\", { detail: \"\" })"));
        Assert.Equal(1, Count("OnOffer"));
    }

    [Fact]
    public void RegistrationAndAgreementReachTheServerAndAreKept()
    {
        Launch();
        Js("RegisterDevice");
        var device = server.Devices.Values.Single();
        Assert.True((bool)device["pushEnabled"]);
        Assert.Equal(Firebase.Iid.FirebaseInstanceId.Instance.Token, (string)device["token"]);
        Assert.True(TPIXamarin.Shared.Preferences.appCommunicationTokens.device.pushEnabled);
        Js("AgreeToPrivacyPolicy");
        Assert.True((bool)server.Devices.Values.Single()["privacyPolicyAgreed"]);
        Launch();
        Assert.EndsWith("?privacyPolicyAgreed=true", MainActivity.web_view.Url);
    }

    [Fact]
    public void BridgeSendsNothingOfflineOrBeforePushIsEnabled()
    {
        Launch();
        Js("AgreeToPrivacyPolicy");
        Connectivity.NetworkAccess = NetworkAccess.None;
        Js("RegisterDevice");
        Assert.Empty(server.Devices);
    }

    [Fact]
    public void BridgeSavesReadsAndCopiesData()
    {
        Launch();
        Js("SaveDataToDevice userName Ann \"Lee\"");
        Js("RetrieveDataFromDevice userName");
        Js("RetrieveDataFromDevice other");
        Js("CopyToClipboard a b");
        Assert.Equal(1, Count("CustomEvent(\"RetrieveUserName\", { detail: \"Ann \\\"Lee\\\"\" })"));
        Assert.Equal(0, Count("Page error"));
        Assert.Equal("a b", Clipboard.Text);
        Assert.Equal(1, Count("Toast: Copied to clipboard"));
    }

    [Theory]
    [InlineData(ConnectionResult.ServiceDisabled, 0)]
    [InlineData(9, 1)]
    public void OnlyAnUnresolvablePlayServicesErrorCloses(int result, int finished)
    {
        GoogleApiAvailability.Instance.Result = result;
        Launch();
        Assert.Equal(finished, Count("Activity finished"));
    }
}
