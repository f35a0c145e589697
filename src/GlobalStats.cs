/*
 * Empty behaviour: Start and Update do nothing.
 */
using UnityEngine;

public class GlobalStats: MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
