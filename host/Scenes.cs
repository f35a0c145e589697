// The scenes Unity would load: the host registers a builder for each scene name.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        public const string Main = "Main";

        public static void Register()
        {
            SceneManager.RegisterBuilder(Main, BuildMain);
        }

        private static void BuildMain()
        {
        }
    }
}
