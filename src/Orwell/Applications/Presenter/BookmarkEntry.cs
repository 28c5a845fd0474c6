using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// One bookmark of a bookmark list: its label, its button, the notification of a new or unseen
    /// bookmark, and the counts of its document (shown when above zero).
    /// </summary>
    public class BookmarkEntry : MonoBehaviour
    {
        public TextMeshProUGUI _label;
        public Button _button;
        public GameObject _notification;
        public TextMeshProUGUI[] _countLabels;
    }
}
