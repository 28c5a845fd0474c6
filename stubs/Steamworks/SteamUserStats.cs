// Stand-in for the Steam client library (Steamworks.NET): the user's achievements and stats, and
// the global stats of all players. They are kept in HostSettings.SteamFolder + "/stats.json":
//   { "achievements": { "NAME": true|false, ... }, "stats": { "NAME": integer, ... },
//     "globalStats": { "NAME": integer, ... } }
// The game's achievements are those the file names (setting an unnamed one adds it). Changes are
// kept in memory until StoreStats writes them; storing also adds each stat's change since the last
// store to its global total, as Steam's servers aggregate the players' stats. The file is read on
// first use and again by RequestCurrentStats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public EResult m_eResult;
    }

    public struct GlobalStatsReceived_t
    {
        public EResult m_eResult;
    }

    public static class SteamUserStats
    {
        private class StatsData
        {
            public Dictionary<string, bool> achievements = new Dictionary<string, bool>();
            public Dictionary<string, int> stats = new Dictionary<string, int>();
            public Dictionary<string, long> globalStats = new Dictionary<string, long>();
        }

        private static StatsData _data;
        private static Dictionary<string, int> _storedStats;
        private static string _loadedFrom;

        private static string FilePath { get { return Path.Combine(HostSettings.SteamFolder, "stats.json"); } }

        private static StatsData Data
        {
            get
            {
                if (_data == null || _loadedFrom != FilePath) Load();
                return _data;
            }
        }

        private static void Load()
        {
            _loadedFrom = FilePath;
            _data = File.Exists(_loadedFrom) ? JsonConvert.DeserializeObject<StatsData>(File.ReadAllText(_loadedFrom)) : new StatsData();
            _storedStats = new Dictionary<string, int>(_data.stats);
        }

        public static bool RequestCurrentStats()
        {
            Load();
            Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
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

        public static bool ClearAchievement(string pchName)
        {
            if (!Data.achievements.ContainsKey(pchName)) return false;
            Data.achievements[pchName] = false;
            return true;
        }

        public static uint GetNumAchievements()
        {
            return (uint)Data.achievements.Count;
        }

        /// <summary>The name of the achievement at iAchievement in name order; "" past the last.</summary>
        public static string GetAchievementName(uint iAchievement)
        {
            string[] names = Data.achievements.Keys.OrderBy(n => n, StringComparer.Ordinal).ToArray();
            return iAchievement < names.Length ? names[iAchievement] : string.Empty;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            return Data.stats.TryGetValue(pchName, out pData);
        }

        public static bool SetStat(string pchName, int nData)
        {
            Data.stats[pchName] = nData;
            return true;
        }

        public static bool StoreStats()
        {
            StatsData data = Data;
            foreach (KeyValuePair<string, int> stat in data.stats)
            {
                int stored;
                _storedStats.TryGetValue(stat.Key, out stored);
                long total;
                data.globalStats.TryGetValue(stat.Key, out total);
                data.globalStats[stat.Key] = total + stat.Value - stored;
            }
            _storedStats = new Dictionary<string, int>(data.stats);
            Directory.CreateDirectory(HostSettings.SteamFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
            Callback<UserStatsStored_t>.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>Fetches the global stats; GlobalStatsReceived_t answers the returned call.</summary>
        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
        {
            SteamAPICall_t call = CallbackDispatcher.NewCall();
            CallResult<GlobalStatsReceived_t>.Post(call, new GlobalStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return call;
        }

        public static bool GetGlobalStat(string pchStatName, out long pData)
        {
            return Data.globalStats.TryGetValue(pchStatName, out pData);
        }
    }
}
