// Stand-in for the game's server: users, rooms and seats kept in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

public class User
{
    public long UserId;
    public string Name = string.Empty, FacebookId = string.Empty, Mobile = string.Empty, Password = string.Empty;
    public string InviteCode = string.Empty, ProfileImage = string.Empty;
    public long Gender, AvatarIndex, ProfileType = 1, Gold, Silver, Diamonds;
    public bool IsInvited;
    public int InvitesGiven;
    public DateTime LastBonusDay;
    public int BonusDay = -1;
    public string SocketId; // null while offline

    public long Currency(long currencyType) { return currencyType == 0 ? Silver : Gold; }
}

public class Seat
{
    public User User;
    public int SitIndex;
    public long JoiningAmount;
}

public class Room
{
    public string RoomId;
    public long RoomType, BootAmount, CurrencyType;
    public Seat[] Seats = new Seat[5];
    public DateTime Created = DateTime.Now;
    // What the console's room command set for join replies: room fields, and in UserData seat fields by SitIndex.
    public JsonObject JoinState = new JsonObject();

    public int Count { get { int n = 0; foreach (Seat s in Seats) if (s != null) n++; return n; } }
    public Seat SeatOf(User u) { foreach (Seat s in Seats) if (s != null && s.User == u) return s; return null; }
}

public class Store
{
    public const string BootAmountList = "10,50,100,500,1000,5000,10000";
    public const long InviteLimit = 10, InviteReward = 400000, InvitedReward = 80000;
    public static readonly long[] BonusSilver = { 1000, 2000, 3000, 5000, 7500, 10000, 20000 };
    public static readonly long[] BonusDiamonds = { 0, 0, 1, 0, 2, 0, 5 };

    // A product of GetInAppDetails: CurrencyType 0 silver, 1 gold, 2 diamonds; Amount is what a purchase credits.
    public record Product(string Id, long CurrencyType, string Label, long Price, long Amount);
    public static readonly Product[] Products =
    {
        new Product("chips_100k", 0, "1,00,000 Chips", 99, 100000),
        new Product("chips_1m", 0, "10,00,000 Chips", 499, 1000000),
        new Product("gold_10k", 1, "10,000 Gold", 199, 10000),
        new Product("diamonds_50", 2, "50 Diamonds", 149, 50),
    };

    public readonly object Lock = new object();
    public readonly List<User> Users = new List<User>();
    public readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
    public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
    public readonly Dictionary<string, string[]> Otps = new Dictionary<string, string[]>(); // OTPId -> Mobile, OTP
    public bool Maintenance;
    long nextUserId = 1001;
    long nextRoomId = 100001;
    readonly Random random = new Random();

    public Store()
    {
        // A few players so the leaderboard and mobile login have someone to show.
        NewUser("Asha", string.Empty, 0, 2).Silver = 2500000;
        NewUser("Ravi", string.Empty, 1, 3).Gold = 300000;
        User m = NewUser("Meera", string.Empty, 0, 1);
        m.Mobile = "9000000001";
        m.Password = "1234";
    }

    public User NewUser(string name, string facebookId, long gender, long avatarIndex)
    {
        User u = new User { UserId = nextUserId++, Name = name, FacebookId = facebookId, Gender = gender, AvatarIndex = avatarIndex };
        u.Silver = 100000;
        u.Gold = 10000;
        u.Diamonds = 50;
        u.InviteCode = "INV" + u.UserId;
        Users.Add(u);
        return u;
    }

    public User FindUser(string userId)
    {
        return Users.Find(u => u.UserId.ToString() == userId);
    }

    public Room NewRoom(long roomType, long bootAmount, long currencyType)
    {
        Room r = new Room { RoomId = (nextRoomId++).ToString(), RoomType = roomType, BootAmount = bootAmount, CurrencyType = currencyType };
        Rooms[r.RoomId] = r;
        return r;
    }

    public Room RoomOf(User u)
    {
        foreach (Room r in Rooms.Values)
            if (r.SeatOf(u) != null)
                return r;
        return null;
    }

    public string NewOtp(string mobile)
    {
        string id = Guid.NewGuid().ToString("N").Substring(0, 12);
        string otp = random.Next(100000, 1000000).ToString();
        Otps[id] = new[] { mobile, otp };
        return id;
    }

    public JsonObject UserJson(User u)
    {
        return new JsonObject
        {
            ["UserId"] = u.UserId, ["Name"] = u.Name, ["FacebookId"] = u.FacebookId,
            ["Gender"] = u.Gender, ["AvatarIndex"] = u.AvatarIndex, ["Gold"] = u.Gold, ["Silver"] = u.Silver, ["Diamonds"] = u.Diamonds,
            ["UserLevel"] = "1", ["IsInvited"] = u.IsInvited ? 1 : 0, ["InviteCode"] = u.InviteCode,
            ["UserInviteLimit"] = InviteLimit, ["UserInviteReward"] = InviteReward, ["UserInvitedReward"] = InvitedReward,
            ["ProfileType"] = u.ProfileType, ["ProfileImage"] = u.ProfileImage, ["BootAmountList"] = BootAmountList,
        };
    }

    public JsonObject ChipsJson(User u)
    {
        return new JsonObject { ["Gold"] = u.Gold, ["Silver"] = u.Silver, ["Diamonds"] = u.Diamonds };
    }

    // The seat as PlayerController.setupPlayer reads it (also the ONPLAYERJOIN payload).
    public JsonObject SeatJson(Room r, Seat s)
    {
        User u = s.User;
        return new JsonObject
        {
            ["UserId"] = u.UserId, ["SitIndex"] = s.SitIndex, ["SocketId"] = u.SocketId ?? string.Empty,
            ["PlayerName"] = u.Name, ["PlayerGender"] = u.Gender, ["PlayerAvatarIndex"] = u.AvatarIndex,
            ["ProfileType"] = u.ProfileType, ["ProfileImage"] = u.ProfileImage, ["FacebookId"] = u.FacebookId,
            ["PlayerChips"] = u.Currency(r.CurrencyType), ["BlindCount"] = 0, ["RoundTotal"] = 0, ["RoundWin"] = 0,
            ["JoiningAmount"] = s.JoiningAmount, ["PlayerStatus"] = 0, ["PlayerLastAmount"] = 0, ["Cards"] = new JsonArray(),
        };
    }

    public JsonObject RoomJson(Room r)
    {
        JsonArray users = new JsonArray();
        foreach (Seat s in r.Seats)
            if (s != null)
                users.Add(SeatJson(r, s));
        JsonObject json = new JsonObject
        {
            ["RoomId"] = r.RoomId, ["RoomType"] = r.RoomType, ["BootAmount"] = r.BootAmount, ["CurrencyType"] = r.CurrencyType,
            ["VariationType"] = 0, ["GameStatus"] = 1, ["PotAmount"] = 0, ["CurrentPlayerSitIndex"] = 0,
            ["TotalPlayer"] = r.Count, ["Tips"] = 0, ["LastDealerChangeTime"] = (long)(DateTime.Now - r.Created).TotalSeconds,
            ["PlayerTurnTime"] = 40000, ["Joker"] = new JsonObject { ["Type"] = 1, ["Value"] = 2 }, ["DealerId"] = 0,
            ["DealSitIndex"] = 0, ["Timer"] = 0, ["UserData"] = users,
        };
        foreach (KeyValuePair<string, JsonNode> kv in r.JoinState)
        {
            if (kv.Key != "UserData")
                json[kv.Key] = kv.Value?.DeepClone();
            else
                foreach (JsonNode set in kv.Value.AsArray())
                    foreach (JsonNode seat in users)
                        if ((int)seat["SitIndex"] == (int)set["SitIndex"])
                            foreach (KeyValuePair<string, JsonNode> f in set.AsObject())
                                seat[f.Key] = f.Value?.DeepClone();
        }
        return json;
    }
}
