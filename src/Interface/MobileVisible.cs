/*
 * Hides its GameObject at Awake unless running on a mobile platform outside the editor.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Interface
{
    public class MobileVisible : MonoBehaviour
    {
        private void Awake()
        {
            if (!Application.isMobilePlatform || Application.isEditor)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
