/*
 * Loads asset bundles asynchronously through WWW coroutines and hands the loaded objects to
 * callbacks, keeping a persistent store, a timed cache and a table of in-flight requests so that a
 * bundle key is fetched by only one request at a time. AddTask normalizes the path, answers from
 * the persistent store or the cache when it can, joins a matching in-flight request, or creates a
 * request that starts at once or, when throttling is on, waits in one of two queues. LoadBundle
 * runs each request, releases its slot counters, picks the object to return, invokes or defers the
 * callbacks and stores the result according to the request's flag bits. Update has to be called
 * every frame: it expires cache entries, starts queued requests as slots free up, runs the idle
 * memory cleanup and delivers one deferred callback per frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

using Game.Platform;
using Game;

namespace Game
{
    //用于下载load assetbundle的类
    public sealed class AssetBundleManager
    {
        /// <summary>
        /// Process-wide single instance, created by the static field initializer because the
        /// constructor is private.
        /// </summary>
        public static AssetBundleManager Instance
        {
            get { return instance; }
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AssetBundleManager));
        /// <summary>
        /// Bundles loaded by Init; each value is ORed into the flags, so an entry with 0 gets plain
        /// persistent loading (flags 1).
        /// </summary>
        private static Dictionary<string, int> preloadBundles = new Dictionary<string, int>();
        private static readonly AssetBundleManager instance = new AssetBundleManager();
        /// <summary>
        /// Set false while CleanupCoroutine runs, so that at most one cleanup coroutine is in
        /// flight.
        /// </summary>
        private bool canCleanup = true;
        /// <summary>
        /// Last issued request id; it starts at 0 and is pre-incremented, so ids start at 1 and a
        /// returned 0 always means no request is pending.
        /// </summary>
        static uint taskIdCounter;
        /// <summary>
        /// In-flight requests by cache key, which is the lowercased path plus "_simple" when bit
        /// 512 is set; both AddTask and LoadBundle build this key the same way.
        /// </summary>
        private Dictionary<string, AssetLoadRequest> loadingTasksByKey = new Dictionary<string, AssetLoadRequest>();
        /// <summary>
        /// Same requests by id, used by IsTaskPending and the callback-removal methods; LoadBundle
        /// removes entries from both tables together.
        /// </summary>
        private Dictionary<uint, AssetLoadRequest> loadingTasksById = new Dictionary<uint, AssetLoadRequest>();
        /// <summary>
        /// Results of bit-1 requests, keyed by the lowercased path without any suffix; they never
        /// expire and their bundles are never unloaded.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> persistentAssets = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Results of bit-2 requests with the time they were last stored or hit; Update destroys
        /// entries older than 180 seconds.
        /// </summary>
        private Dictionary<string, PendingAsset> loadedAssets = new Dictionary<string, PendingAsset>();
        /// <summary>
        /// Callbacks deferred by flag bit 4; Update invokes only one per frame.
        /// </summary>
        private Queue<AssetCallback> callbackQueue = new Queue<AssetCallback>();
        /// <summary>
        /// Bit-64 requests waiting while throttled; Update drains this queue before normalQueue.
        /// </summary>
        private Queue<AssetLoadRequest> lowPriorityQueue = new Queue<AssetLoadRequest>();
        /// <summary>
        /// Requests waiting for both an active and a heavy slot while throttling is on.
        /// </summary>
        private Queue<AssetLoadRequest> normalQueue = new Queue<AssetLoadRequest>();
        /// <summary>
        /// Starts unthrottled with the default limits; Init may raise or lower MaxActiveLoads.
        /// </summary>
        private AssetBundleManager()
        {
            this.IsThrottling = false;
            MaxActiveLoads = DefaultMaxActiveLoads;
            MaxHeavyLoads = DefaultMaxHeavyLoads;
        }

        /// <summary>
        /// Starts at 0, so the first idle cleanup happens about 240 seconds after startup unless
        /// something resets it sooner.
        /// </summary>
        private float lastCleanupTime;
        private float lastExpireCheckTime;
        /// <summary>
        /// Counts loads started by StartLoad; LoadBundle decrements it only for requests without
        /// bit 32 or 64, matching the requests AddTask and Update start that way.
        /// </summary>
        private int heavyLoadCount;
        private int activeLoadCount;
        const int DefaultMaxActiveLoads = 5;
        const int DefaultMaxHeavyLoads = 3;
        private bool isReady;
        /// <summary>
        /// Runs after the static field initializers, so preloadBundles already exists when the
        /// entries are added.
        /// </summary>
        static AssetBundleManager()
        {
            AssetBundleManager.preloadBundles.Add("ui/dlgfont.ui", 0);
            AssetBundleManager.preloadBundles.Add("character/player_shadow.bundle", 0);
        }
        public static string GetBundlePath(string relativePath)
        {
            return Platform.Interface.Instance.GetBundlePath(relativePath);
        }

        public static string GetLocalPath(string relativePath)
        {
            return Platform.Interface.Instance.GetAssetPath(relativePath);
        }
        public static string GetWritePath(string relativePath)
        {
            return Platform.Interface.Instance.GetWritePath(relativePath);
        }

        public static string GetDevPath(string relativePath)
        {
            return Platform.Interface.Instance.GetDevPath(relativePath);
        }

        /// <summary>
        /// Pairs an object with its callback for later delivery from Update instead of calling it
        /// now.
        /// </summary>
        void EnqueueCallback(UnityEngine.Object asset, System.Action<UnityEngine.Object> callback)
        {
            AssetCallback a = new AssetCallback();
            a.Asset = asset;
            a.OnLoaded = callback;
            callbackQueue.Enqueue(a);
        }
        /// <summary>
        /// Plain request: flags 0 give a heavy load with no caching, and callbacks run directly
        /// from the coroutine.
        /// </summary>
        public uint AddTask(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 0);
        }

        private uint AddTask(string path, System.Action<UnityEngine.Object> callback, int flags)
        {
            if (string.IsNullOrEmpty(path))
            {
                if (callback != null)
                    callback(null);
                return 0;
            }

            // Backslashes become slashes and the key is lowercased, so "UI\\Dlg.ui" and
            // "ui/dlg.ui" share one request and one cache entry.
            string relativePath = path.Replace("\\", "/");
            string key = relativePath.ToLower();
            if (key == "null")
            {
                if (callback != null)
                    callback(null);
                return 0;
            }
            // A missing local file ends the request with a null result; with bit 4 that null is
            // queued, but other early exits call back at once.
            string localPath = GetLocalPath(path);
            if (!File.Exists(localPath))
            {
                if (callback != null)
                {
                    if ((4 & flags) > 0)
                    {
                        EnqueueCallback(null, callback);
                    }
                    else
                    {
                        callback(null);
                    }
                }
                return 0;
            }
            UnityEngine.Object asset = null;
            // A persistent hit is answered synchronously even when bit 4 asks for deferral.
            if (this.persistentAssets.TryGetValue(key, out asset))
            {
                if (null != asset)
                {
                    if (callback != null)
                    {
                        callback(asset);
                    }
                    return 0;
                }
                // A stored null means the earlier load produced nothing, so the reload is forced
                // to be persistent again and replaces that entry.
                flags |= 1;
                log.ErrorFormat("AddTask: {0} is in Persistant Bundles list, but www=null!", key);
            }
            // The "_simple" variant of a path is cached and tracked apart from the plain or full
            // load of the same path.
            string str2 = key;
            if ((flags & 512) > 0)
            {
                str2 = str2 + "_simple";
            }
            PendingAsset task = null;
            if (loadedAssets.TryGetValue(str2, out task))
            {
                if (task != null)
                {
                    if (null != task.Asset)
                    {
                        // Refreshing the time on each hit keeps frequently used entries alive past
                        // the 180-second expiry in Update.
                        task.Timeout = UnityEngine.Time.realtimeSinceStartup;
                        if (callback != null)
                        {
                            if ((4 & flags) > 0)
                            {
                                EnqueueCallback(task.Asset, callback);
                            }
                            else
                            {
                                callback(task.Asset);
                            }
                        }
                        return 0;
                    }
                    else
                    {
                        // Bad cache entries are dropped and the code falls through to a fresh
                        // load.
                        loadedAssets.Remove(str2);
                        log.ErrorFormat("AddTask: {0} is in Loaded Bundles list, but loadedTask.m_Www=null!", key);
                    }
                }
                else
                {
                    loadedAssets.Remove(str2);
                    log.ErrorFormat("AddTask: {0} is in Loaded Bundles list, but loadedTask=null!", key);
                }
            }
            AssetLoadRequest task2 = null;
            // Joining an in-flight request merges only the callback and bit 1; the first caller's
            // other flags still decide how and when everyone is called back.
            if (this.loadingTasksByKey.TryGetValue(str2, out task2))
            {
                if (callback != null)
                {
                    task2.Callback = (Action<UnityEngine.Object>)Delegate.Combine(task2.Callback, callback);
                }
                if ((1 & flags) > 0)
                {
                    task2.RefCount |= 0x1;
                }
                return task2.RequestId;
            }

            // A new request: the id is returned to the caller for IsTaskPending and
            // RemoveTaskCallback, and both lookup tables are filled before the load starts, so a
            // second AddTask for the same key joins it.
            uint num2 = NextTaskId();
            AssetLoadRequest request = new AssetLoadRequest();
            request.RequestId = num2;
            request.Path = key;
            request.RefCount = flags;
            AssetLoadRequest task3 = request;
            task3.Callback = (Action<UnityEngine.Object>)Delegate.Combine(task3.Callback, callback);
            request.RefCount = flags;
            this.loadingTasksByKey[str2] = request;
            this.loadingTasksById[num2] = request;
            // Bit 32 (immediate) skips the throttled path entirely.
            bool flag = (flags & 0x20) > 0;

            // When not throttling every request starts at once; normal requests still take a heavy
            // slot so LoadBundle's decrement stays balanced.
            if (this.IsThrottling && (!flag))
            {
                if ((flags & 0x40) > 0)
                {
                    // 低优先级的任务
                    if (this.activeLoadCount <= this.MaxActiveLoads)
                    {
                        StartLightLoad(request);
                    }
                    else
                    {
                        this.lowPriorityQueue.Enqueue(request);
                    }
                }
                else
                {
                    // Normal requests need both limits; with the defaults 5 and 3, a fourth
                    // concurrent heavy request starts, since three in flight still passes the
                    // test.
                    if ((this.activeLoadCount <= this.MaxActiveLoads) && (this.heavyLoadCount <= this.MaxHeavyLoads))
                    {
                        StartLoad(request);
                    }
                    else
                    {
                        this.normalQueue.Enqueue(request);
                    }
                }
            }
            else
            {

                if (!flag && (flags & 0x40) == 0)
                {
                    StartLoad(request);
                }
                else
                {
                    StartLightLoad(request);
                }
            }
            return num2;
        }
        /// <summary>
        /// 130 = 128 + 2: named GameObject, timed cache, direct callbacks. AddTaskCachedDefault
        /// below uses the same value.
        /// </summary>
        public uint AddTaskCached(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 130);
        }
        /// <summary>
        /// 194 = 128 + 64 + 2: as above, but low priority, so it may wait in lowPriorityQueue while
        /// throttled.
        /// </summary>
        public uint AddTaskCachedQueued(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 194);
        }
        /// <summary>
        /// 162 = 128 + 32 + 2: as AddTaskCached, but it always starts at once as a light load.
        /// </summary>
        public uint AddTaskCachedImmediate(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 162);
        }
        public uint AddTaskCachedDefault(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 130);
        }
        /// <summary>
        /// 134 = 128 + 4 + 2: cached GameObject whose non-null result is delivered later by Update.
        /// </summary>
        public uint AddTaskCachedMainAsset(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 134);
        }
        /// <summary>
        /// 390 = 256 + 128 + 4 + 2; for hero paths bit 256 selects the "_full" object name.
        /// </summary>
        public uint AddTaskFullAnimsModelQueue(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 390);
        }
        /// <summary>
        /// 646 = 512 + 128 + 4 + 2; bit 512 selects the "_simple" object and also gives this load
        /// its own key and cache entry.
        /// </summary>
        public uint AddTaskSimpleAnimsModelQueue(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 646);
        }
        /// <summary>
        /// 33 = 32 + 1: starts at once and keeps the main asset in the persistent store.
        /// </summary>
        public uint AddTaskImmediatePersistent(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 33);
        }

        /// <summary>
        /// 128 alone: named GameObject, neither cached nor persistent, so each later call loads the
        /// bundle again.
        /// </summary>
        public uint AddTaskAsset(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 128);
        }

        public uint AddTaskImmediate(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 32);
        }

        /// <summary>
        /// Waits one frame between unloading unused assets and the managed GC; only after the GC
        /// does it allow the next cleanup and restart the idle timer.
        /// </summary>
        IEnumerator CleanupCoroutine()
        {
            Resources.UnloadUnusedAssets();
            yield return new WaitForSeconds(0f);
            GC.Collect();
            this.canCleanup = true;
            this.lastCleanupTime = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// Called from Update every frame, so memory is cleaned roughly every 240 seconds of real
        /// time unless ResetCleanupTimer or another cleanup moves the timer.
        /// </summary>
        public void CleanupIfIdle()
        {
            if (Time.realtimeSinceStartup > lastCleanupTime + 240f)
            {
                CleanupMemory();
            }
        }
        /// <summary>
        /// Setting lastCleanupTime here as well as at the end keeps the idle check and the SDK
        /// memory handlers from starting another cleanup while one runs.
        /// </summary>
        public void CleanupMemory()
        {
            if (this.canCleanup)
            {
                this.canCleanup = false;
                lastCleanupTime = Time.realtimeSinceStartup;
                GamePortal.Instance.StartCoroutine(CleanupCoroutine());
            }
        }
        /// <summary>
        /// Takes an active and a heavy slot; the counters are raised before the coroutine starts,
        /// and LoadBundle releases them once the download finishes.
        /// </summary>
        void StartLoad(AssetLoadRequest task)
        {
            this.activeLoadCount++;
            this.heavyLoadCount++;
            GamePortal.Instance.StartCoroutine(this.LoadBundle(task));
        }
        /// <summary>
        /// Takes only an active slot; used for immediate and low-priority requests.
        /// </summary>
        void StartLightLoad(AssetLoadRequest task)
        {
            this.activeLoadCount++;
            GamePortal.Instance.StartCoroutine(this.LoadBundle(task));
        }
        static uint NextTaskId()
        {
            return ++AssetBundleManager.taskIdCounter;
        }

        public void CheckReady()
        {
            bool flag = this.isReady;
        }

        /// <summary>
        /// ConcurrentMaxCount is used only when it is from 3 to 19; any other value leaves the
        /// default 5. The preload requests start coroutines on GamePortal.Instance, which has to
        /// exist by then.
        /// </summary>
        public void Init()
        {
            int i = GameConfig.Instance.GetInt("ConcurrentMaxCount");
            bool flag = i >= 3;
            bool flag2 = i < 20;
            if (flag && flag2)
            {
                this.MaxActiveLoads = i;
            }

            
            foreach(var kvp in AssetBundleManager.preloadBundles)
            {
                if (!string.IsNullOrEmpty(kvp.Key))
                {
                    AddTask(kvp.Key, null, 1 | kvp.Value);
                }
            }
        }
        public bool IsTaskPending(uint taskId)
        {
            return this.loadingTasksById.ContainsKey(taskId);
        }

        /// <summary>
        /// Runs as a coroutine for one request; the slot counters are released as soon as the
        /// download finishes, before the asset is picked and the callbacks run.
        /// </summary>
        IEnumerator LoadBundle(AssetLoadRequest task)
        {
            // task.Path is the lowercased key, so the bundle path is built from the normalized
            // name.
            string bundleFile = AssetBundleManager.GetBundlePath(task.Path);
            WWW www = new WWW(bundleFile);
            yield return www;
            this.activeLoadCount--;
            // Mirrors AddTask's choice: immediate and low-priority requests never took a heavy
            // slot.
            if ((32 & task.RefCount) == 0 && (64 & task.RefCount) == 0)
            {
                this.heavyLoadCount--;
            }
            if (www.error != null)
            {
                AssetBundleManager.log.ErrorFormat("LoadBundleAsync: {0} failed! Please Call Designer/Artist to Fix it!!!", bundleFile);
            }
            else
            {
                if (!((1024 & task.RefCount) > 0))
                {
                    if (null == www.assetBundle)
                    {
                        AssetBundleManager.log.ErrorFormat("LoadBundleAsync: {0} failed! assetBundle == NULL! Why??? Load it before???", bundleFile);
                    }
                }
            }

            UnityEngine.Object mAssetFilePath = null;

            // With bit 128 an object is loaded by name; the name is "MyObject" unless the path
            // contains both "character" and "hero".
            if ((128 & task.RefCount) > 0)
            {
                AssetBundle assetBundle = www.assetBundle;
                if (assetBundle != null)
                {
                    string assetName = "MyObject";
                    string assetPath = "";
                    if (task.Path != null)
                    {
                        if (task.Path.Length > 0)
                        {
                            string[] pathSeg = task.Path.Split('/');
                            // Example: "character/hero/c_x.bundle" gives the last segment
                            // "c_x.bundle", then "x", and the name "x_full" with bit 256 or
                            // "x_simple" otherwise; every "c_" in the segment is removed, not only
                            // a prefix.
                            if (task.Path.Contains("character") && task.Path.Contains("hero"))
                            {
                                assetPath = pathSeg[pathSeg.Length - 1];
                                assetPath = assetPath.Replace("c_", "");
                                assetPath = assetPath.Replace(".bundle", "");
                                assetName = assetPath;
                                if ((task.RefCount & 256) > 0)
                                {
                                    assetName = string.Format("{0}_full", assetPath);
                                }
                                else if ((task.RefCount & 512) > 0)
                                {
                                    assetName = string.Format("{0}_simple", assetPath);
                                }
                                else
                                {
                                    Debug.LogWarning("load hero model without full or simple parameter");
                                    assetName = string.Format("{0}_simple", assetPath);
                                }

                            }
                        }
                    }
                    AssetBundleRequest abRequest = assetBundle.LoadAsync(assetName, typeof(GameObject));
                    yield return abRequest;

                    if (abRequest != null)
                    {
                        mAssetFilePath = abRequest.asset;
                    }
                    // If no object of that name and type was found, the bundle's main asset is
                    // used instead.
                    if ((mAssetFilePath == null) && (null != www.assetBundle))
                    {
                        mAssetFilePath = www.assetBundle.mainAsset;
                    }
                }
            }
            else
            {
                // Bit 1024 reads the download as a texture, which is why the null-bundle check
                // above is skipped for such requests.
                if ((1024 & task.RefCount) > 0)
                {
                    mAssetFilePath = www.texture;
                }
                else
                {
                    if (null != www.assetBundle)
                    {
                        mAssetFilePath = www.assetBundle.mainAsset;
                    }
                }
            }
            if (mAssetFilePath == null)
            {
                AssetBundleManager.log.ErrorFormat("LoadBundleAsync: {0} failed! No mainAsset!", bundleFile);
            }
            // The key is removed before the callbacks run, so a callback that calls AddTask for
            // the same path starts a new request rather than joining this one.
            string key = task.Path;
            if ((task.RefCount & 512) > 0)
            {
                key += "_simple";
            }
            this.loadingTasksByKey.Remove(key);
            this.loadingTasksById.Remove(task.RequestId);

            if (task.Callback != null)
            {
                // Each callback runs in its own try block, so one that throws does not keep the
                // others from running.
                foreach (Action<UnityEngine.Object> action in task.Callback.GetInvocationList())
                {
                    try
                    {
                        if ((4 & task.RefCount) > 0)
                        {
                            // With bit 4 only a non-null result is deferred; a failed load is
                            // reported at once.
                            if (null != mAssetFilePath)
                            {
                                EnqueueCallback(mAssetFilePath, action);
                            }
                            else
                            {
                                action(mAssetFilePath);
                            }
                        }
                        else
                        {
                            action(mAssetFilePath);
                        }
                    }
                    catch (Exception e)
                    {
                        string str = string.Format("Load Bundle {0} DoAction Exception: {1}", task.Path, e.ToString());
                        UnityEngine.Debug.LogError(str);
                        AssetBundleManager.log.Error(str);
                    }
                }
            }
            // On download error nothing is cached and the WWW is disposed.
            if (www.error == null)
            {
                // Persistent results keep their WWW and bundle loaded; a null result is stored
                // too, which makes AddTask reload it next time.
                if ((task.RefCount & 1) > 0)
                {
                    this.persistentAssets[task.Path] = mAssetFilePath;
                }
                else
                {
                    if ((task.RefCount & 2) > 0)
                    {
                        PendingAsset loadedTask = new PendingAsset();
                        loadedTask.Timeout = UnityEngine.Time.realtimeSinceStartup;
                        loadedTask.RefCount = task.RefCount;
                        loadedTask.Asset = mAssetFilePath;
                        string str2 = task.Path;
                        if ((task.RefCount & 512) > 0)
                        {
                            str2 += "_simple";
                        }
                        this.loadedAssets[str2] = loadedTask;
                    }

                    // Unload(false) frees the bundle's data but keeps the objects already loaded
                    // from it, so cached and returned objects stay valid.
                    if (null != www.assetBundle)
                    {
                        www.assetBundle.Unload(false);
                    }

                    www.Dispose();
                }
            }
            else
            {
                www.Dispose();
            }
        }
        
        public void DoNothing()
        {
        }

        /// <summary>
        /// Runs at most once per 10 seconds after the last cleanup; besides memory cleanup it
        /// clears the UI cache and trims the head info dialog's entries.
        /// </summary>
        public void OnSdkLowMemory()
        {
            log.Warn("OnSdkLowMemory");
            if (Time.realtimeSinceStartup > lastCleanupTime + 10f)
            {
                global::Game.Common.Singleton<UIManager>.singleton.ClearUICache();
                CleanupMemory();
                Game.UI.DlgBase<Game.UI.HeadInfoDialog, global::CharacterInfo>.singleton.TrimEntries();
            }
        }

        /// <summary>
        /// Milder than OnSdkLowMemory: a 30-second gap and no dialog trim.
        /// </summary>
        public void OnSdkTrimMemory()
        {
            log.Warn("OnSdkTrimMemory");
            if (Time.realtimeSinceStartup > lastCleanupTime + 30f)
            {
                global::Game.Common.Singleton<UIManager>.singleton.ClearUICache();
                CleanupMemory();
            }
        }

        /// <summary>
        /// Postpones the next idle cleanup by a full 240 seconds from now.
        /// </summary>
        public void ResetCleanupTimer()
        {
            lastCleanupTime = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// DestroyImmediate with true destroys the asset objects themselves, so anyone still
        /// holding them gets destroyed objects; in-flight loads are not touched and may store new
        /// entries afterwards.
        /// </summary>
        public void Release()
        {
            foreach (var kvp in this.persistentAssets)
            {
                if (kvp.Value != null)
                {
                    UnityEngine.Object.DestroyImmediate(kvp.Value, true);
                }
            }
            this.persistentAssets.Clear();
            foreach (var kvp in this.loadedAssets)
            {
                if (kvp.Value != null && kvp.Value.Asset != null)
                {
                    UnityEngine.Object.DestroyImmediate(kvp.Value.Asset, true);
                }
            }
            this.loadedAssets.Clear();
        }

        /// <summary>
        /// Same as Release for the timed cache only; persistent assets stay.
        /// </summary>
        public void ReleaseLoadedBundles()
        {
            foreach (var kvp in this.loadedAssets)
            {
                if (kvp.Value != null && kvp.Value.Asset != null)
                {
                    UnityEngine.Object.DestroyImmediate(kvp.Value.Asset, true);
                }
            }
            this.loadedAssets.Clear();
        }

        /// <summary>
        /// Only detaches the callback; the load goes on and its result is still cached or stored by
        /// its flags. Delegate.Remove drops the last matching occurrence if the same callback was
        /// added twice.
        /// </summary>
        public void RemoveTaskCallback(uint taskId, System.Action<UnityEngine.Object> callback)
        {
            if (IsTaskPending(taskId) && callback != null)
            {
                AssetLoadRequest request = null;
                if (this.loadingTasksById.TryGetValue(taskId, out request))
                {
                    request.Callback = (Action<UnityEngine.Object>)Delegate.Remove(request.Callback, callback);
                }
            }
        }

        /// <summary>
        /// Only turns throttling off; requests already queued are still started by Update under the
        /// limits.
        /// </summary>
        public void Reset()
        {
            this.IsThrottling = false;
        }

        public void ReservedHook()
        {
        }
        /// <summary>
        /// Expiry runs at most every 10 seconds and only while the cache has entries.
        /// </summary>
        public void Update()
        {
            if (this.loadedAssets.Count > 0 && (Time.realtimeSinceStartup > (this.lastExpireCheckTime + 10f)))
            {
                this.lastExpireCheckTime = Time.realtimeSinceStartup;
                // Keys are collected first and removed after the loop, because the dictionary
                // cannot change while it is enumerated.
                List<string> list = new List<string>();
                float now = UnityEngine.Time.realtimeSinceStartup;
                foreach (var kvp in this.loadedAssets)
                {
                    if (kvp.Value != null)
                    {
                        // Example: an entry stored or hit at 100 s is destroyed at the first check
                        // after 280 s.
                        if (now > (kvp.Value.Timeout + 180f))
                        {
                            list.Add(kvp.Key);
                            if (null != kvp.Value.Asset && null != kvp.Value.Asset)
                            {
                                UnityEngine.Object.DestroyImmediate(kvp.Value.Asset, true);
                                kvp.Value.Asset = null;
                            }
                        }
                    }
                    else
                    {
                        list.Add(kvp.Key);
                    }
                }
                for (int i = 0; i < list.Count; i++)
                {
                    this.loadedAssets.Remove(list[i]);
                }
            }

            CleanupIfIdle();

            if (this.lowPriorityQueue.Count > 0)
            {
                // Low-priority requests are started first and take slots ahead of normal ones
                // queued in the same frame.
                while ((this.lowPriorityQueue.Count > 0) && (this.activeLoadCount <= MaxActiveLoads))
                {
                    AssetLoadRequest task = this.lowPriorityQueue.Dequeue();
                    StartLightLoad(task);
                }
            }

            if (this.normalQueue.Count > 0)
            {
                while ((this.normalQueue.Count > 0) && (this.activeLoadCount <= MaxActiveLoads) && (this.heavyLoadCount <= MaxHeavyLoads))
                {
                    AssetLoadRequest task = this.normalQueue.Dequeue();
                    StartLoad(task);
                }
            }

            // Only one deferred callback per frame, so three queued results are delivered over
            // three frames.
            if (this.callbackQueue.Count > 0)
            {
                AssetCallback callbackItem = this.callbackQueue.Dequeue();
                if (callbackItem.OnLoaded != null)
                {
                    callbackItem.OnLoaded(callbackItem.Asset);
                }
            }
        }
        /// <summary>
        /// 0x400 gives a texture read from the download, neither cached nor persistent; with no bit
        /// 32 or 64 set, it takes a heavy slot.
        /// </summary>
        public uint AddHeadTaskUI(string path, System.Action<UnityEngine.Object> callback)
        {
            return AddTask(path, callback, 0x400);
        }
        /// <summary>
        /// Works like RemoveTaskCallback: the callback is detached and the load continues.
        /// </summary>
        public void RemoveHeadTask(uint taskId, System.Action<UnityEngine.Object> callback)
        {
            if (this.IsTaskPending(taskId) && callback != null)
            {
                AssetLoadRequest task = null;
                if (this.loadingTasksById.TryGetValue(taskId, out task))
                {
                    task.Callback = (Action<UnityEngine.Object>)Delegate.Remove(task.Callback, callback);
                }
            }
        }
        /// <summary>
        /// When true, requests without bit 32 respect MaxActiveLoads and MaxHeavyLoads and may wait
        /// in a queue; when false, they all start at once.
        /// </summary>
        public bool IsThrottling
        {
            get;
            set;
        }
        /// <summary>
        /// Limit on loads running at once while throttling; Init may set it from configuration.
        /// </summary>
        public int MaxActiveLoads
        {
            get;
            set;
        }
        /// <summary>
        /// Limit on loads that are neither immediate nor low priority while throttling.
        /// </summary>
        public int MaxHeavyLoads
        {
            get;
            set;
        }
    }
}
