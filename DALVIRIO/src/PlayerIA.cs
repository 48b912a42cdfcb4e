/*
 * Implements a random-move robot driven through IStrategy callbacks. Every callback wraps its work
 * in _replayArch.logOpen and logClose and logs its arguments in between, giving one replay entry
 * per event. Initialisation resets the inherited state and the law list, and the law tile
 * locations are kept sorted by distance from the robot. Each round request returns a cartouche of
 * five movements, planned on a copy of the robot's position. The round movement callbacks only
 * pause the thread, and the quest callback prints a message that depends on who finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using TORRERIA;
using TORRERIA.AnR;

using DR2DSTG_LIB.Strategy;

namespace DALVIRIO
{
    /// <summary>
    /// Already existing IA who used to control one or more robot pawn in the game.
    /// Stand { Implements } IStrategy interface.
    /// </summary>
    public class PlayerIA : Player, IStrategy
    {
        /// <summary>
        /// Only ThreeLaws changes the cartouche produced; reset to None at construction and at game
        /// initialisation.
        /// </summary>
        protected LawAcq _lawAcq;
        /// <summary>
        /// Law tile locations, nearest first once the law callback has run; the capacity of 3 is
        /// only an initial size.
        /// </summary>
        protected List<Location> _locLaw123;

        /// <summary>
        /// One generator per robot, created with the default seed.
        /// </summary>
        private Random random = new Random();

        protected PlayerIA(ushort id)
            : base(id)
        {
            _lawAcq = LawAcq.None;
            _locLaw123 = new List<Location>(3);
        }
        /// <summary>
        /// Factory that returns the base type, since the constructor is protected.
        /// </summary>
        public static Player Create(ushort id)
        {
            return new PlayerIA(id);
        }

        #region IStrategy interface

        /// <summary>
        /// Explicit implementation with its own storage, separate from
        /// Player.CommonCancellationToken.
        /// </summary>
        CancellationToken IStrategy.CommonCancellationToken
        {
            get;
            set;
        }

        /// <summary>
        /// The log entry is opened before the reset so it encloses it. Clearing _locLaw123 stops a
        /// previous game's law locations from piling up with the next three.
        /// </summary>
        void IStrategy.onGameInitialisation(IQuestContext questContext)
        {
            _replayArch.logOpen(StrategyEventsType.GameInitialisation);

            performInitialisation();
            this._lawAcq = LawAcq.None;
            _locLaw123.Clear();

            _replayArch.logClose();
        }

        void IStrategy.onInitDeclareBoard(ushort boardIdx, ushort boardWidth, ushort boardHeight, List<ITile> boardContraintTiles)
        {
            _replayArch.logOpen(StrategyEventsType.InitDeclareBoard);
            _replayArch.logArgs(boardIdx, boardWidth, boardHeight, boardContraintTiles);
            _replayArch.logClose();
        }

        void IStrategy.onInitPlayerFeatures(ref IAvatar avatar)
        {
            _replayArch.logOpen(StrategyEventsType.InitPlayerFeatures);

            // For example, UniqueId 3 gives "Selrerel IA 03". avatar must not be null.
            avatar.Pseudo = String.Format("Selrerel IA {0:00}", UniqueId);

            _replayArch.logArgs(avatar);
            _replayArch.logClose();
        }

        /// <summary>
        /// Leaves myLocation and myFacing as received and only logs them.
        /// </summary>
        void IStrategy.onInitStartLocation(List<ushort> availableTiles, ref TORRERIA.Location myLocation, ref TORRERIA.Windrose myFacing)
        {
            _replayArch.logOpen(StrategyEventsType.InitStartLocation);

            _replayArch.logArgs(myLocation, myFacing);
            _replayArch.logClose();
        }

        void IStrategy.onInitDeclareCompetitors(ICompetitorsList competitors)
        {
            _replayArch.logOpen(StrategyEventsType.InitDeclareCompetitors);
            _replayArch.logArgs(competitors);
            _replayArch.logClose();
        }

        void IStrategy.onInitThreeLawsOfRoboticsTilesLocations(
            TORRERIA.Location law1TileLoc,
            TORRERIA.Location law2TileLoc,
            TORRERIA.Location law3TileLoc)
        {
            _replayArch.logOpen(StrategyEventsType.InitThreeLawsOfRoboticsTilesLocations);

            // The three tiles are appended, then sorted by straight-line distance from the current
            // LocXY, nearest first, so LocXY must be set by now. From 0,0, a tile at 1,1 (about
            // 1.41) sorts before one at 3,4 (5). Equal distances compare as 0, and List.Sort is
            // not stable, so their order may vary.
            _locLaw123.Add(law1TileLoc);
            _locLaw123.Add(law2TileLoc);
            _locLaw123.Add(law3TileLoc);

            //- closest tile projection
            _locLaw123.Sort(Comparer<Location>.Create
                (
                    (e1, e2) =>
                    {
                        var length1 = Math.Sqrt(Math.Pow(LocXY.X - e1.X, 2) + Math.Pow(LocXY.Y - e1.Y, 2));
                        var length2 = Math.Sqrt(Math.Pow(LocXY.X - e2.X, 2) + Math.Pow(LocXY.Y - e2.Y, 2));

                        if (length1 > length2)
                            return 1;

                        if (length1 < length2)
                            return -1;

                        return 0;
                    }
                )
            );


            _replayArch.logArgs(law1TileLoc, law2TileLoc, law3TileLoc);
            _replayArch.logClose();
        }

        void IStrategy.onQuestStart()
        {
            _replayArch.logOpen(StrategyEventsType.QuestStart);

            _replayArch.logClose();
        }

        void IStrategy.onRoundRequireCartouche(out ICartouche cartouche)
        {
            _replayArch.logOpen(StrategyEventsType.RoundRequireCartouche);

            // A new cartouche each round; movements are added in play order.
            cartouche = new Cartouche();

            if (_lawAcq == LawAcq.ThreeLaws)
            {
                #region Acquisition des 3 lois de la robotique
                // Five empty Movement objects fill the cartouche, the same count as the random
                // branch.
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                cartouche.Movements.Add(new Movement());
                #endregion
            }
            else
            {
                // Planning runs on a copy, and computeAnR without a player returns new positions,
                // so the robot's own position is not moved here.
                SpacialPosition computeSpacialPos = new SpacialPosition(this.SpacialLocalization);
                SpacialPosition nextSpacialPos;
                for (var i = 0; i < 5; i++)
                {
                    // 1) to front or rear
                    var ic1 = random.Next(0, 2);
                    // Next(0, 2) yields 0 or 1: 0 walks backward, 1 walks forward.
                    AnRType toFrontOrRear = (ic1 == 0) ? AnRType.WalkBwd : AnRType.Walk;
                    nextSpacialPos = Player.computeAnR(computeSpacialPos, toFrontOrRear, null);
                    // If the planned step leaves the board, the translation becomes NoMoves and
                    // the simulated position is set to the result of NormalizedLocation before
                    // planning continues.
                    if (!MainApp.MasterLogic._gamePlay.isNormalizedlocation(nextSpacialPos.LocXY))
                    {
                        toFrontOrRear = AnRType.NoMoves;
                        nextSpacialPos.LocXY = MainApp.MasterLogic._gamePlay.NormalizedLocation(nextSpacialPos.LocXY);
                    }

                    // Values 1 to 3 add a turn (1 RotLeft, 2 Face2Face, 3 RotRight), and 0 keeps a
                    // translation-only movement.
                    var ic2 = random.Next(0, 4);
                    if (ic2 > 0)
                    {
                        // 2) to left or right
                        AnRType toLeftOrRight = (ic2 == 2) ? AnRType.Face2Face : (ic2 == 1) ? AnRType.RotLeft : AnRType.RotRight;
                        nextSpacialPos = Player.computeAnR(nextSpacialPos, toLeftOrRight, null);

                        cartouche.Movements.Add(new Movement(toFrontOrRear, toLeftOrRight));
                    }
                    else
                    {
                        cartouche.Movements.Add(new Movement(toFrontOrRear));
                    }

                    // The next step starts from the simulated end position of this step.
                    computeSpacialPos = nextSpacialPos;
                    nextSpacialPos = null;
                }
            }

            _replayArch.logArgs(cartouche);
            _replayArch.logClose();
        }

        void IStrategy.onRoundRobotMovements(Dictionary<ushort, IMovement> movements)
        {
            _replayArch.logOpen(StrategyEventsType.RoundRobotMovements);

            // Blocks the calling thread for 20 ms before logging.
            Thread.Sleep((int)20);

            _replayArch.logArgs(movements);
            _replayArch.logClose();
        }

        void IStrategy.onRoundBoardMovements(Dictionary<ushort, IMovement> movements)
        {
            _replayArch.logOpen(StrategyEventsType.RoundBoardMovements);

            // Blocks the calling thread for 200 ms before logging.
            Thread.Sleep((int)200);

            _replayArch.logArgs(movements);
            _replayArch.logClose();
        }

        void IStrategy.onRoundCompetitorsUpdates(ICompetitorsList competitors)
        {
            _replayArch.logOpen(StrategyEventsType.RoundCompetitorsUpdates);
            _replayArch.logArgs(competitors);
            _replayArch.logClose();
        }

        void IStrategy.onRoundBoardAction(IBoardAction boardAction)
        {
            _replayArch.logOpen(StrategyEventsType.RoundBoardAction);
            _replayArch.logArgs(boardAction);
            _replayArch.logClose();
        }

        void IStrategy.onQuestAchieved(List<ushort> questAchivedForThem)
        {
            _replayArch.logOpen(StrategyEventsType.QuestAchieved);
            // A robot not yet marked achieved that appears in the list prints the shared-finish
            // line when other ids are listed too, or the win line when it is alone. A robot
            // already marked achieved goes to the next branch.
            if (
                (!questAchieved) &&
                (questAchivedForThem != null) &&
                (questAchivedForThem.Contains(this.UniqueId))
            )
            {
                if (questAchivedForThem.Count > 1)
                {
                    Console.WriteLine(String.Format("{0} : enfin! j'ai fini!", UniqueId));
                }
                else
                {
                    Console.WriteLine(String.Format("{0} : Youpi! j'ai gagné!", UniqueId));
                }
            }
            else if (
                (questAchivedForThem != null) &&
                (questAchivedForThem.Count > 0)
            )
            {
                // Congratulates the last id of the list, so [2, 5] prints Bravo N°5.
                Console.WriteLine(String.Format("{0} : Bravo N°{1}!", UniqueId, questAchivedForThem.Last()));
            }

            _replayArch.logArgs(questAchivedForThem);
            _replayArch.logClose();
        }

        void IStrategy.onGameFinalisation()
        {
            _replayArch.logOpen(StrategyEventsType.GameFinalisation);
            Console.WriteLine(String.Format("{0} : Asta la vista, baby!", UniqueId));
            _replayArch.logClose();
        }
        #endregion
    }
}
