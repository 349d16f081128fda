/*
 * Pools clones of one prefab loaded from an asset bundle. Initialize must finish first: its load
 * callback stores the loaded object as the template and then passes it to endAction. Rental pops a
 * parked clone from cloneStack or instantiates a new one, tags it with this server and records it
 * in usingList. Release deactivates the clone and pushes it back for reuse.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

/// <summary>
/// アセットバンドルからプレファブをロードしてキャッシングしていくサーバ
/// </summary>
public class AssetBundlePrefabServer
{
    public string assetBundleName;
    public string assetName;
	/// <summary>
	/// This is the template for Instantiate. It stays null until the load callback runs, so calling
	/// Rental before that makes Instantiate throw.
	/// </summary>
	GameObject original;

    public Stack<AssetBundlePrefabObject> cloneStack = new Stack<AssetBundlePrefabObject>();
    /// <summary>
    /// Release only accepts instances listed here; Rental adds each instance it hands out.
    /// </summary>
    public List<AssetBundlePrefabObject> usingList = new List<AssetBundlePrefabObject>();

    /// <summary>
    /// アセットをロード
    /// </summary>
    public IEnumerator Initialize(string assetBundleName, string assetName, Action<GameObject> endAction)
    {
        this.assetBundleName = assetBundleName;
        this.assetName = assetName;

        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync(assetBundleName, assetName, (GameObject gameObject) =>
        {
			this.original = gameObject;
			main.TryAction(endAction, gameObject);
        });
    }

    /// <summary>
    /// プレファブオブジェクトをレンタル
    /// </summary>
    public AssetBundlePrefabObject Rental()
    {
        AssetBundlePrefabObject instance;
        if (0 == this.cloneStack.Count)
        {
            GameObject obj = GameObject.Instantiate(this.original);
            instance = obj.GetComponent<AssetBundlePrefabObject>();
            if (instance == null)
                instance = obj.AddComponent<AssetBundlePrefabObject>();

            // Both paths hand out an inactive object, because Release deactivated parked clones,
            // so the caller activates it.
            obj.SetActive(false);
        }
        else
        {
            instance = this.cloneStack.Pop();
        }
        instance.server = this;
        this.usingList.Add(instance);
        return instance;
    }

    /// <summary>
    /// プレファブオブジェクトをリリース
    /// </summary>
    public bool Release(AssetBundlePrefabObject assetBundlePrefabObject)
    {
        // A second Release of the same clone, or a clone from another server, removes nothing and
        // returns false, so Release never pushes one clone twice.
        if (this.usingList.Remove(assetBundlePrefabObject))
        {
            assetBundlePrefabObject.gameObject.SetActive(false);
            this.cloneStack.Push(assetBundlePrefabObject);
            return true;
        }
        return false;
    }
}
