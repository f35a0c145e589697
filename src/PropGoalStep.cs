using Crossing.Levels.Goals;
using UnityEngine;

/// <summary>
/// A component whose Start and Update are empty, so it adds no behaviour.
/// </summary>
public class PropGoalStep : MonoBehaviour
{
    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
