/*
 * Loads Unity AssetBundles over HTTP through UniRx observables: Initialize first fetches the
 * platform's manifest bundle, and later loads look up hashes and dependencies from it. Every
 * network step runs in a loop that holds a busy handle from main.nowLoading. Failures show a retry
 * dialog; declining it quits the application. Loaded bundles are registered in
 * sLoadedAssetBundleDict with a reference count, and asset requests queue their observable chains
 * in sLoadAssetEntryList rather than subscribing to them. Unloading decrements counts and releases
 * a bundle's dependencies only once the bundle itself is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Http = UniRx.ObservableWWW;

/// <summary>
/// AssetBundleをWWWで読み込む。
/// </summary>
public class ResourceLoadWWW : ResourceCtl {
    // タイムアウト時間
    static readonly float timeOutTime = 10.0f ;

    /// <summary>
    /// Prefix joined to bundle names by plain concatenation, so it needs its own trailing
    /// separator: "base/" + "chara" gives "base/chara".
    /// </summary>
    protected string sAssetBundleUrl;

    /// <summary>
    /// Filled by Initialize from the manifest's bundle list; only key presence is read, so every
    /// stored value is true.
    /// </summary>
    private Dictionary<string, bool> existAssetBundleDict;

    /// <summary>
    /// The rate callers receive; the shown code only ever passes 1, on completion.
    /// </summary>
    public delegate void LoadingProgressAction(float rate);

    // デフォルトコンストラクタは１つ必ず用意しておく
    protected ResourceLoadWWW()
    {}

    /// <summary>
    /// The protected parameterless constructor leaves this URL null, so loads built from it would
    /// use just the bundle name.
    /// </summary>
    public ResourceLoadWWW(string assetBundleUrl)
    {
        sAssetBundleUrl = assetBundleUrl;
    }
 
    /// <summary>
    /// Becomes true only after Initialize's manifest callback has stored the manifest.
    /// </summary>
    public override bool IsReady()
    {
        return mAssetBundleManifest != null;
    }

    /// <summary>
    /// Must finish before Exist or any manifest-based load, since they read existAssetBundleDict
    /// and mAssetBundleManifest without null checks.
    /// </summary>
    public override IEnumerator Initialize()
    {
        yield return base.Initialize();

        //マルチプラットフォーム対応
        yield return LoadAssetBundleManifest(AppUtil.GetPlatformName(), (assetBundleManifest) =>
        {
            // Setting the manifest here also makes IsReady return true.
            mAssetBundleManifest = assetBundleManifest;

            // 存在するファイルリスト取得
            existAssetBundleDict = new Dictionary<string, bool>();
            foreach(var entry in mAssetBundleManifest.GetAllAssetBundles())
            {
                existAssetBundleDict[entry] = true ;
            }
        });
    }

    /// <summary>
    /// TryGetValue's bool result alone answers the question; the out value is ignored.
    /// </summary>
    protected override bool Exist(string assetBundleName)
    {
        bool exist;
        return existAssetBundleDict.TryGetValue(assetBundleName, out exist) ;
    }
    
    /// <summary>
    /// The manifest bundle is fetched without the cache, because its own hash is not known until it
    /// has been read.
    /// </summary>
    public IEnumerator LoadAssetBundleManifest(string assetName, Action<AssetBundleManifest> compFunc)
    {
        AssetBundle manifestBundle = null ;

        using( var busyHandle = main.nowLoading.Busy() )
        {
            // isBusy is cleared only by the success callback, so an error or timeout leaves it
            // true and leads to the dialog and another full attempt.
            bool isBusy = true ;
            int  dialogDisplayCount = 0 ;
            while( isBusy )
            {
                // SelectMany chains the download into an async load of the "AssetBundleManifest"
                // asset, keeping the bundle so it can be unloaded afterwards.
                yield return LoadAssetBundleNoCacheObservable( assetName ).SelectMany( (assetBundle) =>
                    {
                        manifestBundle = assetBundle ;
                        return assetBundle.LoadAssetAsync("AssetBundleManifest", typeof(AssetBundleManifest) ).AsAsyncOperationObservable() ;
                    })
                    .StartAsCoroutine(
                        request => 
                        {
                            Log("LoadAssetBundleManifest complete!");

                            compFunc( request.asset as AssetBundleManifest ) ;

                            // Unload(false) frees the bundle's data while the manifest object
                            // already handed to compFunc stays usable.
                            manifestBundle.Unload( false ) ;
                            
                            isBusy = false ;
                        },
                        (exception) => 
                        {
                            Debug.LogError( exception.ToString() );
                        }
                    );

                // Reached after each attempt ends; busy is lowered only while the dialog is shown
                // and raised again before retrying.
                if( isBusy )
                {
                    busyHandle.busy = false ;
                    yield return ErrorDialogAsync( ++ dialogDisplayCount ) ;
                    busyHandle.busy = true ;
                }
            }
        }
    }

    /// <summary>
    /// Returns only when the user chooses retry; any other result ends in a loop that calls
    /// Application.Quit every frame and never returns.
    /// </summary>
    static IEnumerator ErrorDialogAsync( int dialogDisplayCount )
    {
        bool quit = false ;
        var message = "サーバーとの通信に失敗しました" ;

        // The cancel label is left empty.
        var cancelMessage = string.Empty ;
        message += "。\n" ;
        message += "再試行しても改善しない場合は\nアプリを終了して再起動してください";

        yield return main.sceneCtl.Dialog( 
            "DialogCommon"
            ,new Dictionary<string, object>(){{ "title", "通信エラー" }, { "message", message }, { "ok", "再試行" }, { "cancel", cancelMessage }, }
            ,(object result) =>
            {
                Log("result:" + result.ToString());
                // Any result other than "ok", including cancel, counts as a request to quit.
                if( (string)result != "ok" )
                {
                    quit = true ;
                }
            });

        if( quit )
        {
            while( true )
            {
                Application.Quit();
                yield return null;
            }
        }
    }

    /// <summary>
    /// Success is decided by compFunc, not by the download alone: a completed response that
    /// compFunc rejects loops back through the dialog exactly like a network error.
    /// </summary>
    public static IEnumerator GetWWW( string url, Func<WWW, Result> compFunc )
    {
        using( var busyHandle = main.nowLoading.Busy() )
        {
            bool isBusy = true ;
            int  dialogDisplayCount = 0 ;
            while( isBusy )
            {
                // OnErrorRetry logs each failure and resubscribes after one second; the outer
                // Timeout bounds the whole attempt at timeOutTime seconds, after which the error
                // callback runs and the loop decides whether to show the dialog.
                yield return Http.GetWWW( url )
                    .OnErrorRetry( (Exception e) => { Debug.LogError(e) ; } ,TimeSpan.FromSeconds(1))
                    .Retry(3)
                    .Timeout( TimeSpan.FromSeconds(timeOutTime) )
                    .Select(
                        www => 
                        {
                            Log("GetWWW complete! url:" + url);
                            
                            if( compFunc(www) == Result.Success ) { isBusy = false ; }

                            return www ;
                        })
                    .StartAsCoroutine(
                        www => {},
                        (exception) => 
                        {
                            Debug.LogError("error! url:" + url + "\n" + exception.ToString());
                        }
                    );

                if( isBusy )
                {
					busyHandle.busy = false ;
					yield return ErrorDialogAsync( ++ dialogDisplayCount ) ;
					busyHandle.busy = true ;
				}
            }
        }
    }

    // ローカルファイルパスからキャッシュしないでロード
    public virtual IObservable<AssetBundle> LoadAssetBundleNoCacheObservable( string assetBundleName, LoadingProgressAction progressAction = null ) 
    {
        // Wraps the coroutine so subscribers receive the bundle; the progress callback fires once,
        // with 1, only after completion.
        return Observable.FromCoroutine<AssetBundle>( (observer) => LoadAssetBundleNoCacheAsync(observer, assetBundleName) )
                .DoOnCompleted( () =>
                {
                    if( progressAction != null) progressAction(1);
                })
                ;
    }

    IEnumerator LoadAssetBundleNoCacheAsync(IObserver<AssetBundle> observer, string assetBundleName)
    {
        // Example: sAssetBundleUrl "base/" and name "ui" request "base/ui".
        string url = sAssetBundleUrl + assetBundleName ;

        Log("LoadAssetBundleNoCacheObservable url:" + url);

        // The GetWWW enumerator is returned rather than yielded, so it runs as this coroutine; the
        // observer is signalled only when the response holds a bundle, otherwise GetWWW retries.
        return GetWWW( url, (www) =>
            {
                if(www.assetBundle == null)
                {
                    return Result.Failure ;
                }
                observer.OnNext(www.assetBundle);
                observer.OnCompleted();
                return Result.Success ;
            });
    }

    // ファイルパスからキャッシュ付きでロード
    public virtual IObservable<AssetBundle> LoadAssetBundleCacheObservable(string assetBundleName, LoadingProgressAction progress = null )
    {
        // Same shape as the no-cache variant, but routed through LoadAssetBundleCacheAsync.
        return Observable.FromCoroutine<AssetBundle>( (observer) => LoadAssetBundleCacheAsync(observer, assetBundleName) )
                .DoOnCompleted( () =>
                {
                    if( progress != null) progress(1);
                })
                ;
    }

    // ファイルパスからキャッシュ付きでロード
    public IEnumerator LoadAssetBundleCacheAsync(IObserver<AssetBundle> observer, string assetBundleName)
    {
        // The busy handle spans every retry and is disposed only after the observer has been
        // signalled.
        using( var busyHandle = main.nowLoading.Busy() )
        {
            string url = sAssetBundleUrl + assetBundleName ;

            bool isBusy = true ;
            int  dialogDisplayCount = 0 ;

            AssetBundle assetBundle = null ;

            while( isBusy )
            {
                // The hash is read from the manifest on every attempt, so LoadFromCacheOrDownload
                // reuses a cached copy only while it matches the manifest's hash.
                Hash128 hashValue = mAssetBundleManifest.GetAssetBundleHash(assetBundleName);

                Log("LoadAssetBundleCacheObservable url:" + url + " hash:" + hashValue.ToString());

                yield return Http.LoadFromCacheOrDownload( url, hashValue )
                    .OnErrorRetry( (Exception e) => { Debug.LogError(e) ; } ,TimeSpan.FromSeconds(1))
                    .Retry(3)
                    .Timeout( TimeSpan.FromSeconds(timeOutTime) )
                    .StartAsCoroutine(
                        (a) => 
                        {
                            Log("LoadFromCacheOrDownload complete! url:" + url );
                            assetBundle = a ;

                            isBusy = false ;
                        },
                        (exception) => 
                        {
                            Debug.LogError("error! url:" + url + "\n" + exception.ToString());
                        }
                    );

                if( isBusy )
                {
					busyHandle.busy = false ;
					yield return ErrorDialogAsync( ++ dialogDisplayCount ) ;
					busyHandle.busy = true ;
				}
            }
            
            // Reached only after a successful download, because a failed attempt either retries or
            // quits inside ErrorDialogAsync.
            observer.OnNext(assetBundle);
            observer.OnCompleted();
        }
    }

    /// <summary>
    /// Returns a WaitHandle at once; the load chain is only queued in sLoadAssetEntryList, not
    /// subscribed here.
    /// </summary>
    public override IEnumerator LoadAssetBundleAssetAsync<T>(string assetBundleName, string assetName, Action<T> compAction)
    {
        // Names are lower-cased before lookup, so "Chara" and "chara" resolve to the same bundle.
        assetBundleName = assetBundleName.ToLower() ;
        assetName = assetName.ToLower() ;

        // A name missing from the manifest is treated as a folder: bundle "chara" and asset "hero"
        // become bundle "chara/hero".
        if( ! Exist( assetBundleName ) )
        {
            assetBundleName += "/" + assetName ;
        }

        Log("LoadAssetBundleAssetAsync start:" + assetName);

        var startTime = Time.realtimeSinceStartup ;

        var handle = new WaitHandle() ;

        var entry = LoadAssetBundleObservable(assetBundleName).SelectMany( loadedAssetBundle => 
            {
                Log("LoadAssetAsync start:" + assetName);
                var request = loadedAssetBundle.asset.LoadAssetAsync(assetName, typeof(T) );
                return request.AsObservable().Select( _ => 
                    {
                        Log(assetBundleName + "/" + assetName + " was loaded successfully in " + (Time.realtimeSinceStartup - startTime).ToString() + " seconds");
                        // Assigning the request here lets the caller's WaitHandle stop; before
                        // this, MoveNext keeps returning true.
                        handle.request = request ;
                        compAction(request.asset as T);
                        return Unit.Default;
                    });
            });
        sLoadAssetEntryList.Add( entry );
        return handle ;
    }

    /// <summary>
    /// Same queuing pattern as LoadAssetBundleAssetAsync, but loads every asset of type T in the
    /// bundle, without the folder fallback.
    /// </summary>
    public override IEnumerator LoadAssetBundleAllAssetAsync<T>(string assetBundleName, Action<T[]> compAction)
    {
        assetBundleName = assetBundleName.ToLower() ;

        var startTime = Time.realtimeSinceStartup ;

        var handle = new WaitHandle() ;

        var entry = LoadAssetBundleObservable(assetBundleName).SelectMany( loadedAssetBundle => 
            {
                var request = loadedAssetBundle.asset.LoadAllAssetsAsync<T>();
                return request.AsObservable().Select( _ => 
                    {
                        Log(assetBundleName + " was loaded successfully in " + (Time.realtimeSinceStartup - startTime).ToString() + " seconds");
                        handle.request = request ;
                        // Each loaded object is cast with "as", so any that are not T become null
                        // entries in the array.
                        compAction(request.allAssets.Select(a => a as T).ToArray() );
                        return Unit.Default;
                    });
            });
        sLoadAssetEntryList.Add( entry );
        return handle ;
    }

    /// <summary>
    /// Loads one named asset with its sub-assets; the same caveat about null entries for non-T
    /// objects applies.
    /// </summary>
    public override IEnumerator LoadAssetBundleSubAssetsAsync<T>(string assetBundleName, string assetName, Action<T[]> compAction)
    {
        assetBundleName = assetBundleName.ToLower() ;
        assetName = assetName.ToLower() ;

        var startTime = Time.realtimeSinceStartup ;

        var handle = new WaitHandle() ;

        var entry = LoadAssetBundleObservable(assetBundleName).SelectMany( loadedAssetBundle => 
            {
                var request = loadedAssetBundle.asset.LoadAssetWithSubAssetsAsync<T>(assetName);
                return request.AsObservable().Select( _ => 
                    {
                        Log(assetBundleName + " was loaded successfully in " + (Time.realtimeSinceStartup - startTime).ToString() + " seconds");
                        handle.request = request ;
                        compAction(request.allAssets.Select(a => a as T).ToArray() );
                        return Unit.Default;
                    });
            });
        sLoadAssetEntryList.Add( entry );
        return handle ;
    }

    /// <summary>
    /// Coroutine-yieldable wait: it keeps the caller waiting until a request is assigned and
    /// finishes, or until Done is called.
    /// </summary>
    public class WaitHandle : IEnumerator {
        public UnityEngine.AssetBundleRequest request;

        bool done = false;
        public void Done() { done = true ; }

        public object Current {
            get;
            protected set;
        }

        public bool MoveNext() {
            if( done ) return false;
            // A missing request means the queued chain has not reached its callback yet, so
            // waiting continues.
            if( request == null ) return true ;
            return ! request.isDone;
        }

        /// <summary>
        /// Reset only drops the request; the done flag is left as it was.
        /// </summary>
        public void Reset() {
            request = null ;
        }
    }


    /// <summary>
    /// Every call on an already registered name adds a reference, even when that bundle is still
    /// downloading.
    /// </summary>
    public IObservable<LoadedAssetBundle> LoadAssetBundleObservable(string assetBundleName)
    {
        LoadedAssetBundle loadedAssetBundle;
        IObservable<LoadedAssetBundle> operation = null;

        // load already loaded asset
        if (sLoadedAssetBundleDict.TryGetValue(assetBundleName, out loadedAssetBundle))
        {
            loadedAssetBundle.IncrementReferenceCount();

            if( loadedAssetBundle.isDone )
            {
                operation = Observable.Return<LoadedAssetBundle>( loadedAssetBundle ) ;
            }
            else
            {
                // A registered but unfinished entry comes from an earlier load still in flight, so
                // this polls each frame until its isDone turns true instead of starting a second
                // download.
                operation = Observable.EveryUpdate()
                    .First( _ => loadedAssetBundle.isDone )
                    .Select( _ => loadedAssetBundle ) ;
            }
        }
        else
        {
            // Each manifest dependency not yet registered has its load queued in
            // sLoadAssetEntryList rather than subscribed here, while registered ones only gain a
            // reference.
            string[] dependencies = mAssetBundleManifest.GetAllDependencies(assetBundleName);
            if( 0 < dependencies.Length ) 
            {
                Log("load dependencies:" + string.Join( " ", dependencies) );
            }

            dependencies.ForEach(
                (dependenceName) => {
                    LoadedAssetBundle dependenceLoadedAssetBundle;
                    if (sLoadedAssetBundleDict.TryGetValue(dependenceName, out dependenceLoadedAssetBundle))
                    {
                        dependenceLoadedAssetBundle.IncrementReferenceCount();
                    }
                    else
                    {
                        sLoadAssetEntryList.Add(
                            LoadAssetBundleInternalObservable(dependenceName).Select( _ => Unit.Default )
                        );
                    }
                }
            );

            operation = LoadAssetBundleInternalObservable(assetBundleName);
        }
        return operation;
    }

    /// <summary>
    /// Registers the entry before any download starts, so a later request for the same name finds
    /// it and waits on isDone.
    /// </summary>
    IObservable<LoadedAssetBundle> LoadAssetBundleInternalObservable(string assetBundleName)
    {
        var loadedAssetBundle = new LoadedAssetBundle( assetBundleName );

        sLoadedAssetBundleDict[assetBundleName] = loadedAssetBundle;

        // The wrapped coroutine completes once, after a successful load, and Select then emits the
        // entry.
        return LoadAssetBundleInternal( loadedAssetBundle, (newLoadedAssetBundle)=>
            {
                if( newLoadedAssetBundle == null ) return Result.Failure ;

                loadedAssetBundle = newLoadedAssetBundle ;

                return Result.Success ;
            } )
            .ToObservable()
            .Select( _ => loadedAssetBundle ) ;
    }

    /// <summary>
    /// Retries until the download yields a bundle that compFunc accepts; success adds one reference
    /// to the entry.
    /// </summary>
    protected IEnumerator LoadAssetBundleInternal( LoadedAssetBundle loadedAssetBundle, Func<LoadedAssetBundle, Result> compFunc )
    {
        string assetBundleName = loadedAssetBundle.assetBundleName ;

        string url = sAssetBundleUrl + assetBundleName ;

        Log("LoadAssetBundleInternal:" + url);
                    
        using( var busyHandle = main.nowLoading.Busy() )
        {
            bool isBusy = true ;
            int  dialogDisplayCount = 0 ;

            while( isBusy )
            {
                Hash128 hashValue = mAssetBundleManifest.GetAssetBundleHash(assetBundleName);
                yield return Http.LoadFromCacheOrDownload( url, hashValue )
                    .OnErrorRetry( (Exception e) => { Debug.LogError(e) ; } ,TimeSpan.FromSeconds(1))
                    .Retry(3)
                    .Timeout( TimeSpan.FromSeconds(timeOutTime) )
                    .StartAsCoroutine(
                        assetBundle => 
                        {
                            // A null bundle is ignored here, so busy stays raised and the loop
                            // below shows the dialog and retries.
                            if( assetBundle != null )
                            {
                                loadedAssetBundle.asset = assetBundle;
                                loadedAssetBundle.IncrementReferenceCount();

                                if( compFunc( loadedAssetBundle ) == Result.Success ) { busyHandle.busy = false ; isBusy = false ; }
                            }
                        },
                        (exception) => 
                        {
                            Log("LoadAssetBundleInternal error :" + assetBundleName + "\n" + exception);
                        }
                    );

                // Success is detected through busyHandle.busy, which the success branch clears
                // together with isBusy.
                if( busyHandle.busy )
                {
					busyHandle.busy = false ;
					yield return ErrorDialogAsync( ++ dialogDisplayCount ) ;
					busyHandle.busy = true ;
				}
            }
        }
    }

    /// <summary>
    /// Returns the name's remaining count: 0 when it was removed, -1 when it was never registered.
    /// </summary>
    protected override int UnloadAssetBundleInner( string assetBundleName )
    {
        assetBundleName = assetBundleName.ToLower();

        var referenceCount = UnloadAssetBundleInternal( assetBundleName ) ;

        // manifest側で使っているAssetBundleのreferenceCount更新
        if( mAssetBundleManifest != null && referenceCount == 0 )
        {
            // 依存しているものをUnload
            string[] dependencies = mAssetBundleManifest.GetAllDependencies(assetBundleName);
            // Dependencies are released only when the bundle itself reached zero; a -1 result
            // releases nothing.
            foreach( var dependence in dependencies ) 
            {
                // The "." prefix marks log lines for dependency unloads.
                UnloadAssetBundleInternal( dependence, "." );
            }
        }
        return referenceCount ;
    }

    /// <summary>
    /// A count of 1 or less disposes and removes the entry, returning 0; otherwise the count drops
    /// by one, so 3 returns 2.
    /// </summary>
    private int UnloadAssetBundleInternal(string assetBundleName, string logPrefix = "")
    {
        LoadedAssetBundle loadedAssetBundle ;
        if( sLoadedAssetBundleDict.TryGetValue( assetBundleName, out loadedAssetBundle ) )
        {
            if( loadedAssetBundle.referenceCount <= 1 )
            {
                Log( logPrefix + "UnloadAssetBundle:" + assetBundleName ) ;

                loadedAssetBundle.Dispose();
                sLoadedAssetBundleDict.Remove(assetBundleName);
                return 0 ;
            }
            else
            {
                loadedAssetBundle.DecrementReferenceCount();
                return loadedAssetBundle.referenceCount ;
            }
        }
        return -1 ;
    }

    // 全部のアセットバンドルをアンロードする。
    public override void UnloadAssetBundleAll(bool unloadAllLoadedObject = true)
    {
        // Disposes every entry regardless of its reference count, then empties the dictionary.
        foreach( var entry in sLoadedAssetBundleDict )
        {
            Log("UnloadAssetBundle:" + entry.Key );
            entry.Value.Dispose(unloadAllLoadedObject);
        }
        sLoadedAssetBundleDict.Clear();
    }

    public override void CleanCache()
    {
        // Clears Unity's AssetBundle cache, so later LoadFromCacheOrDownload calls download again.
        Caching.ClearCache();
    }
}

// WWW でキャッシュ使わずにロード
public class ResourceLoadWWWNoCache : ResourceLoadWWW
{
    public ResourceLoadWWWNoCache(string url) : base(url) {}

    // ファイルパスからキャッシュ付きでロード (こちらはキャッシュなし)
    public override IObservable<AssetBundle> LoadAssetBundleCacheObservable(string assetBundleName, LoadingProgressAction progressAction ) 
    {
        // Only callers of LoadAssetBundleCacheObservable are redirected; LoadAssetBundleObservable
        // still goes through LoadAssetBundleInternal, which calls LoadFromCacheOrDownload
        // directly.
        return LoadAssetBundleNoCacheObservable( assetBundleName, progressAction ) ;
    }
}
