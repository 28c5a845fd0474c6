using UnityEngine;

/// <summary>
/// The screen shown after the last day of an episode.
/// </summary>
public class TeaserScreenTool : MonoBehaviour
{
    public void ShowTeaser(int flowIndex)
    {
        throw new System.NotImplementedException();
    }
}
