/*
 * Downloads assets by URL with WWW and writes each successful download to a file in a cache folder
 * under the data path, keeping a saved list of URL-to-file pairs. LoadTexture checks that list
 * first: on a hit it reads the file from disk and calls back at once, and on a miss it downloads
 * through a coroutine on the singleton, which caches the file as it goes. The list is static,
 * loaded in Awake and saved each time a new URL is added. Inst creates the manager on demand, and
 * AddComponent runs Awake right away, so the list is loaded before the first lookup.
 */
using System.IO;
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class CacheManager : MonoBehaviour {
    [Serializable]
    private class CacheData {
        public string url;
        public string assetPath;
    }

    [Serializable]
    private class AssetCache {
        public List<CacheData> data;

        /// <summary>
        /// Also serves as the running prefix number for new cache file names.
        /// </summary>
        public int Count => data.Count;

        public AssetCache() {
            data = new List<CacheData>();
        }

        public void Add(CacheData aData) {
            data.Add(aData);
        }

        public CacheData Get(int aIndex) {
            return data[aIndex];
        }
    }

    private const string CACHE_PATH = "cache";

    /// <summary>
    /// Static and shared, so every lookup and save works on the same index.
    /// </summary>
    private static AssetCache _data;
    private static CacheManager _inst;

    private string _rootDir = "";
    /// <summary>
    /// Computed on first read from COptions and reused after that.
    /// </summary>
    private string ROOT_DIR { 
        get { 
            if(_rootDir == "") {
                _rootDir = Path.Combine(COptions.Inst.dataPath, CACHE_PATH);
            }
            return _rootDir;
        }
    }

    public static CacheManager Inst {
        get {
            if (_inst == null) {
                _inst = FindObjectOfType<CacheManager>();
            }

            if (_inst == null) {
                _inst = new GameObject("Cache manager").AddComponent<CacheManager>();
            }
            return _inst;
        }
    }

    private void Awake() {
        // A second manager destroys its own GameObject and keeps the first as Inst.
        if (_inst != null && _inst != this) {
            Destroy(gameObject);
            return;
        }

        _inst = this;
        _data = new AssetCache();
        // The empty list is passed by ref so CSaveLoad can fill it from the saved index.
        CSaveLoad.Load<AssetCache>(ref _data, CACHE_PATH);
    }

    private IEnumerator DownloadAsset(string aUrl, System.Action<WWW> aCallback) {
        WWW tReq = new WWW(aUrl);
        yield return tReq;
        // Only error-free downloads are written to disk, but the callback always gets the request,
        // so callers must check its error themselves.
        if (string.IsNullOrEmpty(tReq.error)) {
            CacheFile(aUrl, tReq);
        }
        if (aCallback != null) {
            aCallback(tReq);
        }
    }

    private void LoadTextureAsset(string aPath, System.Action<Texture2D> aCallback) {
        byte[] assetData = File.ReadAllBytes(Path.Combine(ROOT_DIR, aPath));
        // The 4x4 size is only a start, because LoadImage resizes the texture to the decoded
        // image.
        Texture2D texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        texture.LoadImage(assetData);
        aCallback(texture);
    }

    private void CacheFile(string aUrl, WWW aFile) {
        string filename = GetCachedFilePath(aUrl);

        // An empty result means the URL is new; a known URL rewrites its existing file and adds no
        // index entry.
        if (filename == "") {
            Uri uri = new Uri(aUrl);
            if (uri.IsFile) {
                filename = Path.GetFileName(uri.LocalPath);
            } else {
                filename = GetFileName(aUrl);
            }
            // With 3 entries already stored, "a/logo.png" and then "b/logo.png" become
            // "3_logo.png" and "4_logo.png".
            filename = _data.Count + "_" + filename; // Urls may end in the same file name

            CacheData nData = new CacheData() { // Store nData on file map
                url = aUrl,
                assetPath = filename
            };
            _data.Add(nData);
            // The index is saved at once, so a new entry persists even if the file write below
            // fails.
            CSaveLoad.Save<AssetCache>(_data, CACHE_PATH);
        }


        string path = Path.Combine(ROOT_DIR, filename); // Write file to cache

        if (!Directory.Exists(ROOT_DIR)) {
            Directory.CreateDirectory(ROOT_DIR);
        }
        File.WriteAllBytes(path, aFile.bytes);

        Debug.Log("Saving to " + path);
    }

    /// <summary>
    /// Linear scan of the index that returns "" when the URL has never been cached.
    /// </summary>
    private string GetCachedFilePath(string aUrl) {
        for (int i = 0; i < _data.Count; i++) {
            CacheData v = _data.Get(i);
            if (v.url == aUrl) {
                return v.assetPath;
            }
        }

        return "";
    }

    /// <summary>
    /// Takes the text after the last slash, so "host/img/a.png" gives "a.png".
    /// </summary>
    private static string GetFileName(string hrefLink) {
        string[] links = hrefLink.Split('/');
        string fileName = "";
        if (links.Length > 0)
            fileName = links[links.Length - 1];
        else
            fileName = hrefLink;

        return fileName;
    }

    /// <summary>
    /// Runs on the singleton so callers do not need a MonoBehaviour of their own.
    /// </summary>
    public static void Download(string aUrl, Action<WWW> aCallback) {
        Inst.StartCoroutine(Inst.DownloadAsset(aUrl, aCallback));
    }

    public static void LoadTexture(string aUrl, Action<Texture2D> aCallback) {
        string cachedPath = Inst.GetCachedFilePath(aUrl);
        // A cache hit calls back synchronously, before LoadTexture returns; a miss calls back only
        // once the download finishes.
        if (cachedPath != "") {
            Inst.LoadTextureAsset(cachedPath, aCallback);
            return;
        }

        Download(aUrl, (WWW aReq) => {
            aCallback(aReq.texture);
        });
    }
}
