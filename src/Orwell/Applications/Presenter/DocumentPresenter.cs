using UnityEngine;

namespace Orwell.Applications.Presenter
{
    /// <summary>
    /// Shows one document at a time: the document is moved into the viewport and moved back to
    /// where it came from when another one is shown.
    /// </summary>
    public abstract class DocumentPresenter : MonoBehaviour
    {
        private Transform _currentOrigin;

        public Document CurrentDocument { get; private set; }

        protected void Show(Document document, RectTransform viewport)
        {
            if (CurrentDocument == document)
            {
                return;
            }
            if (CurrentDocument != null)
            {
                CurrentDocument.gameObject.SetActive(false);
                CurrentDocument.transform.SetParent(_currentOrigin, false);
            }
            CurrentDocument = document;
            _currentOrigin = document.transform.parent;
            document.transform.SetParent(viewport, false);
            document.transform.SetAsFirstSibling();
            document.gameObject.SetActive(true);
        }
    }
}
