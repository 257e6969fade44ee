using Android.Content;

namespace TPIXamarin.Android.Libraries;

// The base of the object exposed to the page.
public class JSBridge : Java.Lang.Object
{
    protected readonly Context context;

    public JSBridge(Context context) => this.context = context;
}
