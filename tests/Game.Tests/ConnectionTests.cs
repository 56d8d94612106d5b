using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Connection loss, heartbeat, quit, the phone's SDK callbacks and the logs, played at the console.
    public class ConnectionTests
    {
        const string Unstable = "网络连接不稳定，请检查网络情况";
        const string Reconnecting = "网络已断开，正在帮您重连中";
        const string Countdown = "正在尝试重连中...剩余";
        const string QuitDialog = "是否要退出游戏？";

        [Fact]
        public void HeartbeatEveryTwoSecondsMeasuresTheDelayAndWarnsOnlyEveryTenSeconds()
        {
            using (var game = new GameSession(debug: true)) // debug on: MainView's debug panel with the FPS text
            {
                game.EnterMatch();
                Assert.Matches("LblDebug \"\\S*\\d+ms", game.ShowUntil("帧数：")); // the FPS text and the ping
                game.Server.Command("lag 300");
                game.Eventually(() => Delay(game.Show()) >= 300, 5, "no late answer measured");
                Assert.InRange(Delay(game.Show()), 300, 1999); // each answer measured on its own, within the 2 s period

                game.Server.Command("ticks off");
                Assert.True(Delay(game.ShowUntil(Unstable, 10)) >= 2000); // the third tick finds two unanswered
                int ticks = Ticks(game);
                game.ShowUntilGone(Unstable, 5); // the notice closes after 2 s
                // Still unanswered, but not again within 10 s: three more ticks (at most 6 s) go out without it.
                game.ShowUntil(ui => { Assert.DoesNotContain(Unstable, ui); return Ticks(game) >= ticks + 3; }, "three more heartbeats", 15);
            }
        }

        [Fact]
        public void LostInTheMatchReconnectsInTwoStepsWhenTheServerIsBackInTime()
        {
            using (var game = new GameSession())
            {
                game.EnterMatch();
                game.Server.Command("lag 400"); // a network's delay: the notice shows before the match is entered again
                game.Server.Command("drop 8");
                game.ShowUntil(Reconnecting, 8);
                game.ShowUntil(Countdown, 6);
                game.Eventually(() => game.Received("acct 1001") >= 2, 15, "no second login at the account server");
                game.ShowUntil("重连成功", 5); // up for 2 s once the game server's link is back
                game.Eventually(() => game.Received("game 1111") >= 2, 5, "no new match entered"); // logged in again, back in a match
                // Once each; a late frame can make NetSocket connect twice (its connect callback clears isConneting before LinkOk).
                Assert.InRange(game.Received("acct 1001"), 2, 3);
                Assert.InRange(game.Received("game 1101"), 2, 3);
            }
        }

        [Fact]
        public void LostInTheMatchWithTheServerNotBackReturnsToTheLoginView()
        {
            using (var game = new GameSession())
            {
                game.EnterMatch();
                game.Server.Command("drop 60");
                game.ShowUntil(Countdown, 10);
                // The socket's own budget (netTryConnectTime) runs out a second before the countdown's:
                // "网络已断开，..." then; "重连失败，..." when the connect attempts hang instead of being refused.
                string ui = game.ShowUntil("返回登录界面重新进入", 15);
                Assert.DoesNotContain("ReConnectView", ui);
                game.Send("click BtnOk");
                game.ShowUntil("btnStart");
            }
        }

        [Fact]
        public void LostOnTheLoginScreenShowsOnlyTheNotice()
        {
            using (var game = new GameSession())
            {
                game.Login();
                Assert.True(game.Server.WaitFor("game 1101", 10000));
                game.Server.Command("drop 60");
                string ui = game.ShowUntil("无法连接到服务器", 15);
                Assert.DoesNotContain("ConfirmView", ui);
                Assert.DoesNotContain("WaitingView", ui);
                Assert.Contains("btnStart", ui);
                Assert.DoesNotContain(Reconnecting, ui);
                Assert.False(File.Exists(Path.Combine(game.Persistent, "outlog.txt"))); // develop mode writes no log file
            }
        }

        [Fact]
        public void EscapeOnAndroidAsksBeforeQuittingThroughTheSdk()
        {
            using (var game = SdkGame())
            {
                Assert.True(game.Server.WaitFor("game 1309", 5000));
                game.Send("send driver ReceiveFuncSupport 6=1");
                Press(game, "Escape");
                game.WaitFor("currentActivity.showPlatformExitDialog()");
                Assert.DoesNotContain(QuitDialog, game.Show());

                game.Send("send driver ReceiveFuncSupport 6=0");
                Press(game, "Escape");
                game.ShowUntil(QuitDialog);
                game.Send("wait 0.5"); // a heartbeat sent before the dialog has arrived
                game.Show();
                int ticks = Ticks(game);
                game.Send("wait 3");
                game.Show();
                Assert.Equal(ticks, Ticks(game)); // the game stands still: no heartbeat
                game.Send("click BtnCancel");
                game.Eventually(() => Ticks(game) > ticks, 8, "no heartbeat after Cancel");

                Press(game, "Escape");
                game.ShowUntil(QuitDialog);
                game.Send("click BtnSure");
                game.WaitFor("currentActivity.SDKBeforeQuitGame()");
                game.Show();
                Assert.False(game.Exited(1));
                game.Send("send driver SdkExitComplete");
                Assert.True(game.Exited(10));
            }
        }

        [Fact]
        public void SdkModeWaitsForTheSdkLoginAndSendsItsAccount()
        {
            using (var game = new GameSession(runMode: 2, platform: "Android"))
            {
                game.WaitFor("currentActivity.SDKLogin()");
                game.ShowUntil("SDK登录失败，请按‘确定’退出游戏重试！", 10);
                Assert.DoesNotContain(game.Server.Received, l => l.StartsWith("acct"));
                game.Send("send driver LoginComplete sdkname$sdkuid$sdkext");
                Assert.True(game.Server.WaitFor("acct 1002 assaccount server=一服 name=sdkname uid=sdkuid ext=sdkext", 10000));
                game.Login();
            }
        }

        [Fact]
        public void FailedCancelledOrBrokenSdkLoginsAskTheSdkAgain()
        {
            using (var game = new GameSession(runMode: 2, platform: "Android"))
            {
                game.WaitFor("currentActivity.SDKLogin()");
                foreach (string answer in new[] { "LoginFailed x", "LoginCancel", "LoginError e" })
                {
                    game.Send("send driver " + answer);
                    game.WaitFor("currentActivity.SDKLogin()", 5);
                }
            }
        }

        [Fact]
        public void UpdateCheckAnswersGoOnToTheLoginOrQuit()
        {
            using (var game = new GameSession(runMode: 2, platform: "Android"))
            {
                game.WaitFor("currentActivity.SDKLogin()");
                game.Send("send driver NotNewVersion");
                game.WaitFor("currentActivity.SDKActivityBeforeLoginLog()", 5);
                game.Send("send driver CheckVersionFailure");
                game.WaitFor("currentActivity.SDKActivityBeforeLoginLog()", 5);
                game.ShowUntil("LblFlowText \"版本检测失败\"", 5);
                // shown for 2 s, then it fades out over 1 s; a message that comes meanwhile (or after it) shows at full opacity
                game.ShowUntil(ui => Regex.IsMatch(ui, "\n *Flow alpha=0\\.[1-8]") || !ui.Contains("LblFlowText"), "the flow message fading");
                game.Send("send driver CheckVersionFailure");
                game.ShowUntil(ui => Regex.IsMatch(ui, "\n *Flow\n.*\n *LblFlowText \"版本检测失败\"\n"), "the second flow message at full opacity", 5);
                game.ShowUntilGone("LblFlowText", 10);
                game.Send("send driver NetWorkError");
                game.ShowUntil("网络链接错误", 5);
                game.Send("click BtnOk");
                Assert.True(game.Exited(10));
            }
        }

        [Fact]
        public void ACheatToolAmongTheProcessesWarnsAndQuits()
        {
            using (var game = SdkGame())
            {
                game.Send("send driver ReceiveProcessInfo 0|com.android.phone");
                Assert.DoesNotContain("ConfirmView", game.Show());
                game.Send("send driver ReceiveProcessInfo 0|com.BaMenShenQi.app");
                game.ShowUntil("检测到作弊软件运行", 5);
                game.Send("click BtnOk");
                Assert.True(game.Exited(10));
            }
        }

        [Fact]
        public void LogoutAndSwitchUserLeaveTheMatchForTheLoginView()
        {
            using (var game = SdkGame())
            {
                foreach (string answer in new[] { "LogoutComplete", "LoginSwitchUserComplete u2$id2$ex2" })
                {
                    int left = game.Received("game 1306 action action=22");
                    game.Send("click btnStart");
                    game.ShowMatch();
                    game.Send("send driver " + answer);
                    string ui = game.ShowUntil("btnStart", 5);
                    Assert.DoesNotContain("lblmass", ui);
                    game.Eventually(() => game.Received("game 1306 action action=22") == left + 1, 5, "the match was not left (1306 quit)");
                }
            }
        }

        [Fact]
        public void BatteryBarsAndTheTimeInTheBackgroundDecideWhatComesBack()
        {
            using (var game = SdkGame())
            {
                game.Send("click btnStart");
                Assert.Contains("level5", game.ShowMatch());
                game.Send("send driver Batterychanged 50");
                string ui = game.Show();
                Assert.Contains("level3", ui);
                Assert.DoesNotContain("level4", ui);

                Background(game, 100);
                Assert.DoesNotContain(Reconnecting, game.Show());
                game.Server.Command("lag 400");
                Background(game, 301); // over 5 minutes: reconnect
                game.Eventually(() => game.Received("acct 1002") >= 2, 10, "no second login at the account server");
                game.ShowUntil("重连成功", 5); // up for 2 s once the game server's link is back
                game.ShowMatch();
                game.Eventually(() => game.Received("game 1111") >= 2, 10, "the match was not entered again");
                game.Server.Command("lag 0");
                int connects = game.Received("game 1101");
                Background(game, 1801); // over 30 minutes: back to the login view
                ui = game.ShowUntil("btnStart", 5);
                Assert.DoesNotContain("lblmass", ui);
                game.Eventually(() => game.Received("game 1101") > connects, 10, "no new login from the login view");
                game.Send("wait 0.1"); // a reconnect's notice would be up by now: 30 ms after the game server's link, for 2 s
                Assert.DoesNotContain("重连成功", game.Show()); // an ordinary login, no longer a reconnect
            }
        }

        [Fact]
        public void TheServicesButtonShowsOnlyOnThe4399PlatformAndOpensItsQQServices()
        {
            using (var game = PlatformGame("5"))
            {
                Assert.DoesNotContain("btnServices", game.Login());
            }
            using (var game = PlatformGame("1"))
            {
                Assert.Contains("btnServices", game.Login());
                game.Send("click btnServices");
                game.WaitFor("currentActivity.SDKOpenQQServices()");
            }
        }

        [Fact]
        public void OutsideDevelopModeTheLogGoesToAFileAndTooManyExceptionsPause()
        {
            using (var game = new GameSession(runMode: 1, platform: "Android"))
            {
                game.WaitFor("game start:load asset finish");
                // A battery level that is not a number throws inside the SDK callback: one exception each.
                for (int i = 0; i < 100; i++) game.Send("send driver Batterychanged x");
                Assert.DoesNotContain("异常有点多", game.Show());
                game.Send("send driver Batterychanged x");
                game.ShowUntil("异常有点多，重新登录游戏吧", 5);

                string log;
                using (var f = new FileStream(Path.Combine(game.Persistent, "outlog.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var r = new StreamReader(f)) log = r.ReadToEnd();
                Assert.Contains("init file success", log);
                Assert.Contains("game start:load asset finish", log);
                Assert.Contains("FormatException", log);

                game.Send("click BtnOk");
                game.WaitFor("currentActivity.SDKBeforeQuitGame()");
            }
        }

        // ------------------------------------------------------------------ helpers

        /// <summary>Android in SDK mode, logged in by the SDK, on the login view.</summary>
        static GameSession SdkGame()
        {
            var game = new GameSession(runMode: 2, platform: "Android");
            game.WaitFor("currentActivity.SDKLogin()");
            game.Send("send driver LoginComplete u1$id1$ex1");
            game.Login();
            Assert.True(game.Server.WaitFor("udp 11 register", 10000));
            return game;
        }

        /// <summary>Android in the 4399 mode, its SDK started with that platform id (the first field of FnSdkInitSuccess), logged in by the SDK.</summary>
        static GameSession PlatformGame(string platformId)
        {
            var game = new GameSession(runMode: 1, platform: "Android");
            game.Send("send driver FnSdkInitSuccess " + platformId + "$tag$dev1$brand$model");
            game.WaitFor("game start:load asset finish");
            game.Send("send driver LoginComplete a$b$c");
            return game;
        }

        static void Press(GameSession game, string key)
        {
            game.Send("key " + key + " down");
            game.Send("wait 0.1");
            game.Send("key " + key + " up");
        }

        /// <summary>The phone puts the game in the background for that long, then brings it back.</summary>
        static void Background(GameSession game, int seconds)
        {
            game.Send("send driver ReceiveOnPause");
            game.Send("suspend " + seconds);
            game.Send("send driver ReceiveOnResume");
        }

        static int Ticks(GameSession game) => game.Received("game 1309");

        /// <summary>The heartbeat delay that the FPS text shows ("延时：avg/delay").</summary>
        static int Delay(string ui) => int.Parse(Regex.Match(ui, "延时：\\d+/(\\d+)").Groups[1].Value);
    }
}
