/*
 * Tracks whether a quest is in progress, dropped or achieved.
 */
namespace DALVIRIO
{
  public enum QUEST_STATUS { InProgress, Dropped, Achieved };
}
