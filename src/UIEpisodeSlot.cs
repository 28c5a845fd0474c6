using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A selectable episode (or recruiter) tile; it grows when chosen and shrinks back.
/// </summary>
public class UIEpisodeSlot : MonoBehaviour
{
    public int EpisodeIndex;

    public void SetClickEvent(UnityAction<UIEpisodeSlot> onClick)
    {
        throw new System.NotImplementedException();
    }

    public void SetEpisodeAlreadyPlayed(bool played)
    {
        throw new System.NotImplementedException();
    }

    public Sprite GetEpisodeImage()
    {
        throw new System.NotImplementedException();
    }

    public void Shrink(bool animated)
    {
        throw new System.NotImplementedException();
    }
}
