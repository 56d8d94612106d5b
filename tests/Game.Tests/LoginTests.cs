using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // The login through the account server and the game server, and entering the match, played at the console.
    // The balls are not UI: `show` ends with the game world (`world NAME "name board"`, unnamed objects counted by kind).
    public class LoginTests
    {
        const string CannotConnect = "无法连接到服务器";
        const string StillConnecting = "正在连接服务器中，请稍后";

        [Fact]
        public void SelectingAServerLogsInWithTheSavedAccountAndTheRoleNameFillsTheNameField()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ballgame-test-" + Guid.NewGuid().ToString("N"));
            var server = new GameServer.Server();
            server.Start();
            try
            {
                using (var game = new GameSession(persistent: dir, server: server))
                {
                    game.Login();   // a state-0 server: the login view connects by itself
                    Got(game, "acct 1001 account account=guest server=一服");
                    Got(game, "game 1101 connect idAccount=10001");
                    game.Logged("UDP recv MsgSocket");
                    Assert.DoesNotContain("WaitingView", game.ShowUntilGone("WaitingView"));
                    game.Send("type inputName Bob");
                    game.Send("click btnStart");
                    Got(game, "game 1111 role action=4 idx=0 name=Bob");
                }
                using (var game = new GameSession(persistent: dir, server: server))
                {
                    game.Login();
                    game.Logged("UDP recv MsgSocket");
                    Assert.Contains("acct 1001 account account=guest10001 server=一服", server.Received);   // the account the server named
                    game.Send("type inputName Zed");
                    game.Send("click btnServerList");
                    game.Send("click btnServer1");
                    game.ShowUntil(ui => ui.Contains("input=\"Bob\"") && !ui.Contains("WaitingView"), "the role's name, the waiting view closed");
                    // one login more each; a late frame can make NetSocket connect twice (ConnectionTests)
                    Assert.InRange(game.Received("acct 1001 account account=guest10001"), 2, 3);
                    Assert.InRange(game.Received("game 1101 connect idAccount=10001"), 3, 4);
                }
            }
            finally
            {
                server.Stop();
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void StartWithANameEntersTheMatch()
        {
            using (var game = new GameSession())
            {
                game.Login();
                game.Logged("UDP recv MsgSocket");
                game.Send("type inputName Bob");
                var clock = Stopwatch.StartNew();
                game.Send("click btnStart");
                game.WaitFor("Application.LoadLevelAsync(110001)");   // the map's scene, behind the loading view
                string ui = game.ShowUntil(u => u.Contains("MainView") && !u.Contains("LoadingView") && u.Contains("world myself_")
                    && u.Contains("world light__Light_# x200") && u.Contains("lblTime \"0"), "the match with all that the server sent");

                Assert.Matches("world myself_140001_\\d+ \"Bob\"", ui);
                Assert.Equal(4, Regex.Matches(ui, "world player_140001_\\d+ \"").Count);   // what the server sent: 4 others,
                Assert.Contains("world thorn_#_# x6", ui);                                  // 6 thorns
                Assert.Contains("world light__Light_# x200", ui);                           // and 200 lights
                Assert.Matches("rank_my\\s+lblIndex \"\\[1fcd5c\\]5\\[-\\]\"\\s+lblName \"\\[1fcd5c\\]Bob\\[-\\]\"", ui);   // 5th of 5
                for (int i = 1; i <= 5; i++) Assert.Contains("rank_" + i + "\n", ui);
                Assert.Contains("lblName \"Bob\"", ui);   // the player's row among the five
                Assert.Contains("lblmass \"质量:10\"", ui);

                int left = Seconds(ui);
                Assert.InRange(left, 299 - (int)clock.Elapsed.TotalSeconds, 300);   // the server's 300 s, counted down from the entry
                game.Send("click BtnChat");
                game.Send("type InputChat #open_debug");
                game.Send("click BtnChat");
                game.Send("wait 1.2");
                ui = game.Show();
                Assert.Matches("LblDebug \"\\[89f64f\\]\\d+ms\\[-\\]\"", ui);   // the ping
                Assert.InRange(left - Seconds(ui), 1, (int)clock.Elapsed.TotalSeconds + 1);   // counting down, a second a second
            }
        }

        [Fact]
        public void StartClickedWhileConnectingGoesOnOnceTheRoleDataHasCome()
        {
            using (var game = new GameSession())
            {
                game.Login();
                game.Logged("UDP recv MsgSocket");
                game.Server.Command("drop 2");   // connects are refused for 2 s
                game.Send("click btnServerList");
                game.Send("click btnServer1");
                game.Send("click btnStart");
                game.ShowUntil(StillConnecting);
                Assert.DoesNotContain(game.Server.Received, l => l.Contains(" 1111 "));

                Got(game, "game 1111 role", 10);   // no second click
                Assert.InRange(game.Received("game 1101 connect"), 2, 3);   // a late frame can connect twice (ConnectionTests)
                string name = game.Server.Received.Single(l => l.Contains("game 1111 role")).Split(new[] { "name=" }, StringSplitOptions.None)[1];
                string ui = game.ShowUntil(u => u.Contains("MainView") && !u.Contains("LoadingView") && u.Contains("world myself_"), "the match");
                Assert.Contains("rank_my", ui);
                Assert.Matches("world myself_140001_\\d+ \"" + Regex.Escape(name) + "\"", ui);   // the name the role data put in
            }
        }

        [Fact]
        public void ARefusedAccountEndsInTheNoticeAndTheLoginScreenStaysUsable()
        {
            var server = new GameServer.Server();
            server.Start();
            server.Command("refuse on");   // the account server refuses every login
            try
            {
                using (var game = new GameSession(server: server))
                {
                    game.Login();
                    Got(game, "acct 1001 account account=guest");
                    string ui = game.ShowUntil(CannotConnect, 15);   // the refused account retried for 5 s, then given up
                    Assert.DoesNotContain("WaitingView", ui);
                    Assert.DoesNotContain(game.Server.Received, l => l.StartsWith("game "));

                    int tries = game.Received("acct 1001");
                    game.Send("click btnStart");   // Start tries again
                    game.ShowUntil("WaitingView");
                    Assert.True(SpinWait.SpinUntil(() => game.Received("acct 1001") > tries, 5000));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TheUdpRegistrationStopsRepeatingAndEchoesGoOut()
        {
            using (var game = new GameSession())
            {
                game.Login();
                game.Logged("UDP recv MsgSocket，注册成功");
                game.Send("wait 0.5");   // a registration sent before the answer came has arrived
                game.Show();
                int registrations = game.Received("udp 11 register");
                game.Send("wait 1.5");   // five periods of RegisterSocket (0.3 s)
                game.Show();
                Assert.Equal(registrations, game.Received("udp 11 register"));
                Got(game, "udp 12 echo");
                int echoes = game.Received("udp 12 echo"), ticks = game.Received("game 1309");
                game.Eventually(() => game.Received("udp 12 echo") >= echoes + 2, 10, "the echoes stopped");
                // one echo with each heartbeat (2 s), either of the two counts maybe a message behind the other
                int heartbeats = game.Received("game 1309") - ticks;
                Assert.InRange(game.Received("udp 12 echo") - echoes, heartbeats - 2, heartbeats + 2);
            }
        }

        /// <summary>Waits until the server has received a message line holding text.</summary>
        static void Got(GameSession game, string text, double seconds = 5)
        {
            Assert.True(game.Server.WaitFor(text, (int)(seconds * 1000)), "the server never got \"" + text + "\"; it got:\n"
                + string.Join("\n", game.Server.Received) + "\ngame output:\n" + game.Output);
        }

        /// <summary>Seconds left on lblTime (mm:ss).</summary>
        static int Seconds(string ui)
        {
            var m = Regex.Match(ui, "lblTime \"(\\d+):(\\d+)\"");
            Assert.True(m.Success, "no lblTime in:\n" + ui);
            return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
        }
    }
}
