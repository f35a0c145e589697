/*
 * Loads the player's settings from PlayerPrefs when this component wakes and writes them back on
 * Save, keeping them in the static Values. Awake starts from platform defaults and replaces them
 * with the stored copy only when an entry under Key exists.
 */
using FullInspector;
using UnityEngine;

namespace Crossing
{
    /// <summary>
    /// Holds all settings that are stored in the player preferences.
    /// </summary>
    public class Settings : BaseBehavior
    {
        public static SettingsValues Values;
        public static Settings Instance;

        public string Key = "crashworld-1.3";

        protected override void Awake()
        {
            base.Awake();
            Values = new SettingsValues();
            if (PlayerPrefs.HasKey(Key))
            {
                string content = PlayerPrefs.GetString(Key);
                Values = (SettingsValues)SerializationHelpers.DeserializeFromContent<FullSerializerSerializer>(typeof(SettingsValues), content);
            }
            Instance = this;
        }

        public static void Save()
        {
            string value = SerializationHelpers.SerializeToContent<FullSerializerSerializer>(typeof(SettingsValues), Values);
            // Save reads the key through Instance, so a Settings component must have woken first.
            PlayerPrefs.SetString(Instance.Key, value);
            PlayerPrefs.Save();
        }

        public class SettingsValues
        {
            public InputType InputType;
            public bool SimpleControls;
            public bool Gifs;
            
            public SettingsValues()
            {
                // Mobile platforms default to touch input with simple controls, other platforms to
                // keyboard, and GIF capture starts off everywhere.
                InputType = Application.isMobilePlatform ? InputType.Touch : InputType.Keyboard;
                SimpleControls = Application.isMobilePlatform;
                Gifs = false;
            }
        }
    }
}
