using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every asset of T in one bundle, keyed by asset name. When names repeat, the later asset wins.
/// </summary>
public class AssetDict<T> where T : UnityEngine.Object
{
	Dictionary<string, T> mAssetDict = new Dictionary<string, T>();

	public IEnumerator InitializeFromAssetBundle(string assetBundleName)
	{
		yield return ResourceCtl.instance.LoadAssetBundleAllAssetAsync<T>(assetBundleName, (assets) => {
			foreach (var asset in assets)
			{
				if (asset != null)
				{
					mAssetDict[asset.name] = asset;
				}
			}
		});
	}

	public bool TryGetValue(string name, out T asset)
	{
		return mAssetDict.TryGetValue(name, out asset);
	}
}
