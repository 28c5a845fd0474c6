/*
 * Tests SteamBrowser against local HTML pages written to the test folder: loading, painting into a
 * RawImage, reloading, searching and sending the wishlist script. A SteamManager is created and
 * given half a second before any browser is made. Each check waits with Engine.RunUntil, which
 * returns whether its condition held within the timeout, and the result and success counters are
 * fed only through the callbacks given to the first browser.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SteamBrowserTests : EngineTest
{
    private string Page(string name, string body)
    {
        string path = Path.Combine(Folder, name);
        File.WriteAllText(path, "<html><body>" + body + "</body></html>");
        // A file URI is returned because the browsers load URLs, not paths.
        return new Uri(path).AbsoluteUri;
    }

    [Fact]
    public void TheBrowserLoadsAndPaintsItsPageAndSendsSearchesAndTheWishlistScript()
    {
        new GameObject("Steam").AddComponent<SteamManager>();
        Engine.RunFor(0.5f);
        string store = Page("store.html", "<h1>Wishlist</h1><p>Add it to your wishlist.</p>");
        RawImage canvas = new GameObject("Canvas").AddComponent<RawImage>();
        int results = 0, successes = 0;
        // The third callback counts successes and the fourth counts results; the second browser
        // gets neither.
        var browser = new SteamBrowser(store, canvas, () => successes++, () => results++);
        // Wishlisting is requested before the page has loaded; the log check below shows the
        // AddToWishlist script still runs.
        browser.PerformWishlisting();
        var other = new SteamBrowser(Page("other.html", "wishlist"));

        Assert.True(Engine.RunUntil(() => browser._pageLoadingFinished && canvas.texture != null, 5f));
        Assert.Equal(store, browser.CurrentLoadedUrl);
        // The texture takes the browser's fixed render size, cast to int for the comparison.
        Assert.Equal((int)SteamBrowser.RENDER_WIDTH, canvas.texture.width);
        Assert.Equal((int)SteamBrowser.RENDER_HEIGHT, canvas.texture.height);
        Assert.Contains(Debug.Messages, m => m.text.StartsWith("Executing js: AddToWishlist("));

        // a repaint draws into the texture already shown
        Texture painted = canvas.texture;
        Engine.RunFor(0.5f);
        Debug.Messages.Clear();
        browser.Reload();
        // The reload is recognised by its log line naming the store URL; one more frame lets the
        // repaint happen.
        Assert.True(Engine.RunUntil(() => Debug.Messages.Exists(m => m.text.StartsWith("OnPageLoadedCallback: target: " + store)), 5f));
        Engine.Frame();
        Assert.Same(painted, canvas.texture);

        browser.SearchOnCurrentPage("wishlist", true);
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(1, results);
        Assert.Equal(1, successes);

        // By the end there are two results but one success: the 'wishlist' search matched, while
        // the later calls add a result without a success.
        browser.SearchOnCurrentPage("tickets", false);
        Assert.True(Engine.RunUntil(() => other._pageLoadingFinished, 5f));
        other.SearchOnCurrentPage("wishlist", true);
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(2, results);
        Assert.Equal(1, successes);
    }
}
