/*
 * Pedestrian whose weapon use follows the police wanted level. Start adds each officer to
 * PoliceController's list and OnDestroy removes it. Every frame, after the base update, aiming and
 * shooting are switched on or off together.
 */
namespace Crossing.Levels.Pedestrians
{
    using UnityEngine;

    using Crossing.Levels.Traffic;

    public class Police : Pedestrian
    {
        #region Settings

        [Header("Police")]
        public int MinWantedStarsToShoot = 0;

        #endregion

        #region Input

        #endregion

        #region Output

        #endregion

        #region Variables

        #endregion

        #region Events

        #endregion

        #region Functions

        protected override void Start()
        {
            base.Start();
            if(PoliceController.Instance)
            {
                PoliceController.Instance.Police.Add(this);
            }
        }

        protected override void Update()
        {
            base.Update();

            if(PoliceController.Instance)
            {
                int wantedLevel = PoliceController.Instance.CurrentWantedStar;
                
                // With MinWantedStarsToShoot at 2, a level of 1 disarms and 2 or more arms. These
                // values replace the Inspector settings every frame.
                this.AimAtPlayerCar = wantedLevel >= this.MinWantedStarsToShoot;
                this.ShootAtPlayerCar = wantedLevel >= this.MinWantedStarsToShoot;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if(PoliceController.Instance)
            {
                PoliceController.Instance.Police.Remove(this);
            }
        }

        #endregion
    }
}
