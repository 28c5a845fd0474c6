/// <summary>
/// How this build runs.
/// </summary>
public static class GameConfiguration
{
    public static bool IsExhibitionMode()
    {
        throw new System.NotImplementedException();
    }

    public static string GetExhibitionModeProfileName()
    {
        throw new System.NotImplementedException();
    }
}
