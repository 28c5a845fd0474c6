// Stand-in for the game engine (UnityEngine): where the stand-ins keep their files. The engine
// decides these folders itself; here they are settings, read from the environment when set, else
// a folder of the user's, and the host (the example, a test) may point them elsewhere.
using System;
using System.IO;

namespace UnityEngine
{
    public static class HostSettings
    {
        private static string _persistentDataPath, _dataPath, _playerPrefsFolder, _steamFolder;

        private static string FromEnvironment(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>The folder below which PlayerPrefs and the Steam folder go unless set (GAME_PERSISTENT_DATA_PATH).</summary>
        public static string PersistentDataPath
        {
            get { return _persistentDataPath ?? (_persistentDataPath = FromEnvironment("GAME_PERSISTENT_DATA_PATH", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "game-data"))); }
            set { _persistentDataPath = value; }
        }

        /// <summary>Application.dataPath: the game's data, with Resources and StreamingAssets below it (GAME_DATA_PATH).</summary>
        public static string DataPath
        {
            get { return _dataPath ?? (_dataPath = FromEnvironment("GAME_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "Data"))); }
            set { _dataPath = value; }
        }

        /// <summary>The folder of the PlayerPrefs file (GAME_PLAYERPREFS_PATH); the persistent data folder unless set.</summary>
        public static string PlayerPrefsFolder
        {
            get { return _playerPrefsFolder ?? FromEnvironment("GAME_PLAYERPREFS_PATH", PersistentDataPath); }
            set { _playerPrefsFolder = value; }
        }

        /// <summary>The Steam client's cloud folder, stats and achievements (GAME_STEAM_PATH); below the persistent data folder unless set.</summary>
        public static string SteamFolder
        {
            get { return _steamFolder ?? FromEnvironment("GAME_STEAM_PATH", Path.Combine(PersistentDataPath, "steam")); }
            set { _steamFolder = value; }
        }

        /// <summary>Points the folders written to below one root, whatever the environment says, as the
        /// tests and the example's temporary mode do.</summary>
        public static void UseFolder(string root)
        {
            PersistentDataPath = Path.Combine(root, "persistent");
            PlayerPrefsFolder = PersistentDataPath;
            SteamFolder = Path.Combine(PersistentDataPath, "steam");
        }
    }
}
