// The start, playing Android's part only: launches MainActivity, then runs one action a line.
using Android.Content;
using Android.Gms.Common;
using Android.Views;
using Android.Widget;
using MidaBex.Android;
using Xamarin.Essentials;

var activity = new MainActivity { Intent = new Intent() };
for (var i = 0; i < args.Length; i++)
{
    // Splitting at the first '=' only keeps any later '=' in the value. Other arguments become
    // intent extras: "true" or "false" turn into booleans, and anything else stays a string, so
    // pushpage=42 stores the string "42". The --play-services flag consumes the following argument
    // as an integer result code.
    var pair = args[i].Split('=', 2);
    if (args[i] == "--offline") Connectivity.NetworkAccess = NetworkAccess.None;
    else if (args[i] == "--play-services") GoogleApiAvailability.Instance.Result = int.Parse(args[++i]);
    else activity.Intent.PutExtra(pair[0], bool.TryParse(pair[1], out var flag) ? flag : pair[1]);
}
// Create runs before resume, as on a real launch. The intent and its extras are filled first so
// that they already exist when create runs.
activity.PerformCreate(null);
activity.PerformResume();

string line;
// Reads one action per line until input ends. Split with a limit of 3 keeps all text after the
// second word whole in words[2].
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', 3);
    switch (words[0])
    {
        case "back": activity.OnKeyDown(Keycode.Back, new KeyEvent()); break;
        case "tryagain": activity.FindViewById<Button>(Resource.Id.no_connection_tryagain_btn).PerformClick(); break;
        case "offline": Connectivity.NetworkAccess = NetworkAccess.None; break;
        case "online": Connectivity.NetworkAccess = NetworkAccess.Internet; break;
        case "pause": activity.PerformPause(); break;
        case "resume": activity.PerformResume(); break;
        case "navigate": MainActivity.web_view.LoadUrl(words[1]); break;
        // line[3..] drops "js ", so "js SaveDataToDevice userName Ann" calls SaveDataToDevice on
        // the page bridge with the remaining words.
        case "js": MainActivity.web_view.CallFromPage("JSBridge", line[3..]); break;
        case "broadcast":
            // Only a receiver registered for this exact action string gets the intent. Data falls
            // back to empty when no third word is given.
            var broadcast = new Intent("com.service.tpi.GarraBex");
            broadcast.PutExtra("event", words[1]);
            broadcast.PutExtra("data", words.Length > 2 ? words[2] : "");
            activity.SendBroadcast(broadcast);
            break;
        default: Console.WriteLine("Unknown action: " + line); break;
    }
}
