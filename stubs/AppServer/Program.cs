// Stands in for the customer's app server, which can't be had here: keeps registrations and viewed pushes in memory.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace AppServer;

public class Server
{
    public readonly ConcurrentDictionary<string, JsonNode> Devices = new ConcurrentDictionary<string, JsonNode>();
    public readonly ConcurrentQueue<string> ViewedPushes = new ConcurrentQueue<string>();
    readonly HttpListener listener = new HttpListener();

    public static void Main(string[] args)
    {
        new Server(args.Length > 0 ? args[0] : "http://localhost:5000/");
        Thread.Sleep(Timeout.Infinite);
    }

    public Server(string prefix)
    {
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(async () =>
        {
            while (true) Handle(await listener.GetContextAsync());
        });
    }

    public void Stop() => listener.Close();

    void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        using var writer = new StreamWriter(context.Response.OutputStream);
        try
        {
            var body = request.HttpMethod == "POST" ? JsonNode.Parse(request.InputStream) : null;
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "POST /api/device/register":
                    body["pushEnabled"] = !string.IsNullOrEmpty((string)body["token"]);
                    Devices[(string)body["deviceId"]] = body;
                    writer.Write(body.ToJsonString());
                    Console.WriteLine("Stored device " + body.ToJsonString());
                    break;
                case "POST /api/push/viewed":
                    ViewedPushes.Enqueue((string)body["pushId"]);
                    Console.WriteLine($"Push {body["pushId"]} viewed");
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
        }
        catch (Exception e)
        {
            context.Response.StatusCode = 400;
            Console.WriteLine("Bad request: " + e.Message);
        }
    }
}
