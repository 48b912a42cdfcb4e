/*
 * Defines two progressions for a game. GameSequenceStep gives the detailed steps, from player
 * discovery through setup and quest rounds to finalisation. GameStep gives the coarser lifecycle
 * state.
 */
namespace DALVIRIO.Logic
{
  /// <summary>
  /// Undefined is the default value, so a field not yet set reads as Undefined. The Round steps
  /// from RoundRequireCartouche to RoundNext make up one round.
  /// </summary>
  public enum GameSequenceStep {
        Undefined
      , PlayersDiscovery
      , Initialisation

      , InitPlayerFeatures    // pour chaque joueur
      , InitStartLocation   // pour chaque joueur

      , InitDeclareBoard
      , InitDeclareCompetitors
      , InitThreeLawsOfRoboticsTilesLocations
      , QuestStart

      , RoundRequireCartouche

      , RoundRobotMovement
      , RoundBoardMovement
      , RoundBoardLastStep
      , RoundBoardAction
      , RoundNext

      , QuestAchieved
      , Finalisation
  }

  /// <summary>
  /// NoGame is the default value, so a new GameStep field reads as no game.
  /// </summary>
  public enum GameStep {
                        NoGame
                      , Declaring, Connecting, ReadyToStart
                      , Running, Paused
                      , Ended, Disconnecting
                      }
}
