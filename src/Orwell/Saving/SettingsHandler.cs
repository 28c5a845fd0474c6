using UnityEngine;

namespace Orwell.Saving
{
    /// <summary>
    /// Handles saving/loading volume settings
    /// </summary>
    public static class SettingsHandler
    {
        private static readonly string SOUND_VOLUME_STRING_NAME = "SoundVolume";
        private static readonly string MUSIC_VOLUME_STRING_NAME = "MusicVolume";
        private static readonly string WINDOW_MODE_TOGGLE_STRING_NAME = "WindowToggle";


        /// <summary>
        /// On first start of game, volumes are not saved yet, so set a default value.
        /// </summary>
        private static void FirstStart()
        {
            // A missing key reads as 0, so defaults are written only on the very first read. The
            // flag set afterwards stops later reads from overwriting saved values.
            if (PlayerPrefs.GetInt("FirstStart") != 0)
                return;

            // Both volumes default to 0.8.
            SaveMusicVolume(0.8f);
            SaveSoundVolume(0.8f);
            SaveWindowToggleState(false);
            PlayerPrefs.SetInt("FirstStart", 1);
            PlayerPrefs.Save();
        }


        /// <summary>
        /// Set and save volume after scrollbar changes
        /// </summary>
        /// <param name="volume">New volume setting</param>
        public static void SaveMusicVolume(float volume)
        {
            PlayerPrefs.SetFloat(MUSIC_VOLUME_STRING_NAME, volume);
            // Each change is flushed to disk right away.
            PlayerPrefs.Save();
        }


        /// <summary>
        /// Set and save volume after scrollbar changes
        /// </summary>
        /// <param name="volume">New volume setting</param>
        public static void SaveSoundVolume(float volume)
        {
            PlayerPrefs.SetFloat(SOUND_VOLUME_STRING_NAME, volume);
            PlayerPrefs.Save();
        }


        /// <summary>
        /// Set and save window mode (windowed or fullscreen)
        /// </summary>
        /// <param name="state">New toggle state</param>
        public static void SaveWindowToggleState(bool state)
        {
            PlayerPrefs.SetInt(WINDOW_MODE_TOGGLE_STRING_NAME, state ? 1 : 0);
            PlayerPrefs.Save();
        }


        public static float GetSavedMusicVolume()
        {
            // Runs first so a fresh install reads 0.8 instead of the missing-key value 0.
            FirstStart();
            return PlayerPrefs.GetFloat(MUSIC_VOLUME_STRING_NAME);
        }


        public static float GetSavedSoundVolume()
        {
            FirstStart();
            return PlayerPrefs.GetFloat(SOUND_VOLUME_STRING_NAME);
        }


        public static bool GetSavedFullscreenToggleState()
        {
            FirstStart();
            int savedInt = PlayerPrefs.GetInt(WINDOW_MODE_TOGGLE_STRING_NAME);
            // Only a stored 1 counts as true.
            return (savedInt == 1);
        }
    }
}
