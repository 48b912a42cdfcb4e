/*
 * Tests the running program through reflection on one shared instance, and tests the JSON helpers
 * and the sound player directly. RunningProgram invokes MainApp's private Main once on a
 * background STA thread. It waits for MainView._self and a listening pilot channel, then hands the
 * window to tests, which run work on its UI thread with OnUI and read its private controls with
 * Field. ProgramStartTests starts this same test assembly under mono as a child process and reads
 * what it prints: the child's Main reports the window's texts, clicks the quit item and tells
 * whether the program's thread ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using DALVIRIO;
using DALVIRIO.AudioPlayer;
using Microsoft.DirectX.AudioVideoPlayback;
using Xunit;

namespace DR2D.Tests
{
    /// <summary>
    /// The program, started once for the whole test run by MainApp.Main on its own thread, as the
    /// program starts. Under Mono every WinForms continuation goes to the first UI thread, so the
    /// tests share this one; the test assembly's own Main runs it alone in a child process to quit.
    /// </summary>
    public static class RunningProgram
    {
        /// <summary>
        /// The thread that runs the program's Main. It is non-null once Start has run, so it also
        /// serves as the started flag.
        /// </summary>
        static Thread _mainThread;
        /// <summary>
        /// The window taken from MainView._self after start. The child's Main reads it again after
        /// quitting to report IsDisposed.
        /// </summary>
        static MainView _view;

        /// <summary>
        /// Each access starts the program if needed, so the first test that touches View pays the
        /// whole start-up wait.
        /// </summary>
        public static MainView View { get { Start(); return _view; } }

        static void Start()
        {
            // Later calls return at once, and only the first call goes through the waits below.
            if (_mainThread != null) return;
            // Main is private and static, so it is found with NonPublic. Invoke with a null target
            // and null arguments fits a parameterless Main.
            MethodInfo main = typeof(MainApp).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            _mainThread = new Thread(() => main.Invoke(null, null));
            // WinForms needs a single-threaded apartment on the thread that runs its message loop.
            _mainThread.SetApartmentState(ApartmentState.STA);
            // As a background thread, the program does not keep the test process alive once the
            // tests are done.
            _mainThread.IsBackground = true;
            _mainThread.Start();
            // Waits up to 20 s for the window to publish itself in _self. If it never appears, the
            // calling test fails here.
            Assert.True(SpinWait.SpinUntil(() => MainView._self != null, 20000));
            _view = MainView._self;
            // The pilot channel starts listening once the window has loaded.
            Assert.True(SpinWait.SpinUntil(() => MainApp.PilotChannelServer.State == TORRERIA.PilotChannel.PilotChannelIndicatorStates.Listen, 20000));
        }

        /// <summary>
        /// Starts the program's pilot channel anew: the child process of ProgramStartTests runs a
        /// server on the same pipe name, which takes the pipe from this one.
        /// </summary>
        public static TORRERIA.PilotChannel.PilotChannelServer RestartPilotChannel()
        {
            // Starting first makes sure the server exists before it is stopped.
            Start();
            // The closed pipe's own callback reports its end a moment after the stop, and may
            // listen anew: the channel is started again until it stays listening.
            for (int tries = 0; tries < 5; tries++)
            {
                // A stop can meet a pipe that its own callback has just closed.
                try { MainApp.PilotChannelServer.StopAsync().Wait(5000); }
                catch (AggregateException) { }
                // One second after the stop lets the closed pipe's late callback fire before the
                // restart. The half second after the start lets the state settle before it is
                // checked.
                Thread.Sleep(1000);
                MainApp.PilotChannelServer.StartAsync().Wait(5000);
                Thread.Sleep(500);
                // Leaves at the first try that ends listening. There are five tries at most, each
                // taking at least 1.5 s.
                if (MainApp.PilotChannelServer.State == TORRERIA.PilotChannel.PilotChannelIndicatorStates.Listen)
                    break;
            }
            // If none of the five tries ended in Listen, the test fails here instead of working
            // against a dead channel.
            Assert.Equal(TORRERIA.PilotChannel.PilotChannelIndicatorStates.Listen, MainApp.PilotChannelServer.State);
            return MainApp.PilotChannelServer;
        }

        /// <summary>
        /// Reads a private instance field of the window by name on the caller's thread, for example
        /// "toolStripMenuItem14". A wrong name makes GetField return null, and GetValue on that
        /// null throws. A field of another type makes the cast throw.
        /// </summary>
        public static T Field<T>(string name)
        {
            return (T)typeof(MainView).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(View);
        }

        /// <summary>
        /// Control.Invoke runs the action on the window's UI thread and blocks until it returns, so
        /// exceptions come back to the test.
        /// </summary>
        public static void OnUI(Action action) { View.Invoke(action); }

        /// <summary>
        /// The generic form returns the function's result: Invoke boxes it and the cast unboxes it.
        /// </summary>
        public static T OnUI<T>(Func<T> func) { return (T)View.Invoke(func); }

        /// <summary>
        /// Kept in a static field so the client stays referenced while the replica process waits.
        /// </summary>
        static TORRERIA.PilotChannel.PilotChannelClient _replica;

        /// <summary>
        /// The child process: prints the window's texts, quits with the ※ item (with "connected",
        /// once a replica has connected), and tells whether the program's Main has returned.
        /// With "replica", it is a replica board instead, which ends once the program has gone.
        /// </summary>
        public static int Main(string[] args)
        {
            // The first argument picks the mode: "replica", "connected", or none for a plain quit.
            // StartChild("") leaves the argument list empty.
            if (args.Length > 0 && args[0] == "replica")
            {
                _replica = new TORRERIA.PilotChannel.PilotChannelClient();
                // Spins with no time limit until the client's state is anything but Off, then ends
                // the process with 0.
                SpinWait.SpinUntil(() => _replica.State != TORRERIA.PilotChannel.PilotChannelIndicatorStates.Off);
                return 0;
            }
            // Reading View starts the program inside this child process. Each line has a prefix so
            // the parent can find it with Contains.
            Console.WriteLine("TITLE " + OnUI(() => View.Text));
            // Prints toolStripMenuItem14's tooltip and toolStripMenuItem12's text joined by "|".
            // The parent expects "Quitter|Bande son".
            Console.WriteLine("ITEMS " + OnUI(() => Field<ToolStripMenuItem>("toolStripMenuItem14").ToolTipText + "|" + Field<ToolStripMenuItem>("toolStripMenuItem12").Text));
            // In "connected" mode the quit is held until the server reports Connecting, which
            // happens after the parent has started a replica.
            if (args.Length > 0 && args[0] == "connected")
                Assert.True(SpinWait.SpinUntil(() => MainApp.PilotChannelServer.State == TORRERIA.PilotChannel.PilotChannelIndicatorStates.Connecting, 20000));
            // The click runs on the UI thread, like any other access to the menu.
            OnUI(() => Field<ToolStripMenuItem>("toolStripMenuItem14").PerformClick());
            // Exit code 0 means the program's Main returned within 10 s. The printed line also
            // shows whether the window was disposed, for example "MAIN ENDED True True".
            bool ended = SpinWait.SpinUntil(() => !_mainThread.IsAlive, 10000);
            Console.WriteLine("MAIN ENDED " + ended + " " + _view.IsDisposed);
            return ended ? 0 : 1;
        }
    }

    public class ProgramStartTests
    {
        static Process StartChild(string mode)
        {
            // Runs this test assembly itself under mono with the mode as its argument. CodeBase is
            // a file URI, so it is turned into a local path and quoted in case it holds spaces.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + new Uri(typeof(RunningProgram).Assembly.CodeBase).LocalPath + "\" " + mode)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            return Process.Start(psi);
        }

        /// <summary>
        /// Waits for a child to end (it is killed if it does not) and gives what it printed.
        /// </summary>
        static string OutputOnEnd(Process child, int timeoutMs)
        {
            // Reading starts before the wait so that a child filling the pipe does not block on
            // its writes while the parent waits for it to exit.
            Task<string> output = child.StandardOutput.ReadToEndAsync();
            bool ended = child.WaitForExit(timeoutMs);
            // The child is killed before the assert, so a hung child does not outlive the failed
            // test.
            if (!ended) child.Kill();
            Assert.True(ended);
            // Result waits for the stream to close, which follows the child's exit.
            return output.Result;
        }

        [Fact]
        public void TheMainWindowOpensInFrenchAndQuittingEndsTheProgramWithOrWithoutAReplica()
        {
            using (Process child = StartChild(""))
            {
                string output = OutputOnEnd(child, 30000);
                Assert.Contains("TITLE DR2D, la course des robots", output);
                Assert.Contains("ITEMS Quitter|Bande son", output);
                Assert.Contains("MAIN ENDED True True", output);
                Assert.Equal(0, child.ExitCode);
            }

            // A replica connects once the program listens: after ※ the program ends, then the
            // replica.
            using (Process child = StartChild("connected"))
            {
                // The TITLE line only comes after View returned in the child, and View's Start
                // waited for Listen. So the replica is started only once the child's channel
                // listens.
                while (!child.StandardOutput.ReadLine().StartsWith("TITLE")) { }
                using (Process replica = StartChild("replica"))
                {
                    try
                    {
                        string output = OutputOnEnd(child, 30000);
                        Assert.Contains("MAIN ENDED True True", output);
                        // Any exception text in the child's output fails the test, even when the
                        // child exits with 0.
                        Assert.DoesNotContain("Exception", output);
                        Assert.Equal(0, child.ExitCode);
                        // The replica must also end within 20 s once the program has gone.
                        OutputOnEnd(replica, 20000);
                    }
                    finally
                    {
                        // A replica still running after a failed assertion is killed so it does
                        // not linger past the test.
                        if (!replica.HasExited) replica.Kill();
                    }
                }
            }
        }

        [Fact]
        public void F10ShowsTheAboutBoxAndTheMaxItemToggles()
        {
            // Uses the shared program started in this process, not a child.
            MainView view = RunningProgram.View;
            MethodInfo keyDown = typeof(MainView).GetMethod("MainView_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic);

            string aboutText = null;
            RunningProgram.OnUI(() =>
            {
                // Queued before the key press, this action only runs when the UI thread pumps
                // messages again. It then finds the single open APropos, reads its single Label
                // and closes the box.
                view.BeginInvoke(new Action(() =>
                {
                    Form about = Application.OpenForms.OfType<APropos>().Single();
                    aboutText = about.Controls.OfType<Label>().Single().Text;
                    about.Close();
                }));
                // The handler is private, so it is called through reflection with the view as
                // sender and an F10 KeyEventArgs.
                keyDown.Invoke(view, new object[] { view, new KeyEventArgs(Keys.F10) });
            });
            // aboutText stays null if the queued action never ran, and then this assertion fails.
            Assert.StartsWith("DR2D, la course des robots\n", aboutText);

            // The frame is dropped to maximize. (With no window manager under Xvfb the window is
            // not granted the maximized state, so the way back cannot be seen here.)
            ToolStripMenuItem max = RunningProgram.Field<ToolStripMenuItem>("toolStripMenuItemMax");
            RunningProgram.OnUI(() => max.PerformClick());
            // FormBorderStyle is read on the UI thread, since the click changed it there.
            Assert.Equal(FormBorderStyle.None, RunningProgram.OnUI(() => view.FormBorderStyle));
        }
    }

    public class StgyJSonTests
    {
        [Fact]
        public void AReplyParsesIntoSequenceTokenAndArgsAndACallStringifiesToJSon()
        {
            // The token is a string in the JSON but comes back as the long 636. ArgsRef members
            // are read dynamically, and JSonArgsRef keeps the raw JSON text.
            StgyReply reply = StgyReply.Parse("{\"stgyReply\": {\"seq\": \"InitPlayerLocalization\", \"token\": \"636\", \"argsRef\": {\"locX\": 6, \"locY\": 5, \"azimuth\": \"North\"}}}");
            Assert.Equal(StgyBulk.SeqType.InitPlayerLocalization, reply.Sequence);
            Assert.Equal(636L, reply.Token);
            Assert.Equal((ushort)6, (ushort)reply.ArgsRef.locX);
            Assert.Equal("North", (string)reply.ArgsRef.azimuth);
            Assert.Contains("\"locY\":5", reply.JSonArgsRef);
            // A seq name that is not a SeqType member makes Parse return null rather than throw.
            Assert.Null(StgyReply.Parse("{\"stgyReply\": {\"seq\": \"NoSuchStep\", \"token\": \"1\"}}"));

            // One robot's moves keyed by "mcnd01": a list holding one move string.
            IDictionary<string, object> moves = new Dictionary<string, object>() { { "mcnd01", new ArrayList() { "0x2101, Walk" } } };
            StgyCall call = new StgyCall(StgyBulk.SeqType.RoundRobotMovement);
            call.JSonArgsIn = JSON.JSon.stringify(new DynamicJSon.DynamicJsonObject(moves));
            // stringify(null) yields JSON null, so argsRef reads back as null below.
            call.JSonArgsRef = JSON.JSon.stringify(null);
            // JavaScriptSerializer reads objects back as Dictionary and arrays as object[], hence
            // the casts.
            var parsed = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(call.JSonStringify());
            var stgyCall = (Dictionary<string, object>)parsed["stgyCall"];
            Assert.Equal("RoundRobotMovement", stgyCall["seq"]);
            Assert.Equal("0x2101, Walk", ((object[])((Dictionary<string, object>)stgyCall["argsIn"])["mcnd01"])[0]);
            Assert.Null(stgyCall["argsRef"]);
        }

        [Fact]
        public void ParsedObjectsReadMissingMembersAsNullAndKeepArraysAndNumbers()
        {
            dynamic obj = JSON.JSon.parse("{\"avatar\": {\"pseudo\": \"Zed\", \"argbBackColor\": {\"A\": \"FF\"}}, \"cartouche\": [[\"0x2101, Walk\", \"Move_Ahead\"], []], \"n\": 70000, \"f\": 1.5}");
            // A missing member reads as null instead of throwing, also one level down: R is absent
            // under argbBackColor.
            Assert.Null(obj.missing);
            Assert.Null(obj.avatar.argbBackColor.R);
            Assert.Equal("Zed", (string)obj.avatar.pseudo);
            List<string> moves = new List<string>();
            // Nested arrays can be enumerated. The empty second array adds nothing, so exactly two
            // moves are collected.
            foreach (var movement in obj.cartouche)
                foreach (var move in movement)
                    moves.Add((string)move);
            Assert.Equal(new[] { "0x2101, Walk", "Move_Ahead" }, moves);
            Assert.Equal(70000, (int)obj.n);
            Assert.Equal(1.5m, (decimal)obj.f);
            // A parsed sub-object stringifies back in compact form, with its members in their
            // parsed order.
            Assert.Equal("{\"pseudo\":\"Zed\",\"argbBackColor\":{\"A\":\"FF\"}}", JSON.JSon.stringify(obj.avatar));
        }
    }

    public class SoundPlayerTests
    {
        /// <summary>
        /// The subclass exposes SoundPlayer's _music and _effects so the tests can see what was
        /// loaded. The constructor hands null to the base.
        /// </summary>
        class ObservedSoundPlayer : SoundPlayer
        {
            public ObservedSoundPlayer() : base(null) { }
            public Audio Music { get { return _music; } }
            /// <summary>
            /// Returns null when no effect was loaded for that path.
            /// </summary>
            public Audio Effect(string path) { return _effects.ContainsKey(path) ? _effects[path] : null; }
        }

        static string SoundFile(string name)
        {
            // Writes an empty file in the temp folder, overwriting any file of that name, so that
            // registration finds a real path.
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllBytes(path, new byte[0]);
            return path;
        }

        [Fact]
        public void AMusicPlaysPausesAndResumesAndAnEffectPlays()
        {
            string menu = SoundFile("dr2d-menu.wav"), game = SoundFile("dr2d-game.wav"), laser = SoundFile("dr2d-laser.wav");
            using (ObservedSoundPlayer sp = new ObservedSoundPlayer())
            {
                sp.Register(Soundtrack.HubBackMusic, menu);
                sp.Register(Soundtrack.GamePlayMusic, game);
                sp.Register(Soundtrack.Laser, laser);

                sp.Play(Soundtrack.HubBackMusic);
                Audio hub = sp.Music;
                Assert.True(hub.Playing);
                // Muting the music pauses the current track rather than stopping it.
                sp.muteMusic = true;
                Assert.True(hub.Paused);
                sp.muteMusic = false;
                // Resuming the same track keeps the same Audio object, which Assert.Same checks.
                sp.PlayOrResume(Soundtrack.HubBackMusic);
                Assert.Same(hub, sp.Music);
                Assert.True(hub.Playing);

                // Another music track stops the first, which is then neither playing nor paused,
                // and replaces it in Music.
                sp.PlayOrResume(Soundtrack.GamePlayMusic);
                Assert.False(hub.Playing || hub.Paused);
                Assert.True(sp.Music.Playing);

                sp.Play(Soundtrack.Laser);
                Assert.True(sp.Effect(laser).Playing);
            }
        }

        [Fact]
        public void MutedOrUnregisteredSoundsDoNotPlay()
        {
            string game = SoundFile("dr2d-game.wav"), pusher = SoundFile("dr2d-pusher.wav");
            using (ObservedSoundPlayer sp = new ObservedSoundPlayer())
            {
                sp.Register(Soundtrack.GamePlayMusic, game);
                sp.Register(Soundtrack.Pusher, pusher);
                sp.muteMusic = true;
                sp.muteEffect = true;
                sp.Play(Soundtrack.GamePlayMusic);
                sp.Play(Soundtrack.Pusher);
                // Muted music is still loaded but does not play, while a muted effect is not
                // loaded at all.
                Assert.False(sp.Music.Playing);
                Assert.Null(sp.Effect(pusher));

                // Registering an empty path leaves the effect unloaded even once effects are
                // unmuted.
                sp.Register(Soundtrack.Pusher, "");
                sp.muteEffect = false;
                sp.Play(Soundtrack.Pusher);
                Assert.Null(sp.Effect(pusher));
                string missing = Path.Combine(Path.GetTempPath(), "dr2d-no-such-file.wav");
                // A path to a file that does not exist also loads no effect.
                sp.Register(Soundtrack.Conveyor, missing);
                sp.Play(Soundtrack.Conveyor);
                Assert.Null(sp.Effect(missing));
                // None cannot be registered. Playing or resuming None returns without throwing.
                Assert.Throws<ArgumentException>(() => sp.Register(Soundtrack.None, game));
                sp.Play(Soundtrack.None);
                sp.PlayOrResume(Soundtrack.None);

                // UnregisterAll also drops the current music.
                sp.UnregisterAll();
                Assert.Null(sp.Music);
            }
        }
    }
}
