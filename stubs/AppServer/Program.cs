// Stand-in for the customer's app server: answers and prints registrations and viewed pushes.
using System.Net;
using System.Text.Json.Nodes;

namespace AppServer;

public class Server
{
    public static void Main(string[] args)
    {
        new Server(args[0]);
        Thread.Sleep(-1);
    }

    public Server(string prefix)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() => { while (true) Handle(listener.GetContext()); }) { IsBackground = true }.Start();
    }

    void Handle(HttpListenerContext context)
    {
        using var writer = new StreamWriter(context.Response.OutputStream);
        var body = context.Request.HasEntityBody ? JsonNode.Parse(context.Request.InputStream) : null;
        switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
        {
            case "POST /api/device/register":
                body["pushEnabled"] = !string.IsNullOrEmpty((string)body["token"]);
                var json = body.ToJsonString();
                writer.Write(json);
                Console.WriteLine("Registered device " + json);
                break;
            case "POST /api/push/viewed":
                Console.WriteLine($"Push {body["pushId"]} viewed");
                break;
            default:
                context.Response.StatusCode = 404;
                break;
        }
    }
}
