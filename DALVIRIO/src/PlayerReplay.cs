/*
 * Plays a fixed script for one player: each game callback is answered with hard-coded choices
 * selected by UniqueId, and each callback is recorded through _replayArch. Every handler opens a
 * log entry with its event type, may sleep, logs its arguments, and then closes the entry.
 * onQuestStart rebuilds _spindle and resets _roundCount. onRoundRequireCartouche then hands those
 * cartouches out one per call, in order, and switches to a five-movement fallback once the list is
 * used up. Start location and facing are also fixed per id, so ids 1, 2 and 3 each follow their
 * own script.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System;
using DR2DSTG_LIB;
using TORRERIA;
using TORRERIA.AnR;
using DR2DSTG_LIB.Strategy;

namespace DALVIRIO
{
    /// <summary>
    /// Acts both as a Player and as the IStrategy that receives the engine's callbacks; every
    /// interface member is implemented explicitly, so it is reached only through an IStrategy
    /// reference.
    /// </summary>
    public class PlayerReplay : Player, IStrategy
    {
        /// <summary>
        /// Index of the next cartouche to hand out from _spindle; it is set to zero at quest start
        /// and incremented on every cartouche request.
        /// </summary>
        protected int _roundCount;
        /// <summary>
        /// Ordered cartouches for the current quest, one per round, rebuilt in onQuestStart.
        /// </summary>
        protected List<ICartouche> _spindle = new List<ICartouche>();

        /// <summary>
        /// Not public, so instances come from Create.
        /// </summary>
        protected PlayerReplay(ushort id) : base(id)
        {
        }

        /// <summary>
        /// Factory that returns the new strategy typed as its Player base.
        /// </summary>
        public static Player Create(ushort id)
        {
            return new PlayerReplay(id);
        }

 #region iStrategy Membres

        /// <summary>
        /// Auto-property that only stores the token; nothing in this class reads it.
        /// </summary>
        System.Threading.CancellationToken IStrategy.CommonCancellationToken
        {
            get;
            set;
        }

        /// <summary>
        /// Runs the base performInitialisation inside the GAME_INITIALISATION log entry, so
        /// anything it does happens between logOpen and logClose.
        /// </summary>
        void IStrategy.onGameInitialisation(IQuestContext questContext)
        {
            _replayArch.logOpen(StrategyEventsType.GAME_INITIALISATION);
            performInitialisation();
            Thread.Sleep(200);
            _replayArch.logClose(); 
        }

        /// <summary>
        /// Only records the board declaration; no board data is kept here.
        /// </summary>
        void IStrategy.onInitDeclareBoard(ushort boardIdx, ushort boardWidth, ushort boardHeight, List<ITile> boardContraintTiles)
        {
            _replayArch.logOpen(StrategyEventsType.INITIALISATION__DECLARE_BOARD);
            Thread.Sleep(200);
            _replayArch.logArgs(boardIdx, boardWidth, boardHeight, boardContraintTiles);
            _replayArch.logClose();
        }

        /// <summary>
        /// Records the avatar without changing it, although it is passed by ref.
        /// </summary>
        void IStrategy.onInitPlayerFeatures(ref IAvatar avatar)
        {
            _replayArch.logOpen(StrategyEventsType.INITIALISATION__PLAYER_FEATURES);
            Thread.Sleep(200);
            _replayArch.logArgs(avatar);
            _replayArch.logClose();
        }

        void IStrategy.onInitStartLocation(List<ushort> availableTiles, ref Location myLocation, ref Windrose myFacing)
        {
            _replayArch.logOpen(StrategyEventsType.INITIALISATION__START_LOCALTION);
            // Ids 3, 1 and 2 overwrite the ref arguments with fixed positions. Any other id leaves
            // the caller's values unchanged and only waits 50 ms, so the values logged afterwards
            // are the ones passed in.
            switch (UniqueId)
            {
               
                case 3:
                    myLocation = new Location(4, 11);
                    myFacing = Windrose.West;
                    break;
                case 1:
                    
                    myLocation = new Location(6, 5);
                    myFacing = Windrose.NorthWest;
                    break;
                case 2:
                    myLocation = new Location(9, 1);
                    myFacing = Windrose.North;
                    break;
                default:
                    Thread.Sleep(50);
                    break;
            }
            _replayArch.logArgs(myLocation, myFacing);
            _replayArch.logClose();
        }


        /// <summary>
        /// Observer only: logs the competitors list and keeps no copy.
        /// </summary>
        void IStrategy.onInitDeclareCompetitors(ICompetitorsList competitors)
        {
            _replayArch.logOpen(StrategyEventsType.INITIALISATION__DECLARE_COMPETITORS);
            Thread.Sleep(50);
            _replayArch.logArgs(competitors);
            _replayArch.logClose();
        }

        /// <summary>
        /// Logs the three law tile locations without storing them.
        /// </summary>
        void IStrategy.onInitThreeLawsOfRoboticsTilesLocations(Location law1TileLoc, Location law2TileLoc, Location law3TileLoc)
        {
            _replayArch.logOpen(StrategyEventsType.INITIALISATION__3_TILES_LOCATIONS );
            Thread.Sleep(75);
            _replayArch.logArgs(law1TileLoc, law2TileLoc, law3TileLoc);
            _replayArch.logClose();
        }

        void IStrategy.onQuestStart()
        {
            _replayArch.logOpen(StrategyEventsType.QUEST__ON_START);

            // Both resets are needed so that a second quest replays from the first cartouche,
            // instead of continuing the count or appending to the previous quest's list.
            _roundCount = 0;
            _spindle.Clear();

            Cartouche cc = null;
            // Id 3 gets one cartouche and id 1 gets three; id 2 and every other id share the
            // default branch, which also builds three. Each scripted cartouche holds five
            // movements.
            switch (UniqueId)
            {
                case 3:
                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_DX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_DX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_SX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    _spindle.Add(cc);
                    break;

                case 1:
                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.SAUTER_A_CLOCHE_PIED, AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.VIREUR_D_ANGLE_45_DX, AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_DX));
                    _spindle.Add(cc);


                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    _spindle.Add(cc);

                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.VIREUR_D_ANGLE_45_DX, AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.LEVER_COURIR_SAUTER_NO_PREREQUIS));
                    cc.Movements.Add(new Movement(AnRType.LEVER_COURIR_SAUTER_NO_PREREQUIS));
                    _spindle.Add(cc);
                    break;

                // Case 2 shares the default branch, so ids outside 1 to 3 still get a full
                // three-round script here, though they have no fixed start location.
                case 2:
                default:
                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_DX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_DX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    _spindle.Add(cc);

                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    _spindle.Add(cc);

                    cc = new Cartouche();
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_DX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE, AnRType.VIREUR_D_ANGLE_45_SX));
                    cc.Movements.Add(new Movement(AnRType.TCHAO_PAUSE));
                    _spindle.Add(cc);
                    break;
            }
            Thread.Sleep(20);
            this._replayArch.logClose();
        }


        void IStrategy.onRoundRequireCartouche( out ICartouche cartouche)
        {
            _replayArch.logOpen(StrategyEventsType.ROUND__REQUIRE_CARTOUCHE);
            // For example, with id 3 the count is 1: the first call gets _spindle[0], and the
            // second call sees 1 >= 1 and gets the fallback. The >= test also covers later calls,
            // where the counter is already past the end.
            if(_roundCount >= _spindle.Count)
            {
                // A new fallback cartouche is built on every call with five parameterless
                // movements, the same length as the scripted ones.
                cartouche = new Cartouche();
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
            }
            else
            {
                // Hands out the instance stored in _spindle itself, since Cartouche is a reference
                // type, so any change the caller makes to it stays in the list.
                cartouche = _spindle[_roundCount];
            }
            // Incremented in both branches, so the counter keeps growing after the list is
            // exhausted.
            _roundCount++;


            Thread.Sleep(300);
            _replayArch.logArgs( cartouche);
            _replayArch.logClose();
        }


        /// <summary>
        /// Observer only: logs the robots' movements for the round and keeps no state.
        /// </summary>
        void IStrategy.onRoundRobotMovements(Dictionary<ushort, IMovement> movements)
        {
            _replayArch.logOpen(StrategyEventsType.ROUND__ROBOT_MOVEMENT );
            Thread.Sleep(200);
            _replayArch.logArgs(movements);
            _replayArch.logClose();
        }

        /// <summary>
        /// Same as the robot handler, but for board movements.
        /// </summary>
        void IStrategy.onRoundBoardMovements(Dictionary<ushort, IMovement> movements)
        {
            _replayArch.logOpen(StrategyEventsType.ROUND__BOARD_MOVEMENT);
            Thread.Sleep(200);
            _replayArch.logArgs(movements);
            _replayArch.logClose();
        }

        void IStrategy.onRoundCompetitorsUpdates(ICompetitorsList competitors)
        {
            _replayArch.logOpen(StrategyEventsType.ROUND__COMPETITORS_UPDATES);
            Thread.Sleep(10);
            _replayArch.logArgs(competitors);
            _replayArch.logClose();
        }

        /// <summary>
        /// Unlike the other handlers, this one has no sleep between opening and closing the entry.
        /// </summary>
        void IStrategy.onRoundBoardAction(IBoardAction boardAction)
        {
            _replayArch.logOpen(StrategyEventsType.ROUND__BOARD_ACTION);
            _replayArch.logArgs(boardAction);
            _replayArch.logClose();
        }

        void IStrategy.onQuestAchieved(List<ushort> questAchivedForThem)
        {
            _replayArch.logOpen(StrategyEventsType.QUEST__ON_ACHIEVED);
            // The first branch runs only while the base flag says this player has not yet finished
            // and its id is in the list. If other ids are also listed, it prints the finished
            // message; if its id is alone, it prints the win message.
            if (!base.questAchieved && questAchivedForThem.Contains(UniqueId ))
            {
                if (questAchivedForThem.Count > 1)
                {
                    Console.WriteLine(string.Format("{0} : enfin! j'ai fini!", UniqueId));
                }
                else
                {
                    Console.WriteLine(string.Format("{0} : Youpi! j'ai gagné!", UniqueId));
                }
            }
            else if (questAchivedForThem != null && questAchivedForThem.Count > 0)
            {
                Console.WriteLine(string.Format("{0} : Bravo N°{1}!", UniqueId, questAchivedForThem.Last()));
            }
            Thread.Sleep(200);
            // The list is logged after the console messages.
            _replayArch.logArgs(questAchivedForThem);
            _replayArch.logClose();
        }

        /// <summary>
        /// Finalisation only writes a log entry; _spindle and _roundCount keep their values until
        /// the next onQuestStart.
        /// </summary>
        void IStrategy.onGameFinalisation()
        {
            _replayArch.logOpen(StrategyEventsType.GAME_FINALISATION);
            Thread.Sleep(33);
            _replayArch.logClose();
        }
#endregion

    }
}
