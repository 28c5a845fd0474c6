using UnityEngine;
using Orwell.Applications.Listener;

namespace Orwell.Applications.Presenter
{
    public class ChatBookmarkPresenter : BookmarkPresenter
    {
        public static Sprite GetSprite(string personId, CommunicationType type, bool large, bool greyedOut)
        {
            throw new System.NotImplementedException();
        }
    }
}
