using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.IO;
using UnityEngine;
using System;
using UniRx;

/// <summary>
/// State is split across three tables: assetBundleDict holds the manifest name and hash of every
/// bundle, cachedDict holds entries whose file is on disk under its hash, and cacheMissDict holds
/// entries that are not on disk but keep their reference count and tick. An entry moves from
/// cacheMissDict to cachedDict when WriteCache succeeds and back again when RemoveCache runs, so
/// counts survive eviction. Both entry tables are written to the JSON database by
/// FlashCashDatabase, and remove and write coroutines run through streamPlayer.
/// </summary>
public class ResourceLoadWWWOwnCache : ResourceLoadWWW
{
        // cache database file name.
        private readonly string cacheDatabaseFileName = "CacheAssetBundle.json";
        // Max cached total size.
        private readonly ulong cachedMaxSize = 3u * 1024 * 1024 * 1024;// [byte]

        // Full path for cache database file.
        private string cacheDatabaseFullPath;
        // local data for cache manage
        private CacheDatabase cacheDatabase;
        // assetBundleName and AssetBundleInfo(with id, full and asset name) dictionary.
        private Dictionary<string, AssetBundleInfo> assetBundleDict = new Dictionary<string, AssetBundleInfo>();
        // assetBundleName and CachedInfo dictionary. build from cacheDatabase
        private Dictionary<string, CachedInfo> cachedDict = new Dictionary<string, CachedInfo>();
        // used LoadAssetBundle function query.
        private Dictionary<string, CachedInfo> cacheMissDict = new Dictionary<string, CachedInfo>();
        // Own stream player for cache multi write.
        private SequenceStreamPlayer streamPlayer = new SequenceStreamPlayer();

        // backet base url.
        private string bucketUrl;
        // backet key root name
        private string bucketKeyRoot;
        // exec cache clean process.
        private bool isCacheCleaning;

        /// <summary>
        /// Splits the bundle URL into a server part and a key root, and keeps the whole URL in
        /// sAssetBundleUrl, which GetAssetBundleUrl prefixes to bundle names.
        /// </summary>
        public ResourceLoadWWWOwnCache(string url)
        {
                sAssetBundleUrl = url;

                Match match;
                // IndexOf returns -1 when the marker is absent and 0 only when the URL starts with
                // it, so this branch needs the marker after the first character.
                if (0 < url.IndexOf("://s3-"))
                {
                        match = (new Regex("(?<server>.*?://.*?/.*?/)")).Match(url);
                }
                else
                {
                        match = (new Regex("(?<server>.*?://.*?/)")).Match(url);
                }
                // If the pattern does not match, Value is empty and the key root below becomes the
                // whole URL.
                bucketUrl = match.Groups["server"].Value;
                bucketKeyRoot = url.Substring(bucketUrl.Length);
        }

        /// <summary>
        /// Order matters: loaded bundles are unloaded first, base initialization runs before
        /// GetAssetBundleList reads mAssetBundleManifest, and the database path is set before
        /// FlashCashDatabase or LoadCacheDatabase use it.
        /// </summary>
        override public IEnumerator Initialize()
        {
                // clear used memory.
                UnloadAssetBundleAll(false);

                yield return base.Initialize();

                // load cacheDatabase
                cacheDatabaseFullPath = Path.Combine(Application.persistentDataPath, cacheDatabaseFileName);

                CreateCacheDirectory();

                if (!File.Exists(cacheDatabaseFullPath))
                {
                        // With no database file, an empty one is written at once so that the next
                        // start takes the load branch.
                        cacheDatabase = new CacheDatabase();

                        // フレーム
                        FlashCashDatabase();
                }
                else
                {
                        // A read or parse failure is logged inside LoadCacheDatabase and leaves an
                        // empty database object, so startup goes on.
                        LoadCacheDatabase();
                }

                GetAssetBundleList();
        }

        /// <summary>
        /// Create cache directory
        /// </summary>
        void CreateCacheDirectory()
        {
                // Create directory
                string dirPath = cacheRootPath;
                if (!Directory.Exists(dirPath))
                {
                        Directory.CreateDirectory(dirPath);
                }
        }

        /// <summary>
        /// Get AssetBundle list
        /// </summary>
        void GetAssetBundleList()
        {
                // Every manifest bundle gets an entry whose hash string names its cache file and
                // decides whether a cached copy is current; existing keys are overwritten, so a
                // second call refreshes the hashes.
                foreach (string assetBundleName in mAssetBundleManifest.GetAllAssetBundles())
                {
                        var info = assetBundleDict[assetBundleName] = new AssetBundleInfo();
                        info.n = assetBundleName;
                        info.h = mAssetBundleManifest.GetAssetBundleHash(assetBundleName).ToString();
                }
        }

        /// <summary>
        /// is need update resoruce.
        /// </summary>
        /// <returns><c>true</c>, if need update was ised, <c>false</c> otherwise.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        bool IsNeedUpdate(string assetBundleName)
        {
                // Returns false only when the bundle has a cached entry and the manifest still
                // lists it with the same hash string; an uncached name, a name missing from the
                // manifest or a changed hash all return true.
                CachedInfo cachedInfo;
                if (!cachedDict.TryGetValue(assetBundleName, out cachedInfo))
                {
                        return true;
                }

                AssetBundleInfo assetBundleInfo;
                if (assetBundleDict.TryGetValue(assetBundleName, out assetBundleInfo))
                {
                        return (assetBundleInfo.h != cachedInfo.h);
                }
                return true;
        }

        /// <summary>
        /// Loads the asset bundle cache observable.
        /// </summary>
        /// <returns>The asset bundle cache observable.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="progressAction">Progress action.</param>
        override public IObservable<AssetBundle> LoadAssetBundleCacheObservable(string assetBundleName, LoadingProgressAction progressAction)
        {
                // A cached entry with a current hash is read from disk; otherwise src stays null
                // and the bundle is downloaded below.
                CachedInfo cachedInfo;
                bool isCached = cachedDict.TryGetValue(assetBundleName, out cachedInfo);
                IObservable<byte[]> src = null;
                if (isCached)
                {
                        // For a stale entry, the file removal is queued on streamPlayer, one frame
                        // later through RemoveCacheAsync, ahead of the WriteCache that the
                        // download below queues on the same player.
                        if (!IsNeedUpdate(assetBundleName))
                        {
                                src = LoadAssetBundleFromCache(assetBundleName, cachedInfo, progressAction);
                        }
                        else
                        {
                                // cache removeing limited stream.
                                streamPlayer.Entry(RemoveCacheAsync(cachedInfo).ToObservable(false));
                        }
                }

                if (null == src)
                {
                        src = LoadAssetBundleFromInternet(assetBundleName, progressAction);
                }

                // Both sources yield raw bytes, which are loaded into an AssetBundle in memory;
                // the observable emits request.assetBundle once the async load operation
                // completes.
                return src.SelectMany((byte[] bytes) =>
                        {
                                return AssetBundle.LoadFromMemoryAsync(bytes).AsAsyncOperationObservable();
                        })
                        .Select((AssetBundleCreateRequest request) =>
                        {
                                return request.assetBundle;
                        });
        }

        /// <summary>
        /// Loads the asset bundle from cache.
        /// </summary>
        /// <returns>The asset bundle from cache.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="cachedInfo">Cached info.</param>
        /// <param name="progressAction">Progress action.</param>
        IObservable<byte[]> LoadAssetBundleFromCache(string assetBundleName, CachedInfo cachedInfo, LoadingProgressAction progressAction = null)
        {
                // The notifier forwards WWW progress to progressAction only when one was given.
                ScheduledNotifier<float> scheduledProgress = null;
                if (null != progressAction){
                        scheduledProgress = new ScheduledNotifier<float>();
                        scheduledProgress.Subscribe((float rate) => progressAction(rate));
                }
                // The file is named by the hash recorded in the entry, which IsNeedUpdate has
                // already matched against the manifest.
                string url = "file://" + GetCachedFilePath(cachedInfo.h);
                return ObservableWWW.GetWWW(url, progress: scheduledProgress)
                        .SelectMany((WWW www) =>
                        {
                                // A WWW carrying an error falls back to a download, and that
                                // download also queues a fresh cache write.
                                if (null == www || !string.IsNullOrEmpty(www.error))
                                {
                                        Debug.LogError("LoadAssetBundleFromCache error url:" + url + " error:" + www.error);
                                        return LoadAssetBundleFromInternet(assetBundleName, progressAction);
                                }

                                // A length that differs from the recorded size s is treated as a
                                // bad file and the bundle is fetched again; the later write
                                // replaces the same hash-named file.
                                if (cachedInfo.s != www.bytes.Length)
                                {
                                        Debug.LogError("LoadAssetBundleFromCache size error url:" + url);
                                        return LoadAssetBundleFromInternet(assetBundleName, progressAction);
                                }

                                // Only a good cache read counts as a use, raising the reference
                                // count and the tick.
                                IncrementReferenceCounter(cachedInfo);

                                return Observable.Return(www.bytes);
                        })
                        .Catch((WWWErrorException exception) =>
                        {
                                // On a WWWErrorException, the entry moves to cacheMissDict and its
                                // file is deleted if present; the database is not saved here, so
                                // the next FlashCashDatabase records the change.
                                Debug.Log("cached file is broken. reload.");
                                // From internet
                                RemoveCache(assetBundleName);
                                return LoadAssetBundleFromInternet(assetBundleName, progressAction);
                        });
        }

        /// <summary>
        /// Loads the asset bundle from internet.
        /// </summary>
        /// <returns>The asset bundle from internet.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="progressAction">Progress action.</param>
        IObservable<byte[]> LoadAssetBundleFromInternet(string assetBundleName, LoadingProgressAction progressAction = null)
        {
                ScheduledNotifier<float> scheduledProgress = null;
                if (null != progressAction){
                        scheduledProgress = new ScheduledNotifier<float>();
                        scheduledProgress.Subscribe((float rate) => progressAction(rate));
                }
                // The URL is the constructor URL with the bundle name appended.
                string url = GetAssetBundleUrl(assetBundleName);
                return ObservableWWW.GetWWW(url, progress: scheduledProgress)
                        .Select((WWW www) =>
                        {
                                // A WWW error is thrown so subscribers get OnError and no cache
                                // write is queued.
                                if (!string.IsNullOrEmpty(www.error))
                                {
                                        throw new System.Exception(www.error);
                                }

                                // WWW file.
				streamPlayer.Entry(WriteCache(assetBundleName, www.bytes).ToObservable(false));
                                // The bytes are returned at once; the write queued just above runs
                                // later on streamPlayer and does not hold up the load.
                                return www.bytes;
                        });
        }

        /// <summary>
        /// Gets a value indicating whether this instance is caching busy.
        /// </summary>
        /// <value><c>true</c> if this instance is caching busy; otherwise, <c>false</c>.</value>
        bool isCachingBusy
        {
                get
                {
                        // True while streamPlayer still has queued remove or write coroutines;
                        // CacheAll waits on it before checking what needs updating.
                        return streamPlayer.isBusy;
                }
        }

        /// <summary>
        /// Writes the cache.
        /// </summary>
        /// <returns>The cache.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="bytes">Bytes.</param>
        IEnumerator WriteCache(string assetBundleName, byte[] bytes)
        {
                // An entry already in cacheMissDict is reused, keeping its reference count from
                // earlier uses; CreateCachedInfo throws for a name missing from assetBundleDict,
                // and that exception leaves this coroutine before anything is written.
                CachedInfo cachedInfo;
                if (!cacheMissDict.TryGetValue(assetBundleName, out cachedInfo))
                {
                        cachedInfo = CreateCachedInfo(assetBundleName);
                        cacheMissDict[assetBundleName] = cachedInfo;
                }

                bool noCache;
                // Eviction runs before the write so the budget already has room for these bytes;
                // noCache is set only when the bundle alone is at least the maximum size.
                CacheOverflowProcess(assetBundleName, bytes, cachedInfo, out noCache);

                // キャッシュサイズ上限を超えているのでキャッシュ無しで切り上げ
                if (noCache)
                {
                        // 直近利用物とする
                        IncrementReferenceCounter(cachedInfo);
                        // キャッシュデータベースを更新
                        FlashCashDatabase();
                        yield break;
                }

                // Retries the write until it succeeds. Each failed attempt waits on errorCallBack
                // to show a storage-full message. When errorCallBack is null, the retry waits a
                // frame.
                while (true)
                {
                        try
                        {
                                // フレーム(WrieteAllBytesによって処理落ちが起こる)
                                CreateCacheDirectory();

                                // The file name comes from the manifest hash, not from the hash
                                // held in a reused entry, so an updated bundle is written under
                                // its new name.
                                AssetBundleInfo assetBundleInfo = assetBundleDict[assetBundleName];
                                string filePath = GetCachedFilePath(assetBundleInfo.h);
                                Debug.Log("Write cache " + assetBundleName + ":" + filePath);
                                
				// フレーム
                                File.WriteAllBytes(filePath, bytes);

                                // CachedInfo作成
                                cachedInfo.h = assetBundleInfo.h;
                                // The entry takes the new hash and size only after the write
                                // succeeded, then moves from cacheMissDict to cachedDict.
                                cachedInfo.s = bytes.Length;
                                cachedDict[assetBundleName] = cachedInfo;
                                cacheMissDict.Remove(assetBundleName);

                                // 直近利用物とする
                                IncrementReferenceCounter(cachedInfo);
                                // キャッシュデータベースを更新
                                FlashCashDatabase();

                                // Leaving the loop ends the coroutine; an exception anywhere above
                                // skips this break and goes on to the retry wait.
                                break;
                        }
                        catch (System.Exception exception)
                        {
                                Debug.LogError(exception.ToString());
                        }

                        // エラー表示.
                        if (null != errorCallBack)
                        {
                                // Whatever errorCallBack returns is yielded before the next
                                // attempt.
                                yield return errorCallBack("ストレージの空き容量が足りません。\n空き容量の確保が必要です");
                        }
                        else
                        {
                                yield return null;
                        }
                }
        }

        /// <summary>
        /// Creates the cached info.
        /// </summary>
        /// <returns>The cached info.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        CachedInfo CreateCachedInfo(string assetBundleName)
        {
                // Throws for a name outside the manifest; otherwise the new entry copies the name
                // and hash, with size 0, count 0 and the current tick.
                AssetBundleInfo assetBundleInfo;
                if (!assetBundleDict.TryGetValue(assetBundleName, out assetBundleInfo))
                {
                        throw new System.Exception("not found asset:" + assetBundleName);
                }
                return new CachedInfo(assetBundleInfo);
        }

        /// <summary>
        /// Waits one frame, then deletes the file, moves the entry to cacheMissDict and saves the
        /// database.
        /// </summary>
        IEnumerator RemoveCacheAsync(CachedInfo cachedInfo)
        {
                yield return null;
                RemoveCache(cachedInfo);

                // キャッシュデータベースを更新
                FlashCashDatabase();
        }

        /// <summary>
        /// Removes the cache.
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        void RemoveCache(string assetBundleName)
        {
                // Does nothing when the name has no cachedDict entry.
                CachedInfo cachedInfo;
                if (!cachedDict.TryGetValue(assetBundleName, out cachedInfo))
                {
                        return;
                }

                RemoveCache(cachedInfo);
        }

        /// <summary>
        /// Deletes the hash-named file if present, then moves the entry from cachedDict to
        /// cacheMissDict so its count is kept; it does not save the database, so callers that need
        /// the change on disk call FlashCashDatabase.
        /// </summary>
        void RemoveCache(CachedInfo cachedInfo)
        {
                string assetBundleName = cachedInfo.n;
                string filePath = GetCachedFilePath(cachedInfo.h);
                if (File.Exists(filePath))
                {
                        Debug.Log("Remove cache " + assetBundleName + ":" + filePath);

                        // フレーム（特にiOSで、5秒とか処理落ちが発生する）.
                        File.Delete(filePath);
                }
                cachedDict.Remove(assetBundleName);
                cacheMissDict[assetBundleName] = cachedInfo;
        }

        /// <summary>
        /// Callers pass lists separate from cachedDict, since each RemoveCache call changes that
        /// table.
        /// </summary>
        void RemoveCaches(List<CachedInfo> cachedInfoList)
        {
                cachedInfoList.ForEach((CachedInfo a) => RemoveCache(a));
        }

        /// <summary>
        /// Increments the reference counter.
        /// </summary>
        /// <param name="cachedInfo">Cached info.</param>
        void IncrementReferenceCounter(CachedInfo cachedInfo)
        {
                // The tick records the last use; the eviction code ranks only by r and s.
                cachedInfo.t = System.DateTime.Now.Ticks;

                // When the count reaches uint.MaxValue, every entry in cachedDict is halved, which
                // keeps their relative order: 4294967295 becomes 2147483647 and 10 becomes 5. An
                // entry held only in cacheMissDict is not halved.
                if (uint.MaxValue == ++cachedInfo.r)
                {
                        // half all reference counter
                        foreach (var it in cachedDict.Values)
                        {
                                it.r /= 2;
                        }
                }
        }

        /// <summary>
        /// Save cash database
        /// </summary>
        void FlashCashDatabase()
        {
                // Snapshots both tables into the serializable lists and overwrites the JSON file;
                // a failure is only logged, so memory can run ahead of the saved file until the
                // next successful save.
                try
                {
                        cacheDatabase.cachedInfos = cachedDict.Values.ToList();
                        cacheDatabase.cacheMissInfos = cacheMissDict.Values.ToList();
                        string json = JsonUtility.ToJson(cacheDatabase);
                        File.WriteAllText(cacheDatabaseFullPath, json);
                }
                catch (System.Exception exception)
                {
                        Debug.LogError(exception.ToString());
                }
        }

        /// <summary>
        /// Load cache database
        /// </summary>
        void LoadCacheDatabase()
        {
                try
                {
                        // Rebuilds both tables keyed by each entry's n, so a later duplicate name
                        // in a list replaces an earlier one.
                        string json = File.ReadAllText(cacheDatabaseFullPath);
                        cacheDatabase = JsonUtility.FromJson<CacheDatabase>(json);

                        cachedDict.Clear();
                        foreach (var cachedInfo in cacheDatabase.cachedInfos)
                        {
                                cachedDict[cachedInfo.n] = cachedInfo;
                        }

                        foreach (var cachedInfo in cacheDatabase.cacheMissInfos)
                        {
                                cacheMissDict[cachedInfo.n] = cachedInfo;
                        }
                }
                catch (System.Exception exception)
                {
                        Debug.LogError(exception.ToString());
                        // On failure a fresh database replaces the one read, while table entries
                        // added before the failure stay in place.
                        cacheDatabase = new CacheDatabase();
                }
        }

        /// <summary>
        /// Gets the cache root path.
        /// </summary>
        /// <value>The cache root path.</value>
        string cacheRootPath
        {
                get
                {
                        // Cache files sit directly in this folder, named by hash, which is why
                        // RemoveCacheFiles deletes only top-level files.
                        return Path.Combine(Application.persistentDataPath, "Cache");
                }
        }

        /// <summary>
        /// Gets the AssetBundle hash.
        /// </summary>
        /// <returns>The AssetBundle hash.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        string GetAssetBundleHash(string assetBundleName)
        {
                // Returns the same string that GetAssetBundleList stores in h.
                return mAssetBundleManifest.GetAssetBundleHash(assetBundleName).ToString();
        }

        /// <summary>
        /// Gets the cached file path.
        /// </summary>
        /// <returns>The cached file path.</returns>
        /// <param name="hash">Hash.</param>
        string GetCachedFilePath(string hash)
        {
                return Path.Combine(cacheRootPath, hash);
        }

        /// <summary>
        /// Gets the AssetBundle url.
        /// </summary>
        /// <returns>The AssetBundle url.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        string GetAssetBundleUrl(string assetBundleName)
        {
                // Plain concatenation, so the constructor URL has to end where a bundle name can
                // follow, such as with a slash.
                return sAssetBundleUrl + assetBundleName;
        }

        /// <summary>
        /// JsonUtility writes these two public lists, in the order the dictionaries' Values yield.
        /// </summary>
        [System.Serializable]
        class CacheDatabase
        {
                public List<CachedInfo> cachedInfos = new List<CachedInfo>();
                public List<CachedInfo> cacheMissInfos = new List<CachedInfo>();
        }

        /// <summary>
        /// The short field names n and h are also the JSON keys in the saved database.
        /// </summary>
        [System.Serializable]
        class AssetBundleInfo
        {
                // name
                public string n;
                // hash
                public string h;

                public void Copy(AssetBundleInfo info)
                {
                        n = info.n;
                        h = info.h;
                }
        }

        /// <summary>
        /// Adds the size s, reference count r and last-use tick t that the eviction and load code
        /// read.
        /// </summary>
        [System.Serializable]
        class CachedInfo : AssetBundleInfo
        {
                // size.
                public int s;
                // reference counter.
                public uint r;
                // reference tick.
                public long t;

                public CachedInfo(AssetBundleInfo cacheInfo)
                {
                        Copy(cacheInfo);
                        s = 0;
                        r = 0;
                        t = System.DateTime.Now.Ticks;
                }

                /// <summary>
                /// Uses per byte: for r 10 and s 2000000 the value is 0.000005, and lower values
                /// are listed for removal first.
                /// </summary>
                public double SortValue()
                {
                        return (double)r / (double)s;
                }

                public override string ToString()
                {
                        return "name:" + n + " size:" + s + " ref.count:" + r;
                }
        }

        /// <summary>
        /// キャッシュオーバフローの処理.
        /// Remove limit size = max size - (used size + size);
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        /// <param name="bytes">Bytes.</param>
        /// <param name="cachedInfo">Cached info.</param>
        void CacheOverflowProcess(string assetBundleName, byte[] bytes, CachedInfo cachedInfo, out bool noCache)
        {
                // The budget is 3 GiB, or 3221225472 bytes.
                ulong newFileSize = (ulong)bytes.Length;

                noCache = false;

                // 本データがキャッシュ最大サイズを超えている or キャッシュされない。
                if (cachedMaxSize <= newFileSize)
                {
                        //キャッシュしない処理.

                        noCache = true;

                        return;
                }

                // Used size is the sum of recorded sizes in cachedDict, not a scan of the disk.
                ulong usedCachedSize = GetCachedSize();

                // 過剰キャッシュしている
                if (cachedMaxSize < usedCachedSize)
                {
                        // 参照回数の低いキャッシュを削除
                        usedCachedSize = RemoveCacheByReferenceCount(usedCachedSize - cachedMaxSize);
                }

                // 問題ない
                if ((usedCachedSize + newFileSize) <= cachedMaxSize)
                {
                        return;
                }

                // キャッシュファイルの上限を超えるので
                // 削除データ一覧を取得する。
                List<CachedInfo> removeList;
                // Example: with 3000000000 bytes used and a 400000000-byte new file, the sum
                // 3400000000 is over the budget; if the listed entries free 100000000,
                // nowCachedSize is 3300000000 and the count pass below frees at least 78774528
                // more.
                ulong removedSize = ListupRemoveCachedInfoByPriority(newFileSize, cachedInfo, out removeList);

                // 削除データ一覧をキャッシュから削除する。
                RemoveCaches(removeList);

                // nowCachedSize counts the new file even though its entry is not in cachedDict
                // yet, so the excess passed on includes room for it.
                ulong nowCachedSize = usedCachedSize + newFileSize - removedSize;
                // まだオーバーしているなら、参照回数で超えている分も削除.
                if (cachedMaxSize < nowCachedSize)
                {
                        RemoveCacheByReferenceCount(nowCachedSize - cachedMaxSize);
                }
        }

        /// <summary>
        /// キャッシュオーバーフロー時の削除リストをリストアップする
        /// </summary>
        /// <param name="cachedInfo">Cached info.</param>
        /// <param name="removeList">Remove list.</param>
        ulong ListupRemoveCachedInfoByPriority(ulong newFileSize, CachedInfo cachedInfo, out List<CachedInfo> removeList)
        {
                // Ascending r/s order puts the least-used bytes first.
                var sortByPriority = cachedDict.OrderBy((KeyValuePair<string, CachedInfo> a) =>
                        {
                                return a.Value.SortValue();
                        });

                // Only entries whose r/s is below that of the incoming bundle are taken. The
                // incoming CachedInfo has no size yet, so its value is taken over the new file's
                // size.
                double limit = 0;
                if (null != cachedInfo)
                {
                        // CacheOverflowProcess always passes an entry, so limit is that entry's
                        // count per new byte. A brand-new entry has r 0, so limit is 0, no cached
                        // entry ranks below it, the list stays empty, and the count pass in
                        // CacheOverflowProcess does the eviction.
                        limit = (double)cachedInfo.r / (double)newFileSize;
                }

                ulong removedSize = 0;
                removeList = new List<CachedInfo>();
                foreach (var it in sortByPriority)
                {
                        if (it.Value.SortValue() < limit)
                        {
                                removedSize += (ulong)it.Value.s;
                                removeList.Add(it.Value);

                                // Collection stops once the listed sizes cover the new file, not
                                // the whole overflow; CacheOverflowProcess checks what is still
                                // over.
                                if (newFileSize <= removedSize)
                                {
                                        break;
                                }
                        }
                }
                // Only lists the entries and their total size; the caller does the removal.
                return removedSize;
        }

        /// <summary>
        /// Reference counterベースでキャッシュを削除する
        /// </summary>
        /// <param name="removeSize">Remove size.</param>
        ulong RemoveCacheByReferenceCount(ulong removeSize)
        {
                // Least used first by raw reference count, with no weighting by size. The tick t
                // is not used.
                var sortByCount = cachedDict.OrderBy((KeyValuePair<string, CachedInfo> a) =>
                        {
                                return a.Value.r;
                        });

                // remove cache.
                foreach (var it in sortByCount)
                {
                        // Each entry is removed before its size is compared, so the loop stops on
                        // the entry that covers what remains: for 100 MB to free over sizes 60 MB
                        // then 50 MB, both go, because 60 falls short and 50 covers the 40 left.
                        RemoveCache(it.Value);

                        if (removeSize <= (ulong)it.Value.s)
                        {
                                break;
                        }
                        else
                        {
                                removeSize -= (ulong)it.Value.s;
                        }
                }

                // Returns a fresh total summed from cachedDict rather than a computed difference.
                return GetCachedSize();
        }

        /// <summary>
        /// Gets the size of the cached.
        /// </summary>
        /// <returns>The cached size.</returns>
        ulong GetCachedSize()
        {
                ulong usedSize = 0;
                foreach (var it in cachedDict.Values)
                {
                        usedSize += (ulong)it.s;
                }

                return usedSize;
        }

        /// <summary>
        /// キャッシュを消去します。
        /// </summary>
        public override void CleanCache()
        {
                // Each RemoveCache moves its entry into cacheMissDict, so the miss table is
                // cleared after this and before the save, leaving an empty database.
                RemoveCaches(cachedDict.Values.ToList());

                // キャッシュミスリストをクリア
                cacheMissDict.Clear();

                // キャッシュデータベースを更新
                FlashCashDatabase();

                // Deletes any top-level files still in the folder, including ones no entry names,
                // then the folder itself; WriteCache recreates it through CreateCacheDirectory.
                RemoveCacheFiles(cacheRootPath);
        }

        /// <summary>
        /// キャッシュを消去します。
        /// </summary>
        public override IEnumerator CleanCacheAsync()
        {
                // フラグ有効
                isCacheCleaning = true;

                // 別スレッドでキャッシュメモリを削除
                string targetPath = cacheRootPath;
                // The file deletion runs on a thread-pool thread. The coroutine polls
                // isCacheCleaning, which that thread clears when it finishes or fails.
                System.Threading.ThreadPool.QueueUserWorkItem((object path) =>
                {
                        // RemoveCacheFiles clears isCacheCleaning when it finishes, and the catch
                        // clears it when deletion throws, so the wait below ends either way.
                        try
                        {
                                RemoveCacheFiles(path);
                        }
                        catch (System.Exception exception)
                        {
                                Debug.LogError(exception.ToString());
                                isCacheCleaning = false;
                        }
                }, targetPath);

                // Polls once per frame until the worker thread has finished.
                while (isCacheCleaning)
                {
                        yield return null;
                }

                // ここから先はメインスレッドで安全に処理

                RemoveCaches(cachedDict.Values.ToList());

                // キャッシュミスリストをクリア
                cacheMissDict.Clear();

                // キャッシュデータベースを更新
                FlashCashDatabase();
        }

        /// <summary>
        /// Takes object so it fits the thread-pool callback; it deletes only files directly in the
        /// folder, then the folder, and clears the flag that CleanCacheAsync polls.
        /// </summary>
        void RemoveCacheFiles(object _path)
        {
                string targetPath = (string)_path;

                if (Directory.Exists(targetPath))
                {
                        string[] files = Directory.GetFiles(targetPath);
                        foreach (string file in files)
                        {
                                File.Delete(file);
                        }
                        Directory.Delete(targetPath);
                }

                isCacheCleaning = false;
        }

        /// <summary>
        /// rate is overall progress from 0 to 1, now is the zero-based index of the current
        /// download and all is the number of downloads.
        /// </summary>
        public delegate void CacheAllProgressAction(float rate, int now, int all);

        /// <summary>
        /// cache all.
        /// </summary>
        public IEnumerator CacheAll(
                CacheAllProgressAction progressAction,
                string[] excludeRules = null, string[] includeRules = null
        )
        {
                // キャッシュ除外ルールを正規表現に変換
                var regexExcludeList = new List<Regex>();
                // Each rule is a regular expression that may match anywhere in the bundle name.
                if (null != excludeRules)
                {
                        foreach (var it in excludeRules)
                        {
                                regexExcludeList.Add(new Regex(it));
                        }
                }

                // キャッシュ対象ルールを正規表現に変換
                var regexIncludeList = new List<Regex>();
                if (null != includeRules)
                {
                        foreach (var it in includeRules)
                        {
                                regexIncludeList.Add(new Regex(it));
                        }
                }

                // Wait for cache process
                while(isCachingBusy)
                {
                        // Waiting until the stream player is idle lets IsNeedUpdate see the writes
                        // and removals queued by earlier loads.
                        yield return null;
                }

                // アセットバンドル一覧作成
                var updateAssetBundleList = new List<AssetBundleInfo>();
                // A bundle is skipped only when it matches some exclude rule and no include rule;
                // include rules alone do not narrow the set, so with no exclude rules every bundle
                // is checked.
                foreach (string assetBundleName in mAssetBundleManifest.GetAllAssetBundles())
                {
                        // 除外ルールにマッチする
                        if (regexExcludeList.Any( (Regex regex) => regex.Match(assetBundleName).Success))
                        {
                                // 対象ルールにマッチしない
                                if (!regexIncludeList.Any((Regex regex) => regex.Match(assetBundleName).Success))
                                {
                                        //【重要】マッチしなかったら更新しない
                                        continue;
                                }
                        }

                        // 必要なら更新リストに加える
                        if (IsNeedUpdate(assetBundleName))
                        {
                                ResourceCtl.LoadedAssetBundle loadedAssetBundle;
                                AssetBundleInfo assetBundleInfo;

                                // A bundle that is already loaded is logged and not downloaded.
                                if (sLoadedAssetBundleDict.TryGetValue(assetBundleName, out loadedAssetBundle))
                                {
                                        // すでにインスタンス化しているので
                                        Debug.LogError("already loaded assetBundle:" + assetBundleName);
                                }
                                else if (assetBundleDict.TryGetValue(assetBundleName, out assetBundleInfo))
                                {
                                        updateAssetBundleList.Add(assetBundleInfo);
                                }
                                else
                                {
                                        Debug.LogError("Not found assetBundle:" + assetBundleName);
                                }
                        }
                }


                if (0 == updateAssetBundleList.Count)
                {
                        // 更新がなければ終了
                        yield break;
                }

                // Download all save
                for (int i=0; i<updateAssetBundleList.Count; ++i)
                {
                        AssetBundleInfo assetBundleInfo = updateAssetBundleList[i];
                        // Downloads run one at a time, each waiting for its observable to
                        // complete; the bytes are dropped because LoadAssetBundleFromInternet has
                        // already queued the cache write, which may still be running when CacheAll
                        // ends.
                        yield return LoadAssetBundleFromInternet(assetBundleInfo.n,
                                (float rate) =>
                                {
                                        // The overall rate adds finished downloads to the current
                                        // fraction: with 4 bundles, i at 1 and rate 0.5, it is 1.5
                                        // / 4 = 0.375.
                                        progressAction((i + rate) / updateAssetBundleList.Count, i, updateAssetBundleList.Count);
                                })
                                .StartAsCoroutine((byte[] bytes) =>
                                {
                                });
                }
        }
}
