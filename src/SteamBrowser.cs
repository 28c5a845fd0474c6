/*
 * Wraps one Steam HTML surface browser. The constructor initialises the surface, registers
 * Steamworks callbacks and requests a browser; OnBrowserReady later stores the assigned handle,
 * sets the 1280 by 900 size and loads the target URL. Each event callback drops events whose
 * handle differs from m_unBrowserHandle, since every instance registers for the same event types.
 * With a RawImage canvas, paint events are copied into a texture shown on it. A wishlisting script
 * requested before the first navigation request is held until OnStartRequest marks the browser
 * ready.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using Orwell.Applications;
using UnityEngine.Events;

public class SteamBrowser
{
    private string _targetURL;
    /// <summary>
    /// Set by OnPageLoadedCallback on the first finished load of this browser's page; nothing in
    /// this class sets it back to false.
    /// </summary>
    public bool _pageLoadingFinished = false;
    public string CurrentLoadedUrl;

    public static uint RENDER_WIDTH = 1280;
    public static uint RENDER_HEIGHT = 900;

    protected CallResult<HTML_BrowserReady_t> _browserReadyCallback;

    private Callback<HTML_BrowserReady_t> _onBrowserReadyCallback;
    private Callback<HTML_StartRequest_t> _onOnStartRequestCallback;
    private Callback<HTML_JSAlert_t> _onJSAlterCallback;
    private Callback<HTML_LinkAtPosition_t> _onHTMLLinkAtPositionCallback;
    private Callback<HTML_JSConfirm_t> _onJSConfirmCallback;
    private Callback<HTML_FileOpenDialog_t> _onfileOpenDialogCallback;
    private Callback<HTML_SearchResults_t> _onHTMLSearchResultsCallback;
    private Callback<HTML_FinishedRequest_t> _onPageLoadedCallback;
    private Callback<HTML_StatusText_t> _onHTMLStatusTextCallback;

    private UnityAction _onHTMLSearchSuccess;
    private UnityAction _onHTMLSearchResults;

    public RawImage _canvas;

    private Callback<HTML_NeedsPaint_t> _onBrowserNeedsPaintCallback;

    /// <summary>
    /// Starts as the invalid handle 0 and is replaced in OnBrowserReady; every event callback
    /// compares incoming handles with it.
    /// </summary>
    private HHTMLBrowser m_unBrowserHandle;
    private const uint INVALID_HTMLBROWSER = 0;

    private float _lastPaint = 0.0f;
    private Texture2D _texture;
    private Vector3 _mousePositionDelta;

    private bool _browserReady = false;
    private bool _doWishlistingRequest = false;

    /// <summary>
    /// Shared by all instances; its current value becomes the first argument of CreateBrowser,
    /// giving each browser a different string: 0 for the first, 1 for the second.
    /// </summary>
    private static int _browserCount = 0;

    public SteamBrowser(string targetURL, RawImage canvas = null, UnityAction onHTMLSearchSuccess = null, UnityAction onHTMLSearchResults = null)
    {
        // Returning here leaves no callbacks registered and no browser requested, so the instance
        // does nothing further.
        if (!SteamManager.Initialized)
        {
            UnityEngine.Debug.LogError("!SteamManager.Initialized");
            return;
        }

        m_unBrowserHandle = new HHTMLBrowser(INVALID_HTMLBROWSER);
        _onHTMLSearchSuccess = onHTMLSearchSuccess;
        _onHTMLSearchResults = onHTMLSearchResults;

        _canvas = canvas;

       
        if (!SteamHTMLSurface.Init())
            return;

        _targetURL = targetURL;

        Debug.Log("targetURL: " + targetURL);

        if (_canvas != null)
        {
            // RenderWidth , RenderHeight
            SteamHTMLSurface.SetSize(m_unBrowserHandle, RENDER_WIDTH, RENDER_HEIGHT);
        }

        // The Callback objects are kept in fields so they stay referenced for as long as this
        // instance lives.
        _onOnStartRequestCallback = Callback<HTML_StartRequest_t>.Create(OnStartRequest);
        _onJSAlterCallback = Callback<HTML_JSAlert_t>.Create(OnJSAlert);
        _onHTMLLinkAtPositionCallback = Callback<HTML_LinkAtPosition_t>.Create(OnHTMLLinkAtPositionCallback);
        _onJSConfirmCallback = Callback<HTML_JSConfirm_t>.Create(OnJSConfirm);
        _onfileOpenDialogCallback = Callback<HTML_FileOpenDialog_t>.Create(OnFileOpenDialog);
        _onHTMLSearchResultsCallback = Callback<HTML_SearchResults_t>.Create(OnHTMLSearchResults);
        _onPageLoadedCallback = Callback<HTML_FinishedRequest_t>.Create(OnPageLoadedCallback);
        _onHTMLStatusTextCallback = Callback<HTML_StatusText_t>.Create(OnHTMLStatusTextCallback);

        _onBrowserNeedsPaintCallback = Callback<HTML_NeedsPaint_t>.Create(OnBrowserNeedsPaint);

        _browserReadyCallback = CallResult<HTML_BrowserReady_t>.Create(OnBrowserReady);

        // Creation is asynchronous: the handle arrives later through the CallResult, which calls
        // OnBrowserReady.
        var call = SteamHTMLSurface.CreateBrowser(_browserCount.ToString(), null);
        _browserReadyCallback.Set(call);

        _browserCount++;
    }

    public void Reload()
    {
        SteamHTMLSurface.Reload(m_unBrowserHandle);
    }
    
    public void PerformWishlisting()
    {
        // Before the first request start the script is not run; the flag makes OnStartRequest run
        // it later.
        if (!_browserReady)
        {
            _doWishlistingRequest = true;
            return;
        }
        var script = "AddToWishlist(YOUR_STEAM_APP_ID,'add_to_wishlist_area','add_to_wishlist_area_success','add_to_wishlist_area_fail','1_5_9__407');";
        Debug.Log("Executing js: " + script + "in browser: " + m_unBrowserHandle.m_HHTMLBrowser);
        SteamHTMLSurface.ExecuteJavascript(m_unBrowserHandle, script);
    }

    public void SearchOnCurrentPage(string s, bool firstCall, bool bottomUp = false)
    {
        // Passing !firstCall tells Steam that a find is already in progress, so repeated calls
        // with the same text step through the matches; bottomUp searches backwards.
        SteamHTMLSurface.Find(m_unBrowserHandle, s, !firstCall, bottomUp);
    }

    void OnStartRequest(HTML_StartRequest_t callback)
    {
        Debug.Log("OnStartRequest url: " + callback.pchURL);

        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        // Every navigation request for this browser is allowed; the first one also marks the
        // browser ready for scripts.
        SteamHTMLSurface.AllowStartRequest(m_unBrowserHandle, true);

        _browserReady = true;

        if (_doWishlistingRequest)
        {
            // The flag is cleared before the call; with _browserReady now true, PerformWishlisting
            // runs the script instead of deferring it again.
            _doWishlistingRequest = false;
            PerformWishlisting();
        }
    }

    void OnBrowserNeedsPaint(HTML_NeedsPaint_t callback)
    {
        if (_canvas == null)
            return;

        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        int width = System.Convert.ToInt32(callback.unWide);
        int height = System.Convert.ToInt32(callback.unTall);

        // Paints are throttled to one every 0.3 s, so at 60 paint events per second only about one
        // in 18 is copied.
        if (Time.time > _lastPaint + 0.3f)
        {
            // The texture is made once and drawn into again on each accepted frame; a new size
            // replaces it.
            if (_texture == null || _texture.width != width || _texture.height != height)
            {
                if (_texture != null)
                    Object.Destroy(_texture);
                // BGRA32 without mipmaps matches the surface's pixel layout, so the raw data is
                // exactly width times height times 4 bytes; the last argument makes the texture
                // linear.
                _texture = new Texture2D(width, height, TextureFormat.BGRA32, false, true);
            }
            Texture2D tex = _texture;

            // For example, 1280 by 900 gives 4,608,000 bytes copied from the unmanaged buffer.
            int bufferSize = ((int)callback.unWide * (int)callback.unTall) * 4;
            byte[] image = new byte[bufferSize];
            System.Runtime.InteropServices.Marshal.Copy(callback.pBGRA, image, 0, bufferSize);
            tex.LoadRawTextureData(image);
            tex.Apply();

            _canvas.texture = tex;
            _lastPaint = Time.time;
        }
    }

    void OnHTMLLinkAtPositionCallback(HTML_LinkAtPosition_t callback)
    {
        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log(callback.pchURL + ", x: " + callback.x + ", y: " + callback.y);
    }

    void OnJSAlert(HTML_JSAlert_t callback)
    {
        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log("OnJSAlert");
        // Alerts, like confirms below, are answered as accepted.
        SteamHTMLSurface.JSDialogResponse(m_unBrowserHandle, true);
    }

    void OnJSConfirm(HTML_JSConfirm_t callback)
    {
        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log("OnJSConfirm");
        SteamHTMLSurface.JSDialogResponse(m_unBrowserHandle, true);
    }

    void OnFileOpenDialog(HTML_FileOpenDialog_t callback)
    {
        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log("OnFileOpenDialog");
    }

    void OnPageLoadedCallback(HTML_FinishedRequest_t callback)
    {

        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log("OnPageLoadedCallback: target: " + _targetURL + ", loaded site: "+callback.pchURL);
        CurrentLoadedUrl = callback.pchURL;
        _pageLoadingFinished = true;
    }

    void OnHTMLStatusTextCallback(HTML_StatusText_t callback)
    {
        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log("OnHTMLStatusTextCallback: " + callback.pchMsg);
    }

    void OnHTMLSearchResults(HTML_SearchResults_t callback)
    {
        if (!callback.unBrowserHandle.Equals(m_unBrowserHandle))
            return;

        Debug.Log("OnHTMLSearchResults: number of results" + callback.unResults);

        if (_onHTMLSearchResults != null)
            _onHTMLSearchResults();

        // Results observers hear of every search event for this browser, and success observers
        // only when at least one match was found.
        if (_onHTMLSearchSuccess != null && callback.unResults > 0)
            _onHTMLSearchSuccess();
    }

    public void RemoveBrowser()
    {
        SteamHTMLSurface.RemoveBrowser(m_unBrowserHandle);
    }

    /// <summary>
    /// Acts on the HTML surface as a whole, not on one browser.
    /// </summary>
    public static void Shutdown()
    {
        SteamHTMLSurface.Shutdown();
    }

    public void ViewSource()
    {
        SteamHTMLSurface.ViewSource(m_unBrowserHandle);
    }

    void OnBrowserReady(HTML_BrowserReady_t callback, bool IOFailure)
    {
        Debug.Log("unBrowserHandle: " + callback.unBrowserHandle + ", m_unBrowserHandle: " + m_unBrowserHandle);
        if (!SteamManager.Initialized)
            return;

        // From here on, callbacks match this browser; the size is applied again with the real
        // handle before the target URL loads.
        m_unBrowserHandle = callback.unBrowserHandle;

        Debug.Log("OnBrowserReady browser: " + m_unBrowserHandle.m_HHTMLBrowser);

        SteamHTMLSurface.SetSize(m_unBrowserHandle, RENDER_WIDTH, RENDER_HEIGHT);
        SteamHTMLSurface.LoadURL(m_unBrowserHandle, _targetURL, string.Empty);
    }
}
