using System;
using Orwell.Applications;
using Orwell.Documents;

/// <summary>
/// Adds the bookmark of its document to the document's app: the insider for an insider document,
/// the listener for a mail, else the reader. A save's replay adds it without sound or notification.
/// </summary>
[Serializable]
public class NewBookmarkState : FlowState
{
	public string _documentId;

	public override bool WaitsForUserInteraction()
	{
		return false;
	}

	public override void Execute()
	{
		base.Execute();
		bool notify = !Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame;
		Cosmos cosmos = Cosmos.GetInstance();
		Mail mail = cosmos.GetDocument(_documentId, false) as Mail;
		if (cosmos.GetDocument(_documentId, true) != null)
		{
			ApplicationManager.Insider.AddBookmark(_documentId, notify);
		}
		else if (mail != null)
		{
			ApplicationManager.Listener.AddBookmark(mail, notify);
		}
		else
		{
			ApplicationManager.Reader.AddBookmark(new ReaderBookmarkData { _documentID = _documentId }, notify, notify);
		}
	}
}
