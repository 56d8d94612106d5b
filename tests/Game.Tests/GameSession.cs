using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One game as a player starts it: the stand-in server in this process on free loopback ports,
    /// the host (README's start) as a child process with a fresh persistent folder, driven by
    /// console lines and read from its output.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        public readonly GameServer.Server Server;
        public readonly string Persistent;
        readonly Process process;
        readonly List<string> lines = new List<string>();
        int cursor;
        readonly bool ownsServer, ownsPersistent;

        public GameSession(int runMode = 0, string platform = "WindowsEditor", string persistent = null, GameServer.Server server = null, bool debug = false)
        {
            Server = server;
            if (Server == null)
            {
                Server = new GameServer.Server();
                Server.Start();
                ownsServer = true;
            }
            ownsPersistent = persistent == null;
            Persistent = persistent ?? Path.Combine(Path.GetTempPath(), "ballgame-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Persistent);
            string host = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Host.Program).Assembly.CodeBase).LocalPath), "host.exe");
            var info = new ProcessStartInfo("mono", "--debug \"" + host + "\" " + runMode)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = new UTF8Encoding(false),
                WorkingDirectory = Path.GetDirectoryName(host),
            };
            info.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + Server.HttpPort;
            info.EnvironmentVariables["UNITY_PERSISTENT_PATH"] = Persistent;
            info.EnvironmentVariables["UNITY_PLATFORM"] = platform;
            if (debug) info.EnvironmentVariables["GAME_DEBUG"] = "1";
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add("stderr: " + e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public void Send(string command)
        {
            try
            {
                process.StandardInput.WriteLine(command);
                process.StandardInput.Flush();
            }
            catch (IOException)
            {
                throw new Xunit.Sdk.XunitException("the game has ended; output:\n" + Tail());
            }
        }

        public string Output
        {
            get { lock (lines) return string.Join("\n", lines); }
        }

        /// <summary>Waits for the next output line (after the last one waited for) that contains text.</summary>
        public string WaitFor(string text, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                lock (lines)
                {
                    for (int i = cursor; i < lines.Count; i++)
                    {
                        if (lines[i].Contains(text))
                        {
                            cursor = i + 1;
                            return lines[i];
                        }
                    }
                }
                Thread.Sleep(20);
            }
            throw new Xunit.Sdk.XunitException("no line with \"" + text + "\" within " + seconds + " s; output:\n" + Tail());
        }

        /// <summary>The active UI tree that the console's `show` prints.</summary>
        public string Show()
        {
            Send("show");
            Send("wait 0.01");
            WaitFor("> show");
            int start = cursor;
            WaitFor("> wait 0.01");
            lock (lines)
            {
                return string.Join("\n", lines.Skip(start).Take(cursor - 1 - start)
                    .Where(l => !l.StartsWith("[") && !l.TrimStart().StartsWith("at ")));
            }
        }

        /// <summary>Polls `show` until the UI holds text.</summary>
        public string ShowUntil(string text, double seconds = 20)
        {
            return ShowUntil(ui => ui.Contains(text), "\"" + text + "\"", seconds);
        }

        /// <summary>Polls `show` until the UI no longer holds text.</summary>
        public string ShowUntilGone(string text, double seconds = 20)
        {
            return ShowUntil(ui => !ui.Contains(text), "\"" + text + "\" gone", seconds);
        }

        /// <summary>Polls `show` until ok(UI); what names the awaited UI in the failure.</summary>
        public string ShowUntil(Func<string, bool> ok, string what, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            string ui = "";
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                ui = Show();
                if (ok(ui)) return ui;
                Send("wait 0.2");
            }
            throw new Xunit.Sdk.XunitException("UI never showed " + what + "; last UI:\n" + ui + "\noutput:\n" + Tail());
        }

        /// <summary>Boots to the login view, with its server list loaded.</summary>
        public string Login()
        {
            return ShowUntil("btnServerList", 40);
        }

        /// <summary>From the login view, once the game server's role data is in: types the name, starts and waits for the match.</summary>
        public string EnterMatch(string name = "Bob")
        {
            Login();
            Assert.True(Server.WaitFor("udp 11 register", 10000), "no UDP registration");   // it follows the role data (1112): Start enters at once
            Send("type inputName " + name);
            Send("click btnStart");
            return ShowMatch();
        }

        /// <summary>Polls `show` until MainView is up with its map loaded and no loading view over it.</summary>
        public string ShowMatch()
        {
            return ShowUntil(ui => ui.Contains("lblTime \"0") && !ui.Contains("LoadingView"), "the match");
        }

        /// <summary>UDP registrations the game has logged: one (more when an answer came late) for each game-server login that went through.</summary>
        public int Registrations()
        {
            return Regex.Matches(Output, "注册成功").Count;
        }

        /// <summary>Waits until a game-server login has gone through since `before` registrations were logged.</summary>
        public void Registered(int before)
        {
            Eventually(() => Registrations() > before, 40, "no login went through after registration " + before);
        }

        /// <summary>Whether the game has quit within that time.</summary>
        public bool Exited(double seconds)
        {
            return process.WaitForExit((int)(seconds * 1000));
        }

        /// <summary>How many lines the server has received that contain text.</summary>
        public int Received(string text)
        {
            return Server.Received.Count(l => l.Contains(text));
        }

        /// <summary>Waits until the output so far (any line, waited for or not) holds text.</summary>
        public void Logged(string text, double seconds = 20)
        {
            Eventually(() => Output.Contains(text), seconds, "never logged: " + text);
        }

        /// <summary>Waits until condition holds.</summary>
        public void Eventually(Func<bool> condition, double seconds, string failure)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= seconds) throw new Xunit.Sdk.XunitException(failure + "; output:\n" + Tail());
                Thread.Sleep(20);
            }
        }

        string Tail()
        {
            lock (lines) return string.Join("\n", lines.Skip(Math.Max(0, lines.Count - 80)));
        }

        public void Dispose()
        {
            try
            {
                Send("quit");
                if (!process.WaitForExit(5000)) process.Kill();
            }
            catch (Exception) { }
            if (ownsServer) Server.Stop();
            if (ownsPersistent) try { Directory.Delete(Persistent, true); } catch (IOException) { }
        }
    }
}
