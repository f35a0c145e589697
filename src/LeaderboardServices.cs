using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component has no runtime behaviour.
/// </summary>
public class LeaderboardServices : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
