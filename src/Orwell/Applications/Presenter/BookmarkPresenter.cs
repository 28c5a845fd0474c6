using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// The bookmark list of an app: one entry per document id, created from _bookmarkPrefab below
    /// _bookmarkParent; the order of the siblings is the order of the list.
    /// </summary>
    public class BookmarkPresenter : MonoBehaviour
    {
        public Transform _bookmarkParent;
        public BookmarkEntry _bookmarkPrefab;

        private readonly Dictionary<string, BookmarkEntry> _bookmarks = new Dictionary<string, BookmarkEntry>();

        public bool HasBookmark(string id)
        {
            return _bookmarks.ContainsKey(id);
        }

        /// <summary>
        /// False when the list holds the bookmark already.
        /// </summary>
        public bool AddBookmark(string id, string label, UnityAction onClick)
        {
            if (_bookmarks.ContainsKey(id))
            {
                return false;
            }
            BookmarkEntry entry = Instantiate(_bookmarkPrefab, _bookmarkParent);
            entry.name = id;
            entry._label.text = label;
            entry._button.onClick.AddListener(onClick);
            entry._notification.SetActive(false);
            foreach (var countLabel in entry._countLabels)
            {
                countLabel.gameObject.SetActive(false);
            }
            _bookmarks.Add(id, entry);
            return true;
        }

        public void PlayBookmarkNotificationAnimation(string id)
        {
            _bookmarks[id]._notification.SetActive(true);
        }

        public void StopBookmarkNotificationAnimation(string id)
        {
            BookmarkEntry entry;
            if (_bookmarks.TryGetValue(id, out entry))
            {
                entry._notification.SetActive(false);
            }
        }

        public bool HasBookmarkNotifications()
        {
            return _bookmarks.Values.Any(entry => entry._notification.activeSelf);
        }

        public void SetCount(string id, int countIndex, int count)
        {
            BookmarkEntry entry;
            if (_bookmarks.TryGetValue(id, out entry))
            {
                entry._countLabels[countIndex].text = count.ToString();
                entry._countLabels[countIndex].gameObject.SetActive(count > 0);
            }
        }

        /// <summary>
        /// Puts the bookmarks of the ids in the order of the list, ahead of the others.
        /// </summary>
        public void SortOnlinePresencesViaList(List<string> ids)
        {
            int index = 0;
            foreach (string id in ids)
            {
                BookmarkEntry entry;
                if (_bookmarks.TryGetValue(id, out entry))
                {
                    entry.transform.SetSiblingIndex(index++);
                }
            }
        }

        protected List<string> GetIdsSortedBySiblingIndex()
        {
            return _bookmarks.OrderBy(pair => pair.Value.transform.GetSiblingIndex()).Select(pair => pair.Key).ToList();
        }
    }
}
