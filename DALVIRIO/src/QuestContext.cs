/*
 * Empty IQuestContext implementation that offers only a parameterless constructor.
 */
using TORRERIA;
using DR2DSTG_LIB.Strategy;

namespace DALVIRIO
{
    public class QuestContext : IQuestContext
    {
        public QuestContext() { }
    }
}
