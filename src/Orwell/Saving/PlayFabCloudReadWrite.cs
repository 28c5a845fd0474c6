namespace Orwell.Saving
{
    public static class PlayFabCloudReadWrite
    {
        public static byte[] ObjectToByteArray(object obj)
        {
            throw new System.NotImplementedException();
        }
    }
}
