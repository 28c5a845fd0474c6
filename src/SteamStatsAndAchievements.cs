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

    public static readonly SteamStatsAndAchievements Instance = new SteamStatsAndAchievements();

    public bool IsAchievementAccomplished(Achievement achievement)
    {
        throw new System.NotImplementedException();
    }

    public long GetTotalRegisteredProfilesAmount()
    {
        throw new System.NotImplementedException();
    }
}
