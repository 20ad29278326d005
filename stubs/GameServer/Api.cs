// Stand-in for the game's server: the HTTP API (POST baseURL + name with the encrypted form field Data).
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class Api
{
    readonly GameServerHost host;
    Store store { get { return host.Store; } }

    public Api(GameServerHost host)
    {
        this.host = host;
    }

    public void Map(WebApplication app)
    {
        app.MapGet("/api/checkNetwork", () =>
        {
            Console.WriteLine("[api] checkNetwork");
            return "OK";
        });
        app.MapGet("/images/{name}", (string name) =>
        {
            byte[] png;
            lock (store.Lock)
                store.Images.TryGetValue(name, out png);
            return png == null ? Results.NotFound() : Results.Bytes(png, "image/png");
        });
        app.MapPost("/api/{name}", Handle);
    }

    async Task<string> Handle(string name, HttpContext ctx)
    {
        string field = (await ctx.Request.ReadFormAsync())["Data"].ToString();
        JsonObject data = JsonNode.Parse(Crypto.Decrypt(field)).AsObject();
        Console.WriteLine("[api] " + name + " " + Crypto.Print(data));
        JsonObject reply;
        lock (store.Lock)
            reply = Answer(name, data);
        Console.WriteLine("[api] " + name + " -> " + Crypto.Print(reply));
        return Crypto.Encrypt(Crypto.Json(reply));
    }

    JsonObject Answer(string name, JsonObject d)
    {
        User u = store.FindUser(Crypto.Str(d["UserId"]));
        switch (name)
        {
            case "Login":
                {
                    string fb = Crypto.Str(d["FacebookId"]), mobile = Crypto.Str(d["Mobile"]), password = Crypto.Str(d["Password"]);
                    User found = null;
                    if (fb != string.Empty && fb != "-1")
                        found = store.Users.Find(x => x.FacebookId == fb);
                    else if (mobile != string.Empty)
                        found = store.Users.Find(x => x.Mobile == mobile && x.Password == password);
                    else
                        found = u;
                    if (found == null)
                        return Crypto.Reply(404, "User not found");
                    return Crypto.Reply(200, "Login successful", store.UserJson(found));
                }
            case "NewSignUp":
                {
                    string fb = Crypto.Str(d["FacebookId"]);
                    User existing = fb == string.Empty ? null : store.Users.Find(x => x.FacebookId == fb);
                    if (existing != null)
                        return Crypto.Reply(200, "User already exists", store.UserJson(existing));
                    User n = store.NewUser(Crypto.Str(d["Name"]), fb, Crypto.Long(d["Gender"]), Crypto.Long(d["AvatarIndex"]));
                    n.ProfileType = Crypto.Long(d["ProfileType"]);
                    n.Mobile = Crypto.Str(d["Mobile"]);
                    n.Password = Crypto.Str(d["Password"]);
                    SaveImage(n, d);
                    return Crypto.Reply(200, "Sign up successful", store.UserJson(n));
                }
            case "UpdateProfile":
                if (u == null)
                    return Crypto.Reply(404, "User not found");
                u.Name = Crypto.Str(d["Name"]);
                u.Gender = Crypto.Long(d["Gender"]);
                u.AvatarIndex = Crypto.Long(d["AvatarIndex"]);
                u.ProfileType = Crypto.Long(d["ProfileType"]);
                SaveImage(u, d);
                return Crypto.Reply(200, "Profile updated", new JsonObject
                {
                    ["Name"] = u.Name, ["Gender"] = u.Gender, ["AvatarIndex"] = u.AvatarIndex, ["ProfileType"] = u.ProfileType, ["ProfileImage"] = u.ProfileImage,
                });
            case "EarnInvite":
                {
                    if (u == null)
                        return Crypto.Reply(404, "User not found");
                    User inviter = store.Users.Find(x => x.InviteCode.Equals(Crypto.Str(d["InviteCode"]).Trim(), StringComparison.OrdinalIgnoreCase));
                    if (inviter == null)
                        return Crypto.Reply(404, "Invalid invite code");
                    if (inviter == u)
                        return Crypto.Reply(400, "You can not use your own invite code");
                    if (u.IsInvited)
                        return Crypto.Reply(400, "You have already used an invite code");
                    if (inviter.InvitesGiven >= Store.InviteLimit)
                        return Crypto.Reply(400, "This invite code has reached its limit");
                    u.IsInvited = true;
                    u.Silver += Store.InvitedReward;
                    inviter.InvitesGiven++;
                    inviter.Silver += Store.InviteReward;
                    host.Sockets.Send(inviter, "UPDATECHIPS", store.ChipsJson(inviter));
                    return Crypto.Reply(200, "You got " + Store.InvitedReward + " chips", store.ChipsJson(u));
                }
            case "LeaderBoard":
                return Crypto.Reply(200, "Leaderboard", new JsonObject { ["Silver"] = Board(x => x.Silver, "Silver"), ["Gold"] = Board(x => x.Gold, "Gold") });
            case "GetInAppDetails":
                {
                    JsonArray list = new JsonArray();
                    foreach (Store.Product p in Store.Products)
                        list.Add(new JsonObject
                        {
                            ["Id"] = p.Id, ["IosStoreId"] = p.Id, ["AndroidStoreId"] = p.Id,
                            ["CurrencyType"] = p.CurrencyType, ["Label"] = p.Label, ["Price"] = p.Price,
                        });
                    return Crypto.Reply(200, "In-app products", new JsonObject { ["InAppList"] = list });
                }
            case "PurchaseInApp":
                {
                    Store.Product p = Array.Find(Store.Products, x => x.Id == Crypto.Str(d["InAppId"]));
                    if (u == null || p == null)
                        return Crypto.Reply(404, "Unknown user or product");
                    if (p.CurrencyType == 0) u.Silver += p.Amount;
                    else if (p.CurrencyType == 1) u.Gold += p.Amount;
                    else u.Diamonds += p.Amount;
                    return Crypto.Reply(200, "Purchase successful: " + p.Label, store.ChipsJson(u));
                }
            case "getVideoRewards":
                if (u == null)
                    return Crypto.Reply(404, "User not found");
                u.Silver += 5000;
                u.Diamonds += 1;
                return Crypto.Reply(200, "Video reward", new JsonObject { ["Silver"] = 5000, ["Diamonds"] = 1 });
            case "CreateOTP":
                {
                    string mobile = Crypto.Str(d["Mobile"]);
                    string id = store.NewOtp(mobile);
                    Console.WriteLine("[sms] to " + mobile + ": Your verification code is " + store.Otps[id][1]);
                    return Crypto.Reply(200, "OTP sent", new JsonObject { ["OTPId"] = id });
                }
            case "VerifyOTP":
                return OtpOk(d) ? Crypto.Reply(200, "OTP verified") : Crypto.Reply(400, "Invalid OTP");
            case "ResetPassword":
                {
                    if (!OtpOk(d))
                        return Crypto.Reply(400, "Invalid OTP");
                    User m = store.Users.Find(x => x.Mobile == store.Otps[Crypto.Str(d["OTPId"])][0]);
                    if (m == null)
                        return Crypto.Reply(404, "No user with this mobile number");
                    m.Password = Crypto.Str(d["Password"]);
                    return Crypto.Reply(200, "Password changed");
                }
            case "SendLog":
                {
                    string dir = Path.Combine(AppContext.BaseDirectory, "SentLogs");
                    Directory.CreateDirectory(dir);
                    string file = Path.Combine(dir, Path.GetFileName(Crypto.Str(d["FileName"])) + ".txt");
                    File.WriteAllBytes(file, Convert.FromBase64String(Crypto.Str(d["Data"])));
                    Console.WriteLine("[api] log saved to " + file);
                    return Crypto.Reply(200, "Log saved");
                }
            case "LogOut":
                return Crypto.Reply(200, "Logged out");
        }
        return Crypto.Reply(404, "Unknown request " + name);
    }

    bool OtpOk(JsonObject d)
    {
        string[] otp;
        return store.Otps.TryGetValue(Crypto.Str(d["OTPId"]), out otp) && otp[1] == Crypto.Str(d["OTP"]);
    }

    JsonArray Board(Func<User, long> chips, string field)
    {
        JsonArray list = new JsonArray();
        foreach (User x in store.Users.OrderByDescending(chips))
            list.Add(new JsonObject
            {
                ["UserId"] = x.UserId, ["Name"] = x.Name, [field] = chips(x), ["Status"] = x.SocketId != null ? 1 : 0,
                ["ProfileType"] = x.ProfileType, ["Gender"] = x.Gender, ["AvatarIndex"] = x.AvatarIndex,
                ["FacebookId"] = x.FacebookId, ["ProfileImage"] = x.ProfileImage,
            });
        return list;
    }

    // A sent ProfileImage (Base64 PNG) is kept in memory and the user's ProfileImage becomes the URL it is served at.
    void SaveImage(User u, JsonObject d)
    {
        string base64 = Crypto.Str(d["ProfileImage"]);
        if (base64 == string.Empty)
            return;
        string name = u.UserId + "_" + DateTime.Now.Ticks + ".png";
        store.Images[name] = Convert.FromBase64String(base64);
        u.ProfileImage = host.BaseUrl + "images/" + name;
    }
}
