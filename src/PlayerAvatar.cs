using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image in a document that shows the player's portrait.
/// </summary>
public class PlayerAvatar : MonoBehaviour
{
    void Start()
    {
        throw new System.NotImplementedException();
    }
}
