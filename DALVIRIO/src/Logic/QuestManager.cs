/*
 * Enumerates cartouche slots, with none as zero, and quest events.
 */
using DR2DSTG_LIB.Strategy;

namespace DALVIRIO.Logic
{
  public enum CartIdx { none = 0, _1, _2, _3, _4, _5 }

  public enum QuestEventType
  {
    Law1Acquired, Law2Acquired, Law3Acquired
    , TransmitDrop, Abandon
  }
}
