/*
 * Represents a web page document whose counts, bookmark reachability and reader refreshes roll up
 * through its master page, its sub-pages and its online presence's header. Each Get*Count method
 * adds the page's own count, the header's unless ExcludeHeader is set, and each sub-page's own
 * count. Sprites come from asset bundles held in static state shared by all pages: a cache keyed
 * by presence name and a flag that lets one bundle load run at a time. LoadImages fills the
 * header's images and the page's images once each, and UnloadAllAssetBundles empties the cache and
 * clears those done flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Orwell.Applications;
using UnityEngine;

namespace Orwell.Documents
{
    [Serializable]
    public class Website : Document
    {
        private static bool _manifestLoaded = false;
        /// <summary>
        /// Static, so it is shared by every page: LoadImages polls it once per frame before reading
        /// the cache, so one bundle file loads from disk at a time and two pages of one presence do
        /// not both start loading the same bundle.
        /// </summary>
        private static bool _loadingAsset = false;
        private static AssetBundleManifest _manifest;
        /// <summary>
        /// Loaded bundles keyed by the online presence's name; after the first load, each page of
        /// that presence finds its bundle here. Only UnloadAllAssetBundles removes entries.
        /// </summary>
        private static Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>();
        
        public ImageAsset[] _imageAssets;
        /// <summary>
        /// Set once LoadImages has shown all of this page's sprites, so later calls skip that loop;
        /// UnloadAllAssetBundles clears it.
        /// </summary>
        private bool _imagesPopulated = false;
        [SerializeField] private Website _masterPage;
        [SerializeField] public List<Website> _subPages;
        [SerializeField] private bool _excludeHeader;
        public bool _reachableByBookmarks;
        public OnlinePresence _onlinePresence;
        
        
        
        public Color _backgroundColor;
        
        public Website MasterPage
        {
            get
            {
                return _masterPage;
            }
            set
            {
                _masterPage = value;
            }
        }

        public List<Website> SubPages
        {
            get
            {
                return _subPages;
            }
            set
            {
                _subPages = value;
            }
        }
        
        
        public bool CreateWebsitesFromFile
        {
            get;
            set;
        }

        public bool ExcludeHeader
        {
            get
            {
                return _excludeHeader;
            }
            set
            {
                _excludeHeader = value;
            }
        }

        public virtual void OnOpen()
        {
		
        }
        
        protected override void SetDocumentType()
        {
            _documentType = DocumentType.Website;
        }

        public override bool IsReachableByBookmarks()
        {
            // && binds tighter than ||, so a page is reachable when its own flag is set, or when
            // it has a master page whose flag is set; a sub-page inherits reachability from its
            // master, not the reverse.
            return _reachableByBookmarks || MasterPage != null && MasterPage._reachableByBookmarks;
        }
        
        public override bool IsNotReachableDueToUpdate()
        {
            // True only when the page was updated and its current id no longer equals its base id.
            return _wasUpdated && _baseId != _id;
        }

        public bool HasMasterPage()
        {
            return _masterPage != null;
        }
        
        public override void UpdateUnprocessedChunkCount()
        {
            if(ApplicationManager.Reader != null)
            {
                // A sub-page reports under its master page's base id, so the reader refreshes the
                // master's entry; the two methods below do the same.
                string baseId = HasMasterPage() ? _masterPage.BaseId : BaseId;
                ApplicationManager.Reader.UpdateUnprocessedChunkCount(baseId);
            }
        }

        public override void UpdateUndiscoveredChunkAndUnvisitedLinkCount()
        {
            if(ApplicationManager.Reader != null)
            {
                string baseId = HasMasterPage() ? _masterPage.BaseId : BaseId;
                ApplicationManager.Reader.UpdateUndiscoveredChunkAndUnvisitedLinkCount(baseId);
            }
        }

        public override void UpdateIgnoredChunkCount()
        {
            if(ApplicationManager.Reader != null)
            {
                string baseId = HasMasterPage() ? _masterPage.BaseId : BaseId;
                ApplicationManager.Reader.UpdateIgnoredChunkCount(baseId);
            }
        }

        public void FlagAllLinksOfWebsiteAsVisited()
        {
            // Passing true includes links under inactive children; when there is a master page,
            // its links, active or not, are flagged as well.
            HyperLink[] links = this.GetComponentsInChildren<HyperLink>(true);
            if (MasterPage != null)
            {
                links = links.Concat(MasterPage.GetComponentsInChildren<HyperLink>(true)).ToArray();
            }
            for (int i = 0; i < links.Length; i++)
            {
                links[i].FlagAllLinksToTargetAsVisited();
            }
        }

        /// <summary>
        /// Expects _imageAssets and _onlinePresence to be non-null, since reading Length or Header
        /// on null throws; a page with an empty list still returns true when the presence header
        /// has images.
        /// </summary>
        public bool HasImagesFromAssetBundle()
        {
            if(_imageAssets.Length > 0)
            {
                return true;
            }

            if (_onlinePresence.Header != null)
            {
                if(_onlinePresence.Header._imageAssets.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Coroutine run per page: wait for any other bundle load, take the presence's bundle from
        /// the cache or load it from
        /// Application.dataPath/AssetBundles/&lt;identifier&gt;/&lt;symbolic number&gt;, then show
        /// the header's sprites if not yet done, then the page's. If the bundle fails to load it
        /// returns before touching any image, so the done flags stay false and a later call tries
        /// again.
        /// </summary>
        public IEnumerator LoadImages()
        {
            while(_loadingAsset)
            {
                yield return null;
            }

            AssetBundle bundle;
            if(!_assetBundles.TryGetValue(_onlinePresence.name, out bundle))
            {
                int bundleName = AssetBundleMapper.GetSymbolicBundleName(_onlinePresence._id);
                // Raised before the first yield so any page that starts LoadImages meanwhile waits
                // in the loop above instead of starting a second load.
                _loadingAsset = true;
                {
                    AssetBundleCreateRequest bundleRequest = null;

                    string path = Application.dataPath + "/AssetBundles/" + AssetBundleMapper._assetBundleIdentifier + "/" + bundleName;

                    Debug.LogError("trying to load asset bundle at path: " + path);

                    bundleRequest = AssetBundle.LoadFromFileAsync(path);

                    ApplicationManager.Reader.WebsitePresenter.LoadingBar.ShowLoadingBar(bundleRequest);
                    yield return bundleRequest;

                    bundle = bundleRequest.assetBundle;

                }

                // Clearing the flag lets waiting pages continue; since nothing was cached, each of
                // them tries the file again.
                if (bundle == null)
                {
                    Debug.LogError("Failed to load AssetBundle!");
                    _loadingAsset = false;
                    yield break;
                }
                _assetBundles.Add(_onlinePresence.name, bundle);
                _loadingAsset = false;
            }

            // The done flag lives on the shared header, so when several pages of a presence call
            // this, only the first fills the header's images.
            if (_onlinePresence.Header != null && bundle != null && !_onlinePresence.Header._imagesPopulated)
            {
                for (int i = 0; i < _onlinePresence.Header._imageAssets.Length; i++)
                {
                    AssetBundleRequest request = bundle.LoadAssetAsync<Sprite>(_onlinePresence.Header._imageAssets[i]._assetName);

                    while(!request.isDone)
                    {
                        yield return null;
                    }

                    // The as-cast gives null when the asset is missing or is not a Sprite, and
                    // Show then receives that null.
                    Sprite sprite = request.asset as Sprite;
                    _onlinePresence.Header._imageAssets[i].Show(sprite);
                }
                _onlinePresence.Header._imagesPopulated = true;
            }

            if (bundle != null && !_imagesPopulated)
            {
                for(int i = 0; i < _imageAssets.Length; i++)
                {
                    if(_imageAssets[i] != null)
                    {
                        AssetBundleRequest request = bundle.LoadAssetAsync<Sprite>(_imageAssets[i]._assetName);

                        while(!request.isDone)
                        {
                            yield return null;
                        }

                        Sprite sprite = request.asset as Sprite;
                        _imageAssets[i].Show(sprite);
                    }
                }
                // Set only after the loop ends; if the coroutine is stopped part way, the flag
                // stays false and the next call loads every sprite again.
                _imagesPopulated = true;
            }
        }

        private IEnumerator LoadManifest()
        {
            if(!_manifestLoaded && !_loadingAsset)
            {
                _loadingAsset = true;

                AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromFileAsync(Application.dataPath + "/AssetBundles/" + AssetBundleMapper._assetBundleIdentifier + "/" + AssetBundleMapper._assetBundleIdentifier);
                yield return bundleRequest;

                {
                    AssetBundle bundle = bundleRequest.assetBundle;
                    if (bundle == null)
                    {
                        Debug.LogError("Failed to load AssetBundle!");
                        _loadingAsset = false;
                        yield break;
                    }

                    _manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                    yield return null;

                    bundle.Unload(false);
                }
                _loadingAsset = false;
                _manifestLoaded = true;
            }
        }

        public IEnumerator UnloadImages()
        {
            yield break;
        }

        /// <summary>
        /// Adds the page's own counts, the header's when _excludeHeader is false (the header must
        /// then exist), and each sub-page's own counts without their headers or sub-pages. Example:
        /// own 2 undiscovered plus 1 unvisited, header 3, sub-pages 1+0 and 2+1 gives 2+1+3+1+0+2+1
        /// = 10, or 7 with the header excluded.
        /// </summary>
        public override int GetUndiscoveredChunkAndUnvisitedLinkCount()
        {
            int total;

	        if (_excludeHeader)
		    {
			    total = UndiscoveredChunkCount + UnvisitedLinkCount;
            }
            else
            {
                total = UndiscoveredChunkCount + UnvisitedLinkCount + _onlinePresence.Header.GetUndiscoveredChunkAndUnvisitedLinkCount();
            }
            if(SubPages != null)
            {
              for (int i = 0; i < SubPages.Count; i++)
              {
                  total = total + SubPages[i].UndiscoveredChunkCount;  
                  total = total + SubPages[i].UnvisitedLinkCount;
              }
            }
            return total;
        }
        
        /// <summary>
        /// Same rule for unprocessed chunks: own 4, header 2, sub-pages 1 and 3 gives 10, or 8 with
        /// the header excluded.
        /// </summary>
        public override int GetUnprocessedChunkCount()
        {
            int total;

            if (_excludeHeader)
            {
                total = UnprocessedChunkCount;
            }
            else
            {
                total = UnprocessedChunkCount + _onlinePresence.Header.GetUnprocessedChunkCount();
            }
            if (SubPages != null)
            {
                for (int i = 0; i < SubPages.Count; i++)
                {
                    total = total + SubPages[i].UnprocessedChunkCount;
                }
            }
            return total;
            
        }
        
        /// <summary>
        /// Same pattern for ignored chunks; a null SubPages list adds nothing.
        /// </summary>
        public override int GetIgnoredChunkCount()
        {
            int total;

	        if (_excludeHeader)
		    {
			    total = IgnoredChunkCount;
	        }
            else
            {
                total = IgnoredChunkCount + _onlinePresence.Header.GetIgnoredChunkCount();
            }
            if (SubPages != null)
            {
                for (int i = 0; i < SubPages.Count; i++)
                {
                    total = total + SubPages[i].IgnoredChunkCount;
                }
            }
            return total;
        }

        /// <summary>
        /// Keys and values are copied first because the loop removes entries. Unload(true) also
        /// destroys the sprites already shown, so every page and header fills its images again on
        /// its next LoadImages.
        /// </summary>
        public static void UnloadAllAssetBundles()
        {
            List<string> keys = _assetBundles.Keys.ToList<string>();
            List<AssetBundle> bundles = _assetBundles.Values.ToList<AssetBundle>();

            for (int i = 0; i < bundles.Count; i++)
            {
                // Index i pairs a key with its bundle because a Dictionary enumerates Keys and
                // Values in the same order.
                bundles[i].Unload(true);
                _assetBundles.Remove(keys[i]);
            }
            // FindObjectsOfTypeAll also returns inactive objects, so hidden pages and headers are
            // reset too.
            foreach (Website page in Resources.FindObjectsOfTypeAll<Website>())
                page._imagesPopulated = false;
            foreach (WebsiteHeader header in Resources.FindObjectsOfTypeAll<WebsiteHeader>())
                header._imagesPopulated = false;
        }
    }
}
