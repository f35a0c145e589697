// Stand-in for RootMotion FinalIK's RagdollUtility: switches a character between animation and a
// physical ragdoll (its bones' rigidbodies and colliders take over from the Animator).
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// EnableRagdoll hands the bones to physics and stops the Animator; DisableRagdoll gives them
    /// back to the Animator.
    /// </summary>
    public class RagdollUtility : MonoBehaviour
    {
        private bool isRagdoll;

        public void EnableRagdoll()
        {
            if (isRagdoll)
            {
                return;
            }
            SetPhysical(true);
        }

        public void DisableRagdoll()
        {
            if (!isRagdoll)
            {
                return;
            }
            SetPhysical(false);
        }

        private void SetPhysical(bool physical)
        {
            foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
            {
                body.isKinematic = !physical;
                body.detectCollisions = physical;
            }
            Animator animator = GetComponentInChildren<Animator>();
            if (animator)
            {
                animator.enabled = !physical;
            }
            isRagdoll = physical;
        }
    }
}
