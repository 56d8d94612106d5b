// The short start: `mono host.exe [runMode]` builds the game's scene and runs the frame loop, fed by console lines on stdin.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // World.isDebug is the developer's switch for the game's debug overlay (MainView's Debug panel: camera
            // centre, own balls, lights and spores live/pooled); no code turns it on, GAME_DEBUG=1 does here.
            World.isDebug = Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";
            Scene.Build(args.Length > 0 ? int.Parse(args[0]) : 0);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = System.Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            // Frames at Application.targetFrameRate; a command runs as soon as it comes, between two frames.
            // The end of stdin quits once the queued commands are done.
            var clock = Stopwatch.StartNew();
            double next = 0;
            while (!StandIn.QuitRequested && !lines.IsCompleted)
            {
                StandIn.Frame();
                next = Math.Max(next + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30), clock.Elapsed.TotalSeconds);
                if (lines.TryTake(out var line, (int)Math.Max(0, (next - clock.Elapsed.TotalSeconds) * 1000)))
                {
                    if (!Commands.Exec(line)) break;
                    next = clock.Elapsed.TotalSeconds;
                }
            }
            System.Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }
    }
}
