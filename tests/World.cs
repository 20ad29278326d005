using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helper: starts the server stand-in once in this process on a free loopback port, points the game's settings at it,
// and boots the host (persistent object and scene builders) afresh for each test, with its own data folder.
// The folders it makes are removed when the next boot or the test process ends.
static class World
{
    static GameServerHost server;
    static string res, data;
    static readonly TextWriter stdout = Console.Out;
    static StringWriter buffer;
    static TextWriter log;

    public static GameServerHost Server { get { Start(); return server; } }

    static void Start()
    {
        if (server != null)
            return;
        server = GameServerHost.Start(0);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { Delete(res); Delete(data); };
        res = Path.Combine(Path.GetTempPath(), "cardgame-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(res);
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources")))
            File.Copy(f, Path.Combine(res, Path.GetFileName(f)));
        string settings = Path.Combine(res, "GameSettingFile.json");
        File.WriteAllText(settings, File.ReadAllText(settings).Replace("127.0.0.1:7350", "127.0.0.1:" + server.Port));
        Engine.ResourcesPath = res;
    }

    /// <summary>A fresh game in that scene, signed in (by the sign-in stand-ins) as a new social user.</summary>
    public static void Boot(string scene, string socialId = null)
    {
        Start();
        Environment.SetEnvironmentVariable("SIGNIN_USER_ID", socialId ?? NewSocialId());
        Engine.Reset();
        ForgetEarlierBoots();
        Delete(data);
        data = Path.Combine(Path.GetTempPath(), "cardgame-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HOST_DATA_DIR", data);
        Host.Boot();
        Engine.LoadScene(scene);
        Engine.Step(1f / 30);
    }

    static void Delete(string dir)
    {
        if (dir != null && Directory.Exists(dir))
            Directory.Delete(dir, true);
    }

    // What a new process starts without: the handlers that earlier boots left on the SDKs' static events, and the store controller.
    static void ForgetEarlierBoots()
    {
        foreach (Type t in new[] { typeof(Firebase.DynamicLinks.DynamicLinks), typeof(ChartboostSDK.Chartboost) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(null, null);
        typeof(InAppPurchaseManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>A known Facebook user (made in the server's store, where serverSide may change it first) signs in from Login.</summary>
    public static User SignIn(string name, bool howToPlaySeen = true, Action<Store, User> serverSide = null)
    {
        string fb = NewSocialId();
        User u;
        lock (Server.Store.Lock)
        {
            u = Server.Store.NewUser(name, fb, 1, 0);
            if (serverSide != null) serverSide(Server.Store, u);
        }
        Boot("Login", fb);
        GameManager.isShowHowToPlay = howToPlaySeen;
        GameManager.goToInvitation = GameManager.switchTable = false;
        GameManager.CurrencyType = 0;
        GameManager.ProfileType = 1;
        GameManager.lastAppPauseTime = -100;
        Do("call FBManger LoginFB");
        return u;
    }

    /// <summary>Runs frames until the user is at Home, logged in on the socket, the loading view gone.</summary>
    public static void UntilHome(User u)
    {
        Until(() => Scene == "HomeScene" && HomeScene.intance != null && u.SocketId != null && !GeneralFunction.intance.loadingView1.activeSelf);
    }

    /// <summary>A known Facebook user logs in and lands on Home, its daily bonus shown.</summary>
    public static User SignInAtHome(string name, long silver = 100000, long gender = 1)
    {
        User u = SignIn(name, true, (s, x) => { x.Silver = silver; x.Gender = gender; x.AvatarIndex = 1; });
        Until(() => HomeScene.intance != null && HomeScene.intance.dailyBonus.isOpen);
        Run(0.5f);
        return u;
    }

    /// <summary>From here until Release, everything printed (the game's log, the server's requests, sounds, speech) is kept in Log.</summary>
    public static void Capture()
    {
        buffer = new StringWriter();
        log = TextWriter.Synchronized(buffer);
        Console.SetOut(log);
    }

    public static void Release() { Console.SetOut(stdout); }

    public static string Log { get { lock (log) return buffer.ToString(); } }

    /// <summary>What act printed; act may read Log while it runs.</summary>
    public static string Printed(Action act)
    {
        Capture();
        try { act(); } finally { Release(); }
        return Log;
    }

    public static string Toast() { return GeneralFunction.intance.toastView.GetComponentInChildren<TMPro.TextMeshProUGUI>().text; }

    static long nextId = DateTime.UtcNow.Ticks % 1000000000;

    public static string NewSocialId() { return "20000" + Interlocked.Increment(ref nextId).ToString("D10"); }

    /// <summary>Runs frames (simulated time, with real time for the network) until done, or fails after the timeout.</summary>
    public static void Until(Func<bool> done, float seconds = 20)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Engine.Step(1f / 30);
            Thread.Sleep(2);
        }
    }

    /// <summary>Runs frames for that much simulated time, with real time for the network.</summary>
    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            Engine.Step(1f / 30);
            Thread.Sleep(1);
        }
    }

    public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public static string Do(string command) { return Host.Execute(command); }
}
