// Stand-in for the FastPool asset's FastPoolManager: the scene object that holds pooled
// instances and a registry of pools by id; created on first use when none exists.
using System.Collections.Generic;
using UnityEngine;

public class FastPoolManager : MonoBehaviour
{
    private static FastPoolManager instance;

    /// <summary>
    /// Registered pools by id.
    /// </summary>
    public Dictionary<int, FastPool> Pools = new Dictionary<int, FastPool>();

    /// <summary>
    /// The manager in the scene, or a new one (kept across scene loads) when there is none.
    /// </summary>
    public static FastPoolManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<FastPoolManager>();
            }
            if (instance == null)
            {
                GameObject host = new GameObject("FastPoolManager");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<FastPoolManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
}
