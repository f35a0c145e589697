// Stand-in for RootMotion FinalIK's IK components (IK, LookAtIK, AimIK): MonoBehaviours that update
// their solver once per frame after animation (LateUpdate) while enabled.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>Base of the IK components: updates the solver in LateUpdate while enabled.</summary>
    public abstract class IK : MonoBehaviour
    {
        public abstract IKSolver GetIKSolver();

        protected virtual void LateUpdate()
        {
            GetIKSolver().Update();
        }
    }

    /// <summary>Stand-in for LookAtIK: makes a character look at solver.target.</summary>
    public class LookAtIK : IK
    {
        public IKSolverLookAt solver = new IKSolverLookAt();

        public override IKSolver GetIKSolver()
        {
            return solver;
        }
    }

    /// <summary>Stand-in for AimIK: aims a weapon or limb at solver.target.</summary>
    public class AimIK : IK
    {
        public IKSolverAim solver = new IKSolverAim();

        public override IKSolver GetIKSolver()
        {
            return solver;
        }
    }
}
