/*
 * A Player that makes its IStrategy decisions through a remote client instead of local code: each
 * strategy event is turned into a JSON-ready object and sent through MainApp.PlayersHub, and the
 * handler blocks until a reply arrives. Every handler follows the same order: open a replay log
 * entry for its event type, build the payload, call CallThenWaitForReply, usually log the
 * arguments, then close the entry. CallThenWaitForReply sends an input object plus a by-ref
 * template and swaps the template for the reply's ArgsRef when one comes back. The handlers that
 * need answers (player features, start location, cartouche) read the reply dynamically, print any
 * failure to the console and keep their previous or default values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using TORRERIA;
using TORRERIA.AnR;
using DR2DSTG_LIB.Strategy;


// *********************************************************************************************************
// --> instead of using a .dll to embed a strategy's instructions in a player
//     this mod will allow a real remote communcation across a wesocket
// -----------------------------------------------------------------------------------------------------------------------
namespace DALVIRIO
{
    // *************************************************************************************************************
    public class PlayerWS : Player, IStrategy
    {
        //####-V1.3-#####################################################################################################
        public int MilisecondsReplyTimeout { get; set; }
        //####-V1.3-#####################################################################################################
        public int WScUniqueId { get; protected set; }
        /// <summary>
        /// Timeouts of 100 ms or less, including the default -1, become 60000 ms; for example 100
        /// gives 60000 while 101 is kept as is. The constructor is protected, so instances come
        /// from Create.
        /// </summary>
        protected PlayerWS(UInt16 id,int wscUId,int milisecondsReplyTimeout=-1) : base(id)
        {
            this.WScUniqueId = wscUId;
            if(milisecondsReplyTimeout<=100) this.MilisecondsReplyTimeout = 60000;
            else this.MilisecondsReplyTimeout = milisecondsReplyTimeout;
        }

        /// <summary>
        /// Factory that returns the remote-strategy player typed as the base Player.
        /// </summary>
        public static Player Create(ushort id,int wscUId,int msReplyTimeout)
        {
            return new PlayerWS(id,wscUId, msReplyTimeout);
        }
        /// <summary>
        /// Wraps the sequence type and both argument objects in a StgyCall that carries each object
        /// and its JSON string, then hands it to the hub together with the reply timeout and the
        /// shared cancellation token. If the hub leaves the reply null, argsRef keeps the caller's
        /// template, which the parsing handlers rely on to fall back to their current values.
        /// </summary>
        private void CallThenWaitForReply(StgyBulk.SeqType seq,dynamic argsIn,ref dynamic argsRef)
        {
            StgyCall call = new StgyCall(seq);
            call.ArgsIn=argsIn;
            call.ArgsRef = argsRef;
            call.JSonArgsIn = JSON.JSon.stringify(argsIn);
            call.JSonArgsRef = JSON.JSon.stringify(argsRef);
            StgyReply r=null;
            MainApp.PlayersHub.CallThenWaitForReply(this, call, ref r, this.MilisecondsReplyTimeout, ((IStrategy)this).CommonCancellationToken);
            if (r != null) argsRef = r.ArgsRef;
        }

        /// <summary>
        /// Competitor snapshot: the id is padded to two digits (7 gives "07"), a missing LocXY is
        /// reported as 0,0, and the facing is sent as the enum name.
        /// </summary>
        private dynamic toJSonDynamic_Competitor(Player ply)
        {
            var dyna = new 
            {
                id = string.Format("{0:00}", ply.UniqueId),
                locX = (ply.SpacialLocalization.LocXY == null ? 0 : ply.SpacialLocalization.LocXY.X),
                locY = (ply.SpacialLocalization.LocXY == null ? 0 : ply.SpacialLocalization.LocXY.Y),
                azimuth = ply.SpacialLocalization.FacingTo.ToString(),
                energy = ply.Energy
            };
            return dyna;
        }
        /// <summary>
        /// Builds one property per movement key named "mcnd" plus the key padded to two digits,
        /// each holding a list of "0xHHHH, Name" strings. For example, key 3 with one entry whose
        /// integer value is 258 gives mcnd03: ["0x0102, &lt;name&gt;"]. The dictionary is wrapped
        /// in a DynamicJsonObject so its keys serialise as object properties.
        /// </summary>
        private  dynamic toJSonDynamic_Movements(Dictionary<UInt16,IMovement> movements)
        {
            IDictionary<string, object> dyna = new Dictionary<string, object>();
            foreach(UInt16 mcnd in movements.Keys)
            {
                string prop = string.Format("mcnd{0:00}", mcnd);
                ArrayList arrMoves = new ArrayList(movements[mcnd].Select(anr => string.Format("0x{0:X4}, {1}",(int)anr, anr.ToString())).ToList());
                dyna.Add(prop, arrMoves);
            }
            return new DynamicJSon.DynamicJsonObject(dyna);
        }
        #region IStrategy
        /// <summary>
        /// Set from outside and passed to every hub call, so one token can cancel any pending wait
        /// for a reply.
        /// </summary>
        CancellationToken IStrategy.CommonCancellationToken { get; set; }
        // ======= Game initialisation =======
        void IStrategy.onGameInitialisation(IQuestContext questContext)
        {
            _replayArch.logOpen(StrategyEventsType.GameInitialisation);
            this.performInitialisation();
            // The quest context is always sent as null; the connection folder is identified by
            // WScUniqueId as text.
            object stgyCnxFolder = new { questContext = (object)null, stgyConnexionFolder = this.WScUniqueId.ToString() };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.GameInitialisation, stgyCnxFolder,ref dummy);
            _replayArch.logClose();
        }
        void IStrategy.onInitDeclareBoard(ushort boardIdx, ushort boardWidth, ushort boardHeight, List<ITile> boardContraintTiles)
        {
            _replayArch.logOpen(StrategyEventsType.InitDeclareBoard);
            // Null tiles are skipped, so the sent list can be shorter than boardContraintTiles;
            // tile types use the same "0xHHHH, Name" format as movements.
            ArrayList tlsLst = new ArrayList(boardContraintTiles.Count);
            foreach (ITile tl in boardContraintTiles)
            {
                if (tl == null) continue;
                dynamic tlObj = new
                {
                    type = string.Format("0x{0:X4}, {1}", (int)tl.Type, tl.Type.ToString()),
                    X = tl.Loc.X,
                    Y = tl.Loc.Y
                };
                tlsLst.Add(tlObj);
            }
            var jsonTls = new
            {
                boardIdx = boardIdx,
                boardWidth = boardWidth,
                boardHeight = boardHeight,
                tls = tlsLst
            };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.InitDeclareBoard, new { boardInitialisation = jsonTls },ref dummy);
            _replayArch.logArgs(boardIdx, boardWidth, boardHeight, boardContraintTiles);
            _replayArch.logClose();
        }

        void IStrategy.onInitPlayerFeatures(ref IAvatar avatar)
        {
            _replayArch.logOpen(StrategyEventsType.InitPlayerFeatures);
            //--
            object ply = new { plyID = string.Format("{0:00}", this.UniqueId) };
            // Ref template holding the current pseudo and ARGB colour as two-digit hex strings
            // (alpha 255 gives "FF").
            object jo = new
            {
                avatarIni = new
                {
                    pseudo = avatar.Pseudo,
                    bgcolor = new
                    {
                        A = string.Format("{0:X2}", avatar.BackgroundColor.A),
                        R = string.Format("{0:X2}", avatar.BackgroundColor.R),
                        G = string.Format("{0:X2}", avatar.BackgroundColor.G),
                        B = string.Format("{0:X2}", avatar.BackgroundColor.B)
                    }
                }
            };
            this.CallThenWaitForReply(StgyBulk.SeqType.InitPlayerFeatures, ply, ref jo);
            try
            {
                // The reply is read under avatar.pseudo and avatar.argbBackColor, not the
                // avatarIni/bgcolor names sent. If no reply came back, jo is still the template,
                // which has no avatar member, so the dynamic access throws and the avatar stays
                // unchanged.
                dynamic result = jo;
                dynamic resAvatar = result.avatar;
                if (resAvatar.pseudo != null)
                {
                    avatar.Pseudo = resAvatar.pseudo;
                }
                if (resAvatar.argbBackColor != null)
                {
                    dynamic argb = resAvatar.argbBackColor;
                    string A = argb.A;
                    string R = argb.R;
                    string G = argb.G;
                    string B = argb.B;
                    // The colour changes only when all four components are non-empty. A component
                    // that fails to parse becomes 0: "FF","zz","80","00" gives ARGB 255,0,128,0. A
                    // value above FF, such as "1FF", makes FromArgb throw; the catch then keeps
                    // the old colour, though a pseudo already set remains.
                    if (!string.IsNullOrEmpty(A) 
                        && !string.IsNullOrEmpty(R)
                        && !string.IsNullOrEmpty(G)
                        && !string.IsNullOrEmpty(B)
                       )
                    {
                        int iA, iR, iG, iB;
                        int.TryParse(A, System.Globalization.NumberStyles.HexNumber, null, out iA);
                        int.TryParse(R, System.Globalization.NumberStyles.HexNumber, null, out iR);
                        int.TryParse(G, System.Globalization.NumberStyles.HexNumber, null, out iG);
                        int.TryParse(B, System.Globalization.NumberStyles.HexNumber, null, out iB);
                        avatar.BackgroundColor = System.Drawing.Color.FromArgb(iA, iR, iG, iB);
                    }
                }
            }
            catch(Exception e)
            {
                Console.Write(e);
            }
            _replayArch.logArgs(avatar);
            _replayArch.logClose();
        }

        void IStrategy.onInitStartLocation(List<UInt16> availableTiles, ref Location myLocation, ref Windrose myFacing)
        {
            _replayArch.logOpen(StrategyEventsType.InitStartLocation);
            dynamic availableTls = new { availableTls = availableTiles };
            // The template uses myX/myY/myFacing, but the reply is read as locX/locY/azimuth, so
            // without a reply the first read throws and the location and facing stay unchanged.
            object locFacing = new { myX = myLocation.X, myY = myLocation.Y, myFacing = myFacing.ToString() };

            this.CallThenWaitForReply(StgyBulk.SeqType.InitPlayerLocalization, availableTls, ref locFacing);

            try
            {
                dynamic result = locFacing;
                // X and Y are assigned before the azimuth is read, so a reply with coordinates but
                // no azimuth can move the player and still end in the catch.
                myLocation.X = (UInt16)result.locX;
                myLocation.Y = (UInt16)result.locY;
                string windroseFacing = result.azimuth;
                Windrose f;
                // The facing changes only when azimuth parses as a Windrose name; otherwise the
                // previous facing is kept.
                if (System.Enum.TryParse<Windrose>(windroseFacing, out f)) myFacing = f;
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
            _replayArch.logArgs(myLocation, myFacing);
            _replayArch.logClose();
        }

        void IStrategy.onInitDeclareCompetitors(ICompetitorsList competitors)
        {
            _replayArch.logOpen(StrategyEventsType.InitDeclareCompetitors);
            // Only entries that are Player instances are sent, and this includes every one of
            // them, unlike the per-round update that drops finished players.
            object statusCompetitors = new { statusCompetitors = competitors.OfType<Player>().Select(ply => toJSonDynamic_Competitor(ply)).ToList() };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.InitStatusOfCompetitors, statusCompetitors, ref dummy);
            _replayArch.logArgs(competitors);
            _replayArch.logClose();
        }

        void IStrategy.onInitThreeLawsOfRoboticsTilesLocations(Location law1TileLoc, Location law2TileLoc, Location law3TileLoc)
        {
            _replayArch.logOpen(StrategyEventsType.InitRoboticsLaws);
            // The three law tiles are sent in order 1, 2, 3 as a list of {locX, locY}.
            Location[] laws = new Location[] { law1TileLoc, law2TileLoc, law3TileLoc };
            object locations = new
            {
                locations = laws.Select(law => new { locX = law.X, locY = law.Y }).ToList()
            };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.InitLocateArtefacts, locations, ref dummy);
            _replayArch.logArgs(law1TileLoc, law2TileLoc, law3TileLoc);
            _replayArch.logClose();
        }

        void IStrategy.onQuestStart()
        {
            _replayArch.logOpen(StrategyEventsType.QuestStart);
            object dummyIn = null;
            object dummyOut = null;
            // Nothing is sent and nothing is read back; the call only signals the quest start.
            this.CallThenWaitForReply(StgyBulk.SeqType.QuestStart, dummyIn, ref dummyOut);
            _replayArch.logClose();
        }
        
        void IStrategy.onRoundRequireCartouche(out ICartouche cartouche)
        {
            _replayArch.logOpen(StrategyEventsType.RoundRequireCartouche);
            dynamic dummyIn = null;
            // Template with an empty movements array. The reply must instead carry a 'cartouche'
            // array of movement arrays of strings. With no reply, reading reply.cartouche throws
            // and the caller receives an empty Cartouche.
            object dummyOut = new { movements = new object[] { } };
            this.CallThenWaitForReply(StgyBulk.SeqType.RoundRequireCartouche, dummyIn, ref dummyOut);
            // dummyOut is expected to contain the 'cartouche' json object
            cartouche = new Cartouche();
            try
            {
                dynamic reply = dummyOut;
                // Movements parsed before an exception stay in the cartouche; the movement being
                // parsed when it happens is lost, because it is added only after its inner loop
                // ends.
                foreach (var movement in reply.cartouche)
                {
                    Movement m = new Movement();
                    foreach (var move in movement)
                    {
                        
                        // A hex code takes priority over a name. For "0x0102, Name", the hex group
                        // is "0x0102" and gives 258. Only the first four hex digits are captured,
                        // so "0x12345" reads as 0x1234.
                        Regex hexa = new Regex( "(?<hexa>0[xX][0-9A-Fa-f]{1,4})");
                        // Names are used only when no hex code is present and only for the listed
                        // prefixes; names that Enum.TryParse rejects are dropped silently.
                        Regex name = new Regex("(?<name>None|Move\\w+|Hustle\\w+|Damage\\w+|Conveyor\\w+|Enrichment\\w+)");
                        Match mHexa = hexa.Match(move), mName = name.Match(move);

                        if (mHexa.Success)
                        {
                            string shexa = mHexa.Groups["hexa"].Value;
                            // Substring(2) strips the "0x" prefix before the base-16 conversion.
                            AnRType anr = (AnRType)Convert.ToInt32(shexa.Substring(2), 16);
                            m.Add(anr);
                        }
                        else if (mName.Success)
                        {
                            string sname = mName.Groups["name"].Value;
                            AnRType anr;
                            if (Enum.TryParse(sname, out anr)) m.Add(anr);

                        }
                    }
                    cartouche.Movements.Add(m);
                }
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
            _replayArch.logArgs(cartouche);
            _replayArch.logClose();
        }
        
        void IStrategy.onRoundRobotMovements(Dictionary<ushort, IMovement> movements)
        {
            _replayArch.logOpen(StrategyEventsType.RoundRobotMovements);
            // Same payload format as onRoundBoardMovements; only the sequence type differs.
            object moves = toJSonDynamic_Movements(movements);
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.RoundRobotMovement, moves,ref dummy);
            _replayArch.logArgs(movements);
            _replayArch.logClose();
        }
        
        void IStrategy.onRoundBoardMovements(Dictionary<ushort, IMovement> movements)
        {
            _replayArch.logOpen(StrategyEventsType.RoundBoardMovements);
            // Same payload format as onRoundRobotMovements; only the sequence type differs.
            object moves = toJSonDynamic_Movements(movements);
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.RoundBoardMovement, moves,ref dummy);
            _replayArch.logArgs(movements);
            _replayArch.logClose();
        }

        void IStrategy.onRoundCompetitorsUpdates(ICompetitorsList competitors)
        {
            _replayArch.logOpen(StrategyEventsType.RoundCompetitorsUpdates);
            object statusCompetitors = new
            {
                statusCompetitors = new System.Collections.ArrayList(competitors.OfType<Player>().Where(x => ! x.questAchieved).Select(x => toJSonDynamic_Competitor(x)).ToArray())
            };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.RoundStatusOfCompetitors, statusCompetitors, ref dummy);
            _replayArch.logArgs(competitors);
            _replayArch.logClose();
        }
       
        void IStrategy.onRoundBoardAction(IBoardAction boardAction)
        {
            _replayArch.logOpen(StrategyEventsType.RoundBoardAction);
            // The board action's name and arguments are forwarded unchanged, and nothing is read
            // back.
            object jo = new
            {
                boardActionAvailable = new
                {
                    actionType = boardAction.Name,
                    args = boardAction.Args
                }
            };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.RoundBoardAction, jo,ref dummy);
            _replayArch.logArgs(boardAction);
            _replayArch.logClose();
        }

        void IStrategy.onQuestAchieved(List<UInt16> questAchivedForThem)
        {
            _replayArch.logOpen(StrategyEventsType.QuestAchieved);
            object plyQuestAchieved = new
            {
                plyQuestAchieved = questAchivedForThem.Select(x => string.Format("{0:00}", x)).ToArray()
            };
            object dummy = null;
            this.CallThenWaitForReply(StgyBulk.SeqType.QuestAchieved, plyQuestAchieved, ref dummy);
            _replayArch.logArgs(questAchivedForThem);
            _replayArch.logClose();
        }

        void IStrategy.onGameFinalisation()
        {
            _replayArch.logOpen(StrategyEventsType.GameFinalisation);
            object dummy = null;
            // The same null object serves as both input and ref argument, since no answer is used.
            this.CallThenWaitForReply(StgyBulk.SeqType.GameFinalisation, dummy, ref dummy);
            _replayArch.logClose();
        }
        #endregion 
    }
}
