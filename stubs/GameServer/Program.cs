// Stand-in for the game's server: the host (Kestrel on 127.0.0.1) and its console.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

public class GameServerHost
{
    const string Usage = "Commands: push <UserId|*> <EVENT> <json> | room <RoomId> <json> | maintenance on|off | quit";
    public int Port { get; private set; }
    public string BaseUrl { get; private set; } // http://127.0.0.1:<port>/
    public Store Store { get; private set; }
    public Sockets Sockets { get; private set; }
    WebApplication app;

    // Starts the server on 127.0.0.1:port (0 picks a free port) and returns once it listens.
    public static GameServerHost Start(int port)
    {
        GameServerHost host = new GameServerHost();
        host.Store = new Store();
        host.Sockets = new Sockets(host);
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        host.app = builder.Build();
        host.app.Urls.Add("http://127.0.0.1:" + port);
        host.app.UseWebSockets();
        new Api(host).Map(host.app);
        host.Sockets.Map(host.app);
        host.app.StartAsync().GetAwaiter().GetResult();
        string address = host.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        host.Port = new Uri(address).Port;
        host.BaseUrl = "http://127.0.0.1:" + host.Port + "/";
        Console.WriteLine("Game server listening on " + host.BaseUrl + " (API " + host.BaseUrl + "api/, socket ws://127.0.0.1:" + host.Port + "/socket.io/)");
        return host;
    }

    // Sends the event with the JSON payload, encrypted, to the user's socket ("*": every socket). Returns how many sockets got it.
    public int Push(string userId, string evt, string json)
    {
        return Sockets.Push(userId, evt, JsonNode.Parse(json).AsObject());
    }

    // Sets what the room's join replies carry from then on: its fields, and in UserData each seat's fields by SitIndex.
    public void SetRoom(string roomId, string json)
    {
        lock (Store.Lock)
            Store.Rooms[roomId].JoinState = JsonNode.Parse(json).AsObject();
    }

    public void Stop()
    {
        app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)app).Dispose();
    }

    public static void Main(string[] args)
    {
        JsonNode settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameSettingFile.json")));
        JsonNode server = settings["ServerList"][(int)settings["currentServerIndex"]];
        GameServerHost host = Start(new Uri((string)server["ApiServerURL"]).Port);
        Console.WriteLine(Usage);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            try
            {
                if (parts[0] == "push" && parts.Length >= 3)
                {
                    string json = parts.Length > 3 ? parts[3] : "{}";
                    Console.WriteLine("pushed " + parts[2] + " to " + host.Push(parts[1], parts[2], json) + " socket(s)");
                }
                else if (parts[0] == "room" && parts.Length >= 3)
                {
                    host.SetRoom(parts[1], line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)[2]);
                    Console.WriteLine("room " + parts[1] + " set for its join replies");
                }
                else if (parts[0] == "maintenance" && parts.Length == 2)
                {
                    bool on = parts[1] == "on";
                    lock (host.Store.Lock)
                        host.Store.Maintenance = on;
                    Console.WriteLine("maintenance " + (on ? "on" : "off"));
                }
                else if (parts[0] == "quit")
                {
                    break;
                }
                else
                {
                    Console.WriteLine(Usage);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        // With no console input (stdin closed) the server keeps running until stopped.
        if (line == null)
            host.app.WaitForShutdown();
        host.Stop();
    }
}
