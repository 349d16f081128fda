/*
 * Loads every Sprite sub-asset of one asset in an asset bundle into a name-keyed dictionary and
 * unloads that bundle on Dispose. The load is a coroutine, so lookups only succeed once the
 * callback has filled spriteDict, and a later sprite with the same name replaces an earlier one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteDictionary : IDisposable{
  public Dictionary<string, Sprite> spriteDict = new Dictionary<string, Sprite>();
  public string assetBundleName{ get; protected set; }
  public string assetName { get; protected set; }
  public IEnumerator LoadAssetBundleSubAssetsAsync(string assetBundleName, string assetName) {
    this.assetBundleName = assetBundleName;
    this.assetName = assetName;
    yield return ResourceCtl.instance.LoadAssetBundleSubAssetsAsync<Sprite>(assetBundleName, assetName, ((sprites) => {
      foreach (var sprite in sprites) {
        spriteDict[sprite.name] = sprite;
      }
    }));
  }

  public void Dispose() {
    if (assetBundleName != null) {
      ResourceCtl.instance.UnloadAssetBundle(assetBundleName);
      assetBundleName = null;
    }
    spriteDict.Clear();
  }

  public Sprite this[string name] {
    get {
      return spriteDict[name];
    }
  }

  public bool TryGetValue(string key, out Sprite sprite) {
    return spriteDict.TryGetValue(key, out sprite);
  }
}
