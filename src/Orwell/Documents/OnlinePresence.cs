/*
 * Holds the data of one website page: its identifier, display name, UI object, header, link colors
 * and background settings. The header is read and replaced through a property and can be shown or
 * hidden with ShowHeader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Orwell.UI.DesktopSystem;
using Orwell.UI.BookmarkSystem;
using Orwell.Applications.Listener;
using Orwell.Applications;

namespace Orwell.Documents
{
    [Serializable]
    [ExecuteInEditMode]
    /// <summary>
    /// A data document meant to be used as the holder for data chunk documents.
    /// </summary>
    public class OnlinePresence : DocumentContainer
    {

        public string _id;

        public string _displayName;

        public GameObject _gameObjectUI;

        public WebsiteHeader _header;

        public Color _normalLinkColor;

        public Color _visitedLinkColor;

        public WebsiteHeader Header
        {
            get
            {
                return _header;
            }
            set
            {
                this._header = value;
            }
        }

        public List<IInteractiveElement> HeaderParagraphsWithImages
        {
            get
            {
                // The list is created on first read, so this property never returns null even when
                // the serialized field was left empty.
                if (_headerParagraphsWithImages == null)
                    _headerParagraphsWithImages = new List<IInteractiveElement>();

                return _headerParagraphsWithImages;
            }
        }

        public List<IInteractiveElement> _headerParagraphsWithImages;

        public Color _backgroundColor;

        public Image _backgroundImage;

        /// <summary>
        /// Shows this website's header, if any.
        /// </summary>
        /// <param name="b">If set to <c>true</c> b.</param>
        public void ShowHeader(bool b)
        {
            // A page without a header is left unchanged instead of failing.
            if (_header != null)
                _header.gameObject.SetActive(b);
        }
    }
}
