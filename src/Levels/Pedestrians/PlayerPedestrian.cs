namespace Crossing.Levels.Pedestrians
{
    /// <summary>
    /// The player's own driver. Scripted dialogs give it the lines of the actor "player".
    /// </summary>
    public class PlayerPedestrian : Pedestrian
    {
        public static PlayerPedestrian Instance;

        #region Functions

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        #endregion
    }
}
