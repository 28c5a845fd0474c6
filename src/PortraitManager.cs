/*
 * Lookups are static calls backed by the one instance that Awake stores. Callers set an image's
 * sprite from GetPortrait and register the image. When a person's portrait data changes,
 * UpdateAllPortraits for that id runs the same lookup again and writes the result into every live
 * image registered for it. Before any instance has woken, a person with no loadable portrait gets
 * null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives each person's current portrait and keeps the images that show it up to date. A person's
/// portrait is its default portrait, else the newest portrait found for it (a sprite under
/// Resources/Portraits), else the anonymous one for its gender.
/// </summary>
public class PortraitManager : MonoBehaviour
{
    static PortraitManager _instance;

    public Sprite _anonymousPortrait;
    public Sprite _anonymousPortraitFemale;
    public List<string> _femaleCharacterIds = new List<string>();

    readonly Dictionary<string, List<Image>> _images = new Dictionary<string, List<Image>>();

    void Awake()
    {
        _instance = this;
    }

    public static PortraitManager GetInstance()
    {
        return _instance;
    }

    public static Sprite GetPortrait(string personId)
    {
        Person person = Cosmos.GetInstance().GetPerson(personId);
        if (person != null)
        {
            if (person.DefaultPortraitPath != null)
                return person.DefaultPortraitPath;
            List<Person.DataEntry> portraits = person.GetData(Person.BaseData.Portrait);
            // Only the newest portrait entry is tried. If its sprite fails to load, older entries
            // are not consulted and the anonymous portrait is used.
            Sprite sprite = portraits.Count > 0 ? Resources.Load<Sprite>("Portraits/" + portraits[0].Text) : null;
            if (sprite != null)
                return sprite;
        }
        if (_instance == null)
            return null;
        return IsFemaleCharacter(personId) ? _instance._anonymousPortraitFemale : _instance._anonymousPortrait;
    }

    public static bool IsFemaleCharacter(string personId)
    {
        return _instance != null && _instance._femaleCharacterIds.Contains(personId);
    }

    public void RegisterPortraitToBeUpdated(string personId, Image image)
    {
        List<Image> images;
        if (!_images.TryGetValue(personId, out images))
        {
            images = new List<Image>();
            _images.Add(personId, images);
        }
        images.Add(image);
    }

    public void UpdateAllPortraits(string personId)
    {
        List<Image> images;
        if (!_images.TryGetValue(personId, out images))
            return;
        // Images whose objects were destroyed compare equal to null in Unity, so they are dropped
        // before the sprite is written.
        images.RemoveAll(i => i == null);
        Sprite portrait = GetPortrait(personId);
        foreach (Image image in images)
            image.sprite = portrait;
    }
}
