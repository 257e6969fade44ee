// The start: plays Android's part only. It launches MainActivity with an Intent made from the arguments,
// then takes one action a line from standard input; the stand-ins print what the screen shows.
using System;
using Android.Content;
using Android.Gms.Common;
using Android.Views;
using Android.Widget;
using MidaBex.Android;
using Xamarin.Essentials;

var intent = new Intent();
for (var i = 0; i < args.Length; i++)
{
    var pair = args[i].Split('=', 2);
    if (args[i] == "--offline") Connectivity.NetworkAccess = NetworkAccess.None;
    else if (args[i] == "--play-services") GoogleApiAvailability.Instance.Result = int.Parse(args[++i]);
    else intent.PutExtra(pair[0], bool.TryParse(pair[1], out var flag) ? flag : pair[1]);
}
var activity = new MainActivity { Intent = intent };
activity.PerformCreate(null);
activity.PerformResume();

string line;
while ((line = Console.ReadLine()) != null)
{
    var action = line.Split(' ', 3);
    var broadcast = new Intent("com.service.tpi.GarraBex");
    switch (action[0])
    {
        case "back": activity.OnKeyDown(Keycode.Back, new KeyEvent()); break;
        case "tryagain": activity.FindViewById<Button>(Resource.Id.no_connection_tryagain_btn).PerformClick(); break;
        case "offline": Connectivity.NetworkAccess = NetworkAccess.None; break;
        case "online": Connectivity.NetworkAccess = NetworkAccess.Internet; break;
        case "pause": activity.PerformPause(); break;
        case "resume": activity.PerformResume(); break;
        case "navigate": MainActivity.web_view.LoadUrl(action[1]); break;
        case "js": MainActivity.web_view.CallFromPage("JSBridge", line.Substring(3)); break;
        case "broadcast":
            broadcast.PutExtra("event", action[1]);
            broadcast.PutExtra("data", action.Length > 2 ? action[2] : "");
            activity.SendBroadcast(broadcast);
            break;
        default: Console.WriteLine("Unknown action: " + line); break;
    }
}
