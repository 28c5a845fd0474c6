/// <summary>
/// Names the asset bundles of the online presences: the folder of the bundles and each presence's bundle number.
/// </summary>
public static class AssetBundleMapper
{
    public static string _assetBundleIdentifier = "websites";

    public static int GetSymbolicBundleName(string onlinePresenceId)
    {
        throw new System.NotImplementedException();
    }
}
