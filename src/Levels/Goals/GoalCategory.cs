namespace Crossing.Levels.Goals
{
    /// <summary>
    /// Category of a goal; LevelGoals limits spawned and active goals per category, so every
    /// category in use needs an entry in both of its dictionaries.
    /// </summary>
    public enum GoalCategory
    {
        Main,
        Stunt
    }
}
