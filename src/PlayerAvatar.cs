using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image in a document that shows the player's portrait, kept up to date by the portrait manager.
/// </summary>
public class PlayerAvatar : MonoBehaviour
{
    const string PLAYER_PERSON_ID = "CHAR_PLAYER";

    void Start()
    {
        Image image = GetComponentsInChildren<Image>(true)[0];
        image.sprite = PortraitManager.GetPortrait(PLAYER_PERSON_ID);
        if (PortraitManager.GetInstance() != null)
            PortraitManager.GetInstance().RegisterPortraitToBeUpdated(PLAYER_PERSON_ID, image);
    }
}
