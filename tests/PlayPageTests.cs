/*
 * Drives the running program's play page for the tests. PlayPage reaches private controls by
 * reflection, runs every control access on the UI thread through RunningProgram.OnUI, and polls
 * the logic with SpinWait until a step or round is reached. Games are copied to a new temporary
 * folder before loading. Each test stops its game in finally, so the next Load starts from no
 * game. PlayPageTests covers loading, starting, pausing, stepping and ending a game, and
 * SettingsPageTests covers the settings page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DALVIRIO;
using DALVIRIO.Logic;
using TORRERIA;
using Xunit;

namespace DR2D.Tests
{
    /// <summary>
    /// The play page of the running program, driven as a person would through its buttons.
    /// </summary>
    public static class PlayPage
    {
        public static PageViewPlay Page { get { return RunningProgram.Field<PageViewPlay>("_pageViewPlay"); } }
        /// <summary>
        /// Null when the program has no view; otherwise the logic held by MainApp.
        /// </summary>
        public static MasterLogic Logic { get { return RunningProgram.View != null ? MainApp.MasterLogic : null; } }

        /// <summary>
        /// A copy of a game folder in a new temporary folder, so each test writes its own
        /// thumbnail and replays.
        /// </summary>
        public static string CopyGame(string folder, string gameFile)
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
            string target = Path.Combine(Path.GetTempPath(), "dr2d-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The substring drops the source folder and its separator. For example,
                // data/replays/x.xgr becomes replays/x.xgr under target, and its subfolder is
                // created first.
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return Path.Combine(target, gameFile);
        }

        public static void Load(string gameFilePath)
        {
            StopGame();
            RunningProgram.OnUI(() => Page.LoadGameAsync(gameFilePath));
            // A load is finished when the logic is Connecting with the hub open, or back at NoGame
            // with a message shown. Twenty seconds with neither fails the test.
            Assert.True(SpinWait.SpinUntil(() => (Logic.ActiveStep == GameStep.Connecting && MainApp.PlayersHub.isTheHubOpened) || (Logic.ActiveStep == GameStep.NoGame && Message != ""), 20000));
        }

        public static T Control<T>(string name)
        {
            // Reads a private instance field of the page by name. A wrong name makes GetField
            // return null, and the call throws.
            return (T)typeof(PageViewPlay).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Page);
        }

        /// <summary>
        /// Clicks a button once the page has enabled it, as a person would.
        /// </summary>
        public static void Click(string button)
        {
            Button b = Control<Button>(button);
            // The click is sent only after the page has enabled the button.
            WaitFor(() => RunningProgram.OnUI(() => b.Enabled));
            RunningProgram.OnUI(() => b.PerformClick());
        }

        public static string Text(string control)
        {
            return RunningProgram.OnUI(() => Control<Control>(control).Text);
        }

        public static string Message { get { return Text("_message"); } }

        public static void WaitFor(Func<bool> condition, int ms = 20000)
        {
            // The test fails if the condition is still false after ms milliseconds.
            Assert.True(SpinWait.SpinUntil(condition, ms));
        }

        public static void StopGame()
        {
            // Nothing is stopped when no game is loaded. Otherwise _stop is clicked and the logic
            // gets 30 s to return to NoGame.
            if (Logic.ActiveStep == GameStep.NoGame) return;
            Click("_stop");
            WaitFor(() => Logic.ActiveStep == GameStep.NoGame, 30000);
        }

        /// <summary>
        /// Waits until the game under way has reached round n (TourDeJeu keeps the last game's
        /// count until the quest starts).
        /// </summary>
        public static void WaitForRound(uint n, int ms = 60000)
        {
            // The Sequence check keeps the previous game's round count described above from ending
            // the wait.
            WaitFor(() => Logic.Sequence > GameSequenceStep.QuestStart && Logic.TourDeJeu >= n, ms);
        }

        public static List<Player> Players { get { return MainApp.PlayersHub.Players.Values.ToList(); } }
    }

    public class PlayPageTests
    {
        [Fact]
        public void LoadingTheSampleGameReadsItsBoardsAndWritesItsThumbnail()
        {
            string game = PlayPage.CopyGame("sample", "sample.xgp");
            PlayPage.Load(game);
            try
            {
                Assert.Equal(GameStep.Connecting, PlayPage.Logic.ActiveStep);
                GamePlay gp = PlayPage.Logic._gamePlay;
                Assert.Equal("Course d'exemple", gp.Title);
                Assert.Equal(2, gp.AllBoards.Count);
                Assert.Equal(18, gp.AllBoards[0].AllTiles.Count);
                Assert.True(gp.Prefs.Replay_OnOff && gp.Prefs.Replicators_OnOff);
                Assert.Equal(8181u, MainApp.PlayersHub.HubPort);
                // The thumbnail is written beside the game file with its extension replaced, so
                // sample.xgp gives sample.ss.png.
                Assert.True(File.Exists(Path.ChangeExtension(game, ".ss.png")));
                Assert.Contains("ws://", PlayPage.Text("_status"));
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void AFailedLoadSaysSoAndAnUnknownTileIsReportedWhileTheRestLoads()
        {
            // A missing file leaves the logic at NoGame with the failure message, which is what
            // ends Load's wait.
            PlayPage.Load(Path.Combine(Path.GetTempPath(), "no-such-game.xgp"));
            Assert.Equal(GameStep.NoGame, PlayPage.Logic.ActiveStep);
            Assert.Equal("Le jeu n'a pas pu être chargé.", PlayPage.Message);

            string game = PlayPage.CopyGame("data", "unknown-tile.xgp");
            // The load is started directly so the test can close the error report it opens, and
            // only then wait for Connecting.
            RunningProgram.OnUI(() => PlayPage.Page.LoadGameAsync(game));
            Form report = null;
            PlayPage.WaitFor(() => (report = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Le fichier de définition du plateau comporte des erreurs!")) != null);
            // Closed through Invoke on the form's own thread.
            report.Invoke(new Action(report.Close));
            PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.Connecting);
            try
            {
                // Only the two known tiles are kept, in this order.
                Assert.Equal(new[] { TileType.conv_eSsN, TileType.mur_NE }, PlayPage.Logic._gamePlay.AllBoards[0].AllTiles.Select(t => t.Type).ToArray());
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void StartingWithOnePlayerLeavesTheRegistrationOpen()
        {
            PlayPage.Load(PlayPage.CopyGame("sample", "sample.xgp"));
            try
            {
                PlayPage.Click("_addIA");
                // With one player, the start is refused with a message, and registration stays
                // open for a second player.
                PlayPage.Click("_start");
                PlayPage.WaitFor(() => PlayPage.Message != "");
                Assert.Equal("Il faut entre 2 et 8 joueurs pour démarrer.", PlayPage.Message);
                Assert.Equal(GameStep.Connecting, PlayPage.Logic.ActiveStep);
                PlayPage.Click("_addIA");
                Assert.Equal(2, MainApp.PlayersHub.PlayersCount);
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void TheSampleGameRunsRoundsAndPausesStepsContinuesAndStops()
        {
            string game = PlayPage.CopyGame("sample", "sample.xgp");
            PlayPage.Load(game);
            try
            {
                PlayPage.Click("_addIA");
                PlayPage.Click("_addIA");
                PlayPage.Click("_addReplay");
                PlayPage.WaitFor(() => RunningProgram.OnUI(() => PlayPage.Control<ListView>("_players").Items.Count) == 3);
                PlayPage.Click("_start");
                // Start positions are taken in round 1's robot-movement step, before the robots
                // have moved.
                PlayPage.WaitFor(() => PlayPage.Logic.TourDeJeu >= 1 && PlayPage.Logic.Sequence == GameSequenceStep.RoundRobotMovement);
                Assert.Equal("Course d'exemple - DR2D, la course des robots", RunningProgram.OnUI(() => RunningProgram.View.Text));
                Dictionary<ushort, Location> start = PlayPage.Players.ToDictionary(p => p.UniqueId, p => new Location(p.LocXY));
                Assert.Equal(new Location(4, 11), start[3]);
                string replays = Path.Combine(Path.GetDirectoryName(game), "replays");
                // Exactly one replay file, mcnd01.xgr, is expected under replays. Its size must
                // grow as rounds are written.
                string replay = Directory.GetFiles(replays, "mcnd01.xgr", SearchOption.AllDirectories).Single();
                long length = new FileInfo(replay).Length;

                PlayPage.WaitForRound(3);
                Assert.True(PlayPage.Players.Any(p => p.LocXY != start[p.UniqueId]));
                Assert.True(new FileInfo(replay).Length > length);

                PlayPage.Click("_pause");
                PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.Paused);
                // The step under way ends before the game waits (a board swap takes 4 s).
                Thread.Sleep(5000);
                GameSequenceStep paused = PlayPage.Logic.Sequence;
                // Step lets one sequence step run. The wait needs Sequence to change and the logic
                // to be Paused again, and the sleep checks that it stays paused.
                PlayPage.Click("_step");
                PlayPage.WaitFor(() => PlayPage.Logic.Sequence != paused && PlayPage.Logic.ActiveStep == GameStep.Paused);
                Thread.Sleep(1000);
                Assert.Equal(GameStep.Paused, PlayPage.Logic.ActiveStep);
                PlayPage.Click("_continue");
                PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.Running);
                // The sleep checks that Continue leaves the game Running rather than falling back
                // to Paused.
                Thread.Sleep(1000);
                Assert.Equal(GameStep.Running, PlayPage.Logic.ActiveStep);

                PlayPage.Click("_stop");
                PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.NoGame, 30000);
                // After NoGame, the gameplay is released as well.
                PlayPage.WaitFor(() => PlayPage.Logic._gamePlay == null);
            }
            finally { PlayPage.StopGame(); }
        }

        [Fact]
        public void AGameOnASmallBoardRunsToEndedAndThePodiumListsEveryPlayer()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "small.xgp"));
            try
            {
                PlayPage.Click("_addIA");
                PlayPage.Click("_addIA");
                PlayPage.Click("_start");
                // Up to 400 s is allowed for both computer players to reach Ended on the small
                // board.
                PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.Ended, 400000);
                Assert.True(PlayPage.Players.All(p => p.questAchieved));
                PlayPage.WaitFor(() => PlayPage.Text("_podium").StartsWith("Classement :"));
                string podium = PlayPage.Text("_podium");
                // The podium lists each player with its law count, three laws each here.
                Assert.Contains("Selrerel IA 01 (3 lois)", podium);
                Assert.Contains("Selrerel IA 02 (3 lois)", podium);
            }
            finally { PlayPage.StopGame(); }
        }
    }

    public class SettingsPageTests
    {
        [Fact]
        public void SettingsShowTheLoadedGamesPreferencesUncheckingMusicMutesItAndQuitReturnsToPlay()
        {
            PlayPage.Load(PlayPage.CopyGame("sample", "sample.xgp"));
            PageViewSettings settings = RunningProgram.Field<PageViewSettings>("_pageViewSettings");
            // The settings page's controls are private fields, read by reflection as on the play
            // page.
            Func<string, Control> control = name => (Control)typeof(PageViewSettings).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
            CheckBox music = (CheckBox)control("_music");
            try
            {
                PlayPage.Click("_settings");
                Assert.True(RunningProgram.OnUI(() => settings.Visible && !PlayPage.Page.Visible));
                Assert.Equal("Musique", RunningProgram.OnUI(() => music.Text));
                Assert.True(RunningProgram.OnUI(() => music.Checked && ((CheckBox)control("_replay")).Checked));
                Assert.Equal(5000m, RunningProgram.OnUI(() => ((NumericUpDown)control("_timeout")).Value));

                RunningProgram.OnUI(() => music.Checked = false);
                // Unchecking Musique turns the loaded game's AudioMusic_OnOff off at once; it is
                // read with no wait.
                Assert.False(PlayPage.Logic._gamePlay.Prefs.AudioMusic_OnOff);

                // The menu item found by name leaves settings: the play page becomes visible again
                // and the settings page hidden.
                RunningProgram.OnUI(() => RunningProgram.Field<ToolStripMenuItem>("toolStripMenuItem14").PerformClick());
                Assert.True(RunningProgram.OnUI(() => PlayPage.Page.Visible && !settings.Visible));
            }
            finally { PlayPage.StopGame(); }
        }
    }
}
