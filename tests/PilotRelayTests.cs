/*
 * Tests the pilot channel in the running program. RestartPilotChannel gives a server listening on
 * the named pipe "Dr2d". A game with two computer players on the pilot game then runs against a
 * replica, a pipe client that never answers, or no client. The tests that leave a client on the
 * pipe restart the channel in finally, so the next test finds it listening.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DALVIRIO;
using DALVIRIO.Logic;
using TORRERIA.PilotChannel;
using Xunit;

namespace DR2D.Tests
{
    public class PilotRelayTests
    {
        static void StartPilotedGame()
        {
            PlayPage.Load(PlayPage.CopyGame("data", "pilot.xgp"));
            PlayPage.Click("_addIA");
            PlayPage.Click("_addIA");
            PlayPage.Click("_start");
        }

        [Fact]
        public void AConnectedReplicaReceivesPositionsAndMovementsRoundAfterRound()
        {
            // The assertions read the replica's output from the console, which is redirected to a
            // synchronized writer and restored in finally.
            PilotChannelServer server = RunningProgram.RestartPilotChannel();
            TextWriter console = Console.Out;
            StringWriter replicaConsole = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(replicaConsole));
            PilotChannelClient replica = new PilotChannelClient();
            try
            {
                // Either state is accepted, since the replica may still be connecting when the
                // game starts.
                PlayPage.WaitFor(() => server.State == PilotChannelIndicatorStates.ConnectedNoOperation || server.State == PilotChannelIndicatorStates.Connecting);
                StartPilotedGame();
                PlayPage.WaitForRound(3);
                Assert.Equal(GameStep.Running, PlayPage.Logic.ActiveStep);
                string received = replicaConsole.ToString();
                // Round 1's message carries a starting position for Mcnd01 and round 2 carries
                // movements. The step number's last part is matched loosely.
                Assert.Matches("<Pilot step=\"1\\.0\\.[0-9]+\"><Mcnd01 spacialPosition=\"\\[[0-9] [0-9]\\] [A-Za-z]+\" />", received);
                Assert.Matches("<Pilot step=\"2\\.3\\.[0-9]+\"><Mcnd0[12] mvt=\"", received);
                Assert.Contains("<Ok>", received);
            }
            finally
            {
                Console.SetOut(console);
                PlayPage.StopGame();
                replica.StopAsync();
                RunningProgram.RestartPilotChannel();
            }
        }

        [Fact]
        public void WithNoReplicaTheGameRunsWithoutPausing()
        {
            // With no client on the pipe, the game still running at round 2 shows the server does
            // not wait for answers.
            RunningProgram.RestartPilotChannel();
            try
            {
                StartPilotedGame();
                PlayPage.WaitForRound(2);
                Assert.Equal(GameStep.Running, PlayPage.Logic.ActiveStep);
            }
            finally
            {
                PlayPage.StopGame();
            }
        }

        [Fact]
        public void AReplicaThatNeverAnswersPausesTheGameAfterTheTimeout()
        {
            RunningProgram.RestartPilotChannel();
            // This client drains everything sent but never writes. The background reader keeps the
            // pipe from filling, so only the missing answer can stall the game.
            NamedPipeClientStream mute = new NamedPipeClientStream(".", "Dr2d", PipeDirection.InOut, PipeOptions.None);
            mute.Connect(5000);
            Thread reader = new Thread(() => { byte[] b = new byte[255]; try { while (mute.Read(b, 0, 255) > 0) { } } catch (Exception) { } }) { IsBackground = true };
            reader.Start();
            try
            {
                StartPilotedGame();
                PlayPage.WaitForRound(1);
                DateTime questStarted = DateTime.Now;
                PlayPage.WaitFor(() => PlayPage.Logic.ActiveStep == GameStep.Paused, 30000);
                // The pause must come at least 2 s after round 1 is seen; the wait for it allows
                // up to 30 s.
                Assert.True(DateTime.Now - questStarted >= TimeSpan.FromMilliseconds(2000));
            }
            finally
            {
                PlayPage.StopGame();
                mute.Dispose();
                RunningProgram.RestartPilotChannel();
            }
        }

        [Fact]
        public void TheIndicatorItemShowsTheChannelState()
        {
            // The indicator is a main-form menu item found by field name. Its text is one symbol
            // while the channel listens and another while a client is connected.
            ToolStripMenuItem indicator = RunningProgram.Field<ToolStripMenuItem>("toolStripMenuItem13");
            RunningProgram.RestartPilotChannel();
            PlayPage.WaitFor(() => RunningProgram.OnUI(() => indicator.Text) == "⌘");
            Assert.Equal(ToolStripItemDisplayStyle.Text, RunningProgram.OnUI(() => indicator.DisplayStyle));
            using (NamedPipeClientStream replica = new NamedPipeClientStream(".", "Dr2d", PipeDirection.InOut, PipeOptions.None))
            {
                replica.Connect(5000);
                PlayPage.WaitFor(() => RunningProgram.OnUI(() => indicator.Text) == "⌁");
            }
            // The replica gone, the channel listens again.
            PlayPage.WaitFor(() => RunningProgram.OnUI(() => indicator.Text) == "⌘");
        }
    }
}
