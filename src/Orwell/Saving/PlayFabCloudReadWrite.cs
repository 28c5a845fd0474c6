namespace Orwell.Saving
{
    public static class PlayFabCloudReadWrite
    {
        /// <summary>
        /// The same bytes as the Steam cloud files, so SteamCloudReadWrite.ByteArrayToObject reads
        /// them back.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            return SteamCloudReadWrite.ObjectToByteArray(obj);
        }
    }
}
