// Stand-in for RootMotion FinalIK's RagdollUtility: turns an animated character into a physical
// ragdoll (its bones' rigidbodies and colliders take over from the Animator).
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// EnableRagdoll hands the bones to physics and stops the Animator.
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
            foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
            {
                body.isKinematic = false;
                body.detectCollisions = true;
            }
            Animator animator = GetComponentInChildren<Animator>();
            if (animator)
            {
                animator.enabled = false;
            }
            isRagdoll = true;
        }
    }
}
