/*
 * Base for objects exposed to page script, holding the Android context.
 */
using Android.Content;

namespace TPIXamarin.Android.Libraries;

public class JSBridge(Context context) : Java.Lang.Object
{
    protected readonly Context context = context;
}
