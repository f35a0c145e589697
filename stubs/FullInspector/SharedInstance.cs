// Stand-in for FullInspector's SharedInstance<T>: an asset (a ScriptableObject in Unity) holding
// one T that many objects reference; being an asset, Instantiate shares it instead of copying it.
namespace FullInspector
{
    public class SharedInstance<T> : UnityEngine.Object
    {
        /// <summary>
        /// The shared value.
        /// </summary>
        public T Instance;
    }
}
