/*
 * Forwards collisions that a ragdoll bone's own rigidbody receives to the Pedestrian found among
 * its parents, because the parent does not get messages for other bodies.
 */
namespace Crossing.Levels.Pedestrians
{
    using UnityEngine;

    public class PedestrianRigidbody : MonoBehaviour
    {
        #region Settings

        #endregion

        #region Input

        #endregion

        #region Output

        #endregion

        #region Variables

        private Pedestrian pedestrian;

        #endregion

        #region Events

        #endregion

        #region Functions

        protected void Awake()
        {
            // The lookup runs once, so the bone must already sit under its Pedestrian at Awake.
            this.pedestrian = GetComponentInParent<Pedestrian>();
        }

        private void OnCollisionEnter(Collision collision)
        {
            pedestrian.OnCollisionEnter(collision);
        }

        #endregion
    }
}
