using System;

/// <summary>
/// How this build runs, from the environment: GAME_EXHIBITION_MODE=1 (or true) turns on exhibition
/// mode, where the main menu creates a profile by itself, named GAME_EXHIBITION_PROFILE_NAME.
/// </summary>
public static class GameConfiguration
{
    private const string DEFAULT_EXHIBITION_PROFILE_NAME = "Visitor";

    public static bool IsExhibitionMode()
    {
        string value = Environment.GetEnvironmentVariable("GAME_EXHIBITION_MODE");
        return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }

    public static string GetExhibitionModeProfileName()
    {
        string name = Environment.GetEnvironmentVariable("GAME_EXHIBITION_PROFILE_NAME");
        return string.IsNullOrEmpty(name) ? DEFAULT_EXHIBITION_PROFILE_NAME : name;
    }
}
