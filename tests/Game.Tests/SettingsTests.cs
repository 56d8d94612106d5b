/*
 * Drives a GameSession through the login screen and the match to check the best view, the
 * scrolling server notice, the settings panel, the chat box's debug command and the logged sound
 * calls. Each test types console commands (click, toggle, slide, type, wait) and reads back either
 * the printed UI through Show and ShowUntil or the game's log through WaitFor, Logged and Output.
 * The restart test owns its server and a temporary persistent directory, and removes both in
 * finally, so that two sessions in turn share the saved settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Best, notice, settings, chat box and sound, played at the console.
    public class SettingsTests
    {
        // The split and spore buttons as `show` prints them at their default size and alpha.
        const string SplitDefault = "BtnShoot sprite=btn_split\n", SporeDefault = "BtnSpore sprite=btn_spore\n";

        /// <summary>Splits the player's ball and waits until both halves are in the world, a little past the split's sound.</summary>
        static void Split(GameSession game)
        {
            // Callers check Output for split or Play calls right after this, so the short wait and
            // Show let any sound the split causes be logged before that check.
            game.Send("click BtnShoot");
            game.ShowUntil(ui => Regex.Matches(ui, "world myself_").Count == 2, "the split");
            game.Send("wait 0.2");
            game.Show();
        }

        [Fact]
        public void BestViewShowsTheServersBestAndItsButtonsWork()
        {
            using (var game = new GameSession())
            {
                game.EnterMatch();
                game.Server.Command("gameover 2");   // a finished game: Bob (weight 1000) is yesterday's best
                game.ShowUntil("LblRank");
                // Clicking BG leaves the game-over view for the login screen, where btnRank opens
                // the best view.
                game.Send("click BG");
                game.ShowUntil("btnRank");
                game.Send("click btnRank");
                string ui = game.ShowUntil("lbltodaybest \"球球\"");
                // The best view's values come from the server's answer to this query.
                Assert.True(game.Server.WaitFor("query type=1"));
                Assert.Contains("lbltodaymass \"66442\"", ui);   // the heaviest bot, weight 4500
                Assert.Contains("lblstorybest \"Bob\"", ui);
                Assert.Contains("lblstorymass \"10\"", ui);

                game.Send("click RankBtn");
                game.ShowUntil("暂未开放");
                // BeyondBtn enters a match again, so the server gets a second role select for Bob
                // after the one from EnterMatch.
                game.Send("click BeyondBtn");
                game.ShowMatch();
                game.Eventually(() => game.Received("role action=4 idx=0 name=Bob") == 2, 5, "no second role select");
            }
        }

        [Fact]
        public void ServerNoticeScrollsAcrossMainViewAndHides()
        {
            using (var game = new GameSession())
            {
                Assert.DoesNotContain("Notice", game.EnterMatch());
                // The clock starts before the notice is sent, so the elapsed time covers the whole
                // scroll.
                var clock = Stopwatch.StartNew();
                Assert.Equal("notice sent to 1", game.Server.Command("notice 今晚 维护"));
                game.ShowUntil("lblNotice \"今晚 维护\"");
                game.ShowUntilGone("Notice", 30);
                // 600 wide background + label + 10 at noticeSpeed 100/s: over 6 s of frame time, which never runs ahead of the clock
                Assert.True(clock.Elapsed.TotalSeconds >= 6, "the notice was gone after " + clock.Elapsed.TotalSeconds + " s");
            }
        }

        [Fact]
        public void SettingsInTheMatchMoveScaleAndFadeTheButtonsAndSilenceTheGame()
        {
            using (var game = new GameSession())
            {
                string ui = game.EnterMatch();
                // SplitDefault ends in a newline, so this fails if alpha, scale or position follow
                // the sprite on the same line.
                Assert.Contains(SplitDefault, ui);
                game.Logged("AudioSource.Play clip=bgm_map loop=True", 10);

                game.Send("click BtnSet");
                game.ShowUntil("MusicCheckBox [on]");
                game.Send("click OperSetBtn");
                // A slider maps its value v to scale 0.5 + v, so 1 gives 1.5 and 0 gives 0.5,
                // while alpha is 0.2 + 0.8 × v, so 0.25 gives 0.4.
                game.Send("slide SporeSlider 1");
                game.Send("slide SplitSlider 0");
                game.Send("slide alphaSlider 0.25");
                ui = game.Show();
                // Going from scale 0.5 to 1.5 moves a button 32.5 left and 32.5 up, as the spore
                // button here and the split button in the restart test show.
                Assert.Contains("BtnShoot sprite=btn_split alpha=0.4 scale=0.5 at 400,-250", ui);
                Assert.Contains("BtnSpore sprite=btn_spore alpha=0.4 scale=1.5 at 200,-217.5", ui);
                // Reset brings both buttons back to lines with no alpha, scale or position, and
                // the alpha slider back to 1.
                game.Send("click ResetBtn");
                ui = game.Show();
                Assert.Contains(SplitDefault, ui);
                Assert.Contains(SporeDefault, ui);
                Assert.Contains("alphaSlider value=1", ui);

                game.Send("click GameSetBtn");
                game.Send("click qq");
                game.WaitFor("Application.OpenURL(https://qm.qq.com/ballgame)");
                game.Send("toggle MusicCheckBox");
                game.WaitFor("AudioSource.Stop clip=bgm_map");
                // With sound off, the split logs no clip=split, and no split has happened earlier
                // in this session, so checking the whole Output is enough.
                game.Send("toggle SoundCheckBox");
                game.Send("click CloseBtn");
                game.ShowUntilGone("SettingView");
                Split(game);
                Assert.DoesNotContain("clip=split", game.Output);

                game.Send("click BtnSet");
                // The music switch keeps its off state while the match runs.
                game.ShowUntil("MusicCheckBox [off]");
                game.Send("toggle MusicCheckBox");
                game.WaitFor("AudioSource.Play clip=bgm_map loop=True");
            }
        }

        [Fact]
        public void SettingsFromTheLoginScreenReachTheMatchAndOutliveARestart()
        {
            var server = new GameServer.Server();
            server.Start();
            string dir = Path.Combine(Path.GetTempPath(), "ballgame-test-" + Guid.NewGuid().ToString("N"));
            // These are the lines expected for SplitSlider 1, SporeSlider 0 and alphaSlider 0.
            const string split = "BtnShoot sprite=btn_split alpha=0.2 scale=1.5 at 367.5,-217.5";
            const string spore = "BtnSpore sprite=btn_spore alpha=0.2 scale=0.5 at 167.5,-250";
            try
            {
                // The first session writes the settings into dir, and the second, on the same dir
                // and server, must read them back.
                using (var game = new GameSession(persistent: dir, server: server))
                {
                    game.Login();
                    game.Send("click btnSet");
                    game.ShowUntil("SporeCheckBox [on]");
                    game.Send("toggle MusicCheckBox");
                    game.Send("toggle SoundCheckBox");
                    game.Send("toggle SporeCheckBox");
                    game.Send("click OperSetBtn");
                    game.Send("slide SporeSlider 0");
                    game.Send("slide SplitSlider 1");
                    game.Send("slide alphaSlider 0");
                    game.Send("click CloseBtn");
                    // Settings made on the login screen apply once the match is entered.
                    string ui = game.EnterMatch();
                    Assert.Contains(split, ui);
                    Assert.Contains(spore, ui);
                }

                using (var game = new GameSession(persistent: dir, server: server))
                {
                    game.Login();
                    game.Send("click btnSet");
                    string ui = game.ShowUntil("SettingView");
                    Assert.Contains("MusicCheckBox [off]", ui);
                    Assert.Contains("SoundCheckBox [off]", ui);
                    Assert.Contains("SporeCheckBox [off]", ui);
                    game.Send("click OperSetBtn");
                    ui = game.Show();
                    // The trailing newline keeps value=0 from also matching a longer value that
                    // starts the same way.
                    Assert.Contains("SporeSlider value=0\n", ui);
                    Assert.Contains("SplitSlider value=1\n", ui);
                    Assert.Contains("alphaSlider value=0\n", ui);
                    game.Send("click CloseBtn");

                    ui = game.EnterMatch();
                    Assert.Contains(split, ui);
                    Assert.Contains(spore, ui);
                    Split(game);
                    // This session's whole Output holds no Play call, so the map music stayed
                    // silent at entry and the split made no sound.
                    Assert.DoesNotContain("AudioSource.Play", game.Output);
                }
            }
            finally
            {
                server.Stop();
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void ChatBoxOpensAndOpenDebugTogglesTheDebugPanel()
        {
            using (var game = new GameSession())
            {
                string ui = game.EnterMatch();
                Assert.DoesNotContain("InputChat", ui);
                Assert.DoesNotContain("Debug", ui);

                game.Send("click BtnChat");
                // The chat input opens empty and shows no lblChat yet.
                ui = game.ShowUntil("InputChat input=\"\"");
                Assert.DoesNotContain("lblChat", ui);
                game.Send("type InputChat #open_debug");
                // The second BtnChat click sends the typed command, which closes the input and
                // opens the debug panel.
                game.Send("click BtnChat");
                ui = game.ShowUntil("ImgDebug");
                Assert.DoesNotContain("InputChat", ui);
                Assert.Contains("lblChat", ui);

                // The same command sent a second time turns the panel off again.
                game.Send("click BtnChat");
                game.Send("type InputChat #open_debug");
                game.Send("click BtnChat");
                game.ShowUntilGone("ImgDebug");
            }
        }

        [Fact]
        public void SoundsPlayTheirTSoundClips()
        {
            using (var game = new GameSession())
            {
                game.Login();
                Assert.DoesNotContain("AudioSource.Play", game.Output);   // the login view plays no music (id 0)
                game.EnterMatch();
                game.Logged("AudioSource.Play clip=bgm_map loop=True volume=1 on driver", 10);   // 240005
                game.Send("click BtnShoot");
                game.WaitFor("AudioSource.PlayOneShot clip=split loop=False");               // 240002
                game.Server.Command("gameover 1");
                game.WaitFor("AudioSource.Stop clip=bgm_map");
                game.WaitFor("AudioSource.PlayOneShot clip=rank1");                         // 240006
                game.Send("click BG");
                game.ShowUntil("btnRank");
                game.Send("wait 1.5");
                game.Show();
                // Only output after the last bgm stop is checked, so the map music played earlier
                // does not count. The pattern also leaves out PlayOneShot, so the rank clip logged
                // after the stop passes, and only looping music started on the login screen fails
                // the test.
                string after = game.Output.Substring(game.Output.LastIndexOf("AudioSource.Stop clip=bgm_map"));
                Assert.DoesNotMatch(new Regex("AudioSource.Play clip="), after);
            }
        }
    }
}
