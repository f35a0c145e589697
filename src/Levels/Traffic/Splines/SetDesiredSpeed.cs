namespace Crossing.Levels.Traffic.Splines
{
    /// <summary>
    /// Sets the car's default desired speed; a SpeedZone still overrides it while the car is inside.
    /// </summary>
    public class SetDesiredSpeed : ControlPointEvent
    {
        public float DesiredSpeed;

        public override void Invoke(TrafficCar car)
        {
            car.DefaultDesiredSpeed = DesiredSpeed;
        }
    }
}
