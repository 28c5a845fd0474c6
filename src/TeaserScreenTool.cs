using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen shown after the last day of an episode.
/// </summary>
public class TeaserScreenTool : MonoBehaviour
{
    /// <summary>
    /// The teaser of each flow, by flow index.
    /// </summary>
    public GameObject[] _teaserScreens;
    public Button _toMainMenuButton;

    private void Awake()
    {
        _toMainMenuButton.onClick.AddListener(() => Demiurge.GetInstance().EnterMainMenu());
    }

    public void ShowTeaser(int flowIndex)
    {
        _teaserScreens[flowIndex].SetActive(true);
    }
}
