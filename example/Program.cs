using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Boots the host, opens "Login" (or the scene named on the command line) and runs frames in real
/// time, about 30 a second. Typed commands are read from standard input on a background thread
/// and run on the main thread between frames, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Host.Boot();
        Engine.LoadScene(args.Length > 0 ? args[0] : "Login");

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        Thread reader = new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null) lines.Enqueue(l);
            inputEnded = true;
        });
        reader.IsBackground = true;
        reader.Start();

        const double frame = 1.0 / 30;
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        Dictionary<Component, string> beforeWait = null;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            if (Engine.QuitRequested) break;

            if (now >= waitUntil)
            {
                if (beforeWait != null)
                {
                    // What the wait changed on screen.
                    Console.Write(Host.Changes(beforeWait));
                    beforeWait = null;
                }
                string line;
                if (lines.TryDequeue(out line))
                {
                    string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length > 0 && w[0].Equals("wait", StringComparison.OrdinalIgnoreCase))
                    {
                        // Waiting keeps the real-time frames running for that long.
                        double s;
                        if (w.Length > 1 && double.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s)) waitUntil = now + s;
                        beforeWait = Host.Snapshot();
                        Console.WriteLine("waiting " + (w.Length > 1 ? w[1] : "?") + " s");
                    }
                    else
                    {
                        string outp = Host.Execute(line);
                        Console.Write(outp);
                        if (outp == "quit" + Environment.NewLine) break;
                    }
                }
                else if (inputEnded && lines.IsEmpty)
                {
                    break;
                }
            }

            double sleep = frame - (clock.Elapsed.TotalSeconds - now);
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        Engine.SendApplicationQuit();
        return 0;
    }
}
