using System.Collections.Generic;

namespace DR2DSTG_LIB.Strategy {
    /// <summary>
    /// The competitors still in the game, as the server declares them to each strategy.
    /// </summary>
    public interface ICompetitorsList : IEnumerable<ICompetitor> {
    }

    public class CompetitorsList : List<ICompetitor>, ICompetitorsList {
        public CompetitorsList(int capacity) : base(capacity) { }
    }
}
