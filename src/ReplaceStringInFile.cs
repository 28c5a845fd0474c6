/*
 * Rewrites a whole file in place with a regular-expression replacement, with helpers that escape
 * or unescape ampersands.
 */
using System.IO;
using System.Text.RegularExpressions;

public static class ReplaceStringInFile
{
    public static void Replace(string filepath, string replace, string replaceWith)
    {
        var sr = File.ReadAllText(filepath);
        // The pattern is a regex and the replacement treats $ specially; a plain & needs no
        // escaping.
        sr = Regex.Replace(sr, replace, replaceWith);
        File.WriteAllText(filepath, sr);
    }

    public static void EscapeAmpersand(string filepath)
    {
        // Running this twice escapes already escaped ampersands again, giving "&amp;amp;".
        Replace(filepath, "&", "&amp;");
    }

    public static void UnescapeAmpersand(string filepath)
    {
        Replace(filepath, "&amp;", "&");
    }
}
