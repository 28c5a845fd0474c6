using Steamworks;

/// <summary>
/// Reads the player's achievements and the global stats through Steam.
/// </summary>
public class SteamStatsAndAchievements
{
    public enum Achievement
    {
        ACH_DAY5_COMPLETE
    }

    /// <summary>
    /// Stat that each player's client counts profiles in; its global total counts all players'.
    /// </summary>
    private const string REGISTERED_PROFILES_STAT = "STAT_REGISTERED_PROFILES";

    public static readonly SteamStatsAndAchievements Instance = new SteamStatsAndAchievements();

    public bool IsAchievementAccomplished(Achievement achievement)
    {
        bool achieved;
        return SteamUserStats.GetAchievement(achievement.ToString(), out achieved) && achieved;
    }

    public long GetTotalRegisteredProfilesAmount()
    {
        long amount;
        SteamUserStats.GetGlobalStat(REGISTERED_PROFILES_STAT, out amount);
        return amount;
    }
}
