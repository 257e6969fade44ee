/*
 * Drives the example program in-process against a local app server and checks what it prints. Each
 * run resets the stubbed device state, feeds the given actions as console input, captures output
 * in a fresh StringWriter and invokes the Example assembly's entry point with the split arguments.
 * The static server starts once on a free port, and the constructor points
 * REACH_CUST_1_STAGING_URL at it before every test. Expected texts may use URL and EVENT
 * placeholders, and present texts are polled for up to five seconds because server output arrives
 * on its own thread.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xamarin.Essentials;
using Xunit;

// Runs the start and reads the screen (the server's too, printed as requests arrive); in texts ' is ", and ! marks what must not show.
public class AppTests
{
    /// <summary>
    /// Static initializers run in order, so url gets its free port before server starts listening
    /// on it.
    /// </summary>
    static readonly string url = $"http://localhost:{FreePort()}/";
    static readonly AppServer.Server server = new(url);
    const string Event = "Page runs: document.dispatchEvent(new CustomEvent(";

    public AppTests() => Environment.SetEnvironmentVariable("REACH_CUST_1_STAGING_URL", url);

    static int FreePort()
    {
        // Binding to port 0 lets the system pick an unused port. The socket is disposed on return,
        // freeing the port for whoever binds it next.
        using var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
        socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        return ((IPEndPoint)socket.LocalEndPoint).Port;
    }

    static StringWriter Run(string args, string actions = "", bool newDevice = true)
    {
        // Passing false keeps the stored preferences, so the run acts as a later launch on the
        // same device.
        if (newDevice) Preferences.Clear();
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        Android.Gms.Common.GoogleApiAvailability.Instance.Result = 0;
        var screen = new StringWriter();
        Console.SetOut(screen);
        // Semicolons become separate lines, so "offline;js RegisterDevice" gives the read loop two
        // actions.
        Console.SetIn(new StringReader(actions.Replace(";", "\n").Replace("URL", url).Replace('\'', '"')));
        Assembly.Load("Example").EntryPoint.Invoke(null, new object[] { args.Split(' ', StringSplitOptions.RemoveEmptyEntries) });
        return screen;
    }

    [Theory]
    [InlineData("pushpage=42", "", "WebView loads URLtab/push/42?privacyPolicyAgreed=false", "Push 42 viewed")]
    [InlineData("", "", "loads URLtab/home?privacyPolicyAgreed=false", "Channel: my_notification_channel", "Analytics: app_open")]
    [InlineData("pushpage=a/b", "", "URLtab/push/a%2Fb?", "Push a/b viewed")]
    [InlineData("pushpage=7 redirectToOffers=true", "", "URLtab/offers/null/null/7?", "Push 7 viewed")]
    [InlineData("--offline", "tryagain;online;tryagain", "no_connection_layout: Visible\nDialog: Sorry, try again.", "no_connection_layout: Gone\nweb_container_layout: Visible")]
    [InlineData("", "navigate URLx;back;back", "WebView goes back to URLtab/home?privacyPolicyAgreed=false\nActivity finished")]
    [InlineData("", "broadcast OnOffer 7;pause;broadcast OnOffer 8", "'OnAppResume', { detail: '' }))\nEVENT'OnOffer', { detail: '7' }))\nApp Pausing...\nEVENT'OnAppPause'", "!'8'")]
    [InlineData("", "js RegisterDevice;js AgreeToPrivacyPolicy", "'privacyPolicyAgreed':false,'pushEnabled':true}", "'privacyPolicyAgreed':true,'pushEnabled':true}")]
    [InlineData("", "js AgreeToPrivacyPolicy;offline;js RegisterDevice", "!Registered device")]
    [InlineData("", "js RetrieveDataFromDevice x;js SaveDataToDevice userName Ann 'Lee';js RetrieveDataFromDevice userName", "'OnAppResume', { detail: '' }))\nEVENT'RetrieveUserName', { detail: 'Ann \\'Lee\\'' }))")]
    [InlineData("", "js CopyToClipboard a b", "Clipboard: a b\nToast: Copied to clipboard")]
    [InlineData("--play-services 9", "", "Activity finished")]
    [InlineData("--play-services 3", "", "!Activity finished")]
    public void AppDoesItsJob(string args, string actions, params string[] texts)
    {
        var screen = Run(args, actions);
        foreach (var text in texts)
        {
            var shown = text.Replace("URL", url).Replace("EVENT", Event).Replace('\'', '"');
            // Absence is checked once, after the run has returned, rather than awaited.
            if (shown.StartsWith('!')) Assert.DoesNotContain(shown[1..], screen.ToString());
            else Assert.True(SpinWait.SpinUntil(() => screen.ToString().Contains(shown), 5000), shown);
        }
    }

    [Fact]
    public void NextLaunchesKeepTheRecordAndAgreementAndOpenAPushWithTheServerSilent()
    {
        Run("", "js RegisterDevice");
        Assert.Contains("Registered device", Run("", "js AgreeToPrivacyPolicy", false).ToString());
        var port = FreePort();
        // The listener is started but never read, so connections are accepted and never answered.
        // The launch must still finish within five seconds and open the push page.
        var silent = new TcpListener(IPAddress.Loopback, port);
        silent.Start();
        Environment.SetEnvironmentVariable("REACH_CUST_1_STAGING_URL", $"http://localhost:{port}/");
        var launch = Task.Run(() => Run("pushpage=42", "", false).ToString());
        Assert.True(launch.Wait(5000));
        Assert.Contains("tab/push/42?privacyPolicyAgreed=true", launch.Result);
    }
}
