/*
 * Wraps a child CurvySpline and registers it with the TrafficController in Start, removing it
 * again in OnDestroy; the registration order sets the sequence NextSpline follows.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class TrafficSpline : MonoBehaviour
    {
        [HideInInspector]
        public CurvySpline Spline;

        protected virtual void Awake()
        {
            Spline = GetComponentInChildren<CurvySpline>();
        }

        private void Start()
        {
            if (TrafficController.Instance)
            {
                TrafficController.Instance.AddSpline(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (TrafficController.Instance)
            {
                TrafficController.Instance.RemoveSpline(this);
            }
        }
    }
}
