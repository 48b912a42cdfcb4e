using System;
using System.Collections.Generic;
using System.Threading;
using TORRERIA;

namespace DR2DSTG_LIB.Strategy {
    /// <summary> 	Specifies the different sequence phase of the game</summary>
    public enum StrategyEventsType: int {
        /// <summary>
        /// Values follow the order in which the game raises the matching IStrategy hooks,
        /// initialisation first and finalisation last.
        /// </summary>
        GameInitialisation = 0,
        InitDeclareBoard = 1,
        InitPlayerFeatures = 2,
        InitStartLocation = 3,
        InitDeclareCompetitors = 4,
        InitThreeLawsOfRoboticsTilesLocations = 5,
        QuestStart = 6,
        /// <summary>
        /// The four Round values come around again once per round between QuestStart and
        /// QuestAchieved.
        /// </summary>
        RoundRequireCartouche = 7,
        RoundRobotMovements = 8,
        RoundBoardMovements = 9,
        RoundCompetitorsUpdates = 10,
        RoundBoardAction = 11,
        QuestAchieved = 12,
        GameFinalisation = 13,

        // names PlayerReplay and PlayerWS use for the phases above
        GAME_INITIALISATION = GameInitialisation,
        INITIALISATION__DECLARE_BOARD = InitDeclareBoard,
        INITIALISATION__PLAYER_FEATURES = InitPlayerFeatures,
        INITIALISATION__START_LOCALTION = InitStartLocation,
        INITIALISATION__DECLARE_COMPETITORS = InitDeclareCompetitors,
        INITIALISATION__3_TILES_LOCATIONS = InitThreeLawsOfRoboticsTilesLocations,
        InitRoboticsLaws = InitThreeLawsOfRoboticsTilesLocations,
        QUEST__ON_START = QuestStart,
        ROUND__REQUIRE_CARTOUCHE = RoundRequireCartouche,
        ROUND__ROBOT_MOVEMENT = RoundRobotMovements,
        ROUND__BOARD_MOVEMENT = RoundBoardMovements,
        ROUND__COMPETITORS_UPDATES = RoundCompetitorsUpdates,
        ROUND__BOARD_ACTION = RoundBoardAction,
        QUEST__ON_ACHIEVED = QuestAchieved,
        GAME_FINALISATION = GameFinalisation
    };

    /// <summary>
    /// Hooks a player implements; each corresponds to one StrategyEventsType phase and the server
    /// calls them in that phase order.
    /// </summary>
    public interface IStrategy {
        /// <summary>
        /// Token shared by all strategies; long-running work inside a hook should watch it so the
        /// game can stop every player together.
        /// </summary>
        CancellationToken CommonCancellationToken { get; set; }
        /// <summary>
        /// any strategy will be called at the beginning of the game to log the quest selected for this game.
        /// </summary>
        /// <param name="questContext">The selected quest context that all strategies will have to respect. The context will restrict the rules</param>
        void onGameInitialisation(IQuestContext questContext);

        /// <summary>
        /// at the beginning of the game, server will provide some boards (ground) over which the players will run This event is raised each time a new floor is revealed. 
        /// The strategy must analyse and remember the different tile type so that if it's possible to travel across this board.
        /// </summary>
        /// <param name="boardIdx">The unique number identifying this board</param>
        /// <param name="boardWidth">width in unit</param>
        /// <param name="boardHeight">height in unit</param>
        /// <param name="boardContraintTiles">The last element of the list contains the three laws of robotics tiles locations</param>
        void onInitDeclareBoard(UInt16 boardIdx, UInt16 boardWidth, UInt16 boardHeight, List<ITile> boardContraintTiles);

        /// <summary>
        ///    @this hook is only raised at the beginning of the game. If the server actually supports the graphical interface then the server will call this
        ///    hook just after the onInitDeclareBoard one to receive the player's avatar. Theis avatar will simply be displayed aside each competitor's item.
        ///    For the competitors it could have the same role than the a logo does. The user will then be able to identify who is who in the competition.
        ///    Avatar includes a pseudo, a background color (that will be displayed behind the face) and an image greater than the one that is displayed on the pawns).
        ///    If the server do not support the graphical interface then the onInitPlayerFeatures hook will be ignored by the server.
        ///    If the strategy is called many times for multiple path then only the first call will have the avatar non null.
        /// </summary>
        /// <param name="avatar">reference that is set by the strategy to fine tune the player's look and feel in the displayed competition</param>
        void onInitPlayerFeatures(ref IAvatar avatar);

        /// <summary>
        ///    This call back informs the player that the grid is created and the virtual grid is ups and ready to receive participants.
        ///    The server is calling a specific algorithm that determines be among the candidates where to start the game. 
        ///    If applicable, the server will provide, for each participant a location chosen in an array of given location that it never gave so far to another strategy.
        /// </summary>
        /// <param name="availableTiles">list of Tile that can receive one strategy</param>
        /// <param name="myLocation">reference that the players is expected to set with its expected location</param>
        /// <param name="myFacing">reference that the players is expected to set with its expected facing</param>
        void onInitStartLocation(List<UInt16> availableTiles, ref Location myLocation, ref Windrose myFacing);
        /// <summary>
        ///    This call back informs the player about who are his competitors in the game. 
        ///    Each time one player is disqualified because passed away, the competitor's list is updated with only the players still in the matches. 
        ///    The same call-back will be used when the static strategy is unveiled to the dynamic world after a configurable amount of round has been played.
        ///    At this moment of the match, a maximum of 12 players might be still running around.
        /// </summary>
        /// <param name="competitors">the competitors list </param>
        void onInitDeclareCompetitors(ICompetitorsList competitors);
        /// <summary>
        ///    the Law of robotics are defined stating where 3 tiles lies on the board. If applicable the server will advise each competitor where the tiles lies in.
        ///    Arguments according to the Three Laws of Robotics that will be used at the quest verification, are passed in arguments of this call back.
        /// </summary>
        /// <param name="law1TileLoc">Law1 location tile </param>
        /// <param name="law2TileLoc">Law2 location tile </param>
        /// <param name="law3TileLoc">Law3 location tile </param>
        void onInitThreeLawsOfRoboticsTilesLocations(Location law1TileLoc, Location law2TileLoc, Location law3TileLoc);

        /// <summary>
        /// When the quest randomly set for this player said that the quest is past from dormant state to active, the engaged participant's strategy will be advised that the game starts (time measurement, etc…).
        /// </summary>
        void onQuestStart();


        /// <summary>
        /// After each player has received the expected answer to their questions, the virtual playground will prompt the players' strategy asking to build a commands sequence; the cartouche, with the strategy to move along and inform of the strategy to update its local knowledge.
        /// This cartouche is made of a list of actions that represent an intention to move forward of one cell for instance. This intention is an ideal one; it doesnot guarantee that the displacement will effectively happen it will strongly depend of the real conditions. e.g.: Are they any obstacle or another player in the way the actual player wishes to travel to?
        /// The strategy is urged to provide those “cartouches” in a completion time following the defines constraints (usually lying in the range of 100ms).
        /// From the player point for the player it consists in returning back to the VirtualPlayGround, the list of actions (commands; Gear, cell, placement, move) that compose the instructions that the VirtualPlayGround will interpret as actions to apply when a fixed amount of time delay (fixed by the race local configuration) will elapse.
        /// a cartouche include the list of all actions the player wants to undertake over one round.
        /// </summary>
        void onRoundRequireCartouche(out ICartouche cartouche);

        /// <summary>
        /// Each interested object belonging to the scene will receive call-backs and will have to evaluate the targeted locations and postures according to their primitive actions (turn left, right, sideways, move forward or backward). 
        /// The boards are also provided with a way to evaluate their position over the round. 
        /// The competitors must evaluate the targeted location and posture according to the told movements for each competitors’robot that are running over the play ground.
        /// </summary>
        /// <param name="movements">dictionay of movement indexed by competitor uniqueId</param>
        void onRoundRobotMovements(Dictionary<UInt16, IMovement> movements);

        /// <summary>
        /// Each interested object belonging to the scene will receive call-backs and will have to evaluate the targeted locations and postures according to their primitive actions (turn left, right, sideways, move forward or backward). 
        /// The boards are also provided with a way to evaluate their position over the round. 
        /// The competitors must evaluate the targeted location and posture according to the told movements for each competitors’robot that are running over the play ground.
        /// </summary>
        void onRoundBoardMovements(Dictionary<UInt16, IMovement> movements);

        /// <summary>
        /// The Server will provide back to each player the competitor status, namely: 
        /// players still active locations, the players 1000x100 status list for any of the craft still participating. 
        /// Each player’s strategy may find its competitors reserve of energy by checking ushort Energy { get; } and taking care about the status; 
        ///  Such as: MovePending,  Active, Jumping, Over, Overrun, OutOfBoard, TooSlow.
        /// In such a way the player resolves the questions: Who is who and where is he /she.
        /// </summary>
        /// <param name="competitors">(competitors player are still in contest; whatever is their player motion status: Pending, Active, Over)</param>
        void onRoundCompetitorsUpdates(ICompetitorsList competitors);

        /// <summary>
        /// Called in the RoundBoardAction phase after competitor updates; the meaning of Args
        /// depends on Name.
        /// </summary>
        void onRoundBoardAction(IBoardAction boardAction);

        /// <summary>
        /// Receives the unique ids of the competitors whose quest was achieved.
        /// </summary>
        void onQuestAchieved(List<UInt16> questAchivedForThem);

        /// <summary>
        /// when the game is about to close, all strategies will be notified to wind down what they have initiated.
        /// </summary>
        void onGameFinalisation();
    }

}
