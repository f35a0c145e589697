/*
 * Defines a component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class GasHat : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

}
