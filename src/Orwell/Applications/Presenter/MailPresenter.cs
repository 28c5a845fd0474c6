using UnityEngine;
using Orwell.Documents;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows the opened mail inside _mailParent.
    /// </summary>
    public class MailPresenter : DocumentPresenter
    {
        public RectTransform _mailParent;

        public void ShowMail(Mail mail)
        {
            Show(mail, _mailParent);
        }
    }
}
