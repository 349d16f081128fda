using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Holds the audio mixers of the bundles entered, by mixer name, and all their groups by group name.
/// </summary>
public class AudioMixerCtl
{
    public Dictionary<string, AudioMixer> audioMixerDict = new Dictionary<string, AudioMixer>();
    public Dictionary<string, AudioMixerGroup> audioMixerGroupDict = new Dictionary<string, AudioMixerGroup>();

    List<string> mAssetBundleNameList = new List<string>();

    /// <summary>
    /// Loads every AudioMixer in the bundle; a group name found in several mixers maps to the last one read.
    /// </summary>
    public IEnumerator EntryAssetBundleAudioMixer(string assetBundleName)
    {
        mAssetBundleNameList.Add(assetBundleName);
        yield return ResourceCtl.instance.LoadAssetBundleAllAssetAsync<AudioMixer>(assetBundleName, (audioMixers) =>
        {
            foreach (var audioMixer in audioMixers)
            {
                audioMixerDict[audioMixer.name] = audioMixer;
                foreach (var group in audioMixer.FindMatchingGroups(string.Empty))
                {
                    audioMixerGroupDict[group.name] = group;
                }
            }
        });
    }

    public void ReleaseAllResources()
    {
        foreach (var assetBundleName in mAssetBundleNameList)
        {
            ResourceCtl.instance.UnloadAssetBundle(assetBundleName);
        }
        mAssetBundleNameList.Clear();
        audioMixerDict.Clear();
        audioMixerGroupDict.Clear();
    }
}
