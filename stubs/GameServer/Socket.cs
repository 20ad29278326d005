// Stand-in for the game's server: the socket (engine.io/socket.io v3 style text frames over a WebSocket).
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class Connection
{
    public string Sid;
    public WebSocket Ws;
    public User User;
    readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

    // The user is reached on this socket from now on; the caller holds store.Lock.
    public void Bind(User u)
    {
        User = u;
        u.SocketId = Sid;
    }

    public async Task SendText(string text)
    {
        await sendLock.WaitAsync();
        try
        {
            if (Ws.State == WebSocketState.Open)
                await Ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (Exception) { }
        finally { sendLock.Release(); }
    }
}

public class Sockets
{
    readonly GameServerHost host;
    Store store { get { return host.Store; } }
    readonly Dictionary<string, Connection> connections = new Dictionary<string, Connection>();

    public Sockets(GameServerHost host)
    {
        this.host = host;
    }

    public void Map(WebApplication app)
    {
        app.Map("/socket.io/", async (HttpContext ctx) =>
        {
            if (!ctx.WebSockets.IsWebSocketRequest)
            {
                ctx.Response.StatusCode = 400;
                return;
            }
            Connection c = new Connection { Sid = Guid.NewGuid().ToString("N").Substring(0, 20), Ws = await ctx.WebSockets.AcceptWebSocketAsync() };
            lock (store.Lock)
                connections[c.Sid] = c;
            Console.WriteLine("[socket " + c.Sid + "] connected");
            try
            {
                await Run(c);
            }
            finally
            {
                lock (store.Lock)
                {
                    connections.Remove(c.Sid);
                    if (c.User != null && c.User.SocketId == c.Sid)
                        c.User.SocketId = null;
                }
                Console.WriteLine("[socket " + c.Sid + "] disconnected");
            }
        });
    }

    async Task Run(Connection c)
    {
        // The handshake advertises a 25 s ping interval and a 60 s timeout, but this stub never
        // sends a ping and closes no silent socket; it only answers a client's "2" with "3". A
        // socket.io v3 server sends the pings itself and drops a socket that gives no pong in
        // time.
        await c.SendText("0{\"sid\":\"" + c.Sid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
        // The connect reply carries no payload in this stub, whereas a socket.io v3 server sends
        // 40 with the socket id in it. It is also sent at once, without waiting for the client's
        // own connect packet.
        await c.SendText("40");
        byte[] buffer = new byte[64 * 1024];
        StringBuilder text = new StringBuilder();
        while (c.Ws.State == WebSocketState.Open)
        {
            WebSocketReceiveResult r;
            try
            {
                r = await c.Ws.ReceiveAsync(buffer, CancellationToken.None);
            }
            catch (Exception)
            {
                return;
            }
            if (r.MessageType == WebSocketMessageType.Close)
            {
                try { await c.Ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None); } catch (Exception) { }
                return;
            }
            text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
            if (!r.EndOfMessage)
                continue;
            string frame = text.ToString();
            text.Clear();
            if (frame == "2")
                await c.SendText("3");
            else if (frame.StartsWith("42"))
            {
                try
                {
                    await OnEvent(c, frame);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[socket " + c.Sid + "] bad frame: " + e.Message);
                }
            }
        }
    }

    // 42["EVENT",payload] or 42<ackId>["EVENT",payload]
    async Task OnEvent(Connection c, string frame)
    {
        int i = 2;
        while (i < frame.Length && char.IsDigit(frame[i]))
            i++;
        string ackId = frame.Substring(2, i - 2);
        JsonArray arr = JsonNode.Parse(frame.Substring(i)).AsArray();
        string evt = Crypto.Str(arr[0]);
        // The game sends every payload encrypted. A key it sends twice (SELECTVARIATION's VariationType) keeps its last value, as JSON.parse does.
        JsonObject data = new JsonObject();
        foreach (JsonProperty p in JsonDocument.Parse(Crypto.Decrypt(arr[1].GetValue<string>())).RootElement.EnumerateObject())
            data[p.Name] = JsonNode.Parse(p.Value.GetRawText());
        Console.WriteLine("[socket " + c.Sid + "] " + evt + " " + Crypto.Print(data));

        JsonObject reply;
        lock (store.Lock)
            reply = Answer(c, evt, data);
        if (ackId != string.Empty)
        {
            reply = reply ?? Crypto.Reply(200, "OK");
            Console.WriteLine("[socket " + c.Sid + "] " + evt + " -> " + Crypto.Print(reply));
            await c.SendText("43" + ackId + Crypto.Json(new JsonArray(Crypto.Encrypt(Crypto.Json(reply)))));
        }
    }

    JsonObject Answer(Connection c, string evt, JsonObject d)
    {
        User u = store.FindUser(Crypto.Str(d["UserId"]));
        switch (evt)
        {
            case "LOGIN":
                return SessionRefusal(u) ?? Login(c, u);
            case "GETUSERDETAIL":
                return SessionRefusal(u) ?? Crypto.Reply(200, "User detail", store.UserJson(u));
            case "CONVERTDIAMOND":
                {
                    if (u == null)
                        return Crypto.Reply(401, "User not found.");
                    long diamonds = Crypto.Long(d["Diamonds"]), silver = Crypto.Long(d["Silver"]);
                    if (diamonds <= 0 || u.Diamonds < diamonds)
                        return Crypto.Reply(400, "You don't have enough diamonds.", store.ChipsJson(u));
                    u.Diamonds -= diamonds;
                    u.Silver += silver;
                    return Crypto.Reply(200, "Converted " + diamonds + " diamonds to " + silver + " chips.", store.ChipsJson(u));
                }
            case "REQUESTGAME":
            case "SWITCHTABLE":
                {
                    if (u == null)
                        return Crypto.Reply(401, "User not found.");
                    long type = Crypto.Long(d["RoomType"]), boot = Crypto.Long(d["BootAmount"]), currency = Crypto.Long(d["CurrencyType"]);
                    string last = evt == "SWITCHTABLE" ? Crypto.Str(d["LastRoomId"]) : null;
                    Room room = store.RoomOf(u);
                    // Private tables (types 2 and 3) are never shared by matching; friends join them by code.
                    if (room == null && type != 2 && type != 3)
                        foreach (Room r in store.Rooms.Values)
                            if (r.RoomType == type && r.BootAmount == boot && r.CurrencyType == currency && r.Count < 5 && r.RoomId != last)
                            {
                                room = r;
                                break;
                            }
                    if (room == null)
                        room = store.NewRoom(type, boot, currency);
                    JsonObject found = Crypto.Reply(200, "Room found");
                    found["RoomId"] = room.RoomId; // the game reads it beside the status
                    return found;
                }
            case "JOINROOM":
                {
                    if (u == null)
                        return Crypto.Reply(401, "User not found.");
                    Room room;
                    if (!store.Rooms.TryGetValue(Crypto.Str(d["RoomId"]).Trim(), out room))
                        return Crypto.Reply(404, "No table found with this code.");
                    c.Bind(u);
                    if (room.SeatOf(u) != null)
                        return Crypto.Reply(200, "Rejoined", store.RoomJson(room));
                    if (store.RoomOf(u) != null)
                        return Crypto.Reply(405, "You are already playing at another table.");
                    int free = Array.IndexOf(room.Seats, null);
                    if (free < 0)
                        return Crypto.Reply(403, "This table is full.");
                    Seat seat = new Seat { User = u, SitIndex = free, JoiningAmount = u.Currency(room.CurrencyType) };
                    room.Seats[free] = seat;
                    foreach (Seat s in room.Seats)
                        if (s != null && s != seat)
                            Send(s.User, "ONPLAYERJOIN", store.SeatJson(room, seat));
                    return Crypto.Reply(200, "Joined", store.RoomJson(room));
                }
            case "LEAVEROOM":
                {
                    Room room = u == null ? null : store.RoomOf(u);
                    if (room == null)
                        return null;
                    Seat seat = room.SeatOf(u);
                    room.Seats[seat.SitIndex] = null;
                    foreach (Seat s in room.Seats)
                        if (s != null)
                            Send(s.User, "ONPLAYERLEAVE", new JsonObject { ["UserId"] = u.UserId, ["SitIndex"] = seat.SitIndex });
                    return null;
                }
            case "GETONLINEFRIENDS":
                {
                    List<string> ids = new List<string>(Crypto.Str(d["FacebookList"]).Split(','));
                    JsonArray list = new JsonArray();
                    foreach (User x in store.Users)
                        if (x.SocketId != null && x.FacebookId != string.Empty && ids.Contains(x.FacebookId) && x != c.User)
                            list.Add(new JsonObject
                            {
                                ["UserId"] = x.UserId, ["Name"] = x.Name, ["ProfileType"] = x.ProfileType, ["Gender"] = x.Gender,
                                ["AvatarIndex"] = x.AvatarIndex, ["FacebookId"] = x.FacebookId, ["ProfileImage"] = x.ProfileImage, ["SocketId"] = x.SocketId,
                            });
                    return Crypto.Reply(200, "Online friends", list);
                }
            case "INVITEFRIEND":
                foreach (string sid in Crypto.Str(d["FriendSocketList"]).Split(','))
                    SendTo(sid, "ONINVITEFRIEND", d);
                return null;
            case "SENDCHATMESSAGE":
                {
                    JsonObject message = new JsonObject { ["UserId"] = d["UserId"]?.DeepClone(), ["Message"] = Crypto.Str(d["Message"]) };
                    // A stale socket id (the receiver reconnected) falls back to the receiver's current socket.
                    User receiver = store.FindUser(Crypto.Str(d["ReceiverId"]));
                    if (!SendTo(Crypto.Str(d["SocketId"]), "ONCHATMESSAGERECEIVE", message) && receiver != null)
                        Send(receiver, "ONCHATMESSAGERECEIVE", message);
                    return null;
                }
        }
        // PLAYERSTATUSUPDATE, SIDESHOWREPLAY, SELECTVARIATION, UPDATESTATUS: printed only.
        return null;
    }

    // LOGIN and GETUSERDETAIL are refused under maintenance and for an unknown user; null when they may go on.
    JsonObject SessionRefusal(User u)
    {
        if (store.Maintenance)
            return Crypto.Reply(405, "The server is under maintenance. Please try again later.");
        if (u == null)
            return Crypto.Reply(401, "User not found. Please login again.");
        return null;
    }

    // Binds the socket to the user; the first login of a day credits that day's bonus and lists the week's bonuses.
    JsonObject Login(Connection c, User u)
    {
        c.Bind(u);
        JsonObject bonus = null;
        if (u.LastBonusDay != DateTime.Today)
        {
            u.BonusDay = u.LastBonusDay == DateTime.Today.AddDays(-1) ? (u.BonusDay + 1) % 7 : 0;
            u.LastBonusDay = DateTime.Today;
            u.Silver += Store.BonusSilver[u.BonusDay];
            u.Diamonds += Store.BonusDiamonds[u.BonusDay];
            JsonArray list = new JsonArray();
            for (int k = 0; k < 7; k++)
                list.Add(new JsonObject { ["Silver"] = Store.BonusSilver[k], ["Diamonds"] = Store.BonusDiamonds[k] });
            bonus = new JsonObject { ["Today"] = u.BonusDay, ["DailyBonusList"] = list };
        }
        JsonObject content = store.ChipsJson(u);
        Room room = store.RoomOf(u);
        if (room != null)
            content["RoomId"] = room.RoomId;
        if (bonus != null)
            content["DailyBonus"] = bonus;
        return Crypto.Reply(200, "Login successful", content);
    }

    // Sends an event, encrypted, to one socket; the caller holds store.Lock.
    bool SendTo(string sid, string evt, JsonObject data)
    {
        Connection c;
        if (!connections.TryGetValue(sid.Trim(), out c))
            return false;
        Console.WriteLine("[push " + sid + "] " + evt + " " + Crypto.Print(data));
        _ = c.SendText("42" + Crypto.Json(new JsonArray(evt, Crypto.Encrypt(Crypto.Json(data)))));
        return true;
    }

    public bool Send(User u, string evt, JsonObject data)
    {
        return u.SocketId != null && SendTo(u.SocketId, evt, data);
    }

    // "*" sends to every open socket; otherwise to the user's socket. Returns how many got it.
    public int Push(string userId, string evt, JsonObject data)
    {
        lock (store.Lock)
        {
            if (userId != "*")
            {
                User u = store.FindUser(userId);
                return u != null && Send(u, evt, data) ? 1 : 0;
            }
            foreach (string sid in connections.Keys)
                SendTo(sid, evt, data);
            return connections.Count;
        }
    }
}
