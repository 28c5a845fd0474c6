/*
 * Tests websites inside an online presence: counts of unfound chunks and unvisited links,
 * visited-link colouring, header visibility across pages and presences, reachability, and images
 * loaded from an asset bundle. BuildPresence makes a presence holding a header, a page and one
 * subpage, linked to each other both ways, with its own link colours. Calling it again with
 * another id replaces the fields, which the first test uses to switch presences.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Documents;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class DocumentTests : EngineTest
{
    OnlinePresence _presence;
    WebsiteHeader _header;
    Website _page, _subPage;

    void BuildPresence(string id)
    {
        _presence = new GameObject(id).AddComponent<OnlinePresence>();
        _presence._id = id;
        _presence._normalLinkColor = new Color32(0x11, 0x22, 0x33, 0xFF);
        // This visited colour is the 998877 the expected link texts contain.
        _presence._visitedLinkColor = new Color32(0x99, 0x88, 0x77, 0xFF);
        _header = WorldScene.Document<WebsiteHeader>(id + "_header", _presence.transform);
        _header._presence = _presence;
        _presence._header = _header;
        _page = WorldScene.Document<Website>(id + "_page", _presence.transform);
        _subPage = WorldScene.Document<Website>(id + "_sub", _presence.transform);
        _page._onlinePresence = _subPage._onlinePresence = _presence;
        _page._subPages = new List<Website> { _subPage };
        // The subpage's master page is what lets it share the page's reachability, as tested
        // below.
        _subPage.MasterPage = _page;
        _presence._documents.AddRange(new Document[] { _page, _subPage });
    }

    [Fact]
    public void OpenedPagesShowTheirHeaderCountsAddItAndSubpagesAndFollowedLinksAreVisited()
    {
        TextMeshProUGUI headerText = null, pageText = null, subText = null;
        Reader reader = null;
        Engine.Build(() =>
        {
            WorldScene.ImportPrefabs();
            BuildPresence("shop");
            reader = Reader();
            headerText = WorldScene.ImportedText(_header, "<d id='h1'>Opening hours</d>");
            pageText = WorldScene.ImportedText(_page, "The <d id='p1'>owner</d> and <l id='news'>news</l>.");
            subText = WorldScene.ImportedText(_subPage, "<d id='s1'>Staff</d>, <l id='news'>more news</l>.");
        });
        // The header starts hidden.
        _header.gameObject.SetActive(false);
        foreach (string id in new[] { "h1", "p1", "s1" })
            foreach (DataChunk chunk in Cosmos.GetInstance().GetDataChunks(id))
                chunk.Unlock(ChunkState(id));
        Engine.Frame();
        reader.AddBookmarkWithoutNotifications("shop_page");
        // The subpage chunk s1 is set to ignored, which is counted on the page below.
        subText.GetComponent<TextDataChunk>().ToggleChunkIgnore();

        Assert.Equal(1, _header.GetUndiscoveredChunkAndUnvisitedLinkCount());
        Assert.Equal(1 + 1 + 1, _page.GetUndiscoveredChunkAndUnvisitedLinkCount());
        Assert.Equal(1, _page.GetUnprocessedChunkCount());
        Assert.Equal("1", reader.transform.Find("shop_page").GetComponent<BookmarkEntry>()._countLabels[0].text);
        Assert.Equal(1, _page.GetIgnoredChunkCount());

        // In the text Staff, more news. character 8 falls inside more news, and every link
        // component on the text receives the same click.
        var click = new PointerEventData(null) { position = WorldScene.PositionOf(subText, 8) };
        foreach (TextLink link in subText.GetComponents<TextLink>())
            link.OnPointerClick(click);

        // Following the link drops the page's count from 3 to 1, and the news link turns the
        // visited colour in the page as well as the subpage.
        Assert.Equal(1, _page.GetUndiscoveredChunkAndUnvisitedLinkCount());
        Assert.Contains("<link=\"news\"><#998877>news</color>", pageText.text);
        Assert.Contains("<link=\"news\"><#998877>more news</color>", subText.text);

        reader.OpenDocument("shop_page", false);
        Engine.Frame();
        Assert.Equal(0, _page.GetUndiscoveredChunkAndUnvisitedLinkCount());
        // With ExcludeHeader set, opening the subpage leaves the header hidden.
        _subPage.ExcludeHeader = true;
        reader.OpenDocument("shop_sub", false);
        Assert.False(_header.gameObject.activeSelf);

        // a page of another presence hides the header of the one shown before
        reader.OpenDocument("shop_page", false);
        // The header of the first presence is kept, because BuildPresence replaces _header.
        WebsiteHeader shopHeader = _header;
        Engine.Build(() => BuildPresence("blog"));
        reader.OpenDocument("blog_page", false);
        Assert.False(shopHeader.gameObject.activeSelf);
        Assert.True(_header.gameObject.activeSelf);
    }

    [Fact]
    public void LinksFollowedInASavedSessionAreShownVisitedWhenItIsRestored()
    {
        TextMeshProUGUI pageText = null;
        Orwell.Saving.SaveGameManager saves = null;
        Engine.Build(() =>
        {
            WorldScene.ImportPrefabs();
            BuildPresence("shop");
            pageText = WorldScene.ImportedText(_page, "The <l id='news'>news</l>.");
            saves = new GameObject("Saves").AddComponent<Orwell.Saving.SaveGameManager>();
            // Without a loaded save, CurrentSession is the fresh session that the link id is added
            // to.
            saves.LoadSaveGameOnStart = false;
        });
        Engine.Frame();
        saves.CurrentSession.VisitedHyperLinkTargetIds.Add("news");

        // The private instance method is found by name through reflection and called with no
        // arguments.
        typeof(Orwell.Saving.SaveGameManager).GetMethod("FlagSavedLinksAsVisited", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(saves, null);

        Assert.Contains("<link=\"news\"><#998877>news</color>", pageText.text);
    }

    [Fact]
    public void ReachabilityFollowsBookmarksMasterPagesAndUpdates()
    {
        Mail mail = null;
        Engine.Build(() =>
        {
            BuildPresence("blog");
            mail = WorldScene.Document<Mail>("mail");
        });

        Assert.False(_subPage.IsReachableByBookmarks());
        // Only the page is made reachable, and the subpage follows through its master page.
        _page._reachableByBookmarks = true;
        Assert.True(_subPage.IsReachableByBookmarks());

        Assert.False(_page.IsNotReachableDueToUpdate());
        // With the base id set to another id and the updated flag on, the page counts as not
        // reachable because of the update.
        _page._baseId = "blog_page_v1";
        _page._wasUpdated = true;
        Assert.True(_page.IsNotReachableDueToUpdate());

        Assert.False(mail.IsReachableByBookmarks());
        mail.BookmarkCreated = true;
        Assert.True(mail.IsReachableByBookmarks());
        Assert.Same(_page, Cosmos.GetInstance().GetDocument("blog_page", false));
    }

    [Fact]
    public void WebsiteImagesAreLoadedFromTheBundleOfTheirPresence()
    {
        Image logo = null, banner = null;
        Engine.Build(() =>
        {
            BuildPresence("cafe");
            Reader();
            logo = ImageAsset(_page.transform, "logo", out _page._imageAssets);
            banner = ImageAsset(_header.transform, "banner", out _header._imageAssets);
        });
        // The bundle is a zip under dataPath, AssetBundles and the bundle identifier, named by the
        // symbolic bundle name of the cafe presence, with a 2 by 2 PNG per asset.
        string folder = Path.Combine(Application.dataPath, "AssetBundles", AssetBundleMapper._assetBundleIdentifier);
        Directory.CreateDirectory(folder);
        using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, AssetBundleMapper.GetSymbolicBundleName("cafe").ToString()), ZipArchiveMode.Create))
            foreach (string asset in new[] { "logo.png", "banner.png" })
                using (Stream s = zip.CreateEntry(asset).Open())
                    s.Write(new Texture2D(2, 2).EncodeToPNG());

        // Only the page's images are loaded, yet the header's banner and its populated flag are
        // filled too.
        _page.StartCoroutine(_page.LoadImages());

        // RunUntil gives up after 5 seconds and returns false, which fails the assert.
        Assert.True(Engine.RunUntil(() => logo.sprite != null && banner.sprite != null, 5f));
        Assert.True(_header._imagesPopulated);

        // after all bundles are unloaded, opening the page again fills its images again
        Website.UnloadAllAssetBundles();
        // Unloading the bundles also empties the sprites that came from them.
        Assert.True(logo.sprite == null && banner.sprite == null);
        _page.StartCoroutine(_page.LoadImages());
        Assert.True(Engine.RunUntil(() => logo.sprite != null && banner.sprite != null, 5f));
    }

    static Image ImageAsset(Transform parent, string assetName, out ImageAsset[] assets)
    {
        // The Image exists before ImageAsset is added, on the same object.
        var asset = new GameObject(assetName, typeof(Image)).AddComponent<ImageAsset>();
        asset.transform.SetParent(parent, false);
        asset._assetName = assetName;
        assets = new[] { asset };
        return asset.GetComponent<Image>();
    }
}
