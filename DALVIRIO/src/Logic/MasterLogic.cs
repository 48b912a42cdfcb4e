/*
 * Runs one game from loading to the end and works out, round by round, what every robot (Mcnd) and
 * board tile does. The load, connect, start, pause, continue, terminate and close methods move
 * ActiveStep through the GameStep values; starting launches GameSequencer on its own task.
 * GameSequencer is a loop: on each pass it copies SequenceNext into Sequence, runs that step and
 * picks the next one. Between steps it waits on _continueParty, which is signaled only while
 * ActiveStep is Running. Each step calls a per-player callback through
 * GameSequencer_BroadcastAndWaitAll. A round first collects five movement slots per player. Each
 * slot is then simulated on cloned positions and recorded in _spindleInOut, sent to the
 * strategies, which move the real players, and relayed to the replica boards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

using TORRERIA;
using TORRERIA.AnR;
using TORRERIA.PilotChannel;

using DR2DSTG_LIB;
using DR2DSTG_LIB.Strategy;

using DALVIRIO.Games;

using System.Xml.Linq;


namespace DALVIRIO.Logic
{
    using Media;
    using AudioPlayer = DALVIRIO.AudioPlayer;

    /// <summary>
    /// Disposing releases the sequencer task, its cancellation source and the pause event; the game
    /// itself is stopped by terminateTheGameAsync or closeTheGameAsync, not by Dispose.
    /// </summary>
    public class MasterLogic : IDisposable
    {
        #region ASequence_declaration

        /// <summary>
        /// Signature of the per-player step callbacks handed to GameSequencer_BroadcastAndWaitAll.
        /// The callback gets the hub's Player cast to IStrategy together with that player's id.
        /// </summary>
        public delegate void ASequence(IStrategy playerStrategy, ushort playerId);

        #endregion
        #region LogicEventArgs_declaration

        public delegate void LogicChangedEventHandler(object sender, LogicEventArgs e);
        public class LogicEventArgs : EventArgs
        {
            /// <summary>
            /// Nullable. Every instance created in this class leaves it null, including the shared
            /// empty instance and both derived event args.
            /// </summary>
            public bool? isPaused { get; protected set; }

            public LogicEventArgs(bool? isTheGamePaused = null)
            {
                this.isPaused = isTheGamePaused;
            }

            /// <summary>
            /// One shared instance that the ActiveStep setter raises on every step change, so
            /// handlers read the new state from the sender, not from the args.
            /// </summary>
            public static LogicEventArgs EmptyLogicEventArgs = new LogicEventArgs();
        }
        /// <summary>
        /// Raised synchronously on the thread that made the change: by ActiveStep while
        /// _gameStepLock is held, and by RaiseLogicEvent for animations and board actions.
        /// </summary>
        public event LogicChangedEventHandler LogicChanged;

        /// <summary>
        /// RoundBoardAction raises the same instance three times, changing the wrapped action's
        /// _ActionStep between raises, so handlers must read the step from BoardAction on each
        /// call.
        /// </summary>
        public class BoardActionLogicEventArgs : LogicEventArgs
        {
            public IBoardAction BoardAction;
            public BoardActionLogicEventArgs(IBoardAction ba) : base() { this.BoardAction = ba; }
        }

        /// <summary>
        /// Raised when pushers, lasers or conveyors act, pairing the animation key with the
        /// matching sound key.
        /// </summary>
        public class AnimationLogicEventArgs : LogicEventArgs
        {
            public Animtrack animtrackKey;
            public AudioPlayer.Soundtrack soundtrackKey;

            public AnimationLogicEventArgs(Animtrack animtrack, AudioPlayer.Soundtrack soundtrack)
                : base()
            {
                this.animtrackKey = animtrack;
                this.soundtrackKey = soundtrack;
            }
        }

        #endregion
        #region SequenceEventArgs_declaration

        /// <summary>
        /// The argument is optional, but the Sequence setter always passes the shared empty
        /// instance.
        /// </summary>
        public delegate void SequenceChangedEventHandler(object sender, SequenceEventArgs e = null);
        public class SequenceEventArgs : EventArgs
        {
            public SequenceEventArgs() : base() { }

            public static SequenceEventArgs EmptySequenceEventArgs = new SequenceEventArgs();
        }
        /// <summary>
        /// Raised from the Sequence setter while _gameSeqLock is held, and only when the value
        /// actually changes.
        /// </summary>
        public event SequenceChangedEventHandler SequenceChanged;

        #endregion

        /// <summary>
        /// Masks tested against the integer value of an AnRType to classify a movement. For Move,
        /// Push and Convey the test (value &amp; mask) == mask requires every bit of the mask to be
        /// set. For rotations the masked value is compared with the matching *Min constant using
        /// &gt;=.
        /// </summary>
        private const int AnR_MoveMask = 8448;
        private const int AnR_RotateMask = 11776;
        private const int AnR_RotateMin = 8704;
        private const int AnR_PushMask = 33088;
        private const int AnR_ConveyMask = 33824;
        private const int AnR_ConveyRotateMask = 33984;
        private const int AnR_ConveyRotateMin = 33856;

        /// <summary>
        /// Seeded from this object's hash code; used only to choose the idxAvatar offset when the
        /// sequencer starts.
        /// </summary>
        private Random _random;
        /// <summary>
        /// Set by startTheGameAsync; the task ends only when GameSequencer returns, so waiting on
        /// it waits for the whole game loop.
        /// </summary>
        private Task _gameTask;
        private CancellationTokenSource _gameCToken;
        private PlayersHub _playersHub;
        internal GamePlay _gamePlay;
        /// <summary>
        /// One entry per player for the current round. Item1 is the cartouche the strategy
        /// returned; Item2 holds five Movement slots that record what actually happened in each
        /// slot. A new dictionary is made every round and appended to MovementsHistory, so the
        /// history keeps one dictionary per round.
        /// </summary>
        private Dictionary<ushort, Tuple<ICartouche, ICartouche>> _spindleInOut;
        protected GameStep _gameStep;
        /// <summary>
        /// The step the loop will run on its next pass; each pass copies it into _gameSequence and
        /// resets it to Undefined.
        /// </summary>
        protected GameSequenceStep _gameSequenceNext;
        protected GameSequenceStep _gameSequence;
        private bool disposed;

        /// <summary>
        /// Holds the board swap decided in the current RoundBoardAction, or null;
        /// GameSequence_RoundBoardAction reads it.
        /// </summary>
        public IBoardAction actionToPerform { get; set; }
        /// <summary>
        /// Set back to 0 at QuestStart and incremented at every RoundRequireCartouche. It is the
        /// round number given to RegisterAcquiredLaw and put in the pilot step string.
        /// </summary>
        public uint TourDeJeu { get; protected set; }
        /// <summary>
        /// Reset to none at each round start and incremented at each RoundRobotMovement. The five
        /// slots of a cartouche are indexed with (int)CurrentCartIdx - 1.
        /// </summary>
        public CartIdx CurrentCartIdx { get; set; }

        /// <summary>
        /// Counts the players registered in PlyTracking by DeclareCompetitors, which can differ
        /// from the number connected to the hub.
        /// </summary>
        public ushort PlayersCount
        {
            get { return (ushort)_gamePlay.PlyTracking.Count(); }
        }

        /// <summary>
        /// Clears all tracking and registers every key of players. The sequencer calls it once, at
        /// InitDeclareCompetitors.
        /// </summary>
        public void DeclareCompetitors(Dictionary<ushort, Player> players)
        {
            _gamePlay.PlyTracking.Reset();
            foreach (ushort player in players.Keys)
            {
                _gamePlay.PlyTracking.register(player);
            }
        }

        /// <summary>
        /// An unlinked player is not asked for a cartouche and gets empty movement slots, but still
        /// counts as on the board.
        /// </summary>
        public void forcePlayerToUnlink(Player ply)
        {
            ply.isUnlinked = true;
        }
        public void forcePlayerToJoin(Player ply)
        {
            ply.isUnlinked = false;
        }
        /// <summary>
        /// Quest-dropped players are taken off the board at the end of the next RoundBoardLastStep.
        /// </summary>
        public void forcePlayerToAbandon(Player ply)
        {
            ply.setQuestDropped();
        }

        /// <summary>
        /// Grants at most one law per call, testing red, then green, then blue, and skipping any
        /// law the player already holds. For example, a player standing on the green tile who
        /// already holds green fails all three tests and gets nothing. The sequencer calls it only
        /// at slot 5, with the player's real location.
        /// </summary>
        public LawAcq RefreshQuestStatus(Player ply)
        {
            LawAcq newlyAcquiredLaw = LawAcq.nothing;
            QuestsStatus_PlayerTrack ptrack = _gamePlay.PlyTracking[ply.UniqueId];

            if (ply.LocXY == _gamePlay.LawTilesLoc[TileType.Law_Red] && !ptrack.HasAcquiredLaw(LawAcq.red))
            {
                newlyAcquiredLaw = LawAcq.red;
                ptrack.RegisterAcquiredLaw(LawAcq.red, TourDeJeu);
            }
            else if (ply.LocXY == _gamePlay.LawTilesLoc[TileType.Law_Green] && !ptrack.HasAcquiredLaw(LawAcq.green))
            {
                newlyAcquiredLaw = LawAcq.green;
                ptrack.RegisterAcquiredLaw(LawAcq.green, TourDeJeu);
            }
            else if (ply.LocXY == _gamePlay.LawTilesLoc[TileType.Law_Blue] && !ptrack.HasAcquiredLaw(LawAcq.blue))
            {
                newlyAcquiredLaw = LawAcq.blue;
                ptrack.RegisterAcquiredLaw(LawAcq.blue, TourDeJeu);
            }

            return newlyAcquiredLaw;
        }

        /// <summary>
        /// True when no player still linked is left with an unfinished quest; unlinked players are
        /// ignored, and an empty player set gives true.
        /// </summary>
        public bool allTheMcndHaveEndedTheQuest
        {
            get { return !_playersHub.Players.Values.Any(p => p.questEnded == false && p.isUnlinked == false); }
        }

        /// <summary>
        /// Serialises work done from the parallel per-player callbacks: placing law tiles, choosing
        /// start locations and adding to _spindleInOut.
        /// </summary>
        private object thisLock = new object();// blocker utilisé par plusieurs thread pour accéder au jeu
        /// <summary>
        /// Created unsignaled. The ActiveStep setter signals it when the step becomes Running and
        /// resets it for any other step; the sequencer blocks on it while paused.
        /// </summary>
        private ManualResetEvent _continueParty;

        /// <summary>
        /// Per player, the filtered copy of the round's cartouche built at RoundRequireCartouche:
        /// always five Movement slots, each holding only the actions the simulation will play.
        /// </summary>
        private Dictionary<ushort, ICartouche> _safeSpindleIn = new Dictionary<ushort, ICartouche>(8);

        /// <summary>
        /// Per player, the actions applied in the current slot's robot phase. It is handed whole to
        /// every strategy.
        /// </summary>
        private McndMovements _robotMovements = new McndMovements();
        /// <summary>
        /// Per player, the actions the board imposed in the current phase; it is cleared at the
        /// start of each of the two board phases.
        /// </summary>
        private McndMovements _boardMovements = new McndMovements();
        /// <summary>
        /// Per player, the position record sent to replica boards. It is rebuilt at Initialisation
        /// and filled in as start locations are chosen.
        /// </summary>
        private McndLocalizations _mcndLocalizations = new McndLocalizations();

        private object _gameStepLock;
        private object _gameSeqLock;

        /// <summary>
        /// When true, the sequencer pauses itself before every step except Initialisation.
        /// </summary>
        public bool isRunningStepByStep { get; set; }

        /// <summary>
        /// Takes the players hub from MainApp; no game is loaded and the pause event starts
        /// unsignaled.
        /// </summary>
        public MasterLogic()
        {
            _random = new Random(this.GetHashCode());
            _playersHub = MainApp.PlayersHub;
            _gamePlay = null;
            _gameStep = GameStep.NoGame;
            _gameSequence = GameSequenceStep.Undefined;
            _continueParty = new ManualResetEvent(false);
            _gameStepLock = new object();
            _gameSeqLock = new object();
        }

        /// <summary>
        /// These checks rely on the declared order of the GameStep and GameSequenceStep values:
        /// isGameOngoing means any step from Connecting onward.
        /// </summary>
        public bool isGameOngoing { get { return _gameStep >= GameStep.Connecting; } }
        public bool isGameSequenceRunningQuest { get { return _gameSequence >= GameSequenceStep.QuestStart && _gameSequence < GameSequenceStep.Finalisation; } }
        /// <summary>
        /// A game can be started or resumed only from ReadyToStart or Paused.
        /// </summary>
        public bool isGamePlayable { get { return isGameOngoing && (_gameStep == GameStep.ReadyToStart || _gameStep == GameStep.Paused); } }
        /// <summary>
        /// Pausing is allowed only strictly between ReadyToStart and Ended, and not while already
        /// paused.
        /// </summary>
        public bool isGamePausable { get { return isGameOngoing && _gameStep > GameStep.ReadyToStart && _gameStep < GameStep.Ended && _gameStep != GameStep.Paused; } }

        public GameStep ActiveStep
        {
            get { return _gameStep; }
            // Does nothing when the value is unchanged, so LogicChanged fires once per real
            // change. The pause event is updated under the same lock as the step. Handlers run
            // while _gameStepLock is held, so another thread setting ActiveStep during a handler
            // waits for it to finish.
            internal set
            {
                if (value != _gameStep)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_gameStepLock, ref lockTaken);
                        _gameStep = value;

                        if (ActiveStep == GameStep.Running)
                            _continueParty.Set();
                        else
                            _continueParty.Reset();

                        if (LogicChanged != null)
                            LogicChanged(this, MasterLogic.LogicEventArgs.EmptyLogicEventArgs);
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(_gameStepLock);
                    }
                }
            }
        }
        public GameSequenceStep SequenceNext
        {
            get { return _gameSequenceNext; }
            // Only takes _gameSeqLock; unlike Sequence it raises no event.
            internal set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_gameSeqLock, ref lockTaken);
                    _gameSequenceNext = value;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_gameSeqLock);
                }
            }
        }
        public GameSequenceStep Sequence
        {
            get { return _gameSequence; }
            internal set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_gameSeqLock, ref lockTaken);

                    if (value != _gameSequence)
                    {
                        _gameSequence = value;

                        if (SequenceChanged != null)
                            SequenceChanged(this, MasterLogic.SequenceEventArgs.EmptySequenceEventArgs);
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_gameSeqLock);
                }
            }
        }

        public bool isPaused { get { return _gameStep == GameStep.Paused; } }

        /// <summary>
        /// Leaves out the player whose UniqueId equals withoutMe and any player with no location
        /// yet. Callers pass 0 to keep every other player.
        /// </summary>
        private List<Location> PlayersLocationList(ushort withoutMe = 0)
        {
            List<Location> locList = new List<Location>(_playersHub.Players.Count);

            foreach (Player player in _playersHub.Players.Values)
                if (player.UniqueId != withoutMe && player.LocXY != null)
                    locList.Add(player.LocXY);

            return locList;
        }

        /// <summary>
        /// Throws unless no game is loaded. The step moves to Declaring before parsing, then to
        /// Connecting on success. On failure it asserts through Trace, drops _gamePlay, returns to
        /// NoGame and returns false. The file is parsed on a pool thread; bRet is set inside that
        /// lambda and read after the await.
        /// </summary>
        public async Task<bool> loadTheGameAsync(string gamePlayFilePath)
        {
            bool bRet = false;

            if (this._gameStep != GameStep.NoGame)
                throw new InvalidOperationException("A game is curently in use!");

            this.ActiveStep = GameStep.Declaring;

            _gamePlay = new GamePlay();
            await Task.Run(() =>
            {
                Exception ex = _gamePlay.LoadFromFile(gamePlayFilePath);
                if (ex != null)
                {
                    System.Diagnostics.Trace.Assert(false, new InvalidOperationException("The file used to load the game play is not valid!", ex).ToString());

                    _gamePlay = null;
                    this.ActiveStep = GameStep.NoGame;
                    return;
                }
                else
                {
                    this.ActiveStep = GameStep.Connecting;
                    bRet = true;
                }
            });
            return bRet;
        }

        /// <summary>
        /// The hub's reply timeout is overwritten only when the preference is positive. The awaited
        /// zero delay completes at once, so the hub is opened and registration started
        /// synchronously on the caller's thread.
        /// </summary>
        public async Task startConnectingPlayersAsync()
        {
            if (_gamePlay.Prefs.PlayerNoReplyTimeout > 0)
                _playersHub.SyncWs_msReplyTimeout = (int)_gamePlay.Prefs.PlayerNoReplyTimeout;

            _playersHub.OpenTheHub();
            _playersHub.StartRegistration();

            await Task.Delay(0);
        }

        /// <summary>
        /// Closes registration only when the hub count lies within PlayersMin..PlayersMax
        /// inclusive. For example, with limits 2 and 4 and one player connected, nothing changes
        /// and the game stays in Connecting.
        /// </summary>
        public async Task stopConnectingPlayersAsync()
        {
            await Task.Run(() =>
            {
                if (_playersHub.PlayersCount >= _gamePlay.PlayersMin && _playersHub.PlayersCount <= _gamePlay.PlayersMax)
                {
                    _playersHub.StopRegistration();
                    this.Sequence = GameSequenceStep.Undefined;
                    this.ActiveStep = GameStep.ReadyToStart;
                }
            });
        }

        /// <summary>
        /// Starts only from ReadyToStart. The sequencer runs on its own task with a fresh
        /// cancellation source; that task ends when the sequencer does, so terminating waits for it.
        /// </summary>
        public async Task startTheGameAsync()
        {
            await Task.Run(() =>
            {
                if (ActiveStep == GameStep.ReadyToStart)
                {
                    _gameCToken = new CancellationTokenSource();
                    // Passing the token to the Task constructor means the task never runs if
                    // cancellation is requested before it starts.
                    _gameTask = new Task(() => { GameSequencer(_gameCToken.Token).Wait(); }, _gameCToken.Token);
                    _gameTask.Start();
                    // Only logs; the step changes on cancellation are made by GameSequencer
                    // itself.
                    _gameTask.ContinueWith((t) =>
                    {
                        if (_gameCToken.IsCancellationRequested)
                        {
                            System.Console.WriteLine("---------------------------------");
                            System.Console.WriteLine("A cancellation event has occured!");
                            System.Console.WriteLine("---------------------------------");
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Setting Paused resets _continueParty. A step already running finishes first; the
        /// sequencer blocks at the top of its next pass.
        /// </summary>
        public async Task pauseTheGameAsync()
        {
            await Task.Run(() =>
            {
                if (isGameOngoing && !isPaused)
                {
                    ActiveStep = GameStep.Paused;
                }
            });
        }

        /// <summary>
        /// The step-by-step flag is written before Running signals the event, so the woken
        /// sequencer already sees the new mode.
        /// </summary>
        public async Task continueTheGameAsync(bool mustContinueStepByStep)
        {
            await Task.Run(() =>
            {
                if (isGameOngoing && isPaused)
                {
                    this.isRunningStepByStep = mustContinueStepByStep;

                    ActiveStep = GameStep.Running;
                }
            });
        }

        /// <summary>
        /// Cancels at most once: a later call finds cancellation already requested and returns
        /// without waiting. The wait returns once GameSequencer has returned and set Ended.
        /// </summary>
        public async Task terminateTheGameAsync()
        {
            await Task.Run(() =>
            {
                if (_gameCToken != null && isGameOngoing)
                {
                    if (!_gameCToken.IsCancellationRequested)
                    {
                        _gameCToken.Cancel();
                        if (_gameTask != null)
                        {
                            _gameTask.Wait();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Terminates first, so the sequencer has stopped before the hub is closed and the task
        /// disposed. The fields reset after the inner block are written directly, so no
        /// SequenceChanged is raised for them. The last ActiveStep assignment raises nothing,
        /// because the step is already NoGame.
        /// </summary>
        public async Task closeTheGameAsync()
        {
            await this.terminateTheGameAsync();

            await Task.Run(() =>
            {
                this.ActiveStep = GameStep.Disconnecting;

                MainApp.PlayersHub.CloseTheHub();

                if (_gameTask != null)
                {
                    _gameTask.Dispose();
                    _gameTask = null;
                }

                this.ActiveStep = GameStep.NoGame;
            });

            this._gameSequence = GameSequenceStep.Undefined;
            this._gamePlay = null;
            this.ActiveStep = GameStep.NoGame;
        }


        public Tuple<Location, Windrose> LocateObstacleOnLaserPath(Tile laserTile)
        {
            Location locObstacle = null;
            Windrose wRet = Windrose.C;

            // Traced from the low four bits of the tile type: 1 gives 8 (N), 2 gives 4 (E), 4
            // gives 2 (S), 8 gives 1 (W). A zero nibble throws DivideByZeroException.
            int dir = 8 / ((int)laserTile.Type & 0xf);
            Windrose wDir = (dir == 8) ? Windrose.N : (dir == 4) ? Windrose.E : (dir == 2) ? Windrose.S : Windrose.W;
            Location laserXY = laserTile.Loc;

            if (wDir == Windrose.E)
            {
                Tile firstWall = _gamePlay.GameBoardSelected.AllTiles
                    .Where(t => t.Loc.X > laserXY.X && t.Loc.Y == laserXY.Y)
                    .Where(t => TilesOf.EastWalls.Contains(t.Type) || TilesOf.WestWalls.Contains(t.Type))
                    .OrderBy(t => t.Loc.X)
                    .FirstOrDefault() ??
                    new Tile(TileType.Out_Wall_East, (ushort)_gamePlay.GameBoardSelected.Width, laserXY.Y);

                locObstacle = firstWall.Loc;

                // When the wall on the far tile is on its west side, the beam cannot enter that
                // tile, so players must stand strictly before it. For example, with a laser at X=2
                // and a west-side wall at X=6, a player at X=6 is not hit but one at X=4 is. A
                // player on the laser tile itself also counts.
                bool exclusif = !TilesOf.EastWalls.Contains(firstWall.Type);
                wRet = exclusif ? Windrose.W : Windrose.E;

                if (_playersHub.Players != null)
                {
                    Player anPlayer = _playersHub.Players.Values
                        .Where(p =>
                        {
                            return (p.LocXY != null) &&
                            ((p.LocXY.X < locObstacle.X && exclusif == true) || (p.LocXY.X <= locObstacle.X && exclusif == false)) &&
                            (p.LocXY.X >= laserXY.X) &&
                            (p.LocXY.Y == laserXY.Y);
                        })
                        .OrderBy(p => p.LocXY.X)
                        .FirstOrDefault();

                    if (anPlayer != null)
                    {
                        locObstacle = anPlayer.LocXY;
                        wRet = Windrose.C;
                    }
                }
            }
            else if (wDir == Windrose.W)
            {
                Tile firstWall = _gamePlay.GameBoardSelected.AllTiles
                    .Where(t => t.Loc.X < laserXY.X && t.Loc.Y == laserXY.Y && TilesOf.AllWalls.Contains(t.Type))
                    .Where(t => TilesOf.EastWalls.Contains(t.Type) || TilesOf.WestWalls.Contains(t.Type))
                    .OrderByDescending(t => t.Loc.X)
                    .FirstOrDefault() ??
                    new Tile(TileType.Out_Wall_West, 1, laserXY.Y);

                locObstacle = firstWall.Loc;

                // Mirror of the east case: an east-side wall keeps the beam out of that tile, so
                // players must be strictly east of it; the nearest player is the one with the
                // largest X.
                bool exclusif = !TilesOf.WestWalls.Contains(firstWall.Type);
                wRet = exclusif ? Windrose.E : Windrose.W;

                if (_playersHub.Players != null)
                {
                    Player anPlayer = _playersHub.Players.Values
                        .Where(p =>
                        {
                            return (p.LocXY != null) &&
                            ((p.LocXY.X > locObstacle.X && exclusif == true) || (p.LocXY.X >= locObstacle.X && exclusif == false)) &&
                            (p.LocXY.X <= laserXY.X) &&
                            (p.LocXY.Y == laserXY.Y);
                        })
                        .OrderByDescending(p => p.LocXY.X)
                        .FirstOrDefault();

                    if (anPlayer != null)
                    {
                        locObstacle = anPlayer.LocXY;
                        wRet = Windrose.C;
                    }
                }
            }
            else if (wDir == Windrose.N)
            {
                Tile firstWall = _gamePlay.GameBoardSelected.AllTiles
                    .Where(t => t.Loc.Y < laserXY.Y && t.Loc.X == laserXY.X)
                    .Where(t => TilesOf.NorthWalls.Contains(t.Type) || TilesOf.SouthWalls.Contains(t.Type))
                    .OrderByDescending(t => t.Loc.Y)
                    .FirstOrDefault() ??
                    new Tile(TileType.Out_Wall_North, laserXY.X, 1);

                locObstacle = firstWall.Loc;

                // Going north, Y decreases. A south-side wall on the found tile blocks entry, so
                // players must have a Y strictly greater than it.
                bool exclusif = !TilesOf.NorthWalls.Contains(firstWall.Type);
                wRet = exclusif ? Windrose.S : Windrose.N;

                if (_playersHub.Players != null)
                {
                    Player anPlayer = _playersHub.Players.Values
                        .Where(p =>
                        {
                            return (p.LocXY != null) &&
                            ((p.LocXY.Y > locObstacle.Y && exclusif == true) || (p.LocXY.Y >= locObstacle.Y && exclusif == false)) &&
                            (p.LocXY.Y <= laserXY.Y) &&
                            (p.LocXY.X == laserXY.X);
                        })
                        .OrderByDescending(p => p.LocXY.Y)
                        .FirstOrDefault();

                    if (anPlayer != null)
                    {
                        locObstacle = anPlayer.LocXY;
                        wRet = Windrose.C;
                    }
                }
            }
            else
            {
                Tile firstWall = _gamePlay.GameBoardSelected.AllTiles
                    .Where(t => t.Loc.Y > laserXY.Y && t.Loc.X == laserXY.X)
                    .Where(t => TilesOf.NorthWalls.Contains(t.Type) || TilesOf.SouthWalls.Contains(t.Type))
                    .OrderBy(t => t.Loc.Y)
                    .FirstOrDefault() ??
                    new Tile(TileType.Out_Wall_South, laserXY.X, (ushort)_gamePlay.GameBoardSelected.Height);

                locObstacle = firstWall.Loc;

                // Going south, Y increases. A north-side wall on the found tile blocks entry, so
                // players must have a Y strictly smaller than it; the nearest player has the
                // smallest Y.
                bool exclusif = !TilesOf.SouthWalls.Contains(firstWall.Type);
                wRet = exclusif ? Windrose.N : Windrose.S;

                if (_playersHub != null && _playersHub.Players != null)
                {
                    Player anPlayer = _playersHub.Players.Values
                   .Where(p =>
                   {
                       return (p.LocXY != null) &&
                       ((p.LocXY.Y < locObstacle.Y && exclusif == true) || (p.LocXY.Y <= locObstacle.Y && exclusif == false)) &&
                       (p.LocXY.Y >= laserXY.Y) &&
                       (p.LocXY.X == laserXY.X);
                   })
                   .OrderBy(p => p.LocXY.Y)
                   .FirstOrDefault();

                    if (anPlayer != null)
                    {
                        locObstacle = anPlayer.LocXY;
                        wRet = Windrose.C;
                    }
                }
            }

            return new Tuple<Location, Windrose>(locObstacle, wRet);
        }

        
        /// <summary>
        /// Serialises the localizations to XML and relays them through the string overload.
        /// </summary>
        private async Task GameSequencer_BroadcastToReplicatorsBoardAndWaitForReplyAsync(McndLocalizations localizations, CancellationToken ct)
        {
            string msg = localizations.ToXmlString();

            await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(msg, ct);
        }
        /// <summary>
        /// Relays msg to the replica boards, tagged with round, slot and sequence; round 3 at slot
        /// 2 gives step "3.2." followed by the sequence number. Nothing is sent when replicators
        /// are off, outside the quest, or when no replica is connected (the pilot channel state is not
        /// strictly between Listen and Disconnected). The call lasts at least PilotChannelTimealive ms because
        /// both tasks are awaited. If both are not done within PilotChannelTimeout, or the send
        /// failed, the send is cancelled and the game is paused.
        /// </summary>
        private async Task GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(string msg, CancellationToken ct)
        {
            // A local source used only to cancel the pending send when it fails or runs late; ct
            // comes from the sequencer and only causes early returns.
            CancellationTokenSource _CancellationToken = null;
            Task timealiveTsk = null;
            Task msgAckTsk = null;

            if (ct.IsCancellationRequested)
                return;

            _CancellationToken = new CancellationTokenSource();
            timealiveTsk = Task.Delay(MainApp.Settings.PilotChannelTimealive);
            msgAckTsk = Task.Run(async () =>
            {
                await Task.Delay(1);

                // Replicas get messages only while the quest phase runs and the replicator
                // preference is on; otherwise the task completes at once and only the minimum
                // delay is waited.
                if (this._gamePlay.Prefs.Replicators_OnOff && this.Sequence >= GameSequenceStep.QuestStart && this.Sequence < GameSequenceStep.Finalisation)
                {
                    PilotChannelServer pilotChan = MainApp.PilotChannelServer;
                    if (pilotChan.State > PilotChannelIndicatorStates.Listen && pilotChan.State < PilotChannelIndicatorStates.Disconnected)
                    {
                        string gameStepString = string.Format("{0}.{1}.{2}", TourDeJeu, (int)CurrentCartIdx, (int)_gameSequence);
                        string xmlStr = string.Format("<Pilot step=\"{0}\">{1}</Pilot>", gameStepString, msg);

                        // The pilot channel returns its error instead of throwing. Rethrowing it
                        // faults msgAckTsk, which is what the IsFaulted checks below look for.
                        Exception exRet = await pilotChan.SendThenWaitForAckAsync(xmlStr, _CancellationToken.Token);
                        if (exRet != null)
                            throw exRet;
                    }
                }
            });

            if (ct.IsCancellationRequested)
                return;

            await Task.Run(async () =>
            {
                // WaitAll blocks, so it runs on a pool thread instead of the sequencer's. It throws
                // once both are done if the send failed, which the IsFaulted test below handles.
                bool inTime;
                try { inTime = Task.WaitAll(new Task[] { msgAckTsk, timealiveTsk }, MainApp.Settings.PilotChannelTimeout); }
                catch (AggregateException) { inTime = true; }
                // Example: with PilotChannelTimeout 3000 ms and an ack arriving after 4000 ms,
                // WaitAll returns false, the send is cancelled and the game pauses. The sequencer
                // notices the pause at the top of its next pass.
                if (inTime == false || msgAckTsk.IsFaulted)
                {
                    _CancellationToken.Cancel();
                    ActiveStep = GameStep.Paused;

                    // The timeout text is printed only when the send did not fault, because a
                    // fault prints its own message just below.
                    if (msgAckTsk.IsFaulted == false)
                        await Console.Error.WriteLineAsync($"timeout error! => on pause le jeu");
                }

                if (msgAckTsk.IsFaulted == true && msgAckTsk.Exception != null)
                    await Console.Error.WriteLineAsync(msgAckTsk.Exception.Message);
            });
        }
        private async Task GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(McndMovements movements, CancellationToken ct)
        {
            await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(movements.ToXmlString(), ct);
        }

        /// <summary>
        /// True when the position's location is not one that _gamePlay accepts as normalised, that
        /// is, when it lies outside the board.
        /// </summary>
        private bool goOffborders(SpacialPosition spNext)
        {
            Location nextLoc = spNext.LocXY;
            return !(_gamePlay.isNormalizedlocation(nextLoc));
        }


        /// <summary>
        /// Blocked when the current tile has a wall on the exit side or the next tile has a wall on
        /// the entry side. For example, moving from (3,2) to (4,2) is stopped by an east wall on
        /// (3,2) or a west wall on (4,2). The X test comes first, so only the horizontal part of a
        /// diagonal step is checked; an unchanged location, as with a rotation, is never blocked.
        /// </summary>
        private bool isWallBlockingRoad(SpacialPosition sp, SpacialPosition spNext)
        {
            List<TileType> curTiles = null, nextTiles = null;

            if (sp.LocXY.X > spNext.LocXY.X)
            {
                curTiles = TilesOf.WestWalls;
                nextTiles = TilesOf.EastWalls;
            }
            else if (sp.LocXY.X < spNext.LocXY.X)
            {
                curTiles = TilesOf.EastWalls;
                nextTiles = TilesOf.WestWalls;
            }
            else if (sp.LocXY.Y < spNext.LocXY.Y)
            {
                curTiles = TilesOf.SouthWalls;
                nextTiles = TilesOf.NorthWalls;
            }
            else if (sp.LocXY.Y > spNext.LocXY.Y)
            {
                curTiles = TilesOf.NorthWalls;
                nextTiles = TilesOf.SouthWalls;
            }
            else
            {
                return false;
            }

            // DefaultIfEmpty turns no match into a single null, so FirstOrDefault is null exactly
            // when no blocking wall tile exists.
            bool notNull = _gamePlay.GameBoardSelected.AllTiles
                            .Where(t => (curTiles.Contains(t.Type) && sp.LocXY == t.Loc) || (nextTiles.Contains(t.Type) && spNext.LocXY == t.Loc))
                            .DefaultIfEmpty()
                            .FirstOrDefault() != null;

            return notNull;
        }

        /// <summary>
        /// Predicts where each player ends up by applying every action of its movement in turn
        /// through Player.computeAnR. There is no wall or collision check. Achieved players map to
        /// null, and inactive players (standby, frozen, unlinked) keep their current position.
        /// </summary>
        private Dictionary<Player, SpacialPosition> forcastedPos(Dictionary<Player, IMovement> allPlayersMovements)
        {
            Dictionary<Player, SpacialPosition> allSp = new Dictionary<Player, SpacialPosition>(allPlayersMovements.Count);

            foreach (var player_mv in allPlayersMovements)
            {
                var player = player_mv.Key;

                if (player.questAchieved)
                {
                    allSp.Add(player, null);
                }
                else if (!player.inStandby && !player.isFrozen && !player.isUnlinked)
                {
                    SpacialPosition sp = player.SpacialLocalization;

                    foreach (var mv in player_mv.Value)
                    {
                        sp = Player.computeAnR(sp, mv);
                    }

                    allSp.Add(player, sp);
                }
                else
                {
                    allSp.Add(player, player.SpacialLocalization);
                }
            }

            return allSp;
        }
        /// <summary>
        /// Walks the hub's players instead of the given keys and normalises the location after
        /// every action. An active player missing from movements throws KeyNotFoundException.
        /// </summary>
        [Obsolete]
        private Dictionary<ushort, SpacialPosition> forcastedPos(Dictionary<ushort, IMovement> movements)
        {
            Dictionary<ushort, SpacialPosition> allSp = new Dictionary<ushort, SpacialPosition>(8);

            foreach (Player player in _playersHub.Players.Values)
            {
                if (player.questAchieved)
                {
                    allSp.Add(player.UniqueId, null);
                }
                else
                {
                    allSp.Add(player.UniqueId, player.SpacialLocalization);

                    if (!player.inStandby && !player.isFrozen && !player.isUnlinked)
                    {
                        IMovement mv = movements[player.UniqueId];
                        SpacialPosition sp = player.SpacialLocalization;

                        foreach (AnRType anr in mv)
                        {
                            sp = Player.computeAnR(sp, anr);
                            sp.LocXY = _gamePlay.NormalizedLocation(sp.LocXY);

                            allSp[player.UniqueId] = sp;
                        }
                    }
                }
            }
            return allSp;
        }
        /// <summary>
        /// Raises LogicChanged synchronously on the caller's thread when a handler is attached.
        /// </summary>
        public void RaiseLogicEvent(LogicEventArgs lea)
        {
            if (LogicChanged != null)
                LogicChanged(this, lea);
        }

        /// <summary>
        /// Checks walls first, then finds the direction of the step. If a non-achieved player's
        /// forecast position lies on the target, the result depends on whether that player can be
        /// pushed, recursively along the line.
        /// </summary>
        private bool tryToMove(SpacialPosition sp, AnRType anr, Dictionary<Player, SpacialPosition> allSP, McndMovements movements)
        {
            SpacialPosition nextSp = Player.computeAnR(sp, anr);

            bool bRet = !(this.isWallBlockingRoad(sp, nextSp));
            if (bRet == true)
            {
                Windrose wr = Windrose.C;
                if (nextSp.LocXY.X > sp.LocXY.X)
                    wr = Windrose.E;
                else if (nextSp.LocXY.X < sp.LocXY.X)
                    wr = Windrose.W;
                else if (nextSp.LocXY.Y > sp.LocXY.Y)
                    wr = Windrose.S;
                else if (nextSp.LocXY.Y < sp.LocXY.Y)
                    wr = Windrose.N;

                foreach (Player ply in _playersHub.Players.Values)
                {
                    if (ply.questAchieved)
                        continue;

                    if (allSP[ply].LocXY == nextSp.LocXY)
                    {
                        bRet = tryToPush(ply, wr, movements);
                        break;
                    }
                }
            }
            return bRet;
        }
        /// <summary>
        /// Turns the absolute push direction into one relative to the pushed player: (direction -
        /// facing) * 45 degrees, wrapped to 0..359. For example, direction ordinal 2 against facing
        /// ordinal 0 gives 90, Push_Left; an odd difference gives a diagonal angle and no push. The
        /// push succeeds only if the player actually moves and any player in front can be pushed
        /// too. Because of the recursion, the farthest player's push is recorded first.
        /// </summary>
        private bool tryToPush(Player ply, Windrose wr, McndMovements movements)
        {
            AnRType pushtype = AnRType.Nothing;
            int cardinal = ((360 + ((int)wr * 45) - ((int)ply.FacingTo * 45)) % 360);

            if (cardinal == 0)
                pushtype = AnRType.Push_Front;
            if (cardinal == 90)
                pushtype = AnRType.Push_Left;
            if (cardinal == 180)
                pushtype = AnRType.Push_Rear;
            if (cardinal == 270)
                pushtype = AnRType.Push_Right;

            SpacialPosition nextSp = Player.computeAnR(ply.SpacialLocalization, pushtype);

            bool bRet = nextSp.LocXY != ply.LocXY;
            if (bRet == true)
            {
                foreach (Player _ply in _playersHub.Players.Values)
                {
                    if (_ply.questAchieved)
                        continue;

                    if (_ply.LocXY == nextSp.LocXY)
                    {
                        bRet = tryToPush(_ply, wr, movements);
                        break;
                    }
                }
            }
            if (bRet == true)
            {
                if (!movements.ContainsKey(ply.UniqueId))
                    movements.Add(ply.UniqueId, new Movement());

                movements[ply.UniqueId].Add(pushtype);
            }
            return bRet;
        }

        /// <summary>
        /// Handles only the head of the player's queue per call; board pushes and conveyor
        /// translations share the move rules. Off-board or walled targets use up the action and
        /// record Hustle_Wall. A free target moves the player. An occupied target pushes its
        /// occupant one tile further, only if the tile beyond is free, on the board and not walled.
        /// Otherwise nothing is consumed and false is returned, so a later sweep can retry. The
        /// tests run in the order shown, so the first matching mask decides.
        /// </summary>
        private bool performBoardMovements(Player ply, ref Dictionary<Player, SpacialPosition> geoposOut, ref Dictionary<Player, IMovement> all_movIn, ref Dictionary<Player, IMovement> all_movOut)
        {
            bool hasMoved = false;
            IMovement movIn = all_movIn[ply];
            IMovement movOut = all_movOut[ply];
            SpacialPosition geoPos = geoposOut[ply];

            if (movIn.Count > 0)
            {
                AnRType anr = movIn.DefaultIfEmpty(AnRType.Nothing).First();

                if (((int)anr & AnR_PushMask) == AnR_PushMask)
                {
                    SpacialPosition nextSp = Player.computeAnR(geoPos, anr);

                    if (goOffborders(nextSp))
                    {
                        movIn.RemoveAt(0);
                        movOut.Add(AnRType.Hustle_Wall);
                        Console.WriteLine($"{ply.UniqueId}: try to go off borders => Hustle_Wall! ");
                    }
                    else if (isWallBlockingRoad(geoPos, nextSp))
                    {
                        movIn.RemoveAt(0);
                        movOut.Add(AnRType.Hustle_Wall);
                        Console.WriteLine($"{ply.UniqueId}: try to cross walls => Hustle_Wall! ");
                    }
                    else if (!geoposOut.Any(e => e.Value.LocXY != geoPos.LocXY && e.Value.LocXY == nextSp.LocXY))
                    {
                        geoposOut[ply].Set(nextSp);
                        movIn.RemoveAt(0);
                        movOut.Add(anr);
                        Console.WriteLine($"{ply.UniqueId}: is pushed by board => {anr.ToString()} ");
                        hasMoved = true;
                    }
                    else
                    {
                        SpacialPosition nextnextSp = Player.computeAnR(nextSp, anr);
                        if (!geoposOut.Any(e => e.Value.LocXY != geoPos.LocXY && e.Value.LocXY == nextnextSp.LocXY) && !goOffborders(nextnextSp) && !isWallBlockingRoad(nextSp, nextnextSp))
                        {
                            Player pushed = geoposOut.Where(e => e.Value.LocXY == nextSp.LocXY).First().Key;
                            Windrose pusherDir = selfRelativeToCardinal(geoposOut[ply], anr);
                            AnRType reaction = computePushReaction(pusherDir, geoposOut[pushed]);

                            // The pushed player keeps its facing; its recorded reaction is the
                            // pusher's absolute direction turned relative to that facing.
                            geoposOut[pushed].Set(nextnextSp.LocXY, geoposOut[pushed].FacingTo);
                            all_movOut[pushed].Add(reaction);
                            Console.WriteLine($"{pushed.UniqueId}: is pushed by mcnd => {reaction.ToString()} ");

                            geoposOut[ply].Set(nextSp);
                            movIn.RemoveAt(0);
                            all_movOut[ply].Add(anr);
                            Console.WriteLine($"{ply.UniqueId}: is mcnd pusher => {anr.ToString()} ");
                            hasMoved = true;
                        }
                    }
                }
                else if (((int)anr & AnR_ConveyMask) == AnR_ConveyMask)
                {
                    SpacialPosition nextSp = Player.computeAnR(geoPos, anr);

                    if (goOffborders(nextSp))
                    {
                        movIn.RemoveAt(0);
                        movOut.Add(AnRType.Hustle_Wall);
                        Console.WriteLine($"{ply.UniqueId}: try to be conveyed off borders => Hustle_Wall! ");
                    }
                    else if (isWallBlockingRoad(geoPos, nextSp))
                    {
                        movIn.RemoveAt(0);
                        movOut.Add(AnRType.Hustle_Wall);
                        Console.WriteLine($"{ply.UniqueId}: try to be conveyed across wall(s) => Hustle_Wall! ");
                    }
                    else if (!geoposOut.Any(e => e.Value.LocXY != geoPos.LocXY && e.Value.LocXY == nextSp.LocXY))
                    {
                        geoposOut[ply].Set(nextSp);
                        movIn.RemoveAt(0);
                        movOut.Add(anr);
                        Console.WriteLine($"{ply.UniqueId}: is conveyed => {anr.ToString()} ");
                        hasMoved = true;
                    }
                    else
                    {
                        SpacialPosition nextnextSp = Player.computeAnR(nextSp, anr);
                        if (!geoposOut.Any(e => e.Value.LocXY != geoPos.LocXY && e.Value.LocXY == nextnextSp.LocXY) && !goOffborders(nextnextSp) && !isWallBlockingRoad(nextSp, nextnextSp))
                        {
                            Player pushed = geoposOut.Where(e => e.Value.LocXY == nextSp.LocXY).First().Key;
                            Windrose pusherDir = selfRelativeToCardinal(geoposOut[ply], anr);
                            AnRType reaction = computePushReaction(pusherDir, geoposOut[pushed]);

                            geoposOut[pushed].Set(nextnextSp.LocXY, geoposOut[pushed].FacingTo);
                            all_movOut[pushed].Add(reaction);
                            Console.WriteLine($"{pushed.UniqueId}: is pushed by the mcnd°{ply.UniqueId} that need to be conveyed => {reaction.ToString()} ");

                            geoposOut[ply].Set(nextSp);
                            movIn.RemoveAt(0);
                            all_movOut[ply].Add(anr);
                            Console.WriteLine($"{ply.UniqueId}: is conveyed after having pushed the mcnd°{pushed.UniqueId} => {anr.ToString()} ");
                            hasMoved = true;
                        }
                    }
                }
                else if (((int)anr & AnR_ConveyRotateMask) >= AnR_ConveyRotateMin)
                {
                    movIn.RemoveAt(0);
                    movOut.Add(anr);
                    Console.WriteLine($"{ply.UniqueId}: rotate part of convey => {anr} ");
                    hasMoved = true;
                }
            }
            return hasMoved;
        }

        /// <summary>
        /// Same head-only rules as performBoardMovements for robot actions. A rotation always
        /// succeeds and changes only the facing. Any other action, such as Enrichment_Standby, is
        /// neither consumed nor recorded, so it stays at the head for the blocked-action handling
        /// after the sweeps.
        /// </summary>
        private bool performMovements(Player ply, ref Dictionary<Player, SpacialPosition> geoposOut, ref Dictionary<Player, IMovement> all_movIn, ref Dictionary<Player, IMovement> all_movOut)
        {
            bool hasMoved = false;
            IMovement movIn = all_movIn[ply];
            IMovement movOut = all_movOut[ply];
            SpacialPosition geoPos = geoposOut[ply];

            if (movIn.Count > 0)
            {
                AnRType anr = movIn.DefaultIfEmpty(AnRType.Nothing).First();
                SpacialPosition nextSp = Player.computeAnR(geoPos, anr);

                if (((int)anr & AnR_RotateMask) >= AnR_RotateMin)
                {
                    geoposOut[ply].Set(nextSp);
                    movIn.RemoveAt(0);
                    movOut.Add(anr);
                    Console.WriteLine($"{ply.UniqueId}: can rotate => {anr.ToString()} ");
                    hasMoved = true;
                }
                else if (((int)anr & AnR_MoveMask) == AnR_MoveMask)
                {
                    if (goOffborders(nextSp))
                    {
                        movIn.RemoveAt(0);
                        movOut.Add(AnRType.Hustle_Wall);
                        Console.WriteLine($"{ply.UniqueId}: try to go off borders => Hustle_Wall! ");
                    }
                    else if (isWallBlockingRoad(geoPos, nextSp))
                    {
                        movIn.RemoveAt(0);
                        movOut.Add(AnRType.Hustle_Wall);
                        Console.WriteLine($"{ply.UniqueId}: try to cross walls => Hustle_Wall! ");
                    }
                    else if (!geoposOut.Any(e => e.Value.LocXY != geoPos.LocXY && e.Value.LocXY == nextSp.LocXY))
                    {
                        geoposOut[ply].Set(nextSp);
                        movIn.RemoveAt(0);
                        movOut.Add(anr);
                        Console.WriteLine($"{ply.UniqueId}: can move => {anr.ToString()} ");
                        hasMoved = true;
                    }
                    else
                    {
                        SpacialPosition nextnextSp = Player.computeAnR(nextSp, anr);
                        if (!geoposOut.Any(e => e.Value.LocXY != geoPos.LocXY && e.Value.LocXY == nextnextSp.LocXY) && !goOffborders(nextnextSp) && !isWallBlockingRoad(nextSp, nextnextSp))
                        {
                            Player pushed = geoposOut.Where(e => e.Value.LocXY == nextSp.LocXY).First().Key;
                            Windrose pusherDir = selfRelativeToCardinal(geoposOut[ply], anr);
                            AnRType reaction = computePushReaction(pusherDir, geoposOut[pushed]);

                            geoposOut[pushed].Set(nextnextSp.LocXY, geoposOut[pushed].FacingTo);
                            all_movOut[pushed].Add(reaction);
                            Console.WriteLine($"{pushed.UniqueId}: is pushed => {reaction.ToString()} ");

                            geoposOut[ply].Set(nextSp);
                            movIn.RemoveAt(0);
                            all_movOut[ply].Add(anr);
                            Console.WriteLine($"{ply.UniqueId}: is pusher => {anr.ToString()} ");
                            hasMoved = true;
                        }
                    }
                }
            }
            return hasMoved;
        }

        /// <summary>
        /// Converts an action relative to the robot into an absolute direction: (facing * 45 -
        /// angle) wrapped to 0..359, then divided by 45. For example, facing ordinal 2 (90 degrees)
        /// with Convey_Right (90) gives ordinal 0. Actions not listed count as straight ahead.
        /// </summary>
        private Windrose selfRelativeToCardinal(SpacialPosition sp, AnRType aNr)
        {
            int angle = 0;

            switch (aNr)
            {
                case AnRType.Move_Ahead: angle = 0; break;
                case AnRType.Move_Rear: angle = 180; break;
                case AnRType.Convey_Front: angle = 0; break;
                case AnRType.Convey_Left: angle = 270; break;
                case AnRType.Convey_Rear: angle = 180; break;
                case AnRType.Convey_Right: angle = 90; break;
                case AnRType.Push_Rear: angle = 180; break;
                case AnRType.Push_Left: angle = 270; break;
                case AnRType.Push_Front: angle = 0; break;
                case AnRType.Push_Right: angle = 90; break;
            }

            int cardinal = (360 + ((int)sp.FacingTo * 45 - angle)) % 360;
            return (Windrose)(cardinal / 45);
        }

        /// <summary>
        /// Same relative-angle rule as tryToPush: 0 is front, 90 left, 180 rear, 270 right; any
        /// other angle gives Nothing.
        /// </summary>
        private AnRType computePushReaction(Windrose wrPusher, SpacialPosition spPushed)
        {
            AnRType pushtype = AnRType.Nothing;
            int cardinal = (360 + ((int)wrPusher * 45 - (int)spPushed.FacingTo * 45)) % 360;

            if (cardinal == 0)
                pushtype = AnRType.Push_Front;
            if (cardinal == 90)
                pushtype = AnRType.Push_Left;
            if (cardinal == 180)
                pushtype = AnRType.Push_Rear;
            if (cardinal == 270)
                pushtype = AnRType.Push_Right;

            return pushtype;
        }

        /// <summary>
        /// The tile's cardinal pair gives the entry and exit directions. The translation is the
        /// exit direction taken relative to the robot's facing. The turn comes from (entry - exit):
        /// for example, entry ordinal 0 and exit ordinal 2 give 270, Convey_TurnRight. A straight
        /// or reversing conveyor adds no turn.
        /// </summary>
        private Tuple<AnRType, AnRType> computeConveyReaction(Tile conveyorSlag, SpacialPosition spMcnd)
        {
            AnRType conveyType = AnRType.Nothing;
            AnRType rotateType = AnRType.Nothing;

            Tuple<Cardinal, Cardinal> cardinals = TilesDef.GetCardinalPairFromType(conveyorSlag.Type);
            Windrose outDir = cardinals.Item2.toWindrose();

            int cardinal = (360 + ((int)outDir * 45 - (int)spMcnd.FacingTo * 45)) % 360;
            if (cardinal == 0)
                conveyType = AnRType.Convey_Front;
            if (cardinal == 90)
                conveyType = AnRType.Convey_Left;
            if (cardinal == 180)
                conveyType = AnRType.Convey_Rear;
            if (cardinal == 270)
                conveyType = AnRType.Convey_Right;

            Windrose inDir = cardinals.Item1.toWindrose();
            cardinal = (360 + ((int)inDir * 45 - (int)outDir * 45)) % 360;
            if (cardinal == 90)
                rotateType = AnRType.Convey_TurnLeft;
            if (cardinal == 270)
                rotateType = AnRType.Convey_TurnRight;

            return new Tuple<AnRType, AnRType>(conveyType, rotateType);
        }

        public bool AssertNotInTheSameSlab(List<Player> players)
        {
            // A cross join, so every clashing pair appears twice, once in each order. Every player
            // must have a location, or the comparison throws.
            var inTheSamePlace =
                from op1 in players
                from op2 in players
                where op1.UniqueId != op2.UniqueId && op1.LocXY.Y == op2.LocXY.Y && op1.LocXY.X == op2.LocXY.X
                select new { op1, op2 };

            if (inTheSamePlace != null && inTheSamePlace.Count() > 0)
            {
                foreach (var pair in inTheSamePlace)
                    Console.WriteLine($"inTheSamePlace: {pair.op1.ToString()} {pair.op2.ToString()}");

                return false;
            }
            return true;
        }

        public bool AssertNotOutOfBorders(List<Player> players)
        {
            // Checks against MainApp.MasterLogic's game play, not this instance's.
            IEnumerable<Player> outOfBorders = players.Where(p => !MainApp.MasterLogic._gamePlay.isNormalizedlocation(p.LocXY));

            if (outOfBorders != null && outOfBorders.Count() > 0)
            {
                foreach (Player ply in outOfBorders)
                    Console.WriteLine($"{ply.ToString()} is located out of borders!");

                return false;
            }
            return true;
        }


        /// <summary>
        /// The later the slot, the shorter the standby: a slot whose integer value is 2 gives 5 + 3
        /// = 8. The counter drops by one at each RoundBoardLastStep, and the robot wakes when it
        /// reaches 0.
        /// </summary>
        private void GoStandby(Player ply, CartIdx t2j)
        {
            ply.Standby = (ushort)(5 + (5 - (int)t2j));
        }


        /// <summary>
        /// Runs the callback for every hub player in parallel and returns only when all have
        /// finished. An exception in any callback comes out of Parallel.ForEach as an
        /// AggregateException into the sequencer. Cancellation is checked only before each call,
        /// against _gameCToken.
        /// </summary>
        public void GameSequencer_BroadcastAndWaitAll(ASequence performSequence)
        {
            Console.WriteLine($"BroadcastAndWaitAll...");

            var orderedRange =
                from uuid in this._playersHub.PlayersKeys().Cast<ushort>()
                select uuid;

            Action<ushort> performAction = (i) =>
            {
                if (_gameCToken.Token.IsCancellationRequested)
                    return;

                if (_playersHub.Players == null)
                    return;

                Player player = _playersHub.Players[i];

                // Delegate equality compares target and method, so fresh delegates match the same
                // instance methods. Players whose quest has ended still get competitor updates,
                // the quest-achieved notice and finalisation.
                if (player.questEnded && performSequence != new ASequence(this.GameSequence_RoundCompetitorsUpdates) && performSequence != new ASequence(this.GameSequence_QuestAchieved) && performSequence != new ASequence(this.GameSequence_Finalisation))
                    return;

                if (player.isUnlinked && performSequence == new ASequence(this.GameSequence_RoundRequireCartouche))
                    return;

                performSequence((IStrategy)player, i);
                return;
            };

            Parallel.ForEach(orderedRange, performAction);

            Console.WriteLine($"yep!");
        }

        /// <summary>
        /// The whole game loop; it returns after Finalisation or on cancellation, which ends the
        /// task started by startTheGameAsync.
        /// </summary>
        public async Task GameSequencer(CancellationToken ct)
        {
            CurrentCartIdx = CartIdx.none;
            bool questAchievedThisRound = false;

            Sequence = GameSequenceStep.Initialisation;
            SequenceNext = GameSequenceStep.Initialisation;
            ActiveStep = GameStep.Running;
            // Stored in a static field, so the avatar offset is shared by every MasterLogic
            // instance.
            idxAvatar = _random.Next(8);

            // Scratch state reused by every movement phase: cloned positions, queued actions and
            // the lists that collect the applied actions.
            Dictionary<Player, SpacialPosition> geoposOut = new Dictionary<Player, SpacialPosition>(8);
            Dictionary<Player, IMovement> all_movIn = new Dictionary<Player, IMovement>(8);
            Dictionary<Player, IMovement> all_movOut = new Dictionary<Player, IMovement>(8);
            List<Player> orderedPlayers = new List<Player>(8);

            // Sorts the players still in the quest by row (Y), then column (X). This order decides
            // who moves first in every sweep, and it is refreshed after every slot because
            // positions change. Every such player must have a location.
            Action refreshOrderedPlayers = () =>
            {
                if (_playersHub.Players != null && _playersHub.Players.Count > 0)
                {
                    orderedPlayers = _playersHub.Players.Values
                        .Where(p => !p.questEnded)
                        .OrderBy(p => p.LocXY.Y)
                        .ThenBy(p => p.LocXY.X)
                        .ToList();
                }
                else
                {
                    orderedPlayers.Clear();
                }

                Console.Write("orderedPlayers => |");
                orderedPlayers.Select(p => p.UniqueId).ToList().ForEach(i => Console.Write("{0}|", i));
                Console.WriteLine("");
            };

            while (Sequence != GameSequenceStep.Undefined && !ct.IsCancellationRequested)
            {
                // The pause gate is skipped on Initialisation, so the first step runs as soon as
                // the game starts.
                if (Sequence != GameSequenceStep.Initialisation)
                {
                    if (isRunningStepByStep)
                        ActiveStep = GameStep.Paused;

                    if (ActiveStep == GameStep.Paused)
                    {
                        // Blocks a pool thread, not the sequencer's context, until the game is
                        // resumed or cancelled, whichever comes first.
                        await Task.Run(() => { WaitHandle.WaitAny(new WaitHandle[] { ct.WaitHandle, _continueParty }); });

                        if (ct.IsCancellationRequested)
                            break;

                        // After a pause during the quest, the replica boards are sent the current
                        // positions again.
                        if (isGameSequenceRunningQuest)
                            await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReplyAsync(_mcndLocalizations, ct);
                    }
                }

                if (ct.IsCancellationRequested)
                    break;

                // Any step that sets no next step leaves Undefined behind, which ends the loop on
                // the following pass.
                Sequence = SequenceNext;
                SequenceNext = GameSequenceStep.Undefined;

                switch (Sequence)
                {
                    case GameSequenceStep.Initialisation:
                        {
                            _mcndLocalizations.Clear();
                            foreach (ushort plyId in _playersHub.Players.Keys)
                            {
                                _mcndLocalizations.Add(plyId, new SpacialPosition());
                                // Every hub player gets the sequencer's token, so its own work can
                                // stop with the game.
                                _playersHub.Players[plyId].CommonCancellationToken = ct;
                            }
                            GameSequencer_BroadcastAndWaitAll(GameSequence_Initialisation);
                            SequenceNext = GameSequenceStep.InitDeclareBoard;
                            break;
                        }

                    case GameSequenceStep.InitDeclareBoard:
                        GameSequencer_BroadcastAndWaitAll(GameSequence_InitDeclareBoard);
                        SequenceNext = GameSequenceStep.InitPlayerFeatures;
                        break;

                    case GameSequenceStep.InitPlayerFeatures:
                        GameSequencer_BroadcastAndWaitAll(GameSequence_InitPlayerFeatures);
                        SequenceNext = GameSequenceStep.InitStartLocation;
                        break;

                    case GameSequenceStep.InitStartLocation:
                        GameSequencer_BroadcastAndWaitAll(GameSequence_InitStartLocation);
                        SequenceNext = GameSequenceStep.InitDeclareCompetitors;
                        break;

                    case GameSequenceStep.InitDeclareCompetitors:
                        DeclareCompetitors(_playersHub.Players);
                        GameSequencer_BroadcastAndWaitAll(GameSequence_InitDeclareCompetitors);
                        SequenceNext = GameSequenceStep.InitThreeLawsOfRoboticsTilesLocations;
                        break;

                    case GameSequenceStep.InitThreeLawsOfRoboticsTilesLocations:
                        // Law tile locations are placed around the players' current start
                        // positions, under the same lock used for start locations.
                        lock (thisLock)
                        {
                            _gamePlay.GenerateThreeLawsOfRoboticsTilesLocations(PlayersLocationList(0), false);
                        }
                        GameSequencer_BroadcastAndWaitAll(GameSequence_InitThreeLawsOfRoboticsTilesLocations);
                        SequenceNext = GameSequenceStep.QuestStart;
                        break;

                    case GameSequenceStep.QuestStart:
                        TourDeJeu = 0;
                        _gamePlay.PlyTracking.Start();
                        refreshOrderedPlayers();
                        GameSequencer_BroadcastAndWaitAll(GameSequence_QuestStart);
                        SequenceNext = GameSequenceStep.RoundRequireCartouche;
                        break;

                    case GameSequenceStep.RoundRequireCartouche:
                        {
                            TourDeJeu += 1;
                            // Built before the callbacks run, because
                            // GameSequence_RoundRequireCartouche adds each player's cartouche to
                            // it.
                            _spindleInOut = new Dictionary<ushort, Tuple<ICartouche, ICartouche>>();
                            _gamePlay.MovementsHistory.Add(_spindleInOut);
                            CurrentCartIdx = CartIdx.none;
                            questAchievedThisRound = false;

                            GameSequencer_BroadcastAndWaitAll(GameSequence_RoundRequireCartouche);
                            // A break here leaves only the switch; the while condition then sees
                            // the cancellation and ends the loop.
                            if (ct.IsCancellationRequested)
                                break;

                            await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReplyAsync(_mcndLocalizations, ct);
                            if (ct.IsCancellationRequested)
                                break;

                            _safeSpindleIn.Clear();
                            foreach (Player ply in _playersHub.Players.Values)
                            {
                                if (ply.questEnded)
                                    continue;

                                ushort plyId = ply.UniqueId;
                                // Players who returned nothing, such as unlinked ones, get an
                                // empty request and five empty result slots, so later indexing by
                                // slot always finds an entry.
                                if (!_spindleInOut.ContainsKey(plyId))
                                {
                                    ICartouche pushCartouche = new Cartouche();
                                    pushCartouche.Movements.Add(new Movement());
                                    pushCartouche.Movements.Add(new Movement());
                                    pushCartouche.Movements.Add(new Movement());
                                    pushCartouche.Movements.Add(new Movement());
                                    pushCartouche.Movements.Add(new Movement());
                                    _spindleInOut.Add(plyId, new Tuple<ICartouche, ICartouche>(new Cartouche(), pushCartouche));
                                }

                                List<IMovement> spindleIn = _spindleInOut[plyId].Item1.Movements;
                                bool standbyRequested = false;
                                _safeSpindleIn.Add(plyId, new Cartouche());

                                // Builds five filtered slots. Each slot keeps its first move-type
                                // action, every rotation, and an Enrichment_Standby, which ends
                                // that slot and leaves every later slot empty. Anything else is
                                // dropped. For example, [Move_Ahead, Move_Ahead, rotation] becomes
                                // [Move_Ahead, rotation]. Requests shorter than five slots are
                                // padded with empty ones.
                                for (int idx = 0; idx < 5; idx++)
                                {
                                    IMovement mvIn = null;
                                    if (standbyRequested || ply.isUnlinked || ply.inStandby || ply.isFrozen)
                                        mvIn = new Movement();
                                    else
                                        mvIn = spindleIn.Count > idx ? spindleIn[idx] : new Movement();

                                    IMovement safeMv = new Movement();
                                    bool hasMove = false;
                                    foreach (AnRType anr in mvIn)
                                    {
                                        if (!hasMove && ((int)anr & AnR_MoveMask) == AnR_MoveMask)
                                        {
                                            hasMove = true;
                                            safeMv.Add(anr);
                                        }
                                        else if (((int)anr & AnR_RotateMask) >= AnR_RotateMin)
                                        {
                                            safeMv.Add(anr);
                                        }
                                        else if (anr == AnRType.Enrichment_Standby)
                                        {
                                            safeMv.Add(anr);
                                            standbyRequested = true;
                                            break;
                                        }
                                    }
                                    _safeSpindleIn[plyId].Movements.Add(safeMv);
                                }
                            }

                            SequenceNext = GameSequenceStep.RoundRobotMovement;
                            break;
                        }

                    case GameSequenceStep.RoundRobotMovement:
                        {
                            Console.WriteLine("\n---- GameSequenceStep.RoundRobotMovement\n");
                            CurrentCartIdx++;

                            _robotMovements.Clear();
                            foreach (Player ply in orderedPlayers)
                                _robotMovements.Add(ply.UniqueId, new Movement());

                            // A robot with energy below 3 swaps its current slot with the next
                            // one, from slot to slot. If energy stays low, [A,B,C,D,E] plays B, C,
                            // D and E in slots 1 to 4 and A in slot 5. When the swap brings a
                            // standby to the current slot, every later slot is cleared.
                            if (orderedPlayers.Any(p => p.Energy < 3 && !p.isUnlinked && !p.inStandby && !p.isFrozen))
                            {
                                foreach (Player ply in orderedPlayers)
                                {
                                    if (!ply.isUnlinked && !ply.inStandby && !ply.isFrozen && ply.Energy < 3 && CurrentCartIdx < CartIdx._5 && _safeSpindleIn.ContainsKey(ply.UniqueId))
                                    {
                                        ICartouche safeCartouche = _safeSpindleIn[ply.UniqueId];
                                        int idx = (int)CurrentCartIdx - 1;
                                        Console.WriteLine($"Mcnd°{ply.UniqueId}: has low enery (<3) => permut ~{safeCartouche.Movements[idx].ToString()}~ with ~{safeCartouche.Movements[idx + 1].ToString()}~ ");
                                        safeCartouche.Movements.Reverse(idx, 2);

                                        if (safeCartouche.Movements[idx].Contains(AnRType.Enrichment_Standby))
                                        {
                                            for (idx++; idx < safeCartouche.Movements.Count; idx++)
                                                safeCartouche.Movements[idx].Clear();
                                        }
                                    }
                                }
                            }

                            Console.WriteLine("---- les mouvements que les mcnd veullent effectuer: ");
                            foreach (Player ply in orderedPlayers)
                            {
                                Console.Write($"mcnd {ply.ToString()} \t");
                                if (!_safeSpindleIn.ContainsKey(ply.UniqueId))
                                {
                                    Console.Write("\n");
                                }
                                else
                                {
                                    // Only prints what each robot wants to do in this slot; the
                                    // filtered cartouche is not changed here.
                                    IMovement wantedMv = _safeSpindleIn[ply.UniqueId].Movements[(int)CurrentCartIdx - 1];
                                    if (wantedMv != null && wantedMv.Count > 0)
                                        ply.printMyMovements(wantedMv);
                                }
                            }
                            Console.WriteLine("----\n");

                            geoposOut.Clear();
                            all_movIn.Clear();
                            all_movOut.Clear();
                            foreach (Player ply in orderedPlayers)
                            {
                                geoposOut.Add(ply, ply.SpacialLocalization.Clone());

                                // The queue is the cartouche slot object itself, so clearing it
                                // for an inactive player also empties that slot in _safeSpindleIn.
                                // The output lists are the _robotMovements lists, so applied
                                // actions collect there.
                                IMovement mvIn = _safeSpindleIn.ContainsKey(ply.UniqueId) ? _safeSpindleIn[ply.UniqueId].Movements[(int)CurrentCartIdx - 1] : new Movement();
                                if (ply.inStandby || ply.isFrozen || ply.isUnlinked)
                                    mvIn.Clear();

                                all_movIn.Add(ply, mvIn);
                                all_movOut.Add(ply, _robotMovements[ply.UniqueId]);
                            }

                            Console.WriteLine("~~~~~~~~~~ MCND MOV BEGIN");
                            bool hasMoved;
                            // Sweeps in board order. Each robot plays as many head actions as it
                            // can, so one blocked by a robot ahead may get through once that robot
                            // has moved in the same sweep or a later one. Sweeps stop when actions
                            // remain but a full sweep moved nobody.
                            do
                            {
                                hasMoved = false;
                                foreach (Player ply in orderedPlayers)
                                {
                                    if (all_movIn.ContainsKey(ply) && all_movIn[ply].Count != 0)
                                    {
                                        // hasMoved keeps what earlier robots of this sweep did.
                                        bool plyMoved;
                                        do
                                        {
                                            plyMoved = performMovements(ply, ref geoposOut, ref all_movIn, ref all_movOut);
                                            hasMoved |= plyMoved;
                                        } while (plyMoved && all_movIn[ply].Count > 0);
                                    }
                                }

                                if (!hasMoved)
                                    break;
                            } while (all_movIn.Any(e => e.Value.Count > 0));

                            // Handles robots still blocked. A standby at the head sends the robot
                            // to standby; a blocked Move_Ahead or Move_Rear becomes
                            // Hustle_McndFront or Hustle_McndRear. Then one more attempt is made
                            // for the next action. These entries go straight into the recorded
                            // slot, so they come before the robot actions appended below.
                            if (all_movIn.Any(e => e.Value.Count > 0))
                            {
                                Console.WriteLine(">> certains mcnd sont bloqués dans leur déplacement ... ");
                                foreach (Player ply in orderedPlayers)
                                {
                                    if (all_movIn.ContainsKey(ply) && all_movIn[ply].Count != 0)
                                    {
                                        IMovement mvIn = all_movIn[ply];
                                        IMovement mvOut = _spindleInOut[ply.UniqueId].Item2.Movements[(int)CurrentCartIdx - 1];
                                        AnRType anr = mvIn.DefaultIfEmpty(AnRType.Nothing).First();

                                        if (anr == AnRType.Enrichment_Standby)
                                        {
                                            mvIn.RemoveAt(0);
                                            mvOut.Add(anr);
                                            GoStandby(ply, CurrentCartIdx);
                                            Console.WriteLine($"{ply.UniqueId}: go to standby => Enrichment_Standby! ");
                                        }
                                        else if (anr == AnRType.Move_Ahead)
                                        {
                                            mvIn.RemoveAt(0);
                                            mvOut.Add(AnRType.Hustle_McndFront);
                                            Console.WriteLine($"{ply.UniqueId}: can't Move_Ahead => Hustle_McndFront! ");
                                        }
                                        else if (anr == AnRType.Move_Rear)
                                        {
                                            mvIn.RemoveAt(0);
                                            mvOut.Add(AnRType.Hustle_McndRear);
                                            Console.WriteLine($"{ply.UniqueId}: can't Move_Rear => Hustle_McndRear! ");
                                        }

                                        if (mvIn.Count > 0)
                                            performMovements(ply, ref geoposOut, ref all_movIn, ref all_movOut);
                                    }
                                }
                            }
                            Console.WriteLine("~~~~~~~~~~ MCND MOV END");

                            foreach (Player ply in orderedPlayers)
                            {
                                if (_spindleInOut.ContainsKey(ply.UniqueId))
                                {
                                    IMovement mvOut = _spindleInOut[ply.UniqueId].Item2.Movements[(int)CurrentCartIdx - 1];
                                    mvOut.AddRange(_robotMovements[ply.UniqueId]);
                                }
                            }

                            // This broadcast is where each player's real position changes, through
                            // performMovement in GameSequence_RoundRobotMovement.
                            if (!ct.IsCancellationRequested)
                                GameSequencer_BroadcastAndWaitAll(GameSequence_RoundRobotMovement);

                            Console.WriteLine("---- positions aprés traitement des mouvements: ");
                            foreach (Player ply in orderedPlayers)
                                Console.WriteLine($"mcnd {ply.ToString()}");
                            Console.WriteLine("----\n");

                            if (!ct.IsCancellationRequested)
                                await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(_robotMovements, ct);

                            SequenceNext = GameSequenceStep.RoundBoardMovement;
                            break;
                        }

                    case GameSequenceStep.RoundBoardMovement:
                        {
                            Console.WriteLine("\n---- traitement des réactions du terrain °1/2 (pousseurs, nid2poule, laser, presses)\n");

                            _boardMovements.Clear();
                            foreach (Player ply in orderedPlayers)
                                _boardMovements.Add(ply.UniqueId, new Movement());

                            geoposOut.Clear();
                            all_movIn.Clear();
                            all_movOut.Clear();
                            foreach (Player ply in orderedPlayers)
                            {
                                // Cloned from the real positions, which now include this slot's
                                // robot moves.
                                geoposOut.Add(ply, ply.SpacialLocalization.Clone());
                                all_movIn.Add(ply, new Movement());
                                all_movOut.Add(ply, _boardMovements[ply.UniqueId]);
                            }

                            if (_gamePlay.GameBoardSelected.hasPusherTile)
                            {
                                // Pushers act only after slots 2 and 4. Each robot standing on a
                                // linear pusher gets one push, taken from the pusher's exit
                                // direction relative to the robot's facing.
                                if (CurrentCartIdx == CartIdx._2 || CurrentCartIdx == CartIdx._4)
                                {
                                    Console.WriteLine("Pousseurs en actions (aprés les mouvements °2 et °4) ...");
                                    foreach (Player ply in orderedPlayers)
                                    {
                                        Tile pusherTile = _gamePlay.GameBoardSelected.AllTiles
                                            .Where(t => TilesOf.LinearPushers.Contains(t.Type) && ply.LocXY == t.Loc)
                                            .FirstOrDefault();

                                        if (pusherTile != null)
                                        {
                                            Tuple<Cardinal, Cardinal> cardinals = TilesDef.GetCardinalPairFromType(pusherTile.Type);
                                            Windrose pushDir = cardinals.Item2.toWindrose();
                                            AnRType reaction = computePushReaction(pushDir, geoposOut[ply]);
                                            all_movIn[ply].Add(reaction);
                                        }
                                    }

                                    RaiseLogicEvent(new AnimationLogicEventArgs(Animtrack.Pusher, AudioPlayer.Soundtrack.Pusher));

                                    Console.WriteLine("~~~~~~~~~~ BOARD PUSHERS MOV BEGIN");
                                    bool hasMoved;
                                    do
                                    {
                                        hasMoved = false;
                                        foreach (Player ply in orderedPlayers)
                                        {
                                            if (all_movIn.ContainsKey(ply) && all_movIn[ply].Count != 0)
                                            {
                                                hasMoved = false;
                                                do
                                                {
                                                    hasMoved = performBoardMovements(ply, ref geoposOut, ref all_movIn, ref all_movOut);
                                                } while (hasMoved && all_movIn[ply].Count > 0);
                                            }
                                        }

                                        if (!hasMoved)
                                            break;
                                    } while (all_movIn.Any(e => e.Value.Count > 0));

                                    // Pushes still blocked when the sweeps stop are dropped, not
                                    // turned into hustles.
                                    if (all_movIn.Any(e => e.Value.Count > 0))
                                        Console.WriteLine("Il reste des mouvements non traités. Comme ils ne sont pas à l'initiative du joueur, il sont ignorés.");

                                    Console.WriteLine("~~~~~~~~~~ BOARD PUSHERS MOV END");
                                    Console.WriteLine("---- positions temporaire des mcnd aprés action des pousseurs: ");
                                    foreach (Player ply in orderedPlayers)
                                        Console.WriteLine($"mcnd°{ply.UniqueId} {geoposOut[ply].ToString()}");
                                }
                            }

                            // Uses the real positions, not the scratch ones after pushers. The
                            // freeze length depends on energy: 7 or more gives 1, exactly 6 gives
                            // 2, anything lower gives 3. For example, energy 4 freezes for 3.
                            var onPotholes =
                                from t in _gamePlay.GameBoardSelected.AllTiles
                                join p in orderedPlayers on t.Loc equals p.LocXY
                                where t.Type == TileType.Pothole && !p.isFrozen && !p.inStandby
                                select new { ply = p, t };

                            foreach (var onPothole in onPotholes)
                            {
                                AnRType anr = AnRType.Pothole;
                                _boardMovements[onPothole.ply.UniqueId].Add(anr);
                                onPothole.ply.frozenCount = onPothole.ply.Energy >= 7 ? (ushort)1 : onPothole.ply.Energy == 6 ? (ushort)2 : (ushort)3;
                                Console.WriteLine($"{onPothole.ply.UniqueId}: on Pothole => {anr.ToString()}, frozen x{onPothole.ply.frozenCount}");
                            }

                            // Lasers fire only on slots whose integer value is odd. Every laser
                            // tile is tested against every robot, so a robot on two beams gets two
                            // Laser entries. The hit side is the beam direction taken relative to
                            // the robot's facing.
                            if (_gamePlay.GameBoardSelected.hasLaserTile && (int)CurrentCartIdx % 2 == 1)
                            {
                                Console.WriteLine("~~~~~~~~~~ BOARD LASER BEGIN");
                                foreach (Player ply in orderedPlayers)
                                {
                                    foreach (Tile laserTile in _gamePlay.GameBoardSelected.AllTiles.Where(t => TilesOf.LaserWalls.Contains(t.Type)))
                                    {
                                        Tuple<Location, Windrose> obstacle = MainApp.MasterLogic.LocateObstacleOnLaserPath(laserTile);
                                        if (obstacle.Item2 == Windrose.C && ply.LocXY == obstacle.Item1)
                                        {
                                            Windrose laserDir = TilesDef.GetCardinalPairFromType(laserTile.Type).Item2.toWindrose();
                                            AnRType anr = AnRType.Nothing;
                                            int cardinal = (360 + ((int)laserDir * 45 - (int)ply.FacingTo * 45)) % 360;

                                            if (cardinal == 0)
                                                anr = AnRType.Laser_Front;
                                            if (cardinal == 90)
                                                anr = AnRType.Laser_Left;
                                            if (cardinal == 180)
                                                anr = AnRType.Laser_Rear;
                                            if (cardinal == 270)
                                                anr = AnRType.Laser_Right;

                                            _boardMovements[ply.UniqueId].Add(anr);
                                            Console.WriteLine($"{ply.UniqueId}: is on LASER path => {anr.ToString()}");
                                        }
                                    }
                                }
                                Console.WriteLine("~~~~~~~~~~ BOARD LASER END");
                                RaiseLogicEvent(new AnimationLogicEventArgs(Animtrack.Laser, AudioPlayer.Soundtrack.Laser));
                            }

                            foreach (Player ply in orderedPlayers)
                            {
                                // Every player in orderedPlayers has an entry here, because one
                                // was created for each player still in the quest at
                                // RoundRequireCartouche.
                                IMovement mvOut = _spindleInOut[ply.UniqueId].Item2.Movements[(int)CurrentCartIdx - 1];
                                mvOut.AddRange(_boardMovements[ply.UniqueId]);
                            }

                            Console.WriteLine("---- positions aprés traitement des mouvements: ");
                            foreach (Player ply in orderedPlayers)
                                Console.WriteLine($"mcnd {ply.ToString()}");
                            Console.WriteLine("----\n");

                            // The board effects reach the real players here; the same callback
                            // serves both board phases.
                            GameSequencer_BroadcastAndWaitAll(GameSequence_RoundBoardMovement);
                            await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(_boardMovements, ct);

                            SequenceNext = GameSequenceStep.RoundBoardLastStep;
                            break;
                        }

                    case GameSequenceStep.RoundBoardLastStep:
                        {
                            Console.WriteLine("\n---- traitement des réactions du terrain °2/2 (convoyeurs, clefs et lois)\n");

                            _boardMovements.Clear();
                            foreach (Player ply in orderedPlayers)
                                _boardMovements.Add(ply.UniqueId, new Movement());

                            geoposOut.Clear();
                            all_movIn.Clear();
                            all_movOut.Clear();
                            foreach (Player ply in orderedPlayers)
                            {
                                geoposOut.Add(ply, ply.SpacialLocalization.Clone());
                                all_movIn.Add(ply, new Movement());
                                all_movOut.Add(ply, _boardMovements[ply.UniqueId]);
                            }

                            if (_gamePlay.GameBoardSelected.hasConveyorTile)
                            {
                                Console.WriteLine("Convoyeurs en action ...");
                                RaiseLogicEvent(new AnimationLogicEventArgs(Animtrack.Conveyor, AudioPlayer.Soundtrack.Conveyor));

                                Console.WriteLine("~~~~~~~~~~ BOARD CONVEYORS MOV BEGIN");
                                // Moves each robot at most one conveyor tile per slot. In each
                                // pass every robot still listed that stands on a conveyor queues
                                // its translation and turn. Robots whose queue emptied, or that
                                // never had one, leave the list; blocked robots lose their
                                // leftovers and retry on the next pass from their scratch tile.
                                // Passes repeat while something moved and any robot is still
                                // listed.
                                List<Player> conveyedPlayers = new List<Player>(orderedPlayers);
                                bool anyConveyed;
                                do
                                {
                                    anyConveyed = false;
                                    foreach (Player ply in conveyedPlayers)
                                    {
                                        Tile conveyorTile = _gamePlay.GameBoardSelected.AllTiles
                                            .Where(t => TilesOf.AllConveyors.Contains(t.Type) && geoposOut[ply].LocXY == t.Loc)
                                            .FirstOrDefault();

                                        if (conveyorTile != null)
                                        {
                                            Tuple<AnRType, AnRType> reaction = computeConveyReaction(conveyorTile, geoposOut[ply]);
                                            if (reaction.Item1 != AnRType.Nothing)
                                                all_movIn[ply].Add(reaction.Item1);
                                            if (reaction.Item2 != AnRType.Nothing)
                                                all_movIn[ply].Add(reaction.Item2);
                                        }

                                        if (all_movIn.ContainsKey(ply) && all_movIn[ply].Count != 0)
                                        {
                                            bool hasMoved = false;
                                            do
                                            {
                                                hasMoved = performBoardMovements(ply, ref geoposOut, ref all_movIn, ref all_movOut);
                                                anyConveyed = anyConveyed || hasMoved;
                                            } while (hasMoved && all_movIn[ply].Count > 0);
                                        }
                                    }

                                    foreach (Player ply in orderedPlayers)
                                    {
                                        if (all_movIn[ply].Count == 0)
                                            conveyedPlayers.Remove(ply);
                                        else
                                            all_movIn[ply].Clear();
                                    }
                                } while (anyConveyed && conveyedPlayers.Count > 0);

                                if (all_movIn.Any(e => e.Value.Count > 0))
                                    Console.WriteLine("Il reste des mouvements non traités. Comme ils ne sont pas à l'initiative du joueur, il sont ignorés.");

                                Console.WriteLine("~~~~~~~~~~ BOARD CONVEYORS MOV END");
                                Console.WriteLine("---- positions temporaires des mcnd aprés réaction des convoyeurs: ");
                                foreach (Player ply in orderedPlayers)
                                    Console.WriteLine($"mcnd°{ply.UniqueId} {geoposOut[ply].ToString()}");
                            }

                            // Energisers and laws use LocXY, which still holds the position from
                            // before this step's conveyor moves; those moves reach the players
                            // only through the broadcast at the end of the step.
                            if (CurrentCartIdx == CartIdx._5)
                            {
                                var onEnergisers =
                                    from t in _gamePlay.GameBoardSelected.AllTiles
                                    join p in orderedPlayers on t.Loc equals p.LocXY
                                    where (t.Type == TileType.Energiser_1 || t.Type == TileType.Energiser_2) && !p.isFrozen && !p.inStandby
                                    select new { p, t };

                                foreach (var onEnergiser in onEnergisers)
                                {
                                    AnRType anr = onEnergiser.t.Type == TileType.Energiser_1 ? AnRType.Enrichment_Energiser1 : AnRType.Enrichment_Energiser2;
                                    _boardMovements[onEnergiser.p.UniqueId].Add(anr);
                                    Console.WriteLine($"{onEnergiser.p.UniqueId}: on energiser => {anr.ToString()}");
                                }
                            }

                            foreach (Player ply in orderedPlayers)
                            {
                                if (CurrentCartIdx == CartIdx._5)
                                {
                                    LawAcq newLaw = RefreshQuestStatus(ply);
                                    if (newLaw != LawAcq.nothing)
                                    {
                                        if ((newLaw & LawAcq.red) == LawAcq.red)
                                            _boardMovements[ply.UniqueId].Add(AnRType.Enrichment_LawRed);
                                        if ((newLaw & LawAcq.green) == LawAcq.green)
                                            _boardMovements[ply.UniqueId].Add(AnRType.Enrichment_LawGreen);
                                        if ((newLaw & LawAcq.blue) == LawAcq.blue)
                                            _boardMovements[ply.UniqueId].Add(AnRType.Enrichment_LawBlue);
                                    }
                                }

                                // A robot holding all three laws gets the quest-achieved entry,
                                // and its freeze and standby counters are left unchanged.
                                if (_gamePlay.PlyTracking.AllLawsAcquired(ply.UniqueId))
                                {
                                    questAchievedThisRound = true;
                                    _boardMovements[ply.UniqueId].Add(AnRType.Enrichment_QuestAchieved);
                                }
                                else
                                {
                                    if (ply.isFrozen)
                                        ply.frozenCount -= 1;

                                    // A robot in standby counts down and wakes at 0; one that is
                                    // awake with energy below 1 goes into standby for a length set
                                    // by the current slot.
                                    if (ply.inStandby)
                                    {
                                        ply.Standby -= 1;
                                        if (ply.Standby == 0)
                                            _boardMovements[ply.UniqueId].Add(AnRType.Enrichment_WakeUp);
                                    }
                                    else if (ply.Energy < 1)
                                    {
                                        GoStandby(ply, CurrentCartIdx);
                                        _boardMovements[ply.UniqueId].Add(AnRType.Enrichment_Standby);
                                    }
                                }
                            }

                            foreach (Player ply in orderedPlayers)
                            {
                                IMovement mvOut = _spindleInOut[ply.UniqueId].Item2.Movements[(int)CurrentCartIdx - 1];
                                mvOut.AddRange(_boardMovements[ply.UniqueId]);
                            }

                            GameSequencer_BroadcastAndWaitAll(GameSequence_RoundBoardMovement);
                            await GameSequencer_BroadcastToReplicatorsBoardAndWaitForReply(_boardMovements, ct);

                            // Done after the broadcast, so the strategies still receive the
                            // dropping player's final movements.
                            foreach (Player ply in orderedPlayers)
                            {
                                if (ply.questDropped)
                                    ply.removeFromTheGameBoard();
                            }

                            Console.WriteLine("---- positions aprés traitement des mouvements: ");
                            foreach (Player ply in orderedPlayers)
                                Console.WriteLine($"mcnd {ply.ToString()}");
                            Console.WriteLine("----\n");

                            // Robots whose quest ended leave the movement order at once; the
                            // broadcast after this still reaches them as competitor updates.
                            orderedPlayers.RemoveAll(p => p.questEnded);

                            GameSequencer_BroadcastAndWaitAll(GameSequence_RoundCompetitorsUpdates);
                            SequenceNext = GameSequenceStep.RoundBoardAction;
                            break;
                        }

                    case GameSequenceStep.RoundBoardAction:
                        {
                            Console.WriteLine("\n---- actions du plateau (basculements?)\n");
                            actionToPerform = null;

                            // Counts robots on Board_Swap tiles: an odd count swaps the board and
                            // an even count, zero included, does not. For example, one robot on a
                            // swap tile swaps, but two cancel each other out.
                            int swapTilesCount =
                                (from t in _gamePlay.GameBoardSelected.AllTiles
                                 from p in orderedPlayers
                                 where t.Loc == p.LocXY && t.Type == TileType.Board_Swap
                                 select new { p, t }).Count();

                            if (swapTilesCount % 2 != 0)
                            {
                                GamePlay.BoardSwapAction swapAction = new GamePlay.BoardSwapAction(_gamePlay.CurrentBoardIndex, _gamePlay.NextBoardIndex);
                                Console.WriteLine("Perform Board Swap Action from " + swapAction.fromBoardIndex + " to " + swapAction.toBoardIndex + " .");

                                // The same event args are raised three times: with the action's
                                // initial step, with During, and with After once the new board is
                                // selected. The sleeps block the sequencer for two seconds on each
                                // side, and cancellation is checked only after the first.
                                actionToPerform = swapAction;
                                BoardActionLogicEventArgs boardActionArgs = new BoardActionLogicEventArgs(swapAction);
                                RaiseLogicEvent(boardActionArgs);
                                Thread.Sleep(2000);

                                if (ct.IsCancellationRequested)
                                    break;

                                swapAction._ActionStep = GamePlay.BoardSwapAction.ActionStep.During;
                                RaiseLogicEvent(boardActionArgs);
                                _gamePlay.SelectBoard(swapAction.toBoardIndex);
                                swapAction._ActionStep = GamePlay.BoardSwapAction.ActionStep.After;
                                RaiseLogicEvent(boardActionArgs);

                                GameSequencer_BroadcastAndWaitAll(GameSequence_RoundBoardAction);
                                Thread.Sleep(2000);
                            }

                            SequenceNext = GameSequenceStep.RoundNext;
                            break;
                        }

                    case GameSequenceStep.RoundNext:
                        // Play moves on to the next slot until slot 5. After that a quest win this
                        // round takes priority, then the end of the game, then a new round.
                        if (CurrentCartIdx < CartIdx._5)
                            SequenceNext = GameSequenceStep.RoundRobotMovement;
                        else if (questAchievedThisRound)
                            SequenceNext = GameSequenceStep.QuestAchieved;
                        else if (allTheMcndHaveEndedTheQuest)
                            SequenceNext = GameSequenceStep.Finalisation;
                        else
                            SequenceNext = GameSequenceStep.RoundRequireCartouche;

                        refreshOrderedPlayers();
                        break;

                    case GameSequenceStep.QuestAchieved:
                        GameSequencer_BroadcastAndWaitAll(GameSequence_QuestAchieved);
                        if (allTheMcndHaveEndedTheQuest)
                            SequenceNext = GameSequenceStep.Finalisation;
                        else
                            SequenceNext = GameSequenceStep.RoundRequireCartouche;
                        break;

                    case GameSequenceStep.Finalisation:
                        _gamePlay.PlyTracking.Stop();
                        GameSequencer_BroadcastAndWaitAll(GameSequence_Finalisation);
                        // Setting Sequence to Undefined makes this the last pass of the loop.
                        Sequence = GameSequenceStep.Undefined;
                        SequenceNext = GameSequenceStep.Undefined;
                        ActiveStep = GameStep.Ended;
                        break;

                    default:
                        break;
                }
            }

            // A cancelled game ends in Ended with no finalisation callbacks.
            if (ct.IsCancellationRequested)
            {
                Sequence = GameSequenceStep.Undefined;
                ActiveStep = GameStep.Ended;
            }
        }

        public void GameSequence_Initialisation(IStrategy playerStrategy, ushort playerId)
        {
            // Every parallel callback writes the same 0, and the strategies receive a null
            // context.
            TourDeJeu = 0;
            IQuestContext ctx = null;
            playerStrategy.onGameInitialisation(ctx);
        }

        /// <summary>
        /// Every board is declared to each strategy with its index in AllBoards order, not only the
        /// selected board.
        /// </summary>
        public void GameSequence_InitDeclareBoard(IStrategy playerStrategy, ushort playerId)
        {
            ushort _Idx = 0;
            foreach (Board board in _gamePlay.AllBoards)
            {
                ushort width = (ushort)board.Width;
                ushort height = (ushort)board.Height;
                List<ITile> tilesList = new List<ITile>(board.AllTiles.Count);
                foreach (Tile tile in board.AllTiles)
                {
                    tilesList.Add(tile);
                }

                playerStrategy.onInitDeclareBoard(_Idx, width, height, tilesList);
                _Idx++;
            }
        }

        private static int? idxAvatar = null;
        public void GameSequence_InitPlayerFeatures(IStrategy playerStrategy, ushort playerId)
        {
            // Gives avatar models 1 to 8, spread by id and the random offset. For example, id 5
            // with offset 6 gives 11 % 8 = 3, so model 4. The strategy may replace the avatar
            // through ref before it is stored on the player.
            int avatarModel = (playerId + (int)idxAvatar) % 8;
            avatarModel = Math.Max(1, Math.Min(8, 1 + avatarModel));
            IAvatar playerAvatar = new Avatar(playerId, avatarModel);

            playerStrategy.onInitPlayerFeatures(ref playerAvatar);
            _playersHub.Players[playerId].Avatar = playerAvatar;
        }

        public void GameSequence_InitStartLocation(IStrategy playerStrategy, ushort playerId)
        {
            Location startLoc = null;
            Windrose startFacing = Windrose.C;

            // Each pass generates a suggested start under the lock and offers it to the strategy.
            // A pass with no free location stops with nothing chosen. The ninth pass stops right
            // after generating a suggestion, so the strategy is asked at most eight times and the
            // player is placed only if an earlier pass succeeded.
            for (int retry = 1; retry <= 9; retry++)
            {
                lock (thisLock)
                {
                    List<Location> plyLocationsList = PlayersLocationList(0);

                    if (!_gamePlay.GenerateRobotLocation(plyLocationsList, out startLoc, out startFacing))
                    {
                        System.Diagnostics.Trace.WriteLine("There is no free location for robot!!!");

                        startLoc = null;
                        startFacing = Windrose.C;

                        break;
                    }

                    if (retry == 9)
                        break;
                }

                uint width = _gamePlay.GameBoardSelected.Width;
                uint height = _gamePlay.GameBoardSelected.Height;
                // The indices offered are every cell of the selected board, minus cells that have
                // any entry in AllTiles and cells occupied by a placed player. The conversion to
                // ushort throws OverflowException for indices above 65535.
                List<int> allIdxTiles = Enumerable.Range(0, (int)(width * height)).ToList();

                List<int> usedTiles = _gamePlay.GameBoardSelected.AllTiles
                    .ToList()
                    .Select(t => (int)_gamePlay.GameBoardSelected.fromXYtoIndex(t.Loc.X, t.Loc.Y))
                    .ToList();
                allIdxTiles.RemoveAll(t => usedTiles.Contains(t));

                IEnumerable<Player> playersOccuped = _playersHub.Players.Values
                    .ToList()
                    .Where(p => p.LocXY != null && p.LocXY.X > 0 & p.LocXY.Y > 0);
                List<uint> plyXY = playersOccuped
                    .Select(t => _gamePlay.GameBoardSelected.fromXYtoIndex(t.LocXY.X, t.LocXY.Y))
                    .ToList();
                allIdxTiles.RemoveAll(t => plyXY.Contains((uint)t));

                List<ushort> listIdx = allIdxTiles
                    .Select(x => UInt16.Parse(x.ToString()))
                    .ToList();

                playerStrategy.onInitStartLocation(listIdx, ref startLoc, ref startFacing);
                // A start outside the offered cells spends one pass and asks again.
                if (!listIdx.Contains((ushort)_gamePlay.GameBoardSelected.fromXYtoIndex(startLoc.X, startLoc.Y)))
                {
                    System.Console.WriteLine($"/!\\ InitStartLocation, le joueur {playerId} à choisi un positionement hors de la game proposé! {startLoc.ToString()} {startFacing.ToString()}");
                    continue;
                }

                // Availability is checked again under the lock, ignoring this player's own
                // location, because another player may have taken the cell since the indices were
                // offered.
                lock (thisLock)
                {
                    if (_gamePlay.isTileAvailableForLocation(PlayersLocationList(playerId), startLoc))
                    {
                        _playersHub.Players[playerId].LocXY = startLoc;
                        _playersHub.Players[playerId].FacingTo = startFacing;
                        System.Console.WriteLine($"InitStartLocation, le joueur {playerId} à choisi {startLoc.ToString()} {startFacing.ToString()}");
                        break;
                    }
                }

                System.Console.WriteLine($"/!\\ InitStartLocation, le joueur {playerId} à choisi un positionement déja occupé! {startLoc.ToString()} {startFacing.ToString()}");
            }

            // A player with no start location is unplugged from the hub and left out of the game.
            if (startLoc == null || _playersHub.Players[playerId].SpacialLocalization.LocXY == null)
            {
                System.Console.WriteLine($"\n/!\\ InitStartLocation, le joueur {playerId} ne s'est pas positioné, il est exclu du jeu!\n");
                _playersHub.UnplugPlayer(playerId);
                return;
            }

            _mcndLocalizations[playerId] = _playersHub.Players[playerId].SpacialLocalization;
            System.Console.WriteLine($"InitStartLocation, le joueur {playerId} est maintenant positioné {_playersHub.Players[playerId].LocXY.ToString()} {_playersHub.Players[playerId].FacingTo.ToString()}");
        }

        public void GameSequence_InitDeclareCompetitors(IStrategy playerStrategy, ushort playerId)
        {
            ICompetitorsList competitorsList = _playersHub.Competitors;
            playerStrategy.onInitDeclareCompetitors(competitorsList);
        }


        /// <summary>
        /// Sends the three law tile locations placed at the previous step, in red, green, blue
        /// order.
        /// </summary>
        public void GameSequence_InitThreeLawsOfRoboticsTilesLocations(IStrategy playerStrategy, ushort playerId)
        {
            playerStrategy.onInitThreeLawsOfRoboticsTilesLocations(
                _gamePlay.LawTilesLoc[TileType.Law_Red],
                _gamePlay.LawTilesLoc[TileType.Law_Green],
                _gamePlay.LawTilesLoc[TileType.Law_Blue]);
        }

        public void GameSequence_QuestStart(IStrategy playerStrategy, ushort playerId)
        {
            playerStrategy.onQuestStart();
        }

        public void GameSequence_RoundRequireCartouche(IStrategy playerStrategy, ushort playerId)
        {
            // Five empty slots that the simulation later fills with the movements actually
            // applied.
            ICartouche pushCartouche = new Cartouche();
            {
                // init default cartouche
                pushCartouche.Movements.Add(new Movement());
                pushCartouche.Movements.Add(new Movement());
                pushCartouche.Movements.Add(new Movement());
                pushCartouche.Movements.Add(new Movement());
                pushCartouche.Movements.Add(new Movement());
            }
            ICartouche spindleCartouche = new Cartouche();
            // The strategy supplies its own cartouche through out, so the instance created just
            // above is replaced.
            playerStrategy.onRoundRequireCartouche(out spindleCartouche);

            // The callbacks run in parallel, so adds are serialised. A second add for the same
            // player throws ArgumentException.
            lock (thisLock)
            {
                _spindleInOut.Add(playerId, new Tuple<ICartouche, ICartouche>(spindleCartouche, pushCartouche));
            }
        }

        public void GameSequence_RoundRobotMovement(IStrategy playerStrategy, ushort playerId)
        {
            // The strategy is shown every robot's movements; then only this player's entry is
            // applied to its real position.
            playerStrategy.onRoundRobotMovements(_robotMovements);

            if (this._playersHub.Players != null && _robotMovements.ContainsKey(playerId))
                this._playersHub.Players[playerId].performMovement(_robotMovements[playerId]);
        }

        public void GameSequence_RoundBoardMovement(IStrategy playerStrategy, ushort playerId)
        {
            playerStrategy.onRoundBoardMovements(_boardMovements);

            if (this._playersHub.Players != null && _boardMovements.ContainsKey(playerId))
                this._playersHub.Players[playerId].performMovement(_boardMovements[playerId]);
        }

        public void GameSequence_RoundCompetitorsUpdates(IStrategy playerStrategy, ushort playerId)
        {
            ICompetitorsList competitorsList = _playersHub.Competitors;
            playerStrategy.onRoundCompetitorsUpdates(competitorsList);
        }

        public void GameSequence_RoundBoardAction(IStrategy playerStrategy, ushort playerId)
        {
            if (this.actionToPerform != null)
            {
                playerStrategy.onRoundBoardAction(this.actionToPerform);
            }
        }
        
        public void GameSequence_QuestAchieved(IStrategy playerStrategy, ushort playerId)
        {
            // Lists every tracked player who holds all three laws, including winners of earlier
            // rounds.
            List<ushort> allWinnersIdList = _gamePlay.PlyTracking
                .Where((q) => { return q.Value.AllLawsAcquired == true; })
                .Select((q) => { return q.Key; })
                .ToList();
            playerStrategy.onQuestAchieved(allWinnersIdList);
        }

        public void GameSequence_Finalisation(IStrategy playerStrategy, ushort playerId)
        {
            playerStrategy.onGameFinalisation();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the owned resources only on the first call, and only when called from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (_gameTask != null)
                    _gameTask.Dispose();
                if (_gameCToken != null)
                    _gameCToken.Dispose();
                _continueParty.Dispose();
            }

            disposed = true;
        }
    }
}
