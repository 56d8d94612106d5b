using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Moving, splitting, spitting, growing, dying and game over, played at the console.
    // The balls are not UI; what the game shows of them is its debug overlay (MainView's LblFps, drawn while
    // World.isDebug, which the host turns on with GAME_DEBUG=1): 中心坐标 is the camera's centre from
    // MySelf.GetCameraView, 自己球数 the player's balls, 光点/孢子 live/pooled lights and spores, 积分 the weight.
    public class PlayTests
    {
        static GameSession Start()
        {
            return new GameSession(debug: true);
        }

        /// <summary>The match from the login view (also back from a match), with Bob's ball loaded.</summary>
        static string EnterMatch(GameSession game)
        {
            game.EnterMatch();
            string ui = game.ShowUntil(u => u.Contains("半径：0.26") && u.Contains("光点：200/"), "the ball (weight 10) and the lights");
            Assert.Equal("1", Overlay(ui, "自己球数"));
            return ui;
        }

        /// <summary>One value of the debug overlay, e.g. Overlay(ui, "积分") = "10".</summary>
        static string Overlay(string ui, string key)
        {
            var m = Regex.Match(ui, key + "：([^\\\\\"]*)");
            Assert.True(m.Success, "no " + key + " in the overlay:\n" + ui);
            return m.Groups[1].Value;
        }

        static float[] Centre(string ui) =>
            Overlay(ui, "中心坐标").Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The seconds on ReliveView's countdown, "复活(N)".</summary>
        static int Relive(string ui) => int.Parse(Regex.Match(ui, "复活\\((\\d)\\)").Groups[1].Value);

        /// <summary>How many lines holding text the server has received of all that the game has sent so far: a heartbeat
        /// sent after now has arrived behind them on the same connection.</summary>
        static int AllSent(GameSession game, string text)
        {
            game.Show();
            int ticks = game.Received("game 1309");
            game.Eventually(() => game.Received("game 1309") >= ticks + 2, 10, "no heartbeat");   // one might have been on its way
            return game.Received(text);
        }

        /// <summary>The UI once the game has run a little longer (the ball's buffered steps played out).</summary>
        static string Settled(GameSession game)
        {
            game.Send("wait 0.4");
            return game.Show();
        }

        [Fact]
        public void KeysAndJoystickMoveTheBallAndTheCameraFollows()
        {
            using (var game = Start())
            {
                float[] c0 = Centre(EnterMatch(game));
                var held = Stopwatch.StartNew();
                game.Send("key W down");
                Assert.True(game.Server.WaitFor("move mode=0 step=1 dir=90"));   // up, at the stick's first step
                game.Send("wait 0.5");
                game.Send("key W up");
                Assert.True(game.Server.WaitFor("move mode=255 step=0 dir=90"));
                float[] c1 = Centre(Settled(game));
                // the stand-in server moves a ball of weight 10 at 1.47 units/s at step 1, 2.45 at step 3, in 0.1 s steps
                Assert.InRange(c1[1] - c0[1], 0.1f, 1.5f * (float)held.Elapsed.TotalSeconds + 0.2f);
                Assert.Equal(c0[0], c1[0], 2);
                string ui = Settled(game);
                Assert.Equal(c1, Centre(ui));   // stopped
                Assert.Matches("world myself_\\S+ \"Bob\" arrow=90\n", ui);   // the arrow turned all the way to the face

                // A drag to the right, 100 px of the stick's 102.4 px range: step 3 of 4; a drag keeps going after its release.
                held.Restart();
                game.Send("mouse 300 300");
                game.Send("press Joystick");
                game.Send("mouse 400 300");
                Assert.True(game.Server.WaitFor("move mode=0 step=3 dir=0"));
                game.Send("wait 0.5");
                game.Send("release Joystick");
                game.Send("wait 0.2");
                // a short tap stops
                game.Send("press Joystick");
                game.Send("wait 0.1");
                game.Send("release Joystick");
                Assert.True(game.Server.WaitFor("move mode=255 step=0 dir=0"));
                float[] c2 = Centre(Settled(game));
                Assert.InRange(c2[0] - c1[0], 0.5f, 2.5f * (float)held.Elapsed.TotalSeconds + 0.3f);
                Assert.Equal(c1[1], c2[1], 2);
                Assert.Equal(c2, Centre(Settled(game)));

                // two keys at once: the diagonal between them
                game.Send("key W down");
                game.Send("key D down");
                Assert.True(game.Server.WaitFor("dir=45"));
            }
        }

        [Fact]
        public void SplitSendsAction13AndTheNewBallJoinsThePlayers()
        {
            using (var game = Start())
            {
                EnterMatch(game);
                game.Send("click BtnShoot");
                Assert.True(game.Server.WaitFor("action action=13"));
                game.WaitFor("clip=split");
                game.ShowUntil("自己球数：2");
            }
        }

        [Fact]
        public void HeldSporeButtonSpitsEvery100MsWhileTheSwitchIsOn()
        {
            using (var game = Start())
            {
                EnterMatch(game);
                // NGUI's OnClick alone: the spore button acts on press (MainView.PressBtnSpore), so nothing goes out.
                game.Send("click BtnSpore");
                var clock = Stopwatch.StartNew();
                game.Send("press BtnSpore");
                game.Send("wait 0.35");
                game.Send("release BtnSpore");
                game.WaitFor("> release BtnSpore");
                double window = clock.Elapsed.TotalSeconds;   // the button was held no longer than this
                game.Logged("clip=spit");
                string ui = game.ShowUntil("孢子：1/0");   // one ball of weight 10 spits once; then it is too light
                Assert.Contains("lblmass \"质量:4\"", ui);
                int held = AllSent(game, "action=14");
                Assert.InRange(held, 3, (int)(window * 10) + 1);   // at 100, 200, 300 ms, and every 100 ms longer it was held

                game.Send("click BtnSet");
                game.ShowUntil("SporeCheckBox [on]");
                game.Send("toggle SporeCheckBox");
                game.Send("click CloseBtn");
                game.Send("press BtnSpore");
                game.Send("wait 0.35");
                game.Send("release BtnSpore");
                Assert.Equal(held + 1, AllSent(game, "action=14"));   // the switch off: only the first
            }
        }

        [Fact]
        public void AttributeUpdatesGrowAndShrinkTheBallAndEatenFoodLeavesIntoThePool()
        {
            using (var game = Start())
            {
                string ui = EnterMatch(game);
                Assert.Contains("lblmass \"质量:10\"", ui);
                Assert.Equal("10", Overlay(ui, "积分"));
                Assert.StartsWith("200/", Overlay(ui, "光点"));
                float r0 = float.Parse(Overlay(ui, "半径"), CultureInfo.InvariantCulture);

                game.Send("press BtnSpore");   // a tap: one spit, to the right (the server's face before any move)
                game.Send("release BtnSpore");
                game.ShowUntil("孢子：1/0");
                ui = Settled(game);   // the ball eases to its new scale
                Assert.Equal("8", Overlay(ui, "积分"));
                Assert.Contains("lblmass \"质量:4\"", ui);
                Assert.True(float.Parse(Overlay(ui, "半径"), CultureInfo.InvariantCulture) < r0);

                game.Send("key D down");   // into the spore: the server's 1334 takes it away, 1333 gives the weight back
                game.WaitFor("clip=eat");
                game.ShowUntil("孢子：0/1");
                game.Send("key D up");
                ui = Settled(game);
                Assert.True(int.Parse(Overlay(ui, "积分")) >= 10);
                Assert.Matches("lblmass \"质量:[1-9][0-9]+\"", ui);
                Assert.True(float.Parse(Overlay(ui, "半径"), CultureInfo.InvariantCulture) >= r0);
                string[] lights = Overlay(ui, "光点").Split('/');
                Assert.Equal("200", lights[0]);   // lights eaten on the way are made again
                Assert.True(int.Parse(lights[1]) >= 40);   // the pool keeps 20% of the live lights
            }
        }

        [Fact]
        public void KilledPlayerRebornsOrGoesBackToTheHallAndTheReliveCountdownCloses()
        {
            using (var game = Start())
            {
                EnterMatch(game);
                Assert.Equal("killed 1", game.Server.Command("kill"));
                string ui = game.ShowUntil("你被球球吃掉了");   // the heaviest bot
                Assert.InRange(Relive(ui), 1, 5);
                Assert.Equal("0", Overlay(ui, "自己球数"));
                Assert.StartsWith("0/", Overlay(ui, "光点"));   // the scene is cleared

                game.Send("click BtnOk");
                Assert.True(game.Server.WaitFor("action action=21"));
                ui = game.ShowUntil("自己球数：1");
                Assert.DoesNotContain("ReliveView", ui);
                game.ShowUntil("光点：200/");   // the map comes again

                game.Server.Command("kill");
                game.ShowUntil("ReliveView");
                game.Send("click BtnHall");
                Assert.True(game.Server.WaitFor("action action=22"));
                Assert.DoesNotContain("ReliveView", game.ShowUntil("btnStart"));

                EnterMatch(game);
                int reborn = game.Received("action action=21");
                var clock = Stopwatch.StartNew();
                game.Server.Command("kill");
                var seen = new HashSet<int>();   // the countdown's values while the view is up
                game.ShowUntil(u =>
                {
                    if (!u.Contains("ReliveView")) return seen.Count > 0;
                    seen.Add(Relive(u));
                    return false;
                }, "ReliveView closed by itself", 15);
                Assert.True(seen.Count >= 2, "the countdown did not count: " + string.Join(",", seen));
                Assert.True(clock.Elapsed.TotalSeconds >= 5, "closed before its 5 s countdown ran out");
                Assert.Equal(reborn, game.Received("action action=21"));
            }
        }

        [Fact]
        public void GameOverShowsTheRankAndCountsDownToTheLogin()
        {
            using (var game = Start())
            {
                EnterMatch(game);
                var clock = Stopwatch.StartNew();
                Assert.Equal("game over sent to 1", game.Server.Command("gameover 1"));
                game.WaitFor("clip=rank1");
                string ui = game.ShowUntil("LblTitle \"恭喜你获得冠军！\"");
                Assert.Contains("ImgBg sprite=rankbg1", ui);
                Assert.Contains("LblRank \"第1名\"", ui);
                Assert.DoesNotContain("MainView", ui);
                game.ShowUntil(u => Regex.IsMatch(u, "LblTime \"[1-9]\""), "the countdown");
                game.ShowUntil("btnStart", 20);
                Assert.True(clock.Elapsed.TotalSeconds >= 10, "back before the 10 s countdown ran out");
                Assert.True(game.Server.WaitFor("action action=22"));
            }
        }

        [Fact]
        public void GameOverTitleAndColourFollowTheRankBandAndAClickReturns()
        {
            using (var game = Start())
            {
                EnterMatch(game);
                var bands = new[]
                {
                    new[] { "3", "太棒了，进入前三！", "rankbg1", "rank1" },
                    new[] { "7", "不错哦，进入前十！", "rankbg2", "rank2" },
                    new[] { "15", "再接再厉！", "rankbg3", "rank3" },
                    new[] { "25", "再接再厉！", "rankbg4", "rank4" },
                };
                foreach (string[] b in bands)
                {
                    game.Server.Command("gameover " + b[0]);
                    game.WaitFor("clip=" + b[3]);
                    string ui = game.ShowUntil("LblRank \"第" + b[0] + "名\"");
                    Assert.Contains("LblTitle \"" + b[1] + "\"", ui);
                    Assert.Contains("ImgBg sprite=" + b[2], ui);   // sprite and label colour share the band
                    game.Send("click BG");
                    game.ShowUntil("btnStart", 8);   // before the 10 s countdown
                    EnterMatch(game);
                }
                Assert.Equal(4, game.Received("action action=22"));
            }
        }
    }
}
