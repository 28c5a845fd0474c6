// Stand-in for the Steam client library (Steamworks.NET): the embedded browser (HTML surface). A
// browser answers CreateBrowser through HTML_BrowserReady_t; LoadURL asks HTML_StartRequest_t and
// waits for AllowStartRequest; an allowed request shows the address as HTML_StatusText_t, fetches
// the page (file: URLs from disk at once, others over HTTP in the background; a page that can't be
// had loads empty) and then sends HTML_FinishedRequest_t and HTML_NeedsPaint_t with a blank (white)
// BGRA buffer of the browser's size, valid until the next paint; SetSize paints again. Find counts
// the matches in the page's text (HTML_SearchResults_t). There is no script engine and no renderer: ExecuteJavascript leaves the page as it is, nothing is drawn, and the
// callbacks of scripts, mouse queries and file inputs (HTML_JSAlert_t, HTML_JSConfirm_t,
// HTML_LinkAtPosition_t, HTML_FileOpenDialog_t) never arise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

namespace Steamworks
{
    public struct HHTMLBrowser : IEquatable<HHTMLBrowser>
    {
        public uint m_HHTMLBrowser;

        public HHTMLBrowser(uint value)
        {
            m_HHTMLBrowser = value;
        }

        public bool Equals(HHTMLBrowser other) { return m_HHTMLBrowser == other.m_HHTMLBrowser; }
        public override bool Equals(object other) { return other is HHTMLBrowser && Equals((HHTMLBrowser)other); }
        public override int GetHashCode() { return m_HHTMLBrowser.GetHashCode(); }
        public override string ToString() { return m_HHTMLBrowser.ToString(); }
    }

    public struct HTML_BrowserReady_t { public HHTMLBrowser unBrowserHandle; }
    public struct HTML_StartRequest_t { public HHTMLBrowser unBrowserHandle; public string pchURL; }
    public struct HTML_FinishedRequest_t { public HHTMLBrowser unBrowserHandle; public string pchURL; }
    public struct HTML_NeedsPaint_t { public HHTMLBrowser unBrowserHandle; public IntPtr pBGRA; public uint unWide; public uint unTall; }
    public struct HTML_StatusText_t { public HHTMLBrowser unBrowserHandle; public string pchMsg; }
    public struct HTML_SearchResults_t { public HHTMLBrowser unBrowserHandle; public uint unResults; }
    public struct HTML_LinkAtPosition_t { public HHTMLBrowser unBrowserHandle; public uint x; public uint y; public string pchURL; }
    public struct HTML_JSAlert_t { public HHTMLBrowser unBrowserHandle; }
    public struct HTML_JSConfirm_t { public HHTMLBrowser unBrowserHandle; }
    public struct HTML_FileOpenDialog_t { public HHTMLBrowser unBrowserHandle; }

    public static class SteamHTMLSurface
    {
        private class Browser
        {
            public HHTMLBrowser Handle;
            public uint Wide, Tall;
            public string RequestedUrl, Url, Source = "";
            public int Loads;
            public IntPtr Paint;
            public int PaintBytes;
        }

        private static readonly Dictionary<uint, Browser> _browsers = new Dictionary<uint, Browser>();
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private static uint _lastHandle;

        public static bool Init()
        {
            return true;
        }

        public static bool Shutdown()
        {
            foreach (uint handle in new List<uint>(_browsers.Keys)) RemoveBrowser(new HHTMLBrowser(handle));
            return true;
        }

        public static SteamAPICall_t CreateBrowser(string pchUserAgent, string pchUserCSS)
        {
            var browser = new Browser { Handle = new HHTMLBrowser(++_lastHandle) };
            _browsers[browser.Handle.m_HHTMLBrowser] = browser;
            SteamAPICall_t call = CallbackDispatcher.NewCall();
            CallResult<HTML_BrowserReady_t>.Post(call, new HTML_BrowserReady_t { unBrowserHandle = browser.Handle });
            return call;
        }

        public static void RemoveBrowser(HHTMLBrowser unBrowserHandle)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser == null) return;
            _browsers.Remove(unBrowserHandle.m_HHTMLBrowser);
            if (browser.Paint != IntPtr.Zero) Marshal.FreeHGlobal(browser.Paint);
        }

        private static Browser BrowserOf(HHTMLBrowser handle)
        {
            Browser browser;
            _browsers.TryGetValue(handle.m_HHTMLBrowser, out browser);
            return browser;
        }

        /// <summary>Asks through HTML_StartRequest_t whether the page may load; AllowStartRequest answers.</summary>
        public static void LoadURL(HHTMLBrowser unBrowserHandle, string pchURL, string pchPostData)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser == null) return;
            browser.RequestedUrl = pchURL;
            Callback<HTML_StartRequest_t>.Post(new HTML_StartRequest_t { unBrowserHandle = unBrowserHandle, pchURL = pchURL });
        }

        public static void AllowStartRequest(HHTMLBrowser unBrowserHandle, bool bAllowed)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser == null || browser.RequestedUrl == null) return;
            string url = browser.RequestedUrl;
            browser.RequestedUrl = null;
            if (!bAllowed) return;
            int load = ++browser.Loads;
            Callback<HTML_StatusText_t>.Post(new HTML_StatusText_t { unBrowserHandle = unBrowserHandle, pchMsg = url });
            Task<string> fetch = Fetch(url);
            Action finish = () =>
            {
                if (BrowserOf(unBrowserHandle) != browser || browser.Loads != load) return;
                if (fetch.Result == null) Debug.LogWarning("Browser " + unBrowserHandle + " could not load " + url);
                browser.Url = url;
                browser.Source = fetch.Result ?? "";
                Callback<HTML_FinishedRequest_t>.Deliver(new HTML_FinishedRequest_t { unBrowserHandle = unBrowserHandle, pchURL = url });
                PostPaint(browser);
            };
            if (fetch.IsCompleted) CallbackDispatcher.Enqueue(finish);
            else fetch.ContinueWith(done => CallbackDispatcher.Enqueue(finish));
        }

        private static async Task<string> Fetch(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) return File.ReadAllText(uri.LocalPath);
                return await _http.GetStringAsync(uri);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Queues a paint of the loaded page at the browser's size as it is when delivered.</summary>
        private static void PostPaint(Browser browser)
        {
            CallbackDispatcher.Enqueue(() =>
            {
                if (BrowserOf(browser.Handle) != browser || browser.Url == null || browser.Wide == 0 || browser.Tall == 0) return;
                int bytes = (int)(browser.Wide * browser.Tall * 4);
                if (browser.PaintBytes != bytes)
                {
                    if (browser.Paint != IntPtr.Zero) Marshal.FreeHGlobal(browser.Paint);
                    browser.Paint = Marshal.AllocHGlobal(bytes);
                    browser.PaintBytes = bytes;
                }
                var white = new byte[bytes];
                Array.Fill(white, (byte)0xFF);
                Marshal.Copy(white, 0, browser.Paint, bytes);
                Callback<HTML_NeedsPaint_t>.Deliver(new HTML_NeedsPaint_t
                {
                    unBrowserHandle = browser.Handle,
                    pBGRA = browser.Paint,
                    unWide = browser.Wide,
                    unTall = browser.Tall
                });
            });
        }

        public static void Reload(HHTMLBrowser unBrowserHandle)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser != null && browser.Url != null) LoadURL(unBrowserHandle, browser.Url, null);
        }

        /// <summary>Resizes the view; a loaded page is painted again at the new size.</summary>
        public static void SetSize(HHTMLBrowser unBrowserHandle, uint unWidth, uint unHeight)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser == null) return;
            browser.Wide = unWidth;
            browser.Tall = unHeight;
            PostPaint(browser);
        }

        public static void ExecuteJavascript(HHTMLBrowser unBrowserHandle, string pchScript)
        {
        }

        /// <summary>Answers a script's alert or confirm dialog; none arises here.</summary>
        public static void JSDialogResponse(HHTMLBrowser unBrowserHandle, bool bResult)
        {
        }

        /// <summary>Counts the case-insensitive matches in the page's visible text; HTML_SearchResults_t answers.</summary>
        public static void Find(HHTMLBrowser unBrowserHandle, string pchSearchStr, bool bCurrentlyInFind, bool bReverse)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser == null) return;
            string text = Regex.Replace(browser.Source, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            uint results = 0;
            if (!string.IsNullOrEmpty(pchSearchStr))
            {
                for (int i = text.IndexOf(pchSearchStr, StringComparison.OrdinalIgnoreCase); i >= 0;
                     i = text.IndexOf(pchSearchStr, i + pchSearchStr.Length, StringComparison.OrdinalIgnoreCase))
                    results++;
            }
            Callback<HTML_SearchResults_t>.Post(new HTML_SearchResults_t { unBrowserHandle = unBrowserHandle, unResults = results });
        }

        /// <summary>Shows the page's source; with no editor at hand it goes to the log.</summary>
        public static void ViewSource(HHTMLBrowser unBrowserHandle)
        {
            Browser browser = BrowserOf(unBrowserHandle);
            if (browser != null) Debug.Log(browser.Source);
        }
    }
}
