using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows the opened mail inside _mailParent.
    /// </summary>
    public class MailPresenter : MonoBehaviour
    {
        public RectTransform _mailParent;
    }
}
