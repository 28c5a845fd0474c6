using System.Collections.Generic;
using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// The bookmark list of an app: one entry per document, in the order of its siblings.
    /// </summary>
    public class BookmarkPresenter : MonoBehaviour
    {
        public Transform _bookmarkParent;
        public GameObject _bookmarkPrefab;

        public void StopBookmarkNotificationAnimation(string id)
        {
            throw new System.NotImplementedException();
        }

        public void SortOnlinePresencesViaList(List<string> ids)
        {
            throw new System.NotImplementedException();
        }
    }
}
