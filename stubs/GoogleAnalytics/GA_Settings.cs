// Stand-in for Stan's Assets Google Analytics SDK settings (SA.Analytics.Google.GA_Settings):
// the SDK's settings object; here only IsDisabled, the switch that stops hits being sent. It is
// kept in PlayerPrefs so the player's choice holds at the next start.
using UnityEngine;

namespace SA.Analytics.Google
{
    public class GA_Settings
    {
        private const string DisabledKey = "SA.Analytics.Google.GA_Settings.IsDisabled";

        private static readonly GA_Settings instance = new GA_Settings();

        public static GA_Settings Instance
        {
            get { return instance; }
        }

        /// <summary>While true no hit is sent.</summary>
        public bool IsDisabled
        {
            get { return PlayerPrefs.GetInt(DisabledKey, 0) != 0; }
            set
            {
                PlayerPrefs.SetInt(DisabledKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
}
