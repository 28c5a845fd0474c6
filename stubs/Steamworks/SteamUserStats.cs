// Stand-in for the Steam client library (Steamworks.NET): the user's achievements and the global
// stats of all players, read from HostSettings.SteamFolder + "/stats.json":
//   { "achievements": { "NAME": true|false, ... }, "globalStats": { "NAME": integer, ... } }
// The game's achievements are those the file names (setting an unnamed one adds it); a set
// achievement is kept in memory. The file is read on first use and again when the folder changes.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private class StatsData
        {
            public Dictionary<string, bool> achievements = new Dictionary<string, bool>();
            public Dictionary<string, long> globalStats = new Dictionary<string, long>();
        }

        private static StatsData _data;
        private static string _loadedFrom;

        private static StatsData Data
        {
            get
            {
                string path = Path.Combine(HostSettings.SteamFolder, "stats.json");
                if (_data == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _data = File.Exists(path) ? JsonConvert.DeserializeObject<StatsData>(File.ReadAllText(path)) : new StatsData();
                }
                return _data;
            }
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            return Data.achievements.TryGetValue(pchName, out pbAchieved);
        }

        public static bool SetAchievement(string pchName)
        {
            Data.achievements[pchName] = true;
            return true;
        }

        public static bool GetGlobalStat(string pchStatName, out long pData)
        {
            return Data.globalStats.TryGetValue(pchStatName, out pData);
        }
    }
}
