// Stand-in for the TextMesh Pro text renderer (TMPro): the hash it gives link ids.
namespace TMPro
{
    public static class TMP_TextUtilities
    {
        /// <summary>hash = ((hash &lt;&lt; 5) + hash) ^ character, from 0.</summary>
        public static int GetSimpleHashCode(string s)
        {
            int hashCode = 0;
            for (int i = 0; i < s.Length; i++) hashCode = ((hashCode << 5) + hashCode) ^ s[i];
            return hashCode;
        }
    }
}
