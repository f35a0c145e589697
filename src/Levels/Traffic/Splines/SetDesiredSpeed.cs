namespace Crossing.Levels.Traffic.Splines
{
    /// <summary>
    /// Sets the car's DesiredSpeed, though TrafficCar.Update resets it each frame from the default
    /// or SpeedZone.
    /// </summary>
    public class SetDesiredSpeed : ControlPointEvent
    {
        public float DesiredSpeed;

        public override void Invoke(TrafficCar car)
        {
            car.DesiredSpeed = DesiredSpeed;
        }
    }
}
