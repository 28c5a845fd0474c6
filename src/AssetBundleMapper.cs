using TMPro;

/// <summary>
/// Names the asset bundles of the online presences: the folder of the bundles, and for each presence
/// a number that its bundle file is named by, so that the files don't show whose images they hold.
/// </summary>
public static class AssetBundleMapper
{
    public static string _assetBundleIdentifier = "websites";

    public static int GetSymbolicBundleName(string onlinePresenceId)
    {
        return TMP_TextUtilities.GetSimpleHashCode(onlinePresenceId) & int.MaxValue;
    }
}
