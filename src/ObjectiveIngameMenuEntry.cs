using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the in-game menu's objective log.
/// </summary>
public class ObjectiveIngameMenuEntry : MonoBehaviour
{
    public TextMeshProUGUI _objectiveHeaderLabel;
    public TextMeshProUGUI _objectiveTextLabel;
    public Image _portrait;
}
