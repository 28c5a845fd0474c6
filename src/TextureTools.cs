using System.IO;
using UnityEngine;

public static class TextureTools
{
    /// <summary>
    /// A sprite of the PNG file at the path, or null when there is no such image.
    /// </summary>
    public static Sprite LoadPNG(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(filePath)))
        {
            return null;
        }
        return TextureToSprite(texture);
    }

    public static void SaveTextureToFile(Texture2D texture, string filePath)
    {
        File.WriteAllBytes(filePath, texture.EncodeToPNG());
    }

    public static Sprite TextureToSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// A copy of the texture with its upper right corner cut off along the diagonal that starts at
    /// bevelStart (a fraction of the width and of the height), where the portraits have their bevel.
    /// </summary>
    public static Texture2D RemoveBevelEdgeUpperRightRuntime(Texture2D texture, float bevelStart)
    {
        int width = texture.width;
        int height = texture.height;
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, false);
        Color[] pixels = texture.GetPixels();
        float limit = width * (1f + bevelStart);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (x + 0.5f + (y + 0.5f) * width / height > limit)
                {
                    pixels[y * width + x] = Color.clear;
                }
            }
        }
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}
