using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image of a website whose sprite is loaded by name from the website's asset bundle.
/// </summary>
public class ImageAsset : MonoBehaviour
{
    public string _assetName;

    public void Show(Sprite sprite)
    {
        GetComponent<Image>().sprite = sprite;
    }
}
