/*
 * Keeps at most one live instance of an effect prefab loaded from an asset bundle, swapping it
 * when a different bundle path is requested. Loaded prefabs are cached by path. GetEffect is the
 * main entry: it reuses, releases, loads and instantiates as needed, then reports the instance, or
 * null, through a callback. Subclasses can hook path changes and customise instantiation and
 * release.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.U2D;
using System.Collections;

public class ChangableEffectCtl : System.IDisposable
{
    protected string mCurrentAssetBundlePath;
    Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
    public IEnumerator GetEffect(string assetBundlePath, System.Action<GameObject> compFunc)
    {
        if (string.IsNullOrEmpty(assetBundlePath))
        {
            ReleaseCurrentGameObject();
            currentAssetBundlePath = null;
            compFunc(null);
            yield break;
        }

        // Reuse needs both the same path and a live instance. After SetCurrent or a release, the
        // path may match with no object, which falls through to a fresh instance built from the
        // cache.
        if (currentAssetBundlePath == assetBundlePath && currentGameObject != null)
        {
            compFunc(currentGameObject);
            yield break;
        }
        ReleaseCurrentGameObject();

        GameObject prefab;
        if (!prefabCache.TryGetValue(assetBundlePath, out prefab))
        {
            using (main.nowBusy.Busy())
            {
                yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<GameObject>(assetBundlePath, (_prefab)=>
                {
                    prefabCache[assetBundlePath] = _prefab;
                    prefab = _prefab;
                });
            }
        }

        currentAssetBundlePath = assetBundlePath;
        currentGameObject = Instantiate(assetBundlePath, prefab);
        compFunc(currentGameObject);
    }

    protected virtual void OnCurrentChange(string assetBundlePath) { }

    public string currentAssetBundlePath
    {
        get { return mCurrentAssetBundlePath; }
        protected set
        {
            // OnCurrentChange runs before the field is written, so an override sees the old path
            // through the property and the new one as its argument.
            if (mCurrentAssetBundlePath != value)
            {
                OnCurrentChange(value);
                mCurrentAssetBundlePath = value;
            }
        }
    }

    public GameObject currentGameObject { get; protected set; }

    public void SetCurrent(string assetBundlePath)
    {
        if (assetBundlePath != currentAssetBundlePath)
        {
            ReleaseCurrentGameObject();
        }
        currentAssetBundlePath = assetBundlePath;
    }

    public virtual GameObject Instantiate(string assetBundlePath, GameObject prefab)
    {
        return GameObject.Instantiate(prefab);
    }
    public virtual void ReleaseCurrentGameObject()
    {
        if (currentGameObject != null)
        {
            GameObject.Destroy(currentGameObject);
            currentGameObject = null;
        }
    }

    /// <summary>
    /// Unloads every cached bundle except the current path's, then rebuilds the cache holding only
    /// the current prefab, if that prefab was cached.
    /// </summary>
    public virtual void UnloadUnusedAssets()
    {
        GameObject prefab = null;
        foreach (var pair in prefabCache)
        {
            var path = pair.Key;
            if (path != currentAssetBundlePath)
            {
                ResourceCtl.instance.UnloadAssetBundle(path);
            }
            else
            {
                prefab = pair.Value;
            }
        }
        prefabCache.Clear();
        if(prefab != null)
        {
            prefabCache[currentAssetBundlePath] = prefab;
        }
    }

    public void Dispose()
    {
        // Release runs first but leaves the path set, so UnloadUnusedAssets keeps the current
        // path's bundle loaded and cached.
        ReleaseCurrentGameObject();
        UnloadUnusedAssets();
    }
}
