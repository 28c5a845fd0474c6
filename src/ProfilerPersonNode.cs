using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A person's bookmark in the profiler's relationship graph.
/// </summary>
public class ProfilerPersonNode : MonoBehaviour
{
    public Image _portrait;
    public TextMeshProUGUI _nameLabel;
    public Button _button;
    public GameObject _newPersonIndicator;
    public GameObject _targetIndicator;
}
