/// <summary>
/// Permission checks; both the episode check and the paywall check always return true.
/// </summary>
public class PermissionManager
{
	public static bool MayPlayEpisode(int episodeIndex)
	{
		return true;
	}

	public static bool ShowPayWall()
	{
		return true;
	}
}
