using UnityEngine;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Documents;

/// <summary>
/// The listener app: the chats and mails of the persons, each opening its messages.
/// </summary>
public class Listener : App
{
    public ChatBookmarkPresenter _chatBookmarkPresenter;
    public MailPresenter _mailPresenter;

    public ChatBookmarkPresenter ChatBookmarkPresenter { get { return _chatBookmarkPresenter; } }
    public MailPresenter MailPresenter { get { return _mailPresenter; } }

    protected override void SetWindowTarget()
    {
        throw new System.NotImplementedException();
    }

    protected override void SetAppType()
    {
        throw new System.NotImplementedException();
    }

    public void OpenMail(Mail mail)
    {
        throw new System.NotImplementedException();
    }

    public void MarkBookmarkAsSeen(string bookmarkId)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateUnprocessedChunkCount(long mailId)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateActiveChunkCount(long mailId)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateIgnoredChunkCount(long mailId)
    {
        throw new System.NotImplementedException();
    }

    public void RemoveFromUI()
    {
        throw new System.NotImplementedException();
    }

    public override void ResetApp()
    {
        throw new System.NotImplementedException();
    }

    public override bool DocumentOrPersonCurrentlyVisible(Document document, Person person = null)
    {
        throw new System.NotImplementedException();
    }
}
