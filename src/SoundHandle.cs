/*
 * Wraps one AudioSource made for a SoundCtl, tracking its play state, lifecycle state, and a
 * volume multiplied by a per-asset base volume. Fades run as UniRx coroutine observables that step
 * the volume once per frame. Stop and StopAsync fade to zero and then Dispose, which unregisters
 * the handle from its controller's tag list and destroys the source. Starting a fade makes any
 * fade already running on the same handle stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using UniRx;

public class SoundHandle : System.IDisposable
{
    #region PlayState

    public enum PlayState
    {
        Play,
        Stop,
        Pause,
    }

    #endregion

    #region State

    public enum State
    {
        Initialize,
        Ready,
        FadeOut,
        Destroy,
    }

    #endregion

    public PlayState playState;
    public string assetBundleName;
    /// <summary>
    /// Incremented by each fade that actually runs; an older fade that sees a different value stops
    /// stepping.
    /// </summary>
    int currentFadeId = 0;
    public State state { get; internal set; }

    /// <summary>
    /// The factor set by callers and fades; the source receives baseVolume times it, for example
    /// 0.8 × 0.5 = 0.4.
    /// </summary>
    float mVolume = 1f;
    public float baseVolume = 1f; //基準音量

    public SoundCtl soundCtl { get; protected set; }
    public AudioSource audioSource { get; protected set; }
    public string tag { get; set; }

    public bool ready { get { return state == State.Ready; } }


    public float volume { 
        get {
            return mVolume;
        }
        set {
            mVolume = value;
            ApplyVolume();
        }
    }

    public void ApplyVolume()
    {
        audioSource.volume = (baseVolume * mVolume);
    }

    #region FadeOut

    public bool isFadeOutTarget { get { return (state != State.Destroy && state != State.FadeOut); } }

    #endregion

    #region IDisposable

    protected Dictionary<string, List<SoundHandle>> handleTagDict { get { return soundCtl.mHandleTagDict; } }

    /// <summary>
    /// リスト除外
    /// </summary>
    public void Dispose()
    {
        // A second Dispose returns here because soundCtl is cleared at the end, so a handle pruned
        // by its group and also finished by a Stop is unregistered once.
        if (soundCtl == null) { return; }

        List<SoundHandle> list;
        if (handleTagDict.TryGetValue(tag, out list))
        {
            list.Remove(this);
        }
        Release();

        state = State.Destroy;
        soundCtl = null;
    }

    /// <summary>
    /// サウンドリセット
    /// </summary>
    public void Release()
    {
        // Destroys only the AudioSource component, not its GameObject, and unloads a bundle only
        // when this class's own assetBundleName is set.
        if (audioSource != null)
        {
            audioSource.Stop();
            UnityEngine.Object.Destroy(audioSource);
            audioSource = null;

            if (!string.IsNullOrEmpty(assetBundleName))
            {
                ResourceCtl.instance.UnloadAssetBundle(assetBundleName);
                assetBundleName = null;
            }
        }
    }

    #endregion

    #region Playing

    public SoundHandle(SoundCtl soundCtl, AudioSource audioSource)
    {
        this.soundCtl = soundCtl;
        this.audioSource = audioSource;
        state = State.Initialize;
    }

    /// <summary>
    /// 再生
    /// </summary>
    public void Play()
    {
        // Outside Ready the source is not started, but playState still becomes Play.
        if (state == State.Ready)
        {
            ApplyVolume();
            audioSource.Play();
        }
        playState = PlayState.Play;
    }

    /// <summary>
    /// ポーズ
    /// </summary>
    public void Pause()
    {
        if (state == State.Ready)
        {
            audioSource.Pause();
            playState = PlayState.Pause;
        }
    }

    /// <summary>
    /// 再開
    /// </summary>
    public void Resume()
    {
        if (state == State.Ready)
        {
            //ポーズから再開かそうじゃないか
            if (playState == PlayState.Pause)
            {
                audioSource.UnPause();
            }
            else
            {
                audioSource.Play();
            }
        }
        // Set even when the handle is not Ready, so Play and Resume leave the same playState.
        playState = PlayState.Play;
    }

    #endregion

    #region FadeAsync

    /// <summary>
    /// 音量変更
    /// </summary>
    /// <returns>The async.</returns>
    /// <param name="volume">Volume.</param>
    /// <param name="time">Time.</param>
    public IObservable<Unit> FadeAsync(float volume, float time = 0.6f)
    {
        return Observable.FromCoroutine<Unit>((observer) => FadeObserver(observer, volume, time));
    }

    IEnumerator FadeObserver(IObserver<Unit> observer, float volume, float time)
    {
        // Already at the target: the fade completes at once, so a Stop still disposes.
        if (volume == mVolume)
        {
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
            yield break;
        }

        // Linear over time from the volume at start: fading 1 to 0 over 0.6 s gives 0.5 at 0.3 s
        // and exactly 0 once 0.6 s has passed.
        float startTime = Time.time;
        float startVolume = mVolume;

        // Taking a new id makes any fade already running on this handle stop at its next frame.
        int fadeId = ++currentFadeId;

        while (true)
        {
            yield return null;

            // A superseded fade or a released source still falls through to the completion below,
            // so a pending Stop disposes the handle even when a newer fade took over.
            if (audioSource == null || fadeId != currentFadeId)
            {
                break;
            }

            float dtime = (Time.time - startTime);
            if (dtime < time)
            {
                mVolume = startVolume + (volume - startVolume) * dtime / time;
            }
            else
            {
                mVolume = volume;
            }

            ApplyVolume();
            if (volume == mVolume)
            {
                break;
            }
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    #endregion

    public System.IDisposable Stop(float time = 0.6f)
    {
        // A time of 0 skips the fade and disposes at once; null is returned since nothing is
        // subscribed.
        if (time == 0f)
        {
            Dispose();
            return null;
        }

        return FadeAsync(0f, time).Subscribe((_) => { Debug.Log("volume:" + audioSource?.volume); }, () =>
        {
            Dispose();
        });
    }

    public IObservable<Unit> StopAsync(float time = 0.6f)
    {
        // Unlike Stop, nothing runs and nothing is disposed until the caller subscribes.
        return FadeAsync(0f, time).DoOnCompleted(()=> {
            Dispose();
        });
    }

    public System.IDisposable Fade(float volume, float time = 0.6f)
    {
        // Returns null when the volume is already at the target, so callers must allow for no
        // subscription.
        if (volume == mVolume)
        {
            return null;
        }

        return FadeAsync(volume, time).Subscribe((_) => { Debug.Log("Fade end volume:" + audioSource?.volume); });
    }

    #region WaitStartAsync

    /// <summary>
    /// 開始待ち(ポーズ開始にも対応)
    /// </summary>
    /// <returns>The async.</returns>
    public IObservable<long> WaitStartAsync()
    {
        // Emits 0 at once when not in the Play state; otherwise emits each frame while state is
        // not Ready and completes when it becomes Ready.
        if (playState != PlayState.Play)
        {
            return Observable.Return<long>(0);
        }
        return Observable.EveryUpdate().TakeWhile((_) => { return (state != State.Ready); });
    }

    #endregion
}
