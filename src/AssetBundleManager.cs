/*
 * Keeps one persistent manager that sorts every asset bundle in the manifest into lists: shipped
 * with the build, saved locally, missing, or outdated. It also loads, downloads and unloads
 * bundles with reference counts. On Awake it starts two coroutines. PopulateBundles reads the
 * manifest through InitManifest, fills those lists and sets bundleListInit. BaseBundleDownload
 * waits for that flag and then queues the base bundles. Load and download calls only add
 * BundleDownload entries to pendingRequests; Update later starts them under the request limits,
 * then stores finished bundles in loadedBundles and/or writes them to assetBundleDirectory.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Awake must run before any other member, because the lists and dictionaries below are only
/// created there; most members reach state through Instance.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Bundle names that BaseBundleDownload queues for download and save when neither a current
    /// local copy nor a current shipped copy exists.
    /// </summary>
    public string[] baseBundles;
    protected AssetBundleManifest manifest = null;
    /// <summary>
    /// The bundle name, or "AssetBundles" for the manifest, is appended directly to this prefix, so
    /// it must end with a slash.
    /// </summary>
    public string serverUrl = "http://assets.example/GameContent/AssetBundles/";
    /// <summary>
    /// A bundle can be both shipped and local; missing means neither file exists. A saved download
    /// moves a name into localBundles and removes it from the other three lists.
    /// </summary>
    public List<string> shippedBundles, localBundles, missingBundles, outDatedBundles, outDatedShippedBundles;
    /// <summary>
    /// Maps a bundle to all its manifest dependencies; bundles without dependencies get no key,
    /// which is why callers check ContainsKey first.
    /// </summary>
    public Dictionary<string,string[]> dependencies;
    public static AssetBundleManager Instance { get; private set; }
    /// <summary>
    /// An AssetBundle plus its count of outstanding loads; UnloadBundle and UnloadDependencies
    /// unload it once the count drops below one.
    /// </summary>
    public class LoadedBundle
    {
        public AssetBundle bundle;
        public int references;
        public LoadedBundle(AssetBundle bundle, int references = 1)
        {
            this.bundle = bundle;
            this.references = references;
        }
    }
    /// <summary>
    /// One queued or running request; callers asking for the same bundle share this instance and
    /// add to references, which becomes the LoadedBundle count on completion.
    /// </summary>
    public class BundleDownload
    {
        public WWW www;
        public string url;
        public int references;
        public bool loadOnComplete;
        public bool saveOnComplete;
        public string savePath;
        public bool highPriority;
        public BundleDownload(string url, bool loadOnComplete, bool saveOnComplete = false, string savePath = "", bool highPriority = false)
        {
            this.url = url;
            this.loadOnComplete = loadOnComplete;
            this.saveOnComplete = saveOnComplete;
            this.savePath = savePath;
            // A save-only request starts at zero, so when a loader later joins it and increments,
            // the count becomes exactly one.
            this.references = (this.loadOnComplete) ? 1 : 0;
            this.highPriority = highPriority;

        }
        /// <summary>
        /// The WWW is created only when Update moves the request into currentRequests, so www stays
        /// null while the request waits in pendingRequests.
        /// </summary>
        public void InitDownload()
        {
            www = new WWW(url);
        }
    }
    public Dictionary<string, LoadedBundle> loadedBundles;
    protected string assetBundleDirectory = null;
    protected string shippedBundleDirectory = null;
    /// <summary>
    /// Reports each running request with its progress formatted as a percentage; queued requests
    /// are left out because their WWW does not exist yet.
    /// </summary>
    public string DownloadStatus { get {
            List<string> statuses = new List<string>();
            foreach(KeyValuePair<string, BundleDownload> s in currentRequests)
            {
                statuses.Add(string.Format("{0}: {1}", s.Key, s.Value.www.progress.ToString("P")));
            }
            return string.Join(", ",statuses.ToArray());
        }}
    /// <summary>
    /// Same name-and-status format as DownloadStatus, for requests still waiting in
    /// pendingRequests.
    /// </summary>
    public string QueueStatus
    {
        get
        {
            List<string> statuses = new List<string>();
            foreach(KeyValuePair<string, BundleDownload> s in pendingRequests)
            {
                statuses.Add(string.Format("{0}: {1}", s.Key, "Queued"));
            }
            return string.Join(", ",statuses.ToArray());
        }
    }
    /// <summary>
    /// manifestInit is set at the end of InitManifest and bundleListInit at the end of
    /// PopulateBundles; LoadKit and BaseBundleDownload wait on bundleListInit.
    /// </summary>
    public bool manifestInit = false;
    public bool bundleListInit = false;
    /// <summary>
    /// PopulateOutDatedBundles sets checking before each CheckAssetBundle call, then polls until it
    /// clears before reading checkResult.
    /// </summary>
    protected bool checking = false;
    protected bool checkResult = false;
    float lastOutput = 0f;
    /// <summary>
    /// Normal requests start only while fewer than normalRequestLimit are running, while
    /// high-priority ones may fill up to totalRequestLimit; with two running, a third starts only
    /// if it is high priority.
    /// </summary>
    int normalRequestLimit = 2;
    int totalRequestLimit = 3;
    /// <summary>
    /// Both are keyed by bundle name, so each dictionary holds at most one request per bundle;
    /// IsInDownloadQueue checks both before a new request is made.
    /// </summary>
    protected Dictionary<string, BundleDownload> pendingRequests;
    protected Dictionary<string, BundleDownload> currentRequests;
    /// <summary>
    /// Set when an Android main expansion file is found; shipped bundles are then read from inside
    /// it with a jar: URL, and shipped-file existence checks are skipped.
    /// </summary>
    bool useObb = false;
    void Awake()
    {
        // Only the first instance keeps itself and survives scene loads; any later copy destroys
        // its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            shippedBundles = new List<string>();
            localBundles = new List<string>();
            outDatedBundles = new List<string>();
            outDatedShippedBundles = new List<string>();
            missingBundles = new List<string>();
            // Downloads are saved under persistent data; shipped bundles are read from beside the
            // data folder unless the expansion-file branch below replaces that path.
            assetBundleDirectory = Application.persistentDataPath + "/AssetBundles/";
            shippedBundleDirectory = Application.dataPath + "/../AssetBundles/";
            if (Application.platform == RuntimePlatform.Android && GooglePlayDownloader.RunningOnAndroid())
            {
                string expPath = GooglePlayDownloader.GetExpansionFilePath();
                if (expPath != null)
                {
                    string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                    string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
                    if(!string.IsNullOrEmpty(mainPath))
                    {
                        useObb = true;
                        // The "!/" suffix, together with the jar: prefix added later, addresses
                        // entries inside the archive.
                        shippedBundleDirectory = mainPath + "!/";
                    }
                }
            }
            loadedBundles = new Dictionary<string, LoadedBundle>();
            pendingRequests = new Dictionary<string, BundleDownload>();
            currentRequests = new Dictionary<string, BundleDownload>();
            dependencies = new Dictionary<string, string[]>();
            // Both coroutines run concurrently; BaseBundleDownload idles until PopulateBundles
            // sets bundleListInit.
            StartCoroutine(PopulateBundles());
            StartCoroutine(BaseBundleDownload());
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    private void Update()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        // Each frame this handles finished requests first and then promotes queued ones into the
        // freed slots.
        if (currentRequests.Count > 0 || pendingRequests.Count > 0)
        {
            List<string> remove = new List<string>();
            foreach(KeyValuePair<string, BundleDownload> r in currentRequests)
            {
                BundleDownload b = r.Value;
                if (b.www.isDone)
                {
                    remove.Add(r.Key);
                    // A failed request is only logged and dropped, along with its references, so a
                    // waiting LoadKit sees the queues drain and stops waiting.
                    if (b.www.error != null)
                    {
                        Debug.Log(string.Format("{0} error: {1}", b.www.url, b.www.error));
                        b.www.Dispose();
                    }
                    else
                    {
                        if (b.loadOnComplete)
                        {
                            // The accumulated count carries over: a bundle queued by LoadBundle
                            // (1) and joined as another bundle's dependency (+1) starts at 2.
                            loadedBundles.Add(r.Key, new LoadedBundle(b.www.assetBundle, b.references));
                        }
                        if (b.saveOnComplete)
                        {
                            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(b.savePath)))
                            {
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(b.savePath));
                            }
                            using (System.IO.Stream s = System.IO.File.Open(b.savePath, System.IO.FileMode.Create))
                            {
                                // Writes bytesDownloaded bytes of the response to savePath,
                                // replacing any existing file there.
                                s.Write(b.www.bytes, 0, b.www.bytesDownloaded);
                            }
                            localBundles.Add(r.Key);
                            missingBundles.Remove(r.Key);
                            outDatedBundles.Remove(r.Key);
                            outDatedShippedBundles.Remove(r.Key);
                        }
                        b.www.Dispose();
                        // Leaves the scan after the first successful completion, so at most one
                        // success is handled per frame and other finished requests wait for later
                        // frames.
                        break;
                    }
                }
            }
            for (int i = 0; i < remove.Count; i++)
            {
                currentRequests.Remove(remove[i]);
            }
            remove.Clear();
            // Promotions are collected in remove and applied after the loop, because
            // pendingRequests cannot change while it is being enumerated.
            if (currentRequests.Count < totalRequestLimit)
            {
                foreach (KeyValuePair<string, BundleDownload> p in pendingRequests)
                {
                    if (p.Value.highPriority && currentRequests.Count < totalRequestLimit)
                    {
                        if (currentRequests.ContainsKey(p.Key))
                        {
                            Debug.LogWarning("Error! Cannot move queue to current. Request is already there");
                        }
                        else
                        {
                            currentRequests.Add(p.Key, p.Value);
                            p.Value.InitDownload();
                        }
                        // The entry leaves the queue even when that name is already running, so
                        // the duplicate is discarded.
                        remove.Add(p.Key);
                    }
                    else if (currentRequests.Count < normalRequestLimit)
                    {
                        if (currentRequests.ContainsKey(p.Key))
                        {
                            Debug.LogWarning("Error! Cannot move queue to current. Request is already there");
                        }
                        else
                        {
                            currentRequests.Add(p.Key, p.Value);
                            p.Value.InitDownload();
                        }
                        remove.Add(p.Key);
                    }
                }
            }
            foreach (string r in remove)
            {
                pendingRequests.Remove(r);
            }
        }
    }
    /// <summary>
    /// Loads the manifest if needed and reads the bundle's hash, then sets checkResult to true and
    /// clears checking, releasing the wait in PopulateOutDatedBundles.
    /// </summary>
    public IEnumerator CheckAssetBundle(string bundleName, bool shipped = false)
    {
            if (!Instance.manifestInit)
            {
                yield return StartCoroutine(InitManifest());
            }
        string expectedHash = manifest.GetAssetBundleHash(bundleName).ToString() ;
        Instance.checkResult = true;
        Instance.checking = false;
        yield break;
    }
    /// <summary>
    /// Waits for the bundle lists and requests the bundle with high priority. Then it waits until
    /// the bundle and its dependencies are in loadedBundles and puts the named KitAsset into
    /// k.asset; on failure it only logs and leaves k unchanged.
    /// </summary>
    public IEnumerator LoadKit(string bundleName, string assetName, Kit k)
    {
        while (!Instance.bundleListInit)
        {
            yield return null;
        }
        yield return StartCoroutine(LoadBundle(bundleName, true));
        // Only a queued download can still load it; a failed one leaves the queue without it.
        while (!IsBundleLoaded(bundleName) && (Instance.currentRequests.Count > 0 || Instance.pendingRequests.Count > 0))
        {
            yield return null;
        }
        if (!IsBundleLoaded(bundleName))
        {
            Debug.LogError(string.Format("Failed to load bundle {0}", bundleName));
            yield break;
        }
        KitAsset ka = Instance.loadedBundles[bundleName].bundle.LoadAsset<KitAsset>(assetName);
        if (ka == null)
        {
            Debug.LogError(string.Format("Failed to load kit {0} : {1}", bundleName, assetName));
            yield break;
        }
        k.asset = ka;
        yield break;
    }
    /// <summary>
    /// Adds one reference: a loaded bundle's count rises, a bundle with a current shipped or local
    /// file is queued to load from disk, and any other goes to DownloadBundle to be fetched, saved
    /// and loaded. It only queues work; Update completes it.
    /// </summary>
    public IEnumerator LoadBundle(string bundleName, bool priority = false)
    {
        if (Instance.loadedBundles.ContainsKey(bundleName))
        {
            Instance.loadedBundles[bundleName].references++;
            if (Instance.dependencies.ContainsKey(bundleName))
            {
                StartCoroutine(LoadBundleDependencies(bundleName, priority));
            }
        }
        else
        {

            bool shipped = false;
            if (HasBundle(bundleName, out shipped))
            {
                if (!IsInDownloadQueue(bundleName))
                {
                    Instance.pendingRequests.Add(bundleName, new BundleDownload(((useObb && shipped) ? "jar:" : string.Empty) + "file://" + (shipped ? Instance.shippedBundleDirectory : Instance.assetBundleDirectory) + bundleName, true, false, string.Empty, priority));
                }
                else
                {
                    // Joins the existing request instead of adding a second one; priority can be
                    // raised here but never lowered.
                    BundleDownload dl = (Instance.pendingRequests.ContainsKey(bundleName)) ? Instance.pendingRequests[bundleName] : Instance.currentRequests[bundleName];
                    dl.references++;
                    dl.highPriority = dl.highPriority || priority;
                }
                if (Instance.dependencies.ContainsKey(bundleName))
                {
                    StartCoroutine(LoadBundleDependencies(bundleName, priority));
                }
            }
            else
            {
                // DownloadBundle only queues names listed as missing or outdated, so a name absent
                // from the manifest gets no request.
                DownloadBundle(bundleName, true, true, priority);
                if (Instance.dependencies.ContainsKey(bundleName))
                {
                    StartCoroutine(LoadBundleDependencies(bundleName, priority));
                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// Queues a fetch from serverUrl that saves to assetBundleDirectory, or merges the flags into
    /// an existing request for that name; flags are only ever switched on.
    /// </summary>
    public void DownloadBundle(string bundleName, bool loadOnComplete, bool saveOnComplete, bool priority = false)
    {
        if (Instance.missingBundles.Contains(bundleName) || Instance.outDatedBundles.Contains(bundleName) || Instance.outDatedShippedBundles.Contains(bundleName))
        {
            if (!IsInDownloadQueue(bundleName))
            {
                Instance.pendingRequests[bundleName] = new BundleDownload(Instance.serverUrl + bundleName, loadOnComplete, saveOnComplete, Instance.assetBundleDirectory + bundleName, priority);
            }
            else
            {
                BundleDownload dl = (Instance.pendingRequests.ContainsKey(bundleName)) ? Instance.pendingRequests[bundleName] : Instance.currentRequests[bundleName];
                if (loadOnComplete)
                {
                    dl.loadOnComplete = dl.loadOnComplete || loadOnComplete;
                    dl.references++;
                }
                dl.saveOnComplete = dl.saveOnComplete || saveOnComplete;
                dl.highPriority = dl.highPriority || priority;
                dl.savePath = Instance.assetBundleDirectory + bundleName;
            }
        }
    }
    /// <summary>
    /// True only when the bundle and every listed dependency are loaded; GetAllDependencies already
    /// includes indirect dependencies, so one level of checks covers them.
    /// </summary>
    public bool IsBundleLoaded(string bundleName)
    {
        if (Instance.loadedBundles.ContainsKey(bundleName))
        {
            if (Instance.dependencies.ContainsKey(bundleName))
            {
                string[] dependencies = Instance.dependencies[bundleName];
                foreach(string s in dependencies)
                {
                    if (!Instance.loadedBundles.ContainsKey(s))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Adds one reference to each dependency the same way LoadBundle treats a bundle, except that
    /// missing ones are always downloaded with high priority; callers must check that dependencies
    /// contains baseBundle.
    /// </summary>
    public IEnumerator LoadBundleDependencies(string baseBundle, bool priority = false)
    {
        Debug.Log("Load dependencies " + baseBundle);
        foreach (string bundleName in Instance.dependencies[baseBundle])
        {
            if (Instance.loadedBundles.ContainsKey(bundleName))
            {
                Instance.loadedBundles[bundleName].references++;
            }
            else
            {
                bool shipped = false;
                if (HasBundle(bundleName, out shipped))
                {
                    if (!IsInDownloadQueue(bundleName))
                    {
                        Instance.pendingRequests.Add(bundleName, new BundleDownload(((useObb && shipped) ? "jar:" : string.Empty) + "file://" + (shipped ? Instance.shippedBundleDirectory : Instance.assetBundleDirectory) + bundleName, true, false, string.Empty, priority));
                    }
                    else
                    {
                        BundleDownload dl = (pendingRequests.ContainsKey(bundleName)) ? Instance.pendingRequests[bundleName] : Instance.currentRequests[bundleName];
                        // A dependency must end up loaded, so a joined save-only request is
                        // switched to loading and its zero count becomes one.
                        dl.loadOnComplete = true;
                        dl.references++;
                        dl.highPriority = dl.highPriority || priority;
                    }
                }
                else
                {
                    DownloadBundle(bundleName, true, true, true);
                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// Drops one reference and, when none remain, unloads the bundle while keeping assets already
    /// taken from it; the name must be in loadedBundles.
    /// </summary>
    public IEnumerator UnloadBundle(string bundleName)
    {
        if (dependencies.ContainsKey(bundleName))
        {
            StartCoroutine(UnloadDependencies(bundleName));
        }
        LoadedBundle b = loadedBundles[bundleName];
        if ((b.references -= 1) < 1)
        {
            Instance.loadedBundles[bundleName].bundle.Unload(false);
            Instance.loadedBundles.Remove(bundleName);
        }

        yield return null;

    }
    public IEnumerator UnloadDependencies(string baseBundle)
    {
        // Dependencies are released one frame after the bundle itself.
        yield return null;
        foreach (string bundleName in Instance.dependencies[baseBundle])
        {
            LoadedBundle b = Instance.loadedBundles[bundleName];
            if ((b.references -= 1) < 1)
            {
                Instance.loadedBundles[bundleName].bundle.Unload(false);
                Instance.loadedBundles.Remove(bundleName);
            }
        }

    }
    /// <summary>
    /// A current shipped copy is preferred; a bundle that is both shipped and local, with only the
    /// shipped copy outdated, returns true with shipped false.
    /// </summary>
    public bool HasBundle(string bundleName, out bool shipped)
    {
        shipped = false;
        if (Instance.shippedBundles.Contains(bundleName) && !Instance.outDatedShippedBundles.Contains(bundleName))
        {
            shipped = true;
            return true;
        }
        return (Instance.localBundles.Contains(bundleName) && !Instance.outDatedBundles.Contains(bundleName));
    }
    /// <summary>
    /// Tries the shipped manifest bundle first and falls back to the server when it is absent or
    /// has no manifest, then records every bundle's dependencies; if a manifest is already loaded,
    /// it returns at once.
    /// </summary>
    public IEnumerator InitManifest()
    {
        bool download = true;
        if (Instance.manifest != null)
        {
            yield break;
        }
        if (useObb || System.IO.File.Exists(shippedBundleDirectory + "AssetBundles"))
        {
            WWW dl = new WWW(((useObb) ? "jar:": string.Empty) + "file://" + shippedBundleDirectory + "AssetBundles");
            while (!dl.isDone) { yield return null; }
            AssetBundle ab = dl.assetBundle;
            if (ab != null)
            {
                Instance.manifest = ab.LoadAsset<AssetBundleManifest>("assetbundlemanifest");
                if (Instance.manifest != null)
                {
                    download = false;
                }
                // Unloading with false keeps the manifest object usable after its bundle is
                // released.
                ab.Unload(false);
            }
            dl.Dispose();
            Debug.Log("Shipped Manifest");
        }
        if (download)
        {
            WWW dl = new WWW(Instance.serverUrl + "AssetBundles");
            while (!dl.isDone) { yield return null; }
            AssetBundle ab = dl.assetBundle;
            if (ab != null)
            {
                Instance.manifest = ab.LoadAsset<AssetBundleManifest>("assetbundlemanifest");
                ab.Unload(false);
            }
            dl.Dispose();
        }

        string[] names = manifest.GetAllAssetBundles();
        foreach(string s in names)
        {
            string[] dep = manifest.GetAllDependencies(s);
            if (dep.Length > 0)
            {
                dependencies[s] = dep;
            }
        }
        Instance.manifestInit = true;
        Debug.Log("Manifest init complete!");

    }
    /// <summary>
    /// Classifies every manifest bundle by which files exist; with useObb every bundle counts as
    /// shipped, since files inside the archive are not checked.
    /// </summary>
    public IEnumerator PopulateLocalBundles()
    {
        Instance.localBundles.Clear();
        Instance.shippedBundles.Clear();
        Instance.missingBundles.Clear();
        if (!Instance.manifestInit)
        {
            yield return StartCoroutine(InitManifest());
        }
        foreach (string s in Instance.manifest.GetAllAssetBundles())
        {
            bool missing = true;
            if (useObb || System.IO.File.Exists(shippedBundleDirectory + s))
            {
                Instance.shippedBundles.Add(s);
                missing = false;
            }
            if (System.IO.File.Exists(assetBundleDirectory + s))
            {
                Instance.localBundles.Add(s);
                missing = false;
            }
            if (missing)
            {
                Instance.missingBundles.Add(s);
            }
        }
        yield return null;
    }
    /// <summary>
    /// Checks each local bundle and then each shipped one, one at a time, adding any with a false
    /// checkResult to the matching outdated list.
    /// </summary>
    public IEnumerator PopulateOutDatedBundles()
    {
        outDatedBundles.Clear();
        outDatedShippedBundles.Clear();
        foreach (string s in Instance.localBundles)
        {
            Instance.checking = true;
            yield return StartCoroutine(CheckAssetBundle(s, false));
            while (Instance.checking)
            {
                yield return null;
            }
            if (!Instance.checkResult)
            {
                outDatedBundles.Add(s);
            }
        }
        foreach (string s in Instance.shippedBundles)
        {
            Instance.checking = true;
            yield return StartCoroutine(CheckAssetBundle(s, true));
            while (Instance.checking)
            {
                yield return null;
            }
            if (!Instance.checkResult)
            {
                outDatedShippedBundles.Add(s);
            }
        }
        yield return null;
    }
    /// <summary>
    /// The outdated check reads the lists that PopulateLocalBundles fills, so this order is
    /// required before the lists are marked ready.
    /// </summary>
    public IEnumerator PopulateBundles()
    {
        yield return StartCoroutine(PopulateLocalBundles());
        yield return StartCoroutine(PopulateOutDatedBundles());
        Instance.bundleListInit = true;
    }
    /// <summary>
    /// A base bundle is fetched only when it lacks both a current local and a current shipped copy;
    /// it is saved but not loaded.
    /// </summary>
    public IEnumerator BaseBundleDownload()
    {
        while (!Instance.bundleListInit)
        {
            yield return null;
        }
        foreach (string bundle in baseBundles)
        {
            if (!localBundles.Contains(bundle) || outDatedBundles.Contains(bundle))
            {
                if (!shippedBundles.Contains(bundle) || outDatedShippedBundles.Contains(bundle))
                {
                    DownloadBundle(bundle, false, true, false);
                }
            }
        }
    }
    public void DownloadAllMissingBundles()
    {
        StartCoroutine(DownloadAllMissingBundlesCoroutine());
    }
    /// <summary>
    /// Only names in missingBundles are downloaded, saved but not loaded; the coroutine does
    /// nothing before bundleListInit.
    /// </summary>
    public IEnumerator DownloadAllMissingBundlesCoroutine()
    {
        if (!Instance.bundleListInit)
        {
            Debug.Log("Bundle list is not initialized");
            yield break;
        }
        foreach (string bundle in missingBundles)
        {
            DownloadBundle(bundle, false, true, false);
        }
    }
    public bool IsInDownloadQueue(string bundleName)
    {
        return Instance.pendingRequests.ContainsKey(bundleName) || Instance.currentRequests.ContainsKey(bundleName);
    }
    /// <summary>
    /// Unloads every bundle regardless of reference counts and empties loadedBundles, then frees
    /// assets nothing references.
    /// </summary>
    public void UnloadAll(bool unloadLoadedObjects)
    {
        foreach (KeyValuePair<string, LoadedBundle> l in loadedBundles)
        {
            l.Value.bundle.Unload(unloadLoadedObjects);
        }
        loadedBundles.Clear();
        Resources.UnloadUnusedAssets();
    }
}
