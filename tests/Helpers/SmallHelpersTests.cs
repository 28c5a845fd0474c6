/*
 * Checks several small helpers: color to hex, in-place ampersand escaping and unescaping of a
 * file, the error logged when a watched object is disabled, and the permission queries.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SmallHelpersTests : EngineTest
{
    [Fact]
    public void TheSmallHelpersDoAsTheirCodeSays()
    {
        // The alpha byte 17 is dropped: red 255, green 128 and blue 0 give FF, 80 and 00.
        Assert.Equal("FF8000", ColorExtension.ColorToHex(new Color32(255, 128, 0, 17)));

        string file = Path.Combine(Folder, "text.xml");
        File.WriteAllText(file, "a & b");
        ReplaceStringInFile.EscapeAmpersand(file);
        Assert.Equal("a &amp; b", File.ReadAllText(file));
        ReplaceStringInFile.UnescapeAmpersand(file);
        Assert.Equal("a & b", File.ReadAllText(file));

        var go = new GameObject("Watched");
        go.AddComponent<OnDisableNotifier>();
        go.SetActive(false);
        Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.text.Contains("Watched") && m.text.EndsWith("got disabled."));

        Assert.True(PermissionManager.MayPlayEpisode(4));
        Assert.True(PermissionManager.ShowPayWall());
    }
}
