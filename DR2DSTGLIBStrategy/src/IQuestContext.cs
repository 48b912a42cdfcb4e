namespace DR2DSTG_LIB.Strategy {
    /// <summary>
    /// The quest selected for a game, handed to every strategy at its initialisation.
    /// </summary>
    public interface IQuestContext {
    }
}
