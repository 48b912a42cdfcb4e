/*
 * Holds the state every robot pawn shares (energy kept in 0..9, standby and frozen counters, quest
 * status, and a position with a facing) and applies movement and event codes to it. computeAnR
 * reads AnRType codes. Given a player, it changes that player's position and energy in place and
 * returns null. Without one, it works on a copy of the given position and returns it, which lets
 * planners simulate moves. performMovement passes each code of an IMovement through computeAnR for
 * this player. Each instance builds a ReplayArch at construction, so MainApp.MasterLogic._gamePlay
 * must exist before any Player is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;

using TORRERIA;
using TORRERIA.AnR;

using DR2DSTG_LIB;
using DR2DSTG_LIB.Strategy;

using System.IO;

namespace DALVIRIO
{
    /// <summary>
    /// Base for every robot pawn during the game.
    /// Include attributes and operations.
    /// </summary>
    public abstract class Player :
        ICompetitor
    {
        /// <summary>
        /// Energy given at construction, by performInitialisation and by the ANewStart event.
        /// </summary>
        public const ushort EnergyRefValue = 7;
        /// <summary>
        /// Upper bound applied by the Energy setter on every write.
        /// </summary>
        public const ushort EnergyMaxValue = 9;

        #region Members
        #region Replay Service
        /// <summary>
        /// Replay log for this robot, built in the constructor with either a composed file path or
        /// null.
        /// </summary>
        protected ReplayArch _replayArch;
        #endregion

        private ushort _Energy;
        public ushort Energy
        {
            get { return _Energy; }
            // Every write is clamped to 0..EnergyMaxValue, so two +1 steps from 8 stop at 9,
            // assigning 12 stores 9, and a -1 step from 0 (which wraps to 65535) stores 0.
            set { _Energy = (ushort)Math.Max((short)0, Math.Min((short)value, (short)EnergyMaxValue)); }
        }
        /// <summary>
        /// Counter read here only through inStandby and ToString; any positive value counts as
        /// standby.
        /// </summary>
        public ushort Standby
        {
            get;
            set;
        }
        /// <summary>
        /// Derived from Standby, never stored, so clearing Standby to 0 ends standby.
        /// </summary>
        public bool inStandby { get { return Standby > 0; } }
        /// <summary>
        /// Désigne le nombre de tours pendant lesquels on va subir l'attaque "nid de poules"
        /// </summary>
        public ushort frozenCount
        {
            get;
            set;
        }
        /// <summary>
        /// Derived from frozenCount; nothing in this file decrements the counter.
        /// </summary>
        public bool isFrozen { get { return frozenCount > 0; } }

        /// <summary>
        /// Starts false in the constructor and is shown by ToString.
        /// </summary>
        public bool isUnlinked
        {
            get;
            set;
        }

        /// <summary>
        /// Within this file, written only by the constructor, performInitialisation,
        /// setQuestAchieved and setQuestDropped.
        /// </summary>
        public QUEST_STATUS questStatus
        {
            get;
            protected set;
        }
        public bool questDropped
        {
            get { return (questStatus == QUEST_STATUS.Dropped); }
        }
        public bool questAchieved { get { return (questStatus == QUEST_STATUS.Achieved); } }
        /// <summary>
        /// True for every status other than InProgress, including Achieved and Dropped.
        /// </summary>
        public bool questEnded { get { return (questStatus != QUEST_STATUS.InProgress); } }

        #endregion


        #region ICompetitor interface
        public IAvatar Avatar
        {
            get;
            set;
        }
        /// <summary>
        /// Assigned once in the constructor from the id argument.
        /// </summary>
        public ushort UniqueId
        {
            get;
            protected set;
        }
        public SpacialPosition SpacialLocalization
        {
            get;
            internal set;
        }
        /// <summary>
        /// Reads and writes go through SpacialLocalization; setting replaces the Location object
        /// held by that position.
        /// </summary>
        public TORRERIA.Location LocXY
        {
            get { return SpacialLocalization.LocXY; }
            internal set { SpacialLocalization.LocXY = value; }
        }
        /// <summary>
        /// Also set to Windrose.None by performInitialisation and removeFromTheGameBoard.
        /// </summary>
        public TORRERIA.Windrose FacingTo
        {
            get { return SpacialLocalization.FacingTo; }
            internal set { SpacialLocalization.FacingTo = value; }
        }


        #endregion

        /// <summary>
        /// Builds a suffix from the active flags in the order Unlinked, Standby, Frozen, joined by
        /// a comma and space. For a PlayerIA with id 3 that is unlinked and has Standby 2, the text
        /// ends with "IA°3 &lt;position&gt; Unlinked, Standby2".
        /// </summary>
        public override string ToString()
        {
            string stateCompl = null;
            if (isUnlinked)
            {
                stateCompl = "Unlinked";
            }
            if (inStandby)
            {
                stateCompl = String.Format("{0}Standby{1}", (stateCompl == null ? "" : stateCompl + ", "), Standby);
            }
            if (isFrozen)
            {
                stateCompl = String.Format("{0}Frozen{1}", (stateCompl == null ? "" : stateCompl + ", "), frozenCount);
            }

            return String.Format("{0}°{1} {2} {3}", this is PlayerIA ? "IA" : "M", UniqueId, SpacialLocalization, (stateCompl ?? ""));
        }

        /// <summary>
        /// Sets the default state (no avatar, energy 7, quest in progress, linked) and then builds
        /// the replay archive for the same id.
        /// </summary>
        protected Player(ushort id)
        {
            UniqueId = id;
            this.Avatar = null;
            SpacialLocalization = new SpacialPosition();
            Energy = EnergyRefValue;
            this.questStatus = QUEST_STATUS.InProgress;
            isUnlinked = false;

            string filePath = null;
            // A null or empty directory leaves filePath null even with replay switched on, and
            // ReplayArch then receives null.
            var d = Path.GetDirectoryName(MainApp.MasterLogic._gamePlay.GameFilePath);
            if (MainApp.MasterLogic._gamePlay.Prefs.Replay_OnOff && !String.IsNullOrEmpty(d))
            {
                // The file name joins year, day of year, then hour and minute on two digits each
                // with no separator, all read from one clock reading.
                DateTime now = DateTime.Now;
                // The pattern setting sits as a sub-path between the game file's directory and the
                // timestamp name; an hour of 9 and a minute of 5 end the name with 0905.
                filePath = Path.Combine(d
                    , MainApp.MasterLogic._gamePlay.Prefs.Replay_FilePathPattern
                    , String.Format("{0}.{1}.{2:00}{3:00}", now.Year, now.DayOfYear, now.Hour, now.Minute));
            }

            // Built on both branches, so _replayArch is set for every instance after construction.
            this._replayArch = new ReplayArch(filePath, id);
        }

        /// <summary>
        /// Ids are padded to two digits, so id 4 prints as "04"; a null or empty movement prints
        /// the No Movement line.
        /// </summary>
        public void printMyMovements(IMovement mov)
        {
            if ((mov != null) && (mov.Count > 0))
                Console.WriteLine(String.Format("\"{0:00}\" : Mouvement: {1}", UniqueId, mov.ToString()));
            else
                Console.WriteLine(String.Format("\"{0:00}\" : Mouvement: No Movement!", UniqueId));
        }

        /// <summary>
        /// Compute ActionOrMoves to a Spacial position .
        /// </summary>
        public static SpacialPosition computeAnR(SpacialPosition sp, AnRType anr, Player playerOnToPerformIt = null)
        {
            //SpacialPosition need a NEW object [else rebond]
            SpacialPosition computeSpacialPos =
                (playerOnToPerformIt != null)
                ? playerOnToPerformIt.SpacialLocalization
                : new SpacialPosition(sp);

            // With a player, computeSpacialPos is that player's own SpacialLocalization and sp is
            // ignored, so every case changes the robot directly. Without one, it is a new
            // SpacialPosition built from sp. Energy changes, quest changes and console lines
            // happen only when a player is given.
            switch (anr)
            {
                #region Action: Marche
                // Translation along FacingTo; the facing itself is unchanged.
                case AnRType.Walk:
                    {
                        //-- translate
                        #region Action: Marche @ to FacingTo
                        computeSpacialPos.LocXY.Move(computeSpacialPos.FacingTo);
                        #endregion
                        break;
                    }
                // Translation toward RearTo while FacingTo stays as it was.
                case AnRType.WalkBwd:
                    {
                        //-- translate
                        #region Action: Marche @ opposite FacingTo
                        computeSpacialPos.LocXY.Move(computeSpacialPos.RearTo);
                        #endregion
                        break;
                    }
                // Facing values are steps of 45 degrees, and adding 360 before the modulo keeps
                // the sum non-negative. RotRight subtracts 90 degrees: value 1 gives
                // (360+45-90)%360/45 = 7, and value 3 gives 1.
                case AnRType.RotRight:
                    {
                        //-- rotate
                        #region Action: Pivote Droite
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 - 90) % 360 / 45);
                        #endregion
                        break;
                    }
                // Adds 90 degrees: value 7 gives (360+315+90)%360/45 = 1.
                case AnRType.RotLeft:
                    {
                        //-- rotate
                        #region Action: Pivote Gauche
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 + 90) % 360 / 45);
                        #endregion
                        break;
                    }
                // Face2Face and Back2Back both turn by 180 degrees and give the same result: value
                // 2 becomes 6 in either case.
                case AnRType.Face2Face:
                    {
                        //-- rotate
                        #region Action: Face à face
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 - 180) % 360 / 45);
                        #endregion
                        break;
                    }
                case AnRType.Back2Back:
                    {
                        //-- rotate
                        #region Action: Dos à Dos
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 + 180) % 360 / 45);
                        #endregion
                        break;
                    }
                // One 45-degree step down with no translation; value 0 gives 7.
                case AnRType.FuiteDiagGauche:
                    {
                        #region Action: Fuite pivot gauche
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 - 45) % 360 / 45);
                        #endregion
                        break;
                    }
                // One 45-degree step up with no translation; value 7 wraps to 0.
                case AnRType.FuiteDiagDroite:
                    {
                        #region Action: Fuite pivot droite
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 + 45) % 360 / 45);
                        #endregion
                        break;
                    }
                #endregion
                #region Action: Jump Lateral Gauche Ou Droite
                // These jumps translate without changing FacingTo. The direction is FacingTo plus
                // 90 degrees plus the offset from AnR.GetWindroseFrom, so FacingTo 1 with offset 2
                // gives (90+45+90)%360/45 = 5. Every term is non-negative, so no 360 is added.
                case AnRType.SautGoM22:
                case AnRType.SautGoM45:
                case AnRType.SautDrM22:
                case AnRType.SautDrM45:
                    {
                        //-- translate
                        #region Action: Pivote et Marche Gauche Ou Droite

                        // 1) To param_mvt to FacingTo
                        Windrose winToMove = AnR.GetWindroseFrom(anr);

                        // 2) FacingTo + angle90 degree + param_mvt to FacingTo 
                        Windrose newFacingTo = (Windrose)((90 + (ushort)computeSpacialPos.FacingTo * 45 + (ushort)winToMove * 45) % 360 / 45);

                        //3) Translation
                        computeSpacialPos.LocXY.Move(newFacingTo);
                        #endregion
                        break;
                    }
                #endregion
                #region Saut GochRot
                // Same arithmetic as FuiteDiagDroite: facing only, one 45-degree step up.
                case AnRType.RiquiquiDrt:
                    {
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 + 45) % 360 / 45);
                        break;
                    }
                // Same arithmetic as FuiteDiagGauche: facing only, one 45-degree step down.
                case AnRType.RiquiquiGch:
                    {
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 - 45) % 360 / 45);
                        break;
                    }
                #endregion
                #region Saut GochRot
                // CoudeDrt and CoudeGch use the RotLeft and RotRight arithmetic (+90 and -90
                // degrees) with no translation.
                case AnRType.CoudeDrt:
                    {
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 + 90) % 360 / 45);
                        break;
                    }
                case AnRType.CoudeGch:
                    {
                        computeSpacialPos.FacingTo = (Windrose)((360 + (ushort)computeSpacialPos.FacingTo * 45 - 90) % 360 / 45);
                        break;
                    }
                #endregion
                #region Action: Jump Lateral Gauche Ou Droite
                // Same direction formula as the four jumps above, applied to these eight variants.
                case AnRType.SautGoP90Av:
                case AnRType.SautGoP45Av:
                case AnRType.SautGoP90Ar:
                case AnRType.SautGoP45Ar:
                case AnRType.SautDrP90Av:
                case AnRType.SautDrP45Av:
                case AnRType.SautDrP90Ar:
                case AnRType.SautDrP45Ar:
                    {
                        //-- translate
                        #region Action: Pivote et Marche Gauche Ou Droite

                        // 1) To param_mvt to FacingTo
                        Windrose winToMove = AnR.GetWindroseFrom(anr);

                        // 2) FacingTo + angle90 degree + param_mvt to FacingTo 
                        Windrose newFacingTo = (Windrose)((90 + (ushort)computeSpacialPos.FacingTo * 45 + (ushort)winToMove * 45) % 360 / 45);

                        //3) Translation
                        computeSpacialPos.LocXY.Move(newFacingTo);
                        #endregion
                        break;
                    }
                #endregion
                // From here on, cases are events: they act only when a player is given, and a
                // position-only call gets the copy of sp back unchanged.
                case AnRType.IGotWalled:
                    {
                        if (playerOnToPerformIt != null)
                            Console.WriteLine(String.Format("{0} : outch! un mur!", playerOnToPerformIt.UniqueId));
                        break;
                    }
                case AnRType.IGotFistRight:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // Each -1 goes through the clamped setter, so energy that is already 0
                            // stays 0.
                            playerOnToPerformIt.Energy -= 1;

                            Console.WriteLine(String.Format("{0} : je cogne ma droite! -1NRJ", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                case AnRType.IGotFistLeft:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            playerOnToPerformIt.Energy -= 1;

                            Console.WriteLine(String.Format("{0} : je cogne ma gauche! -1NRJ", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                case AnRType.IGotNailedTheFace:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            playerOnToPerformIt.Energy -= 1;

                            Console.WriteLine(String.Format("{0} : je cogne ma tête! -1NRJ", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                case AnRType.IGotNailedTheBack:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            playerOnToPerformIt.Energy -= 1;

                            Console.WriteLine(String.Format("{0} : je cogne mes fesses! -1NRJ", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                // Energy loss with no console line.
                case AnRType.IGotPowerPrise:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            playerOnToPerformIt.Energy -= 1;
                        }
                        break;
                    }
                case AnRType.IHitAHoleInTheGround:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // Energy of 7 or more maps to 1, exactly 6 maps to 2, and 5 or less
                            // maps to 3. Energy itself is not modified; the count only picks the
                            // printed message.
                            int countMalus = (playerOnToPerformIt.Energy > 6
                                ? 1
                                : playerOnToPerformIt.Energy > 5
                                ? 2
                                : 3);
                            Console.WriteLine(String.Format("{0} : je me suis pris un -nid de poule- !\n{1}", playerOnToPerformIt.UniqueId, (countMalus == 1 ? "1 mouvement en moins!" : (countMalus == 2 ? "2 mouvements en moins!!" : "3 mouvements en moins!!!"))));
                        }
                        break;
                    }
                case AnRType.WalkToXmoveEnergy:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // Two separate writes, each clamped: from 1 the result is 0, and from
                            // 0 it stays 0.
                            playerOnToPerformIt.Energy -= 1;
                            playerOnToPerformIt.Energy -= 1;
                        }
                        break;
                    }
                case AnRType.OneStepToTheFrontAndGetOneEnergy:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // From 9 the clamp keeps energy at 9.
                            playerOnToPerformIt.Energy += 1;

                            Console.WriteLine(String.Format("{0} : je recharge un point d'énergie!", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                case AnRType.OneStepToTheFrontAndGetTwoEnergies:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // Each +1 is clamped on its own, so 8 ends at 9.
                            playerOnToPerformIt.Energy += 1;
                            playerOnToPerformIt.Energy += 1;

                            Console.WriteLine(String.Format("{0} : je recharge deux points d'énergie!", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                case AnRType.IAmTrapped:
                    {
                        if (playerOnToPerformIt != null)
                            Console.WriteLine(String.Format("{0} : je suis immobilisé!!!", playerOnToPerformIt.UniqueId));
                        break;
                    }
                case AnRType.ISleepAWhile:
                    {
                        if (playerOnToPerformIt != null)
                            Console.WriteLine(String.Format("{0} : je me repose! Zzz", playerOnToPerformIt.UniqueId));
                        break;
                    }
                case AnRType.ANewStart:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // Resets energy to EnergyRefValue whatever its current value.
                            playerOnToPerformIt.Energy = EnergyRefValue;

                            Console.WriteLine(String.Format("{0} : C'est reparti avec 7PC!", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                case AnRType.IfoundTheLaw1:
                    {
                        if (playerOnToPerformIt != null)
                            Console.WriteLine(String.Format("{0} : j'ai trouvé la loi n°1!", playerOnToPerformIt.UniqueId));
                        break;
                    }
                case AnRType.IfoundTheLaw2:
                    {
                        if (playerOnToPerformIt != null)
                            Console.WriteLine(String.Format("{0} : j'ai trouvé la loi n°2!", playerOnToPerformIt.UniqueId));
                        break;
                    }
                case AnRType.IfoundTheLaw3:
                    {
                        if (playerOnToPerformIt != null)
                            Console.WriteLine(String.Format("{0} : j'ai trouvé la loi n°3!", playerOnToPerformIt.UniqueId));
                        break;
                    }
                case AnRType.IDoneMyQuest:
                    {
                        if (playerOnToPerformIt != null)
                        {
                            // Marked achieved before removal, so the off-board check below, which
                            // skips achieved players, leaves the 0,0 position alone.
                            playerOnToPerformIt.setQuestAchieved();
                            playerOnToPerformIt.removeFromTheGameBoard();

                            Console.WriteLine(String.Format("{0} : j'ai fini ma quête :)", playerOnToPerformIt.UniqueId));
                        }
                        break;
                    }
                default:
                    {
                        // Codes not listed above are only logged; id 0 is printed when no player
                        // is given.
                        Console.WriteLine(String.Format("{0} :>>> NON TRAITE >>> {1}", playerOnToPerformIt != null ? playerOnToPerformIt.UniqueId : 0, anr.ToString()));
                        break;
                    }
            }//switch


            #region Nettoyage du BUG "Hors plateau"
            // Runs only when moving a real player that is still on its quest. Avatar must be set
            // then, because its Pseudo is printed. The location is replaced with the result of
            // NormalizedLocation.
            if ((playerOnToPerformIt != null) &&
                (!playerOnToPerformIt.questAchieved) &&
                (!MainApp.MasterLogic._gamePlay.isNormalizedlocation(computeSpacialPos.LocXY)))
            {
                Console.WriteLine(String.Format("BUG: déplacement hors du plateau! ({0}:{1} @ {2})", playerOnToPerformIt.UniqueId, playerOnToPerformIt.Avatar.Pseudo, computeSpacialPos.LocXY.ToString()));
                //- Bouclage sur le plateau
                computeSpacialPos.LocXY = MainApp.MasterLogic._gamePlay.NormalizedLocation(computeSpacialPos.LocXY);
                Console.WriteLine(String.Format(">> déplacement rectifié: {0}:{1} @ {2} /!\\ peut engendrer des conflits de position!", playerOnToPerformIt.UniqueId, playerOnToPerformIt.Avatar.Pseudo, computeSpacialPos.LocXY.ToString()));
            }
            #endregion

            // Callers that pass a player get null and must read that player's position;
            // position-only callers get the computed copy.
            return (playerOnToPerformIt == null) ? computeSpacialPos : null;
        }

        #region ICompetitor interface
        /// <summary>
        /// Performs this IMovement onto this Player.
        /// </summary>
        public void performMovement(IMovement mvmts)
        {
            // Codes are applied in enumeration order, each starting from the position the previous
            // one left; the loop needs a non-null mvmts.
            printMyMovements(mvmts);

            foreach (var anr in mvmts)
            {
                computeAnR(null, anr, this);
            }//foreach
        }

        /// <summary>
        /// Leaves LocXY null and FacingTo None, so anything that reads LocXY.X or LocXY.Y, such as
        /// removeFromTheGameBoard or a move in computeAnR, needs a location assigned first.
        /// Standby, frozenCount and isUnlinked are not reset here.
        /// </summary>
        protected void performInitialisation()
        {
            this.Avatar = null;
            this.FacingTo = Windrose.None;
            this.LocXY = null;
            Energy = Player.EnergyRefValue;
            this.questStatus = QUEST_STATUS.InProgress;
        }
        /// <summary>
        /// Makes questAchieved and questEnded true; computeAnR calls this for IDoneMyQuest.
        /// </summary>
        public void setQuestAchieved()
        {
            this.questStatus = QUEST_STATUS.Achieved;
        }
        /// <summary>
        /// Makes questDropped and questEnded true.
        /// </summary>
        public void setQuestDropped()
        {
            this.questStatus = QUEST_STATUS.Dropped;
        }

        /// <summary>
        /// Parks the robot at 0,0 with no facing; the existing Location object is modified, not
        /// replaced.
        /// </summary>
        public void removeFromTheGameBoard()
        {
            this.LocXY.X = this.LocXY.Y = 0;
            this.FacingTo = Windrose.None;
        }
        #endregion

        #region IStrategy interface
        /// <summary>
        /// PlayerIA also implements IStrategy.CommonCancellationToken explicitly with its own
        /// storage, so a value set through the IStrategy interface on a PlayerIA is not seen
        /// through this property.
        /// </summary>
        public CancellationToken CommonCancellationToken
        {
            get;
            set;
        }
        #endregion
    }
}
