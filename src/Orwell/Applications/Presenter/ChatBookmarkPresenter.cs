using UnityEngine;
using Orwell.Applications.Listener;

namespace Orwell.Applications.Presenter
{
    public class ChatBookmarkPresenter : BookmarkPresenter
    {
        /// <summary>
        /// The portrait of the person on the other end of a chat or mail.
        /// </summary>
        public static Sprite GetSprite(string personId, CommunicationType type, bool isSender, bool isGroup)
        {
            return PortraitManager.GetPortrait(personId);
        }
    }
}
