using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

using UniRx;

/// <summary>
/// Plays BGM tracks from the bundles "bgm/&lt;name&gt;", looping through the "BGM" mixer group. A new track
/// cross-fades out the tracks playing under the same tag.
/// </summary>
public class BgmCtl : SoundCtl
{
    public const string defaultTag = "";
    public const string assetBundlePathBase = "bgm/";
    public float crossFadeTime = 0.6f;

    public BgmCtl(GameObject gameObject) : base(gameObject)
    {
    }

    protected override SoundHandle CreateHandleInstance()
    {
        var audioSource = gameObject.AddComponent<AudioSource>();
        AudioMixerGroup audioMixerGroup;
        // Without a "BGM" mixer group the source plays through the default output.
        if (main.audioMixerCtl.audioMixerGroupDict.TryGetValue("BGM", out audioMixerGroup))
        {
            audioSource.outputAudioMixerGroup = audioMixerGroup;
        }
        audioSource.loop = true;
        return new SoundHandle(this, audioSource);
    }

    /// <summary>
    /// The same track already playing under the tag keeps playing; the handle is returned at once and
    /// starts sounding when its bundle has loaded.
    /// </summary>
    public SoundHandle Play(string name, string tag = defaultTag)
    {
        if (tag == null) { tag = string.Empty; }
        string assetBundleName = assetBundlePathBase + name;

        var handles = GetHandles(tag);
        var current = handles.FirstOrDefault((h) => h.assetBundleName == assetBundleName);
        if (current != null)
        {
            return current;
        }
        foreach (var handle in handles)
        {
            MarkFadeOut(handle).Stop(crossFadeTime);
        }

        var bgm = CreateHandleInstance(tag);
        bgm.assetBundleName = assetBundleName;
        bgm.baseVolume = GetVolume(assetBundleName.ToLower(), name);
        bgm.Play();
        ResourceCtl.instance.LoadAssetBundleAssetAsync<AudioClip>(assetBundleName, name, (audioClip) =>
        {
            // A handle stopped or fading out while loading stays silent.
            if (bgm.audioSource == null || bgm.state != SoundHandle.State.Initialize) { return; }
            if (audioClip == null)
            {
                Debug.LogWarning("not found " + assetBundleName + "/" + name);
                bgm.Dispose();
                return;
            }
            bgm.audioSource.clip = audioClip;
            bgm.state = SoundHandle.State.Ready;
            if (bgm.playState == SoundHandle.PlayState.Play)
            {
                bgm.Play();
            }
        }).ToObservable().Subscribe();
        return bgm;
    }

    /// <summary>
    /// Every handle that is playing or waiting for its bundle, under any tag.
    /// </summary>
    public IEnumerable<SoundHandle> GetPlayingHandles()
    {
        return mHandleTagDict.Values.SelectMany((list) => list)
            .Where((h) => h.isFadeOutTarget && h.playState == SoundHandle.PlayState.Play).ToList();
    }

    /// <summary>
    /// The tracks under the tag (any tag when null) that are not fading out: one fading out never becomes
    /// ready again, and a new fade would cut its fade-out short.
    /// </summary>
    IEnumerable<SoundHandle> GetHandles(string tag)
    {
        return (tag == null ? mHandleTagDict.Values.SelectMany((list) => list) : GetPlayingHandles(tag)).Where((h) => h.isFadeOutTarget).ToList();
    }

    public IObservable<Unit> FadeOutObservable(float time, string tag)
    {
        var streams = GetHandles(tag).Select((h) => MarkFadeOut(h).StopAsync(time)).ToArray();
        return streams.Length == 0 ? Observable.ReturnUnit() : Observable.WhenAll(streams);
    }

    static SoundHandle MarkFadeOut(SoundHandle handle)
    {
        handle.state = SoundHandle.State.FadeOut;
        return handle;
    }

    public IObservable<Unit> WaitStartObservable(string tag)
    {
        var streams = GetHandles(tag).Select((h) => h.WaitStartAsync().AsUnitObservable()).ToArray();
        return streams.Length == 0 ? Observable.ReturnUnit() : Observable.WhenAll(streams);
    }

    public void Fade(float volume, float time, string tag = null)
    {
        foreach (var handle in GetHandles(tag))
        {
            handle.Fade(volume, time);
        }
    }

    public void LoopOff(string tag)
    {
        foreach (var handle in GetHandles(tag))
        {
            if (handle.audioSource != null) { handle.audioSource.loop = false; }
        }
    }
}
