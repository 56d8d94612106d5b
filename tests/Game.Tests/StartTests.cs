/*
 * Drives the game client through `GameSession` against a `GameServer.Server` to check the path
 * from boot to the login view. Each test uses `Ready` to reach a logged-in login view, then clicks
 * controls and reads the returned UI text with regular expressions. The tests check the server
 * list, the notices shown for closed servers and for failed list loads, name refresh and
 * empty-name refusal, and the setting and best views. The last test reuses one persistent
 * directory and one server across two sessions to show that the name and the chosen server survive
 * a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // The start to the login screen, its server list, names, side views and what PlayerPrefs keep.
    public class StartTests
    {
        /// <summary>The login view with its list, once the default server's login has gone through (1112 closed WaitingView).</summary>
        static string Ready(GameSession game)
        {
            // Passing zero here is the baseline for the first login; later tests read
            // `Registrations()` before a server pick and pass that number instead.
            game.Registered(0);
            return game.Login();
        }

        /// <summary>
        /// Takes the text between the quotes of the name input. For example, `inputName
        /// input="Bob"` gives `Bob`. When nothing matches, the unmatched group's `Value` is an
        /// empty string.
        /// </summary>
        static string Name(string ui) => Regex.Match(ui, "inputName input=\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// Reads the label on the line right after `btnDefaultServer`, which only spaces may
        /// indent. That label holds the name of the currently chosen server.
        /// </summary>
        static string DefaultServer(string ui) => Regex.Match(ui, "btnDefaultServer\n *Label \"([^\"]*)\"").Groups[1].Value;

        /// <summary>Waits until the server has received `count` lines holding text.</summary>
        static void Received(GameSession game, string text, int count) =>
            game.Eventually(() => game.Received(text) >= count, 10, "the server got fewer than " + count + " \"" + text + "\"");

        /// <summary>
        /// Loads the names the client may pick at random, so the tests can check a shown name
        /// against this table.
        /// </summary>
        static string[] RandomNames()
        {
            // Starts at the test binaries' folder and climbs one parent at a time until the
            // table's relative path exists under it. This only works if some ancestor folder holds
            // the table.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            const string table = "Assets/StreamingAssets/cfgdata.assetbundle/random_name.xml";
            while (!File.Exists(Path.Combine(dir.FullName, table))) dir = dir.Parent;
            // The lazy `.*?` makes each `<name>` element its own match. Because `.` does not match
            // a newline, each name has to sit on one line.
            return Regex.Matches(File.ReadAllText(Path.Combine(dir.FullName, table)), "<name>(.*?)</name>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void BootsThroughTheLoadingViewToTheLoginViewWithTheServedList()
        {
            using (var game = new GameSession())
            {
                // The loading view shows a percentage while assets load.
                Assert.Matches("loading_info2 \"游戏资源正在加载：\\d+%\"", game.ShowUntil("LoadingView"));
                Ready(game);
                // Waits at most 5 for the view to go, since it closes with a fade.
                string ui = game.ShowUntilGone("LoadingView", 5);   // closed with a 0.5 s fade
                foreach (var step in new[] { "common", "font", "cfgdata", "manifest", "sound" })
                    Assert.Contains("game start:loading " + step + " finish", game.Output);
                Assert.Contains("game start:load asset finish", game.Output);
                Assert.DoesNotContain("[Error]", game.Output);
                Assert.DoesNotContain("[Exception]", game.Output);
                // The first name is drawn from the random-name table and is echoed in `lblName`
                // too.
                Assert.Contains(Name(ui), RandomNames());
                Assert.Contains("lblName \"" + Name(ui) + "\"", ui);
                Assert.Equal("一服", DefaultServer(ui));

                game.Send("click btnServerList");
                // The list must show all three servers in this exact order.
                Assert.Matches("btnServer1\n *Label \"一服\"\n *btnServer2\n *Label \"维护服\"\n *btnServer3\n *Label \"新服\"", game.Show());
            }
        }

        [Fact]
        public void ServerListTogglesPicksAndSendsBackClosedServersWithTheirNotice()
        {
            using (var game = new GameSession())
            {
                Ready(game);
                int logins = game.Registrations();
                game.Send("click btnServerList");
                // Clicking the list button twice opens the list and then hides it again.
                Assert.Contains("btnServer2", game.Show());
                game.Send("click btnServerList");
                Assert.DoesNotContain("btnServer2", game.Show());

                game.Send("click btnServerList");
                game.Send("click btnServer2");
                string ui = game.Show();
                Assert.Equal("维护服", DefaultServer(ui));
                // Picking a server makes it the default and closes the list.
                Assert.DoesNotContain("btnServer2", ui);
                game.Registered(logins);

                game.Send("click btnStart");
                Assert.Contains("LblText \"服务器维护中\\n请稍候\"", game.ShowUntil("ConfirmView"));
                // Starting on the maintenance server shows its notice and fetches the list again,
                // which makes the second `http GET`.
                Received(game, "http GET", 2);
                game.Send("click BtnOk");
                game.ShowUntilGone("ConfirmView", 10);
                // After OK, the reloaded list reopens the login at `一服`, not at the server that
                // was picked.
                game.ShowUntil(u => DefaultServer(u) == "一服", "the reloaded list, which re-opens the login at the default");

                game.Send("click btnServerList");
                game.Send("click btnServer3");
                game.Send("click btnStart");
                Assert.Contains("LblText \"新服已开放\\n欢迎\"", game.ShowUntil("ConfirmView"));
                // The new server also answers with a notice and a third list fetch. Neither closed
                // server ever gets a role request.
                Received(game, "http GET", 3);
                Assert.DoesNotContain("game role", string.Join("\n", game.Server.Received));
            }
        }

        [Fact]
        public void AListThatFailsAtStartShowsTheNoticeAndTheLoginScreenStaysUsable()
        {
            var server = new GameServer.Server();
            server.Start();
            // The list is set to fail before the session starts, so the very first fetch fails.
            server.Command("listfail");
            try
            {
                using (var game = new GameSession(server: server))
                {
                    string ui = game.ShowUntil("获取服务器列表失败, err:server list unavailable");
                    Assert.Contains("btnStart", ui);
                    // With no list there is no list button, but the start button is still there.
                    Assert.DoesNotContain("btnServerList", ui);
                    game.Send("click btnRefresh");
                    game.Send("click btnStart");
                    // Refreshing still gives a name from the table, and starting with no list
                    // shows the no-server notice.
                    ui = game.ShowUntil("无服务器信息");
                    Assert.Contains(Name(ui), RandomNames());
                    Assert.DoesNotContain("[Exception]", game.Output);
                }
            }
            finally
            {
                // Stops the server even if an assertion above has failed.
                server.Stop();
            }
        }

        [Fact]
        public void AnHttpFailureOnReloadKeepsTheListAndTheNextReloadWorks()
        {
            using (var game = new GameSession())
            {
                Ready(game);
                int logins = game.Registrations();
                game.Send("click btnServerList");
                game.Send("click btnServer2");
                game.Registered(logins);
                // From here the list fetch fails at the HTTP level and logs the 503 error awaited
                // below.
                game.Server.Command("listfail http");
                game.Send("click btnStart");
                game.WaitFor("HttpGetUrl  err: 503");
                game.Send("click BtnOk");
                string ui = game.ShowUntilGone("ConfirmView", 10);
                // The failed reload keeps the old list: the picked server is still the default and
                // `btnServer3` is still listed.
                Assert.Equal("维护服", DefaultServer(ui));
                game.Send("click btnServerList");
                Assert.Contains("btnServer3", game.Show());
                // Closes the list again so the next start is not blocked by it.
                game.Send("click btnServerList");

                game.Server.Command("listok");
                game.Send("click btnStart");
                game.ShowUntil("ConfirmView");
                // Once the list works again, starting reloads it and goes back to the default
                // server.
                Assert.Equal("一服", DefaultServer(game.ShowUntil("Label \"一服\"")));   // the reloaded list re-opens the login at the default
                Assert.DoesNotContain("[Exception]", game.Output);
            }
        }

        [Fact]
        public void RefreshPutsAnotherRandomNameAndAnEmptyNameIsRefused()
        {
            using (var game = new GameSession())
            {
                string first = Name(Ready(game)), name = first;
                // Refresh may draw the same name again, so it is retried up to 10 times until the
                // name changes.
                for (int i = 0; i < 10 && name == first; i++)
                {
                    game.Send("click btnRefresh");
                    name = Name(game.Show());
                }
                Assert.NotEqual(first, name);
                Assert.Contains(name, RandomNames());

                // Typing with no text empties the name field.
                game.Send("type inputName");
                game.Send("click btnStart");
                string ui = game.ShowUntil("LblMiddleText");
                // Starting with an empty name is refused with a prompt, and no role request
                // reaches the server.
                Assert.Contains("LblMiddleText \"请输入角色名\"", ui);
                Assert.Contains("lblName \"\"", ui);
                Assert.DoesNotContain("game role", string.Join("\n", game.Server.Received));
            }
        }

        [Fact]
        public void SettingAndBestViewsOpenFromTheLoginAndCloseAgain()
        {
            using (var game = new GameSession())
            {
                Ready(game);
                game.Send("click btnSet");
                Assert.Contains("MusicCheckBox", game.ShowUntil("SettingView"));
                game.Send("click CloseBtn");
                // Closing a side view must bring back the login view with its start button.
                Assert.Contains("btnStart", game.ShowUntilGone("SettingView", 10));

                game.Send("click btnRank");
                Assert.Contains("lbltodaybest", game.ShowUntil("BestView"));
                game.Send("click CloseBtn");
                Assert.Contains("btnStart", game.ShowUntilGone("BestView", 10));
            }
        }

        [Fact]
        public void NameAndServerComeBackOnTheNextStart()
        {
            var server = new GameServer.Server();
            server.Start();
            server.Command("liststate 3 0");   // the new server opened: it can be entered
            // A unique folder, from a GUID with no hyphens, keeps each run's saved PlayerPrefs
            // apart.
            string persistent = Path.Combine(Path.GetTempPath(), "ballgame-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var game = new GameSession(persistent: persistent, server: server))
                {
                    Ready(game);
                    int logins = game.Registrations();
                    game.Send("click btnServerList");
                    game.Send("click btnServer3");
                    game.Registered(logins);
                    game.Send("type inputName Bob");
                    game.Send("click btnStart");
                    // Entering a server that can be entered sends the role request with the typed
                    // name.
                    Assert.True(server.WaitFor("role action=4 idx=0 name=Bob"));
                }
                using (var game = new GameSession(persistent: persistent, server: server))
                {
                    // The second session shares the folder and the server, so the saved name and
                    // server come back.
                    string ui = Ready(game);
                    Assert.Equal("Bob", Name(ui));
                    Assert.Equal("新服", DefaultServer(ui));
                }
            }
            finally
            {
                server.Stop();
                // Cleanup ignores an `IOException` so it does not hide a failure from the test
                // itself.
                try { Directory.Delete(persistent, true); } catch (IOException) { }
            }
        }
    }
}
