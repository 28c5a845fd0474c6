using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Applications.Listener;

namespace Orwell.Documents
{
    /// <summary>
    /// This class serves to handle an OS email.
    /// </summary>
    [Serializable]
    [ExecuteInEditMode]
    public class Mail : Document
    {
        /// <summary>
        /// Gets the mail id.
        /// </summary>
        /// <value>The mail identifier.</value>
        public long MailId
        {
            get
            {
                return _mailId;
            }
        }

        /// <summary>
        /// Gets the channel owner identifier.
        /// </summary>
        /// <value>The channel owner identifier.</value>
        public string ChannelOwnerId
        {
            get
            {
                return _channelOwnerId;
            }
        }

        /// <summary>
        /// Gets the subject.
        /// </summary>
        /// <value>The subject.</value>
        public string Subject
        {
            get
            {
                return _subject;
            }
        }

        /// <summary>
        /// Gets the mail ids this mail is sent to.
        /// </summary>
        /// <value>To.</value>
        public List<string> To
        {
            get
            {
                return _to;
            }
        }

        /// <summary>
        /// Gets from label.
        /// </summary>
        /// <value>The from label.</value>
        public TextMeshProUGUI FromLabel
        {
            get
            {
                return this._fromLabel;
            }
        }

        /// <summary>
        /// Gets to label.
        /// </summary>
        /// <value>The to label.</value>
        public TextMeshProUGUI ToLabel
        {
            get
            {
                return this._toLabel;
            }
        }

        /// <summary>
        /// Gets the subject label.
        /// </summary>
        /// <value>The subject label.</value>
        public TextMeshProUGUI SubjectLabel
        {
            get
            {
                return this._subjectLabel;
            }
        }

        /// <summary>
        /// Gets from. Displayed in windowtool.
        /// </summary>
        /// <value>From.</value>
        public string From
        {
            get
            {
                return this._from;
            }
        }

        /// <summary>
        /// Gets the text. Displayed in windowtool.
        /// </summary>
        /// <value>The text.</value>
        public TextMeshProUGUI Text
        {
            get
            {
                return this._text;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Orwell.Documents.Mail"/> bookmark was created.
        /// </summary>
        /// <value><c>true</c> if bookmark created; otherwise, <c>false</c>.</value>
        public bool BookmarkCreated { private get; set; }

        /// <summary>
        /// Gets or sets the image. Displayed in windowtool.
        /// </summary>
        /// <value>The image.</value>
        public Image Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Orwell.Documents.Mail"/> is an incoming mail.
        /// </summary>
        /// <value><c>true</c> if is incoming mail; otherwise, <c>false</c>.</value>
        public bool IsIncomingMail { get; set; }

        /// <summary>
        /// Gets or sets the date. Displayed in windowtool.
        /// </summary>
        /// <value>The date.</value>
        public string Date { get; set; }

        /// <summary>
        /// Updates from image.
        /// </summary>
        public void UpdateFromPortrait()
        {
            // The portrait sprite is looked up by the sender id in _from, so it must be called
            // again after that id changes.
            _fromPortrait.sprite = ChatBookmarkPresenter.GetSprite(_from, CommunicationType.Mail, true, false);
        }

        /// <summary>
        /// Opens the mail in the mail tool.
        /// </summary>
        public void OpenMessage()
        {
            // The listener opens the mail before the viewed flag is set, so anything it reads
            // during opening still sees the mail as unviewed.
            ApplicationManager.Listener.OpenMail(this);
            _wasViewed = true;
        }

        protected override void SetDocumentType()
        {
            _documentType = DocumentType.Mail;
        }

        /// <summary>
        /// A mail is reachable by bookmarks only once BookmarkCreated has been set; it stays false
        /// until something sets it.
        /// </summary>
        public override bool IsReachableByBookmarks()
        {
            return BookmarkCreated;
        }

        public override void UpdateUnprocessedChunkCount()
        {
            // Each Update*Count call is skipped while no listener exists, such as before the
            // applications are set up or in edit mode.
            if (ApplicationManager.Listener != null)
                ApplicationManager.Listener.UpdateUnprocessedChunkCount(MailId);
        }

        public override void UpdateUndiscoveredChunkAndUnvisitedLinkCount()
        {
            if (ApplicationManager.Listener != null)
                ApplicationManager.Listener.UpdateActiveChunkCount(MailId);
        }

        public override void UpdateIgnoredChunkCount()
        {
            if (ApplicationManager.Listener != null)
                ApplicationManager.Listener.UpdateIgnoredChunkCount(MailId);
        }

        /// <summary>
        /// Undiscovered chunks and unvisited links are reported as one count, for example 2 chunks
        /// and 1 link give 3.
        /// </summary>
        public override int GetUndiscoveredChunkAndUnvisitedLinkCount()
        {
            return UndiscoveredChunkCount + UnvisitedLinkCount;
        }

        public override int GetUnprocessedChunkCount()
        {
            return UnprocessedChunkCount;
        }

        public override int GetIgnoredChunkCount()
        {
            return IgnoredChunkCount;
        }

        /// <summary>
        /// Raises the transform parent changed event.
        /// </summary>
        void OnTransformParentChanged()
        {
            // Moving the mail under a new parent registers it again with the nearest ScrollRect,
            // so the scroll view shows this mail as its content.
            RegisterMailAtScrollRect();
        }

        /// <summary>
        /// Registers the mail at a scroll rect.
        /// </summary>
        void RegisterMailAtScrollRect()
        {
            // GetComponentInParent also checks this object itself, and a mail with no ScrollRect
            // above it is left alone.
            ScrollRect s = GetComponentInParent<ScrollRect>();
            if (s != null)
                s.content = this.transform as RectTransform;
        }

        /// <summary>
        /// The mail id.
        /// </summary>
        [SerializeField]
        long _mailId;

        /// <summary>
        /// The channel owner identifier.
        /// </summary>
        [SerializeField]
        string _channelOwnerId;

        /// <summary>
        /// The subject.
        /// </summary>
        [SerializeField]
        string _subject;

        /// <summary>
        /// The mail ids this mail is sent to.
        /// </summary>
        [SerializeField]
        List<string> _to;

        /// <summary>
        /// The from label.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI _fromLabel;

        /// <summary>
        /// The to label.
        /// </summary>
        public TextMeshProUGUI _toLabel;

        /// <summary>
        /// The subject label.
        /// </summary>
        public TextMeshProUGUI _subjectLabel;

        /// <summary>
        /// The mail id this mail is issued by.
        /// </summary>
        [SerializeField]
        string _from;

        /// <summary>
        /// The text.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI _text;

        /// <summary>
        /// The from image. Shown next to this mail in the tools list.
        /// </summary>
        public Image _fromPortrait;

        /// <summary>
        /// The image.
        /// </summary>
        Image _image;
    }

}
