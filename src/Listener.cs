/*
 * Runs the listener app in the right window. Each mail gets a bookmark in the chat bookmark
 * presenter, with three counts held in slots 0, 1 and 2 and read from the mail that Cosmos
 * returns. Opening a mail shows it in the mail presenter, marks its bookmark seen and switches to
 * the content tab. A document counts as visible only while the content tab is in view and showing
 * that document.
 */
using UnityEngine;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Documents;

/// <summary>
/// The listener app: the chats and mails of the persons, each mail opening in the content tab,
/// with the counts of the mail's chunks on its bookmark.
/// </summary>
public class Listener : App
{
    /// <summary>
    /// These are the count slot indexes passed to SetCount on a mail's bookmark.
    /// </summary>
    private const int UNPROCESSED_COUNT = 0;
    private const int ACTIVE_COUNT = 1;
    private const int IGNORED_COUNT = 2;

    public ChatBookmarkPresenter _chatBookmarkPresenter;
    public MailPresenter _mailPresenter;

    public ChatBookmarkPresenter ChatBookmarkPresenter { get { return _chatBookmarkPresenter; } }
    public MailPresenter MailPresenter { get { return _mailPresenter; } }

    protected override void SetWindowTarget()
    {
        Window = WindowTarget.Right;
    }

    protected override void SetAppType()
    {
        Type = AppType.Listener;
    }

    /// <summary>
    /// The mail's bookmark opens it; a new one is notified, unless notify is false.
    /// </summary>
    public void AddBookmark(Mail mail, bool notify)
    {
        // If the presenter adds no bookmark, BookmarkCreated stays unchanged, and no counts, sound
        // or notification follow.
        if (!_chatBookmarkPresenter.AddBookmark(mail._id, mail.DisplayName, mail.OpenMessage))
        {
            return;
        }
        mail.BookmarkCreated = true;
        // The counts are looked up by MailId through Cosmos, while the bookmark itself is keyed by
        // _id.
        UpdateUnprocessedChunkCount(mail.MailId);
        UpdateActiveChunkCount(mail.MailId);
        UpdateIgnoredChunkCount(mail.MailId);
        if (notify)
        {
            AudioPlayer.PlaySoundForEvent(AudioEvent.ListenerNewMail);
            _chatBookmarkPresenter.PlayBookmarkNotificationAnimation(mail._id);
            NotifyNewEvent((int)Tab.Bookmarks);
        }
    }

    public void OpenMail(Mail mail)
    {
        _mailPresenter.ShowMail(mail);
        MarkBookmarkAsSeen(mail._id);
        OpenTab(Tab.Content);
    }

    public void MarkBookmarkAsSeen(string bookmarkId)
    {
        MarkBookmarkAsSeen(_chatBookmarkPresenter, bookmarkId);
    }

    public void UpdateUnprocessedChunkCount(long mailId)
    {
        Mail mail = Cosmos.GetInstance().GetMail(mailId);
        _chatBookmarkPresenter.SetCount(mail._id, UNPROCESSED_COUNT, mail.GetUnprocessedChunkCount());
    }

    public void UpdateActiveChunkCount(long mailId)
    {
        Mail mail = Cosmos.GetInstance().GetMail(mailId);
        // The active slot sums undiscovered chunks and unvisited links.
        _chatBookmarkPresenter.SetCount(mail._id, ACTIVE_COUNT, mail.GetUndiscoveredChunkAndUnvisitedLinkCount());
    }

    public void UpdateIgnoredChunkCount(long mailId)
    {
        Mail mail = Cosmos.GetInstance().GetMail(mailId);
        _chatBookmarkPresenter.SetCount(mail._id, IGNORED_COUNT, mail.GetIgnoredChunkCount());
    }

    public override bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
    {
        // The person argument is ignored; a null document is never visible.
        return document != null && IsTabInView(Tab.Content) && _mailPresenter.CurrentDocument == document;
    }
}
