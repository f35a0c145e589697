/*
 * Marker whose Speed replaces a TrafficCar's desired speed while the car is inside its trigger.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class SpeedZone : MonoBehaviour
    {
        public float Speed;
    }
}
