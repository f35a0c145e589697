/*
 * Base for actions placed under spline control points, invoked with the car when a SplineCar
 * passes that point.
 */
using UnityEngine;
using FullInspector;

namespace Crossing.Levels.Traffic.Splines
{
    public abstract class ControlPointEvent : BaseBehavior
    {
        protected override void Awake()
        {
            base.Awake();
        }

        public abstract void Invoke(TrafficCar car);
    }
}
