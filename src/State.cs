namespace Crossing
{
    /// <summary>
    /// Phase of the game that StateManager holds. Loading comes first, so the default value is
    /// the neutral phase before any level has been entered.
    /// </summary>
    public enum State
    {
        Loading,
        LevelIntro,
        Level,
        LevelOutro,
        LevelOver
    }
}
