/*
 * Tests the bookmarks of the Reader, Listener and Insider apps and the links followed between
 * documents. Three bookmark states run in a chain through a DesktopScene, and pages are given
 * master pages so that a followed link bookmarks the master. The session then records only the
 * link-found bookmark, and a rewind to an earlier day drops a bookmark marked as found later.
 */
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Documents;
using Orwell.Saving;
using UnityEngine;
using Xunit;
using static FlowBuilder;

public class BookmarkTests : EngineTest
{
    private static NewBookmarkState Bookmark(long id, string documentId)
    {
        NewBookmarkState state = State<NewBookmarkState>(id);
        state._documentId = documentId;
        return state;
    }

    private static BookmarkEntry Entry(BookmarkPresenter presenter, string id)
    {
        // The entry is found by name under the presenter's bookmark parent, so each entry's object
        // is named after its document id.
        return presenter._bookmarkParent.Find(id).GetComponent<BookmarkEntry>();
    }

    private static Website Page(string id, OnlinePresence presence, Website masterPage = null)
    {
        Website page = WorldScene.Document<Website>(id, presence.transform);
        page._onlinePresence = presence;
        // Each page skips the header, and a staff page names its master page.
        page.ExcludeHeader = true;
        page.MasterPage = masterPage;
        return page;
    }

    private static DocumentImageButtonLink Link(string target, OnlinePresence presence)
    {
        DocumentImageButtonLink link = SceneParts.Add<DocumentImageButtonLink>("link " + target, presence.transform);
        link._documentLinkId = target;
        return link;
    }

    [Fact]
    public void BookmarkStatesAndFollowedLinksFillTheAppsOfTheirDocuments()
    {
        NewBookmarkState site = Bookmark(1, "site"), mail = Bookmark(2, "mail"), file = Bookmark(3, "file");
        Connect(site, mail);
        Connect(mail, file);
        DesktopScene scene = null;
        Mail message = null;
        InsiderDocument document = null;
        DocumentImageButtonLink link = null, sameSite = null, missing = null;
        Engine.Build(() =>
        {
            scene = new DesktopScene(Day(0, site, mail, file));
            OnlinePresence presence = new GameObject("presence").AddComponent<OnlinePresence>();
            // "site_staff" and "news_staff" have "site" and "news" as masters; those masters are
            // what links are expected to bookmark.
            Page("site_staff", presence, Page("site", presence));
            Page("news_staff", presence, Page("news", presence));
            message = WorldScene.Document<Mail>("mail");
            document = WorldScene.Document<InsiderDocument>("file");
            link = Link("news_staff", presence);
            sameSite = Link("site_staff", presence);
            missing = Link("gone", presence);
        });
        Engine.Frame();

        // Each bookmark lands in the app of its document type: site in the Reader, mail in the
        // Listener chat, file in the Insider.
        Assert.True(Entry(scene.Reader.BookmarkPresenter, "site")._notification.activeSelf);
        Assert.True(Entry(scene.Listener.ChatBookmarkPresenter, "mail")._notification.activeSelf);
        Assert.True(message.IsReachableByBookmarks());
        Assert.Same(document, Cosmos.GetInstance().GetDocument("file", true));
        // Clicking the Insider entry shows the file in the Insider's document presenter.
        Entry(scene.Insider.BookmarkPresenter, "file")._button.onClick.Invoke();
        Assert.Same(document, scene.Insider.DocumentPresenter.CurrentDocument);

        // a followed link bookmarks its target's site once; a missing target gets no bookmark
        link.OnPointerClick(null);
        sameSite.OnPointerClick(null);
        missing.OnPointerClick(null);
        Assert.True(scene.Reader.BookmarkPresenter.HasBookmark("news"));
        Assert.False(scene.Reader.BookmarkPresenter.HasBookmark("news_staff"));
        Assert.False(scene.Reader.BookmarkPresenter.HasBookmark("site_staff"));
        Assert.False(scene.Reader.BookmarkPresenter.HasBookmark("gone"));
        Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.text.Contains("'gone'"));
        SaveGame session = SaveGameManager.Instance.CurrentSession;
        // "site" came from a flow state, so only "news" counts as found during the session.
        Assert.Equal(new[] { "news" }, session.GetAllBookmarksFoundDuringSessionByAppType(App.AppType.Reader));

        // a rewind to the second day drops the bookmarks found after it, not those found before
        session.SessionBookmarksFoundAtDay["file"] = 2;
        SaveGameManager.Instance.RewindSavegame(1, ref session);
        SaveGameManager.Instance.PerformLoadingRewindedSavegameMeasures();
        Assert.False(session.SessionBookmarks.ContainsKey("file"));
        Assert.True(session.SessionBookmarks.ContainsKey("news"));
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }
}
