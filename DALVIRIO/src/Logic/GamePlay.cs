/*
 * GamePlay holds the game model read from an XML game description. LoadFromFile reads the title,
 * player limits, theme, one or several boards and the preferences. It computes the free slabs,
 * which are the cells that have no tile on any board, and writes a thumbnail image. Robot
 * placement and law tile placement draw random cells from those free slabs. SelectBoard switches
 * the current board and registers the current style's sounds. LoadFromFile must succeed before the
 * placement and location methods are used, because they read AllBoards and _freeSlabs, and
 * GameBoardSelected throws on an empty board list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVIRIO.Logic
{
    public class GamePlay
    {
        #region Variables privées

        /// <summary>
        /// Seeded in the constructor with this instance's hash code, so separate instances usually
        /// draw different sequences.
        /// </summary>
        private                         Random                      _random;
        /// <summary>
        /// 1-based cells that carry no tile on any loaded board, filled by LoadFromFile. Before a
        /// load it is empty, so both availability checks return false and GenerateRobotLocation
        /// fails.
        /// </summary>
        private readonly HashSet<TORRERIA.Location>                 _freeSlabs = new HashSet<TORRERIA.Location>();
        /// <summary>
        /// Changed only through SelectBoard, which rejects indexes outside AllBoards.
        /// </summary>
        private                         int                         _GameBoardIndex;

        #endregion Variables privées

        #region Proprios

        public string GameFilePath { get; set; }

        /// <summary>
        /// Dictionnaire contenant les 3 cases des lois, au format Location des TORRERIA=>TileType des Lois. NULL au départ, à l'initialisation d'un joueur dans une partie on vérifie que ces cases ont été définie par une loi, s'il ne le sont pas elles le sont.
        /// </summary>
        public Dictionary<TORRERIA.TileType, TORRERIA.Location> LawTilesLoc { get; set; }

        public Games.PlayersCountdown PlyCountdown { get; private set; }
        public PlayersTracking PlyTracking { get; private set; }

        /// <summary>
        /// cette liste recense pour chaque joueur les cartouches associées à son trajet
        /// </summary>
        public List<Dictionary<ushort, Tuple<DR2DSTG_LIB.Strategy.ICartouche, DR2DSTG_LIB.Strategy.ICartouche>>> MovementsHistory { get; protected set; }

        /// <summary>
        /// Wraps around the board list: with 2 boards, index 1 gives 0 and index 0 gives 1.
        /// </summary>
        public int                          NextBoardIndex                              => (CurrentBoardIndex + 1) % AllBoards.Count;

        /// <summary>
        /// le plateau (ou planche) sélectionné en ce moment. Rappelle la méthode de sélection du plateau -via un index- des tuiles de lois!
        /// </summary>
        public void SelectBoard(int boardIndex)
        {
            // An out-of-range index is ignored, so the previous board and its registered sounds
            // stay in place.
            if ((boardIndex < 0) || (boardIndex >= AllBoards.Count))
                return;
            // The index is stored first, then every effect and music key of the current style is
            // registered again with the shared sound player on each call.
            _GameBoardIndex = boardIndex;
            //ATTENTION! ON RECHARGE A CHAQUE FOIS! EST_CE BIEN LOGIQUE?
            foreach (string strKey in Games.Theme.Self.CurrentStyle.getSoundEffectKeys()) //attention il faut pratiquement redemarrer l'autio player en cas de nouvelle soundtrack!
            {
                try
                {
                    // Keys are matched to Soundtrack members case-insensitively. A key that names
                    // no member throws, and the throw is only logged, so the remaining keys are
                    // still registered.
                    var soundtrack = Enum.Parse(typeof (AudioPlayer.Soundtrack), strKey, true);
                    // ToString gives the member's own name, so the lookup uses the enum's spelling
                    // rather than the key's casing.
                    var aud = Games.Theme.Self.CurrentStyle.getSoundEffect(soundtrack.ToString());
                    _sp.Register((AudioPlayer.Soundtrack) soundtrack, aud);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceWarning("La clef '" + strKey + "' n'a pas pu être associée à un effet. " + e.ToString());
                }
            }

            // Same pass for music keys, registered into the same player as the effects.
            foreach (string strKey in Games.Theme.Self.CurrentStyle.getSoundMusicKeys()) //attention il faut pratiquement redemarrer l'autio player en cas de nouvelle soundtrack!
            {
                try
                {
                    var soundtrack = Enum.Parse(typeof (AudioPlayer.Soundtrack), strKey, true);
                    var aud = Games.Theme.Self.CurrentStyle.getSoundMusic(soundtrack.ToString());
                    _sp.Register((AudioPlayer.Soundtrack) soundtrack, aud);
                }
            catch (Exception e)
            {
                    System.Diagnostics.Trace.TraceWarning("La clef '" + strKey + "' n'a pas pu être associée à une musique. " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Collection des différentes planches du plateau de jeu.
        /// </summary>
        public List<Games.Board> AllBoards { get; protected set; }

        /// <summary>
        /// Ne renvoi que les cellules du plateau... pas celui des lois ni ceux des cartouches.
        /// </summary>
        public Games.Board GameBoardSelected => AllBoards[CurrentBoardIndex];

        /// <summary>
        /// Unlike GameBoardSelected, an index past the end returns null instead of throwing.
        /// </summary>
        public Games.Board GameBoardFromIndex(uint idx)
        {
            if (idx >= AllBoards.Count)
                return null;
            return AllBoards[(int)idx];
        }

        public int CurrentBoardIndex => _GameBoardIndex;

        #region Proprios Propriete propre a la logique sous jacente

        /// <summary>
        /// PlayersMin, PlayersMax, Title and Description are filled by LoadFromFile from the Game
        /// and Players elements.
        /// </summary>
        public ushort PlayersMin      { get; set; }
        public ushort PlayersMax      { get; set; }
        public string Title           { get; set; }
        public string Description     { get; set; }

        #endregion Proprios Propriete propre a la logique sous jacente

        #endregion Proprios

        #region Parametres

        private Games.Preferences _Preferences = new Games.Preferences();

        private Games.Theme _Theme = Games.Theme.Self;

        /// <summary>
        /// Taken from MainView.SndPlayer when the instance is built, so this is the player that
        /// SelectBoard registers into and that the finalizer clears.
        /// </summary>
        private AudioPlayer.SoundPlayer _sp = MainView.SndPlayer;
        #endregion Parametres

        public GamePlay()
        {
            // Starts empty. Only LoadFromFile fills it.
            AllBoards = new List<Games.Board>(2);
            _random = new Random(GetHashCode());
            MovementsHistory = new List<Dictionary<ushort, Tuple<DR2DSTG_LIB.Strategy.ICartouche, DR2DSTG_LIB.Strategy.ICartouche>>>();
            // The three law entries must exist with null values, because
            // GenerateThreeLawsOfRoboticsTilesLocations reads them through the indexer and treats
            // null as a location still to draw.
            LawTilesLoc = new Dictionary<TORRERIA.TileType, TORRERIA.Location>(3);
            LawTilesLoc.Add(TORRERIA.TileType.t1_Law, null);
            LawTilesLoc.Add(TORRERIA.TileType.t2_Law, null);
            LawTilesLoc.Add(TORRERIA.TileType.t3_Law, null);
            PlyCountdown = new Games.PlayersCountdown();
            PlyTracking = new PlayersTracking();
        }

        /// <summary>
        /// Runs on garbage collection and unregisters every sound from the shared player, including
        /// sounds registered by others.
        /// </summary>
        ~GamePlay()
        {
            if (_sp != null)
            {
                _sp.UnregisterAll();
            }
        }


        /// <summary>
        /// Fonction qui tente de trouver une tuile disponible pour les déplacements de robots, elle renvoi false si pas de slab
        /// libre. Pour l'instant il y a une petite perf a attendre de cette fonction - K.I.S.S for the moment -
        /// </summary>
        /// <param name="playersLocation"></param>
        /// <param name="myLoc"></param>
        /// <returns></returns>
        public bool isTileAvailableForLocation(List<TORRERIA.Location> playersLocation, TORRERIA.Location myLoc)
        {
            // True only when myLoc is one of the free slabs and is not in playersLocation.
            return (from nl in _freeSlabs where ! playersLocation.Contains(nl) & nl == myLoc select true).DefaultIfEmpty(false).FirstOrDefault();
        }

        /// <summary>
        /// Vérifie qu'une case peut recevoir une tuile de loi.
        /// </summary>
        /// <param name="playersLocation"></param>
        /// <param name="myLoc"></param>
        /// <returns></returns>
        public bool isTileAvailableForLawLocation(List<TORRERIA.Location> playersLocation, TORRERIA.Location myLoc)
        {
            // Step one requires myLoc to equal a free slab.
            bool bRetour = (from l in _freeSlabs where l.Equals(myLoc) select true).DefaultIfEmpty(false).FirstOrDefault();
            //1° etape on est bien sur une case libre
            if (bRetour)
            {
                //2° etape aucun joueur n'est sur cette case
                bRetour = (from el in playersLocation where el.X == myLoc.X && el.Y == myLoc.Y select false).DefaultIfEmpty(true).FirstOrDefault();
                //3° etape on n'est pas sur une autre case où il y a une loi....
                if (bRetour)
                {
                    // Step three excludes cells already holding a law. Unassigned laws are null
                    // values here and never match.
                    bRetour = !(LawTilesLoc.Values).Contains(myLoc);
                }
            }
            return bRetour;
        }

        /// <summary>
        /// With force, all three law locations are drawn again. Otherwise only the entries still
        /// null are drawn, so existing law tiles keep their cells.
        /// </summary>
        public void GenerateThreeLawsOfRoboticsTilesLocations(List<TORRERIA.Location> playersLocation, bool force = false)
        {
            ushort x, y;
            // Random.Next excludes its upper bound, so adding 1 gives the range 1..Width. For a
            // width of 5, Next(1, 6) yields 1 to 5.
            ushort minX = 1, maxX = (ushort) (GameBoardSelected.Width + 1), minY = 1, maxY = (ushort) (GameBoardSelected.Height + 1);
            Func<TORRERIA.Location> fnGen = () =>
                                                {
                                                    TORRERIA.Location nl = null;
                                                    // Draws again until the cell passes
                                                    // isTileAvailableForLawLocation, which keeps laws
                                                    // off occupied and already used cells.
                                                    do
                                                    {
                                                        x = (ushort) _random.Next(minX, maxX); //Aléa pour 1 à ..5 ... + 1 au max n'est pas attribué donc.
                                                        y = (ushort) _random.Next(minY, maxY);
                                                        nl = new TORRERIA.Location(x, y);
                                                    }
                                                    while (!isTileAvailableForLawLocation(playersLocation, nl));
                                                    return nl;
                                                };
            //La première fois on les initialise toutes les 3, les autres fois on ne régénére que celles qui étaient SUPPRIMEES!
            if (force || LawTilesLoc[TORRERIA.TileType.t1_Law] == null)
            {
                LawTilesLoc[TORRERIA.TileType.t1_Law] = fnGen();
            }
            if (force || LawTilesLoc[TORRERIA.TileType.t2_Law] == null)
            {
                LawTilesLoc[TORRERIA.TileType.t2_Law] = fnGen();
            }
            if (force || LawTilesLoc[TORRERIA.TileType.t3_Law] == null)
            {
                LawTilesLoc[TORRERIA.TileType.t3_Law] = fnGen();
            }

        }

        /// <summary>
        /// Fonction renvoyant false si on ne trouve pas une case non attribuée ou un robot est déjà attribué (passé en caractèristique excludedLocations).
        /// </summary>
        /// <param name="excludedLocations">Les cases déjà attribuées</param>
        public bool GenerateRobotLocation(List<TORRERIA.Location> excludedLocations, out TORRERIA.Location locOut, out TORRERIA.Windrose facing)
        {
            bool bRet = false;
            // Candidates are the free slabs minus the excluded cells. Robots therefore never start
            // on a tiled cell.
            List<TORRERIA.Location> LocList = (from nl in _freeSlabs where ! excludedLocations.Contains(nl) select nl).ToList();
            if (LocList.Count == 0)
            {
                // With no candidate, the out values are (0,0) and Windrose.Out, and the method
                // returns false.
                locOut = new TORRERIA.Location(0, 0);
                facing = TORRERIA.Windrose.Out;
            }
            else
            {
                int i = _random.Next(LocList.Count);
                locOut = LocList[i];
                // Next(0, 7) yields 0 to 6, and odd values are raised by one. The facing is
                // therefore 0, 2, 4 or 6: 0 has a 1/7 chance and each of the others has 2/7.
                var i2 = _random.Next(0, 7);
                if (i2%2 == 1)
                    i2++;
                facing = (TORRERIA.Windrose) i2;
                bRet = true;
            }
            return bRet;
        }

        #region Fonctions internes à la manipulation du modèle.

        /// <summary>
        /// Chargement à partir d'un fichier de description XML.
        /// </summary>
        /// <param name="xgpFilePath">Chemin du fichier</param>
        public Exception LoadFromFile(string xgpFilePath)
        {
            // Errors come back as the return value rather than being thrown. Null means success.
            Exception ex = null;
            try
            {
                if (System.IO.File.Exists(xgpFilePath))
                {
                    // Boards and theme are cleared before parsing, so a load that fails later
                    // leaves the model partly replaced.
                    AllBoards.Clear();
                    Games.Theme.Self.Clear();
                    GameFilePath = xgpFilePath;

                    var xmlDoc = new System.Xml.XmlDocument();
                    // With no resolver, the document's external DTDs and entities are not fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(GameFilePath);
                    var gameNode = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game");
                    Title = gameNode != null ? gameNode.GetAttribute("title") : string.Empty;
                    Description = gameNode != null ? gameNode.GetAttribute("desc") : string.Empty;

                    System.Xml.XmlElement pNode = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Players");
                    // Defaults of 2 and 8 apply only when Players is absent. If the element exists
                    // without min or max, GetAttribute returns an empty string, ushort.Parse
                    // throws, and the exception is returned.
                    PlayersMin = (ushort) (pNode == null ? 2 : ushort.Parse(pNode.GetAttribute("min")));
                    PlayersMax = (ushort) (pNode == null ? 8 : ushort.Parse(pNode.GetAttribute("max")));

                    //Theme
                    var eTheme = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Theme");
                    if (eTheme != null)
                        _Theme.Load(eTheme, xgpFilePath);
                    //-------------------------------------
                    //Couchette
                    var eCouchette = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Board");
                    // A single Game/Board element takes precedence over the Game/Boards/Board
                    // list.
                    if (eCouchette != null) 
                    {
                        parseBoard(eCouchette, xgpFilePath);
                    }
                    else
                    {
                        var boardList = xmlDoc.SelectNodes("//Game/Boards/Board");
                        foreach (System.Xml.XmlElement eBoard in boardList)
                        {
                            parseBoard(eBoard, xgpFilePath);
                        }
                    }
                    // parseBoard skips boards whose file is missing, so the count can still be
                    // zero here.
                    if (AllBoards.Count < 1)
                    {
                        ex = new System.IO.InvalidDataException("No board at all!!!");
                        return ex;
                    }
                    if (AllBoards.Count > 1)
                    {
                        // The first board sets the reference size. For example, boards of 16x16
                        // and 16x12 return an error.
                        uint width = 0, height = 0;
                        foreach (var board in AllBoards)
                        {
                            if (width == 0 && height == 0)
                            {
                                width = board.Width;
                                height = board.Height;
                            }
                            else
                            {
                                if (width != board.Width || height != board.Height)
                                {
                                    ex = new System.IO.InvalidDataException("Multiple boards definitions must share width and height values!");
                                    return ex;
                                }
                            }
                        }
                    }

                    // Selecting board 0 after the theme is loaded registers that theme's sounds.
                    SelectBoard(0);
                    // Locations are merged across all boards, so a slab counts as free only if it
                    // is empty on every board.
                    HashSet<TORRERIA.Location> tiledLocations = new HashSet<TORRERIA.Location>();
                    foreach (var board in AllBoards)
                    {
                        foreach (var tile in board.AllTiles)
                        {
                            if (!tiledLocations.Contains(tile.Loc))
                            {
                                tiledLocations.Add(tile.Loc);
                            }
                        }
                    }
                    _freeSlabs.Clear();
                    for (ushort y = 0; y < GameBoardSelected.Height; y++)
                    {
                        for (ushort x = 0; x < GameBoardSelected.Width; x++)
                        {
                            // Slab coordinates are 1-based, matching isNormalizedlocation.
                            var loc = new TORRERIA.Location((ushort)(x+1), (ushort)(y+1));
                            if (!tiledLocations.Contains(loc))
                            {
                                _freeSlabs.Add(loc);
                            }
                        }
                    }
                    // Several boards need at least 11 common free slabs. A single board has no
                    // minimum.
                    if(AllBoards.Count >1 && _freeSlabs.Count <11)
                    {
                        ex = new System.IO.InvalidDataException("Not enough common neutral slabs!");
                        return ex;
                    }
                    //Polish Thumbnail
                    String thumbPath = System.IO.Path.ChangeExtension(GameFilePath, ".ss.png");
                    // The thumbnail is written only when absent, next to the game file. For
                    // example, game.xgp gives game.ss.png.
                    if (!System.IO.File.Exists(thumbPath))
                    {
                        System.Drawing.Image thumb = new System.Drawing.Bitmap(120, 120);
                        Dictionary<long, Games.Tile> tilesDictionnary = new Dictionary<long, Games.Tile>();
                        foreach (var tile in GameBoardSelected.AllTiles)
                        {
                            // A row-major, 0-based key: tile (3,2) on a width-16 board gives 2 +
                            // 16*1 = 18, the same key the drawing loop computes for x=2, y=1. Two
                            // tiles on one cell make Add throw, and that exception is returned.
                            long key = tile.Loc.X - 1 + GameBoardSelected.Width * (tile.Loc.Y - 1);
                            tilesDictionnary.Add(key, tile);
                        }
                        // Each cell is drawn 10 pixels wide on a 120x120 bitmap, so only the first
                        // 12 columns and rows show.
                        const float sizeReduce = 10f ;
                        using (var gx = System.Drawing.Graphics.FromImage(thumb))
                        {
                            for (int y = 0; y < GameBoardSelected.Height; y++)
                            {
                                for (int x = 0; x < GameBoardSelected.Width; x++)
                                {
                                    long key = x + GameBoardSelected.Width * y;

                                    TORRERIA.TileType tileType;
                                    if (tilesDictionnary.ContainsKey(key))
                                    {
                                        tileType = tilesDictionnary[key].Type;
                                    }
                                    else
                                    {
                                        // Cells without a tile are drawn with the Undefined tile
                                        // image.
                                        tileType = TORRERIA.TileType.Undefined;
                                    }
                                    var img = TORRERIA.TilesDef.GetImageFromType(tileType );
                                    gx.DrawImage(img, x * sizeReduce, y * sizeReduce, sizeReduce, sizeReduce);
                                }
                            }
                        }
                        thumb.Save(thumbPath);
                        thumb.Dispose();
                    }

                    ///Lecture Legacy des Effets sonores
                    var eSound = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Soundtracks");
                    if (eSound != null)
                    {
                        String soundStr = eSound.GetAttribute("effects");
                        // Effects stay on unless the attribute is exactly "off" or "Off". Music
                        // stays off unless it is exactly "on" or "On".
                        _Preferences.AudioEffect_OnOff = (soundStr == "off" | soundStr == "Off") ? false : true;
                        soundStr = eSound.GetAttribute("music");
                        _Preferences.AudioMusic_OnOff = (soundStr == "on" | soundStr == "On") ? true : false;
                    }
                    else // ajout si les soundtracks n'existe pas ou pas pour le map actuelle
                    {
                        // Without a Soundtracks element, effects are on and music is off.
                        _Preferences.AudioEffect_OnOff = true;
                        _Preferences.AudioMusic_OnOff = false;
                    }

                    ///Lecture Hub
                    var eHUB = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Hub");
                    // Port 8080 and a timeout of 0 apply when Hub or its attribute is absent. The
                    // port is written to the static hub, not to the preferences.
                    MainApp.PlayersHub.HubPort = (UInt32)(eHUB != null && eHUB.HasAttribute("port") ? UInt32.Parse(eHUB.GetAttribute("port")) : 8080);
                    _Preferences.PlayerNoReplyTimeout = (UInt32)(eHUB != null && eHUB.HasAttribute("playerNoReplyTimeout") ? UInt32.Parse(eHUB.GetAttribute("playerNoReplyTimeout")) : 0);

                    ///Lecture Replay
                    var eReplay = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Replay");
                    // The "False" default fails the "on"/"On" test, so replay is off when the
                    // element is absent.
                    string replaybool = (eReplay != null) ? eReplay.GetAttribute("onOff") : "False";
                    _Preferences.Replay_OnOff = (replaybool == "on" | replaybool == "On") ? true : false;
                    // Null when Replay is absent. An empty string when the element has no
                    // filePathPattern attribute.
                    _Preferences.Replay_FilePathPattern = (eReplay != null) ? eReplay.GetAttribute("filePathPattern") : null;

                    ///Lecture Pilot
                    var ePilot = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//Game/Pilot");
                    string pilotbool = (ePilot != null) ? ePilot.GetAttribute("onOff") : "False";
                    // The Pilot element's onOff switches Replicators_OnOff, using the same
                    // "on"/"On" test.
                    _Preferences.Replicators_OnOff = (pilotbool == "on" | pilotbool == "On") ? true : false;
                }
                else
                {
                    ex = new System.IO.FileLoadException("The file '" + xgpFilePath + "' was not found!");
                }
            }
            catch (Exception exp)
            {
                // Any failure during parsing is returned, and whatever was already assigned stays
                // assigned.
                ex = exp;
            }
            return ex;
        }

        /// <summary>
        /// Fonction vérifiant simplement si une tuile existe bien, pour les Wall qui n'ont pas de fonctions associées!
        /// </summary>
        /// <param name="loc"></param>
        /// <returns></returns>
        public bool isNormalizedlocation(TORRERIA.Location loc)
        {
            uint width = GameBoardSelected.Width;
            uint height = GameBoardSelected.Height;
            // Valid cells run from 1 to Width and from 1 to Height.
            return (loc.X >= 1 && loc.X <= width && loc.Y >= 1 && loc.Y <= height);
        }

        /// <summary>
        /// Fonction visant à normaliser une location en fonction de la taille du plateau.
        /// </summary>
        /// <param name="loc"></param>
        public TORRERIA.Location NormalizedLocation(TORRERIA.Location loc)
        {
            // Builds a new Location from loc and clamps each coordinate into the board. On a
            // width-16 board, X=0 becomes 1 and X=20 becomes 16.
            var LocOut = new TORRERIA.Location(loc);
            uint width = GameBoardSelected.Width;
            uint height = GameBoardSelected.Height;
            LocOut.X = Math.Max((ushort) 1, Math.Min((ushort) width, loc.X));
            LocOut.Y = Math.Max((ushort) 1, Math.Min((ushort) height, loc.Y));
            return LocOut;
        }

        /// <summary>
        /// Clamps the object that loc refers to in place, so every holder of that Location sees the
        /// change.
        /// </summary>
        public void NormalizeLocation(ref TORRERIA.Location loc)
        {
            uint width = GameBoardSelected.Width;
            uint height = GameBoardSelected.Height;
            loc.X = Math.Max((ushort) 1, Math.Min((ushort) width, loc.X));
            loc.Y = Math.Max((ushort) 1, Math.Min((ushort) height, loc.Y));
        }

        public Games.Preferences Prefs    => _Preferences;

        private void parseBoard(System.Xml.XmlElement eBoard, string xgpFilePath)
        {
            var newboard = new Games.Board();
            // The file attribute is resolved against the game file's folder.
            string relativePath = eBoard != null ? eBoard.GetAttribute("file") : string.Empty;
            if (! string.IsNullOrEmpty(relativePath))
            {
                relativePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(xgpFilePath), relativePath);
            }
            // A board with no file attribute, or whose file does not exist, is silently left out
            // of AllBoards.
            if (System.IO.File.Exists(relativePath))
            {
                newboard.LoadFromFile(relativePath); //Json
                AllBoards.Add(newboard);
            }
            // StyleRef is set after the Add, on the same object, so the listed board receives it.
            // For a skipped board the value is discarded.
            newboard.StyleRef = eBoard != null ? eBoard.GetAttribute("styleRef") : string.Empty;
        }

        private void parseTheme()
        {
        }

        #endregion

        #region classe interne pour action

        /// <summary>
        /// Describes a switch from one board index to another as an IBoardAction. The step starts
        /// at Before.
        /// </summary>
        public class BoardSwapAction : DR2DSTG_LIB.Strategy.IBoardAction
        {
            public enum ActionStep : int
            {
                Before = 0,
                During = 1,
                After = 2
            }

            public int              fromBoardIndex;
            public int              toBoardIndex;
            public ActionStep       _ActionStep;

            public BoardSwapAction(int from, int to)
            {
                fromBoardIndex = from;
                toBoardIndex = to;
                _ActionStep = ActionStep.Before;
            }

            public string Name { get { return "BoardSwap"; } }
            /// <summary>
            /// Renders the indexes as "from=&gt;to", for example "0=&gt;1".
            /// </summary>
            public object Args { get { return string.Format("{0}=>{1}", fromBoardIndex, toBoardIndex); } }

        }

        #endregion

        #region Delegates

        private delegate TORRERIA.Location gen();

        #endregion Delegates
    }
}
