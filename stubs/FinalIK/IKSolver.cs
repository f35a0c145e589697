// Stand-in for RootMotion FinalIK's IKSolver: the solver a FinalIK component updates each frame;
// it keeps its weight and target and raises its update callbacks (no bones are posed here).
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>Base of the solvers: weight of the IK position and the update callbacks.</summary>
    [Serializable]
    public class IKSolver
    {
        public delegate void UpdateDelegate();

        /// <summary>How much the solver pulls toward its IK position, 0 to 1.</summary>
        public float IKPositionWeight = 1f;

        /// <summary>Raised after each solver update.</summary>
        [NonSerialized]
        public UpdateDelegate OnPostUpdate;

        /// <summary>Runs one solve (no bones here), then raises OnPostUpdate.</summary>
        public void Update()
        {
            if (OnPostUpdate != null)
            {
                OnPostUpdate();
            }
        }
    }

    /// <summary>Stand-in for IKSolverLookAt: turns head and spine toward its target.</summary>
    [Serializable]
    public class IKSolverLookAt : IKSolver
    {
        public Transform target;
    }

    /// <summary>Stand-in for IKSolverAim: points a bone chain's axis at its target.</summary>
    [Serializable]
    public class IKSolverAim : IKSolver
    {
        public Transform target;
    }
}
