// Stands in for the device: views, the web view and widgets, as objects with no rendering. Not Android.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Java.Interop;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum Keycode { Back = 4 }
    [Flags] public enum SoftInput { AdjustPan = 0x20 }
    public class KeyEvent { }

    public class View : Java.Lang.Object
    {
        internal string Name;
        internal ViewStates visibility;
        internal readonly List<View> Children = new List<View>();
        public View(Context context) { }
        public int Id { get; set; }
        public Color Background { get; private set; }
        public void SetBackgroundColor(Color color) => Background = color;
        internal View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public ViewStates Visibility
        {
            get => visibility;
            set => Console.WriteLine($"{Name}: {visibility = value}");
        }

        // There is no UI thread here: the action runs at once.
        public bool Post(Action action) { action(); return true; }
    }
}

namespace Android.Webkit
{
    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebSettings { public bool JavaScriptEnabled { get; set; } }

    public class WebView(Context context) : View(context)
    {
        readonly List<string> history = new List<string>();
        readonly Dictionary<string, object> exposed = new Dictionary<string, object>();
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url => history.LastOrDefault();
        public bool CanGoBack() => history.Count > 1;
        public void Destroy() => history.Clear();
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => exposed[name] = obj;
        public void EvaluateJavascript(string script, object resultCallback) => Console.WriteLine("Page runs: " + script);

        public void LoadUrl(string url) { history.Add(url); Console.WriteLine("WebView loads " + url); }
        public void GoBack() { history.RemoveAt(history.Count - 1); Console.WriteLine("WebView goes back to " + Url); }

        // The page calls window.NAME.METHOD(ARG, ...), written "METHOD ARG ..." with the last argument
        // taking the rest; missing arguments arrive as null.
        public void CallFromPage(string name, string call)
        {
            var words = call.Split(' ', 2);
            var method = Settings.JavaScriptEnabled && exposed.TryGetValue(name, out var obj)
                ? obj.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetCustomAttribute<ExportAttribute>()?.Name == words[0])
                : null;
            if (method == null)
            {
                Console.WriteLine($"Page error: {name}.{words[0]} is not a function");
                return;
            }
            var arguments = new object[method.GetParameters().Length];
            (words.Length > 1 && arguments.Length > 0 ? words[1].Split(' ', arguments.Length) : new string[0]).CopyTo(arguments, 0);
            method.Invoke(exposed[name], arguments);
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout(Context context) : View(context) { }
    public class FrameLayout(Context context) : View(context) { }

    public class Button(Context context) : View(context)
    {
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public enum ToastLength { Short, Long }

    public class Toast
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Console.WriteLine("Toast: " + text);
    }
}

namespace Android.Graphics
{
    public record struct Color(int R, int G, int B)
    {
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
    }
}
