using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives each person's current portrait and keeps the images that show it up to date.
/// </summary>
public class PortraitManager : MonoBehaviour
{
    public Sprite _anonymousPortrait;
    public Sprite _anonymousPortraitFemale;
    public List<string> _femaleCharacterIds = new List<string>();

    public static PortraitManager GetInstance()
    {
        throw new System.NotImplementedException();
    }

    public static Sprite GetPortrait(string personId)
    {
        throw new System.NotImplementedException();
    }

    public static bool IsFemaleCharacter(string personId)
    {
        throw new System.NotImplementedException();
    }

    public void RegisterPortraitToBeUpdated(string personId, Image image)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateAllPortraits(string personId)
    {
        throw new System.NotImplementedException();
    }
}
