/*
 * xUnit tests for the tile catalogue and wall lists, the translation loader and form
 * retranslation, the pilot channel between the program and a replica client, and Location value
 * semantics and moves. Test parallelization is turned off for the whole assembly because the tests
 * share the program's UI thread, its single pilot channel server, the installed translator and
 * Console.Out. Each pilot channel test calls RestartPilotChannel in a finally block, so the next
 * test starts with a fresh server. The translator is installed before retranslation and removed
 * afterwards, so other tests never see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TORRERIA;
using TORRERIA.PilotChannel;
using DALVIRIO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DR2D.Tests
{
    public class TilesCatalogueTests
    {
        [Fact]
        public void KeyOrLabelGivesTheTypeAndEveryCataloguedTypeHasAnImage()
        {
            // A tile can be looked up by its key or by its display label, and both give the same
            // type. An unknown text gives aucun rather than throwing.
            Assert.Equal(TileType.conv_eSsN, TilesDef.GetTypeFromKey("conv-eSsN"));
            Assert.Equal(TileType.conv_eSsN, TilesDef.GetTypeFromKey("Cnvyr S:N"));
            Assert.Equal(TileType.aucun, TilesDef.GetTypeFromKey("no such tile"));
            Assert.False(TilesDef.existsTypeFromKey("no such tile"));

            int catalogued = 0;
            // Distinct keeps each enum value once, since Enum.GetValues lists a value again for
            // every member name that shares it. Without it the count below could grow.
            foreach (TileType tt in Enum.GetValues(typeof(TileType)).Cast<TileType>().Distinct().Where(t => t != TileType.aucun))
            {
                string name;
                // Types with no catalogue entry throw InvalidOperationException and are skipped,
                // so only catalogued types are counted and must have an image.
                try { name = TilesDef.GetImageNameFromType(tt); }
                catch (InvalidOperationException) { continue; }
                Assert.NotNull(TilesDef.GetImageFromType(tt));
                catalogued++;
            }
            // Adding a tile type to the catalogue or removing one changes this count.
            Assert.Equal(46, catalogued);
            Assert.NotNull(TilesDef.GetLaserDamageImage());
        }

        [Fact]
        public void EntryAndExitSidesAndWallLists()
        {
            // A conveyor type maps to its entry side and its exit side. For conv_eNOsE the entry
            // is NorthWest and the exit is East. Assert.Same requires the shared Cardinal
            // instances, not equal copies.
            var pair = TilesDef.GetCardinalPairFromType(TileType.conv_eNOsE);
            Assert.Same(Cardinal.NorthWest, pair.Item1);
            Assert.Same(Cardinal.East, pair.Item2);
            Assert.Equal(Windrose.West, Cardinal.West.toWindrose());

            // A wall with several sides, such as mur_NE, is in the list for each of its sides.
            // mur_NESO is therefore in the West list as well.
            Assert.Contains(TileType.mur_NE, TilesOf.NorthWalls);
            Assert.Contains(TileType.mur_NE, TilesOf.EastWalls);
            Assert.Contains(TileType.murLaser_NS, TilesOf.NorthWalls);
            Assert.DoesNotContain(TileType.mur_S, TilesOf.NorthWalls);
            Assert.DoesNotContain(TileType.loi_r3, TilesOf.AllWalls);
            Assert.Contains(TileType.mur_NESO, TilesOf.WestWalls);
        }
    }

    public class TranslationTests
    {
        /// <summary>
        /// The TS text has two contexts, and LB_T_TIP appears in both. The unfinished translation
        /// is empty. The C# "\\n" puts a literal backslash-n into the XML, and the test expects it
        /// to come back as a real newline.
        /// </summary>
        const string Ts = "<?xml version=\"1.0\" encoding=\"utf-8\"?><TS version=\"2.1\" language=\"fr_FR\"><context><name>T</name>"
            + "<message><source>LB_T_FORM</source><translation>Fenêtre</translation></message>"
            + "<message><source>LB_T_BUTTON</source><translation>Bouton\\nsuite</translation></message>"
            + "<message><source>LB_T_ITEM</source><translation>Élément</translation></message>"
            + "<message><source>LB_T_TIP</source><translation>Astuce</translation></message>"
            + "<message><source>LB_T_UNFINISHED</source><translation type=\"unfinished\"></translation></message>"
            + "</context><context><name>U</name>"
            + "<message><source>LB_T_TIP</source><translation>Astuce</translation></message>"
            + "</context></TS>";

        [Fact]
        public void TranslatorLoadsATsTextAndDynTransTranslatesAForm()
        {
            Translator translator = new Translator();
            Assert.True(translator.loadTranslations(Encoding.UTF8.GetBytes(Ts)));
            Assert.Equal("fr_FR", translator.langId);
            // LB_T_ITEM is found only in context T, so its entry records that context.
            Assert.Equal("T", translator.dictionary["LB_T_ITEM"].context);

            // The translator is installed globally and is removed in the finally block, even when
            // an assertion fails.
            DynTrans.installTranslator(translator);
            try
            {
                // Forms are made on the program's UI thread, the one every test shares.
                RunningProgram.OnUI(() =>
                {
                    using (Form form = new Form() { Text = "LB_T_FORM" })
                    {
                        Panel panel = new Panel();
                        Button button = new Button() { Text = "LB_T_BUTTON" };
                        panel.Controls.Add(button);
                        ToolStrip strip = new ToolStrip();
                        ToolStripMenuItem item = new ToolStripMenuItem("LB_T_ITEM") { ToolTipText = "LB_T_TIP" };
                        // This submenu reuses LB_T_FORM to check that drop-down items are
                        // translated too.
                        ToolStripMenuItem sub = new ToolStripMenuItem("LB_T_FORM");
                        item.DropDownItems.Add(sub);
                        strip.Items.Add(item);
                        form.Controls.Add(panel);
                        form.Controls.Add(strip);

                        // Retranslation reaches nested controls: the button inside the panel, the
                        // menu items inside the strip, their tooltips and the submenu.
                        DynTrans.retranslateForm(form);

                        Assert.Equal("Fenêtre", form.Text);
                        Assert.Equal("Bouton\nsuite", button.Text);
                        Assert.Equal("Élément", item.Text);
                        Assert.Equal("Astuce", item.ToolTipText);
                        Assert.Equal("Fenêtre", sub.Text);
                        // An unknown key, and a key whose translation is unfinished and empty,
                        // both come back unchanged.
                        Assert.Equal("LB_UNKNOWN", DynTrans.dynTR("LB_UNKNOWN"));
                        Assert.Equal("LB_T_UNFINISHED", DynTrans.dynTR("LB_T_UNFINISHED"));
                    }
                });
            }
            finally { DynTrans.removeTranslator(translator); }
        }
    }

    public class PilotChannelTests
    {
        [Fact]
        public async Task ASendWithNoChannelReturnsAnException()
        {
            // The server is never started, so the send returns an InvalidOperationException
            // instead of throwing one.
            PilotChannelServer server = new PilotChannelServer();
            Exception ex = await server.SendThenWaitForAckAsync("<Pilot/>", CancellationToken.None);
            Assert.IsType<InvalidOperationException>(ex);
        }

        [Fact]
        public async Task AReplicaAcknowledgesMessagesThatFillWholeReadsOrSplitACharacterAndASendWithNoReplicaFails()
        {
            PilotChannelServer server = RunningProgram.RestartPilotChannel();
            // With no replica connected, the send fails and does not wait for the 5-second token.
            Assert.IsType<InvalidOperationException>(await server.SendThenWaitForAckAsync("<Pilot/>", new CancellationTokenSource(5000).Token));
            int acks = 0;
            // An acknowledgement is counted only when the state is ConnectedReceived and the
            // message is "<Ok>".
            PilotChannelEventHandler onAck = (o, e) => { if (e.State == PilotChannelIndicatorStates.ConnectedReceived && e.Message == "<Ok>") acks++; };
            server.SomethingHasChanged += onAck;
            System.IO.TextWriter console = Console.Out;
            System.IO.StringWriter replicaConsole = new System.IO.StringWriter();
            // The replica writes the messages it receives to the console. Output goes to a
            // synchronized StringWriter because the replica writes from another thread, and the
            // original writer is restored in the finally block.
            Console.SetOut(System.IO.TextWriter.Synchronized(replicaConsole));
            PilotChannelClient replica = new PilotChannelClient();
            try
            {
                PlayPage.WaitFor(() => server.State == PilotChannelIndicatorStates.Connecting);
                // The first message is 255 one-byte characters. The second takes 256 bytes in
                // UTF-8, because é is two bytes, so a boundary after 255 bytes would fall inside
                // the é.
                string[] messages = { new string('a', 255), new string('b', 254) + "é" };
                foreach (string message in messages)
                    Assert.Null(await server.SendThenWaitForAckAsync(message, new CancellationTokenSource(5000).Token));
                // The acknowledgement events may arrive on another thread, so the test spins for
                // up to 5 seconds until both are counted.
                Assert.True(SpinWait.SpinUntil(() => acks == 2, 5000));
                // Finding the whole second message shows that the split é was put back together.
                Assert.Contains(messages[1], replicaConsole.ToString());
            }
            finally
            {
                Console.SetOut(console);
                server.SomethingHasChanged -= onAck;
                replica.StopAsync();
                // The server is restarted so that the state left by this replica does not carry
                // over to the next test.
                RunningProgram.RestartPilotChannel();
            }
        }

        [Fact]
        public void AReplicaStopsWhileItWaitsForTheProgramOrForAMessage()
        {
            PilotChannelServer server = RunningProgram.RestartPilotChannel();
            // The server is stopped so that the first replica has no program to connect to and
            // stays waiting.
            server.StopAsync().Wait(5000);
            try
            {
                PilotChannelClient waiting = new PilotChannelClient();
                // The pause lets the replica reach its waiting state before it is stopped. It must
                // then report Off within 15 seconds.
                Thread.Sleep(1000);
                waiting.StopAsync();
                Assert.True(SpinWait.SpinUntil(() => waiting.State == PilotChannelIndicatorStates.Off, 15000));

                RunningProgram.RestartPilotChannel();
                // This replica connects and is stopped while it waits for a message.
                PilotChannelClient connected = new PilotChannelClient();
                PlayPage.WaitFor(() => server.State == PilotChannelIndicatorStates.Connecting);
                connected.StopAsync();
                Assert.True(SpinWait.SpinUntil(() => connected.State == PilotChannelIndicatorStates.Off, 15000));
            }
            finally { RunningProgram.RestartPilotChannel(); }
        }
    }

    public class LocationAndAnRRulesTests
    {
        [Fact]
        public void LocationsAreEqualByValue()
        {
            Location a = new Location(3, 4);
            // The set keeps one element, so Equals and GetHashCode both go by coordinates. The
            // copy made with new Location(a) is found by value as well.
            HashSet<Location> set = new HashSet<Location>() { a, new Location(3, 4) };
            Assert.Single(set);
            Assert.Contains(new Location(a), set);
            Assert.True(a == new Location(3, 4));
            // The == operator also handles a null on either side without throwing.
            Assert.False(a == null);
            Assert.True(a != null);
            Location none = null;
            Assert.True(none == null);
            Assert.Equal("[3 4]", a.ToString());
        }

        /// <summary>
        /// Starting from (5,5), y grows southward. North gives (5,4), SouthEast gives (6,6) and
        /// None leaves the location unchanged.
        /// </summary>
        [Theory]
        [InlineData(Windrose.East, 6, 5)]
        [InlineData(Windrose.NorthEast, 6, 4)]
        [InlineData(Windrose.North, 5, 4)]
        [InlineData(Windrose.NorthWest, 4, 4)]
        [InlineData(Windrose.West, 4, 5)]
        [InlineData(Windrose.SouthWest, 4, 6)]
        [InlineData(Windrose.South, 5, 6)]
        [InlineData(Windrose.SouthEast, 6, 6)]
        [InlineData(Windrose.None, 5, 5)]
        public void MoveGoesOneSquareYGrowingSouthward(Windrose wr, int x, int y)
        {
            Location loc = new Location(5, 5);
            loc.Move(wr);
            Assert.Equal(new Location((ushort)x, (ushort)y), loc);
        }
    }
}
