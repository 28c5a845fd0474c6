using UnityEngine;

public static class TextureTools
{
    public static Sprite LoadPNG(string filePath)
    {
        throw new System.NotImplementedException();
    }

    public static void SaveTextureToFile(Texture2D texture, string filePath)
    {
        throw new System.NotImplementedException();
    }

    public static Sprite TextureToSprite(Texture2D texture)
    {
        throw new System.NotImplementedException();
    }

    public static Texture2D RemoveBevelEdgeUpperRightRuntime(Texture2D texture, float bevelStart)
    {
        throw new System.NotImplementedException();
    }
}
