/*
 * Base for sound controllers: holds the settings asset and a bank-volume table shared by every
 * instance, and tracks each created handle in a list per tag. Initialize must finish before
 * volumes or group settings are read, since both come from sSoundSettings. Subclasses override the
 * parameterless CreateHandleInstance to set up the AudioSource, and the tagged overload registers
 * the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SoundCtl
{
    public static SoSoundSettings sSoundSettings;
    //Bank: <AssetBundleName(小文字), <AssetName, AssetInfo>>
    public static Dictionary<string, Dictionary<string, SoSoundSettings.AssetInfo>> sBankInfoDict = new Dictionary<string, Dictionary<string, SoSoundSettings.AssetInfo>>();

    public GameObject gameObject { get; protected set; }
    internal Dictionary<string, List<SoundHandle>> mHandleTagDict = new Dictionary<string, List<SoundHandle>>();

    protected SoundCtl(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }

    /// <summary>
    /// データとオーディオコントローラーと紐付け
    /// </summary>
    /// <returns>The handle instance.</returns>
    protected virtual SoundHandle CreateHandleInstance()
    {
        return new SoundHandle(this, gameObject.AddComponent<AudioSource>());
    }

    /// <summary>
    /// 再生できるようにデータセットアップ
    /// </summary>
    /// <returns>The handle instance.</returns>
    /// <param name="tag">Tag.</param>
    public SoundHandle CreateHandleInstance(string tag)
    {
        // Every handle is registered under its tag here and removes itself from this list in
        // Dispose.
        var handle = CreateHandleInstance();
        handle.tag = tag;

        List<SoundHandle> list;
        if (!mHandleTagDict.TryGetValue(tag, out list))
        {
            list = new List<SoundHandle>();
            mHandleTagDict[tag] = list;
        }
        list.Add(handle);

        return handle;
    }

    public List<SoundHandle> GetPlayingHandles(string tag)
    {
        List<SoundHandle> list;
        // Returns the stored list itself, including handles that have stopped but are not yet
        // disposed; an unknown tag gets a fresh empty list that is not stored.
        if (!mHandleTagDict.TryGetValue(tag, out list))
        {
            return new List<SoundHandle>();
        }
        return list;
    }

    public static IEnumerator Initialize()
    {
        yield return ResourceCtl.instance.LoadAssetBundleAssetAsync<SoSoundSettings>("main", "SoSoundSettings", (SoSoundSettings settings) =>
        {
            sSoundSettings = settings;
            UpdateBankInfo();
        });
    }

    public static void UpdateBankInfo()
    {
        sBankInfoDict.Clear();
        foreach (var item in sSoundSettings.bankInfos)
        {
            var assetInfoDict = new Dictionary<string, SoSoundSettings.AssetInfo>();
            foreach (var assetInfo in item.assets)
            {
                assetInfoDict[assetInfo.name] = assetInfo;
            }
            // Keys are lowercased so GetVolume matches names lowercased by SeCtl.Play; a later
            // bank with the same lowercased name replaces an earlier one.
            sBankInfoDict[item.name.ToLower()] = assetInfoDict;
        }
    }

    public static float GetVolume(string bankName, string assetName)
    {
        Dictionary<string, SoSoundSettings.AssetInfo> dict;
        if(!sBankInfoDict.TryGetValue(bankName, out dict))
        {
            return 1f;
        }
        
        SoSoundSettings.AssetInfo assetInfo;
        if(!dict.TryGetValue(assetName, out assetInfo))
        {
            return 1f;
        }

        return assetInfo.volume;
    }

    public virtual void ReleaseAllResources()
    {
        foreach (var item in mHandleTagDict)
        {
            var list = item.Value;
            foreach (var handle in list)
            {
                // Release stops and destroys each source but leaves soundCtl and state unchanged
                // on the handle.
                handle.Release();
            }
            list.Clear();
        }
        mHandleTagDict.Clear();
    }
}
