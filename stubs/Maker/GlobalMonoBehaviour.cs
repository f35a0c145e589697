// Stand-in for the maker's cydarel.Promises.GlobalMonoBehaviour: a MonoBehaviour on a hidden
// GameObject, created on first use and kept across scene loads, that runs coroutines for plain
// classes.
using UnityEngine;

namespace cydarel.Promises
{
    public class GlobalMonoBehaviour : MonoBehaviour
    {
        private static GlobalMonoBehaviour instance;

        /// <summary>
        /// The shared host; created again if the previous one was destroyed.
        /// </summary>
        public static GlobalMonoBehaviour Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject host = new GameObject("GlobalMonoBehaviour");
                    host.hideFlags = HideFlags.HideInHierarchy;
                    DontDestroyOnLoad(host);
                    instance = host.AddComponent<GlobalMonoBehaviour>();
                }
                return instance;
            }
        }
    }
}
