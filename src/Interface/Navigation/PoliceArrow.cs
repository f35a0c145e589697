/*
 * Points the arrow from the player car at the nearest police car within MaxDistance, but only
 * while the police controller reports a star level above zero.
 */
using Crossing.Levels.Generators;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface.Navigation
{
    public class PoliceArrow : NavigationArrow
    {
        public float MaxDistance = 100;
        
        public override void Initialize()
        {
            base.Initialize();
            
            // Origin comes from PlayerCar.Instance, so the player car must exist when Initialize
            // runs.
            Origin = PlayerCar.Instance.transform;
        }

        protected override Vector3? FindTarget()
        {
            if (PoliceController.Instance && PoliceController.Instance.PoliceCars.Count > 0 && Origin && PoliceController.Instance.GetCurrentStar() > 0)
            {
                var minDistance = float.PositiveInfinity;
                Car closestPoliceCar = null;
                
                foreach (var policeCar in PoliceController.Instance.PoliceCars)
                {
                    if (!policeCar)
                    {
                        continue;
                    }
                    
                    var distance = (policeCar.transform.position - Origin.position).sqrMagnitude;
                    // Squared distances are compared to MaxDistance squared, e.g. 100 gives a
                    // limit of 10000. Cars beyond the limit are ignored, and null is returned when
                    // none qualify, which fades the arrow out.
                    if (distance < MaxDistance * MaxDistance && distance < minDistance)
                    {
                        minDistance = distance;
                        closestPoliceCar = policeCar;
                    }
                }

                if (closestPoliceCar)
                {
                    return closestPoliceCar.transform.position;
                }
            }

            return null;
        }
    }
}
