/*
 * Hosts the game page. Command buttons sit on the left, a status and a message line at the top,
 * the player list on the right, the podium at the bottom, and a painted board fills the rest.
 * Button clicks call the shared MasterLogic and PlayersHub, which are reached through MainApp.
 * Their events are marshalled onto the page's thread by OnPage and end in RefreshAll. RefreshAll
 * sets which buttons are enabled from the game step and redraws the status, players, podium and
 * board. While a game is ongoing, a half-second timer also refreshes the player list so the reply
 * countdowns keep moving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using TORRERIA;
using DALVIRIO.Logic;
using DALVIRIO.AudioPlayer;

namespace DALVIRIO
{
    /// <summary>
    /// The play page: loads a game, registers players, runs the game and shows its board, its
    /// players and, once ended, the podium. The logic's and the hub's events come from other
    /// threads, so every refresh goes through BeginInvoke.
    /// </summary>
    public class PageViewPlay : UserControl, IDynTransAfter
    {
        /// <summary>
        /// The 160 px column holds the 140 px buttons: 6 px of padding on each side leaves 148 px,
        /// room for a button and its default 3 px margins.
        /// </summary>
        private FlowLayoutPanel _buttons = new FlowLayoutPanel() { Dock = DockStyle.Left, Width = 160, FlowDirection = FlowDirection.TopDown, Padding = new Padding(6) };
        private Button _load = new Button() { Text = "LB_PLAY_LOAD" };
        private Button _addIA = new Button() { Text = "LB_PLAY_ADD_IA" };
        private Button _addReplay = new Button() { Text = "LB_PLAY_ADD_REPLAY" };
        private Button _start = new Button() { Text = "LB_PLAY_START" };
        private Button _pause = new Button() { Text = "LB_PLAY_PAUSE" };
        private Button _continue = new Button() { Text = "LB_PLAY_CONTINUE" };
        private Button _step = new Button() { Text = "LB_PLAY_STEP" };
        private Button _stop = new Button() { Text = "LB_PLAY_STOP" };
        private Button _settings = new Button() { Text = "LB_PLAY_SETTINGS" };
        private Label _status = new Label() { Dock = DockStyle.Top, Height = 66 };
        private Label _message = new Label() { Dock = DockStyle.Top, Height = 22, ForeColor = Color.DarkRed };
        private ListView _players = new ListView() { Dock = DockStyle.Right, Width = 490, View = View.Details, FullRowSelect = true };
        private Label _podium = new Label() { Dock = DockStyle.Bottom, Height = 120 };
        private Panel _board = new BoardPanel() { Dock = DockStyle.Fill, BackColor = Color.White };
        /// <summary>
        /// This is the Windows Forms timer, so its Tick runs on the page's thread and
        /// RefreshPlayers needs no BeginInvoke there.
        /// </summary>
        private Timer _countdownRefresh = new Timer() { Interval = 500 };

        /// <summary>
        /// These translation keys are the column headers, in the same order as the sub-items built
        /// in RefreshPlayers. Index 1 is the pseudonym column, which is widened in the constructor.
        /// </summary>
        private static readonly string[] _columns = { "LB_PLAY_COL_ID", "LB_PLAY_COL_PSEUDO", "LB_PLAY_COL_KIND", "LB_PLAY_COL_ENERGY", "LB_PLAY_COL_LAWS", "LB_PLAY_COL_STATE", "LB_PLAY_COL_COUNTDOWN" };
        /// <summary>
        /// These colours pair by index with the red, green and blue law tiles listed in PaintBoard.
        /// </summary>
        private static readonly Color[] _lawColors = { Color.Red, Color.Green, Color.Blue };

        /// <summary>
        /// Logic and Hub are read from MainApp on every access rather than cached in this page.
        /// </summary>
        private MasterLogic Logic { get { return MainApp.MasterLogic; } }
        private PlayersHub Hub { get { return MainApp.PlayersHub; } }

        /// <summary>
        /// DoubleBuffered is protected on Control, so a subclass is needed to switch it on; without
        /// it, the full repaint on every refresh would flicker.
        /// </summary>
        private class BoardPanel : Panel
        {
            public BoardPanel() { DoubleBuffered = true; }
        }

        public PageViewPlay()
        {
            foreach (Button b in new[] { _load, _addIA, _addReplay, _start, _pause, _continue, _step, _stop, _settings })
            {
                b.Width = 140;
                b.Height = 32;
                _buttons.Controls.Add(b);
            }
            // The list is 490 px wide: the seven columns (6 x 58 + 120 = 468), its border and a scroll bar.
            foreach (string column in _columns)
                _players.Columns.Add(column, 58);
            // Every column starts 58 px wide; only the pseudonym column gets 120.
            _players.Columns[1].Width = 120;

            // Docking runs from the last-added control to the first. So the buttons take the left
            // edge, the status goes above the message, the players take the right, the podium the
            // bottom, and the board fills what remains.
            Controls.Add(_board);
            Controls.Add(_podium);
            Controls.Add(_players);
            Controls.Add(_message);
            Controls.Add(_status);
            Controls.Add(_buttons);

            // ChooseGameFile returns null when the dialog is cancelled, and then nothing is
            // loaded.
            _load.Click += async (s, e) => { string path = ChooseGameFile(); if (path != null) await LoadGameAsync(path); };
            _addIA.Click += (s, e) => Hub.AddPlayerIA();
            _addReplay.Click += (s, e) => Hub.AddPlayerReplay();
            _start.Click += async (s, e) => await StartGameAsync();
            _pause.Click += async (s, e) => await Logic.pauseTheGameAsync();
            _continue.Click += async (s, e) => await Logic.continueTheGameAsync(false);
            _step.Click += async (s, e) => await Logic.continueTheGameAsync(true);
            // The game is terminated before it is closed, and each call is awaited before the next
            // one starts.
            _stop.Click += async (s, e) => { await Logic.terminateTheGameAsync(); await Logic.closeTheGameAsync(); };
            _settings.Click += (s, e) => MainView._self.flipToGameOptions();
            _board.Paint += (s, e) => PaintBoard(e.Graphics);
            _countdownRefresh.Tick += (s, e) => RefreshPlayers();

            Logic.LogicChanged += OnLogicChanged;
            Logic.SequenceChanged += (s, e) => OnPage(RefreshAll);
            Hub.HubActivity += OnHubActivity;
            // OnPage drops every event that arrives before the window exists, so the first full
            // refresh waits for the handle.
            HandleCreated += (s, e) => RefreshAll();
        }

        void IDynTransAfter.onRetranslateAfter()
        {
            // Only the column headers are retranslated here, from their keys in _columns;
            // RefreshAll then rebuilds every translated text it writes.
            for (int i = 0; i < _columns.Length; i++)
                _players.Columns[i].Text = DynTrans.dynTR(_columns[i]);
            RefreshAll();
        }

        /// <summary>
        /// Runs action on the page's thread once its window exists.
        /// </summary>
        private void OnPage(Action action)
        {
            // BeginInvoke needs a window handle, so without one the action is dropped. The call
            // queues the action and returns at once, so the event's thread never waits for the UI.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(action);
        }

        private string ChooseGameFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "DR2D (*.xgp)|*.xgp";
                // The dialog opens in the .dr2d folder of the user's profile and lists only .xgp
                // files.
                dialog.InitialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dr2d");
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// Loads the game file, then opens the players' registration.
        /// </summary>
        public async Task LoadGameAsync(string gameFilePath)
        {
            // Any message from an earlier attempt is cleared first.
            _message.Text = "";
            // Registration opens only after a successful load; a failed load shows the translated
            // failure message instead.
            if (await Logic.loadTheGameAsync(gameFilePath))
                await Logic.startConnectingPlayersAsync();
            else
                _message.Text = DynTrans.dynTR("LB_PLAY_LOAD_FAILED");
            RefreshAll();
        }

        /// <summary>
        /// Closes the registration and starts the game, unless the players' count is outside the
        /// game's bounds, which leaves the registration open.
        /// </summary>
        public async Task StartGameAsync()
        {
            _message.Text = "";
            // Closing the registration comes first; ActiveStep then says whether the players'
            // count fit, and the message formats the game's minimum into {0} and its maximum into
            // {1}.
            await Logic.stopConnectingPlayersAsync();
            if (Logic.ActiveStep == GameStep.ReadyToStart)
                await Logic.startTheGameAsync();
            else
                _message.Text = String.Format(DynTrans.dynTR("LB_PLAY_PLAYERS_COUNT"), Logic._gamePlay.PlayersMin, Logic._gamePlay.PlayersMax);
            RefreshAll();
        }

        private void OnLogicChanged(object sender, MasterLogic.LogicEventArgs e)
        {
            // The casts and the step are taken on the event's thread, so the queued action uses
            // the step as it was when the event was raised, not when the action runs.
            MasterLogic.AnimationLogicEventArgs animation = e as MasterLogic.AnimationLogicEventArgs;
            MasterLogic.BoardActionLogicEventArgs boardAction = e as MasterLogic.BoardActionLogicEventArgs;
            GameStep step = Logic.ActiveStep;
            OnPage(() =>
            {
                // An animation plays its own sound. A board action plays a sound only for a swap
                // in its Before step. Any other event plays the music of the current step.
                if (animation != null)
                    MainView.SndPlayer.Play(animation.soundtrackKey);
                else if (boardAction != null)
                {
                    GamePlay.BoardSwapAction swap = boardAction.BoardAction as GamePlay.BoardSwapAction;
                    if (swap != null && swap._ActionStep == GamePlay.BoardSwapAction.ActionStep.Before)
                        MainView.SndPlayer.Play(Soundtrack.BoardSwapInOut);
                }
                else
                    PlayStepMusic(step);
                RefreshAll();
            });
        }

        /// <summary>
        /// Connecting and Running use PlayOrResume, while ReadyToGo and Ended use Play; any other
        /// step leaves the sound as it is.
        /// </summary>
        private static void PlayStepMusic(GameStep step)
        {
            switch (step)
            {
                case GameStep.Connecting: MainView.SndPlayer.PlayOrResume(Soundtrack.HubBackMusic); break;
                case GameStep.ReadyToStart: MainView.SndPlayer.Play(Soundtrack.ReadyToGo); break;
                case GameStep.Running: MainView.SndPlayer.PlayOrResume(Soundtrack.GamePlayMusic); break;
                case GameStep.Ended: MainView.SndPlayer.Play(Soundtrack.GamePlayScores); break;
            }
        }

        private void OnHubActivity(object sender, PlayersHub.HubEventArgs hea)
        {
            // The countdown is updated on the hub's thread before marshalling: a positive timeout
            // starts it for that player, and zero or less stops it.
            if (hea._Activity == PlayersHub.HubEventArgs.Activity.PlayerCountdown && Logic._gamePlay != null)
            {
                if (hea._msReplyTimeout > 0)
                    Logic._gamePlay.PlyCountdown.start(hea._PlayerId, hea._msReplyTimeout);
                else
                    Logic._gamePlay.PlyCountdown.stop(hea._PlayerId);
            }
            OnPage(() =>
            {
                if (hea._Activity == PlayersHub.HubEventArgs.Activity.PlayerJoin)
                    MainView.SndPlayer.Play(Soundtrack.JoinHangout);
                RefreshAll();
            });
        }

        private void RefreshAll()
        {
            GameStep step = Logic.ActiveStep;
            _load.Enabled = step == GameStep.NoGame;
            // Players can be added, and the game started, only while registration is open and the
            // hub is listening.
            _addIA.Enabled = _addReplay.Enabled = _start.Enabled = step == GameStep.Connecting && Hub.isTheHubOpened;
            _pause.Enabled = Logic.isGamePausable;
            _continue.Enabled = _step.Enabled = Logic.isPaused;
            _stop.Enabled = step != GameStep.NoGame;
            _countdownRefresh.Enabled = Logic.isGameOngoing;

            // Builds three lines: step, sequence, then round and card index. For example,
            // TourDeJeu 3 with CurrentCartIdx 2 shows as 3.2.
            _status.Text = String.Format("{0} {1}\n{2} {3}\n{4} {5}.{6}",
                DynTrans.dynTR("LB_PLAY_STEP_IS"), step,
                DynTrans.dynTR("LB_PLAY_SEQUENCE_IS"), Logic.Sequence,
                DynTrans.dynTR("LB_PLAY_ROUND_IS"), Logic.TourDeJeu, (int)Logic.CurrentCartIdx);
            // The hub's address is added as a fourth line only during registration.
            if (step == GameStep.Connecting)
                _status.Text += String.Format("\n{0} {1}", DynTrans.dynTR("LB_PLAY_HUB_IS"), Hub.HubUri);

            RefreshPlayers();
            RefreshPodium();
            _board.Invalidate();
        }

        private void RefreshPlayers()
        {
            GamePlay game = Logic._gamePlay;
            // A null player table gives an empty list. ToList copies the values, so the loop does
            // not run over the live collection.
            List<Player> players = Hub.Players == null ? new List<Player>() : Hub.Players.Values.ToList();
            _players.BeginUpdate();
            _players.Items.Clear();
            foreach (Player ply in players)
            {
                // A player shows 0 laws when there is no game or the game does not track that
                // player.
                int laws = game != null && game.PlyTracking.ContainsKey(ply.UniqueId) ? game.PlyTracking[ply.UniqueId].NumberOfAcquiredLaws : 0;
                // An elapsed value of -1 means no countdown and leaves the cell empty. Otherwise
                // P0 shows a fraction such as 0.25 as 25 percent in the current culture's format.
                float elapsed = game != null ? game.PlyCountdown.percentElapsed(ply.UniqueId) : -1f;
                List<string> state = new List<string>();
                if (ply.inStandby) state.Add(DynTrans.dynTR("LB_PLAY_STANDBY"));
                if (ply.isFrozen) state.Add(DynTrans.dynTR("LB_PLAY_FROZEN"));
                if (ply.isUnlinked) state.Add(DynTrans.dynTR("LB_PLAY_UNLINKED"));
                // These sub-items follow the order of _columns, and the state cell joins every
                // flag that applies, separated by commas.
                _players.Items.Add(new ListViewItem(new[]
                {
                    ply.UniqueId.ToString(),
                    ply.Avatar != null ? ply.Avatar.Pseudo : "",
                    DynTrans.dynTR(ply is PlayerIA ? "LB_PLAY_KIND_IA" : ply is PlayerReplay ? "LB_PLAY_KIND_REPLAY" : "LB_PLAY_KIND_WS"),
                    ply.Energy.ToString(),
                    laws.ToString(),
                    String.Join(", ", state),
                    elapsed >= 0 ? elapsed.ToString("P0") : ""
                }));
            }
            _players.EndUpdate();
        }

        private void RefreshPodium()
        {
            GamePlay game = Logic._gamePlay;
            // The podium shows only once the game has ended, and is cleared in every other case.
            if (Logic.ActiveStep != GameStep.Ended || game == null)
            {
                _podium.Text = "";
                return;
            }
            List<string> lines = new List<string>() { DynTrans.dynTR("LB_PLAY_PODIUM") };
            int rank = 1;
            // Players in one tier share a rank, and the rank then jumps by the tier's size: tiers
            // of two and one player give ranks 1, 1 and 3.
            foreach (KeyValuePair<long, List<ushort>> tier in game.PlyTracking.OrderedOnPodium())
            {
                foreach (ushort id in tier.Value)
                {
                    // A player no longer in the hub is shown by its id, as is one without an
                    // avatar.
                    Player ply = Hub.Players != null && Hub.Players.ContainsKey(id) ? Hub.Players[id] : null;
                    lines.Add(String.Format("{0}. {1} ({2} {3})", rank, ply != null && ply.Avatar != null ? ply.Avatar.Pseudo : id.ToString(), game.PlyTracking[id].NumberOfAcquiredLaws, DynTrans.dynTR("LB_PLAY_LAWS")));
                }
                rank += tier.Value.Count;
            }
            _podium.Text = String.Join("\n", lines);
        }

        private void PaintBoard(Graphics g)
        {
            GamePlay game = Logic._gamePlay;
            if (game == null || game.AllBoards.Count == 0)
                return;
            Games.Board board = game.GameBoardSelected;
            // Cells stay square and the board scales to fit. The 1 px kept back leaves room for
            // the last grid line: a 401 by 301 panel and a 10 by 6 board give min(40, 50) = 40 px.
            float cell = Math.Min((_board.Width - 1f) / board.Width, (_board.Height - 1f) / board.Height);
            // Locations are 1-based, so location (1, 1) maps to the top-left cell.
            Func<Location, RectangleF> square = loc => new RectangleF((loc.X - 1) * cell, (loc.Y - 1) * cell, cell, cell);

            foreach (Games.Tile tile in board.AllTiles)
            {
                // The grey fill stays visible wherever the tile image is transparent.
                g.FillRectangle(Brushes.Gainsboro, square(tile.Loc));
                g.DrawImage(tile.Img, square(tile.Loc));
            }
            // A board of width W needs W + 1 vertical lines, so i runs up to the larger side and
            // each direction stops at its own size.
            for (int i = 0; i <= Math.Max(board.Width, board.Height); i++)
            {
                if (i <= board.Width) g.DrawLine(Pens.Gray, i * cell, 0, i * cell, board.Height * cell);
                if (i <= board.Height) g.DrawLine(Pens.Gray, 0, i * cell, board.Width * cell, i * cell);
            }
            TileType[] laws = { TileType.Law_Red, TileType.Law_Green, TileType.Law_Blue };
            for (int i = 0; i < laws.Length; i++)
            {
                // A law without a location gets no frame; a law that has one gets a 3 px frame in
                // its colour, inset 3 px inside the cell.
                Location law = game.LawTilesLoc[laws[i]];
                if (law != null)
                    using (Pen pen = new Pen(_lawColors[i], 3))
                        g.DrawRectangle(pen, Rectangle.Round(RectangleF.Inflate(square(law), -3, -3)));
            }

            if (Hub.Players == null)
                return;
            foreach (Player ply in Hub.Players.Values.ToList())
            {
                Location loc = ply.LocXY;
                // Players without a location, or whose location the game does not accept, are
                // skipped.
                if (loc == null || !game.isNormalizedlocation(loc))
                    continue;
                // Insetting by a sixth on each side makes the disc two thirds of the cell.
                RectangleF r = RectangleF.Inflate(square(loc), -cell / 6, -cell / 6);
                using (Brush brush = new SolidBrush(ply.Avatar != null ? ply.Avatar.BackgroundColor : Color.Silver))
                    g.FillEllipse(brush, r);
                g.DrawEllipse(Pens.Black, r);
                if (ply.FacingTo != Windrose.None)
                {
                    // Windrose counts counterclockwise from East by 45° steps, and Y grows
                    // southward.
                    double angle = (int)ply.FacingTo * Math.PI / 4;
                    // For FacingTo 2 the angle is π/2, with cos 0 and sin 1, so the stroke goes
                    // straight up from the centre by half the disc's height.
                    PointF centre = new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
                    using (Pen pen = new Pen(Color.Black, 3))
                        g.DrawLine(pen, centre, new PointF(centre.X + (float)Math.Cos(angle) * r.Width / 2, centre.Y - (float)Math.Sin(angle) * r.Height / 2));
                }
                // The player's id is written at the top-left corner of the disc's bounding box.
                g.DrawString(ply.UniqueId.ToString(), Font, Brushes.Black, r.X, r.Y);
            }
        }
    }
}
