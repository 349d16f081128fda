/*
 * Starts the application root and holds shared services in static fields. The first main to run
 * Start builds the controllers and busy effects, resets the event lock and runs the three
 * overridable hooks, with sound set-up between the second and third. It then jumps to
 * startSceneName, while any later main destroys itself. Update and LateUpdate tick the resource,
 * busy-effect, animation and input controllers. Lock members push levels onto mLockState, whose
 * state drives the EventLock child, and Reset clears scenes, the lock and resources before jumping
 * to the start scene again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Text;
using SLua;
using System.Threading;
using UniRx;

public class main : RootObjectBase
{

    public static BusyEffectCtl busyEffectCtl;
    public static BusyEffectCtl.BusyEffect nowLoading;

    /// <summary>
    /// 処理中エフェクトの参照
    /// </summary>
    public static BusyEffectCtl.BusyEffect nowBusy;

    public Camera mainCamera;
    public Canvas canvas;

    /// <summary>
    /// サブクラスの入場エフェクト
    /// </summary>
    public SceneChangeAction.Effect sceneChangeEffect;

    /// <summary>
    /// When true, Start skips the instant cover for sceneChangeEffect, but the fade-in stream for
    /// the first scene is still chosen.
    /// </summary>
    public bool isCalledFromOther = false;

    /// <summary>
    /// The static lock members read this without a null check, so they throw NullReferenceException
    /// until Start has set it.
    /// </summary>
    public static main instance { get; protected set; }

    /// <summary>
    /// クロスフェードコントローラ
    /// </summary>
    public static CrossFadeCtl crossFade { get; protected set; }

    /// <summary>
    /// フェードプレーンコントローラ
    /// </summary>
    public static FadePlaneCtl fadePlaneCtl { get; protected set; }

    /// <summary>
    /// シーンコントローラ
    /// </summary>
    public static SceneCtl sceneCtl { get; protected set; }

    /// <summary>
    /// BGMコントローラ
    /// </summary>
    public static BgmCtl bgmCtl { get; protected set; }

    /// <summary>
    /// SEコントローラ
    /// </summary>
    public static SeCtl seCtl { get; protected set; }

    /// <summary>
    /// オーディオミキサーコントローラ
    /// </summary>
    public static AudioMixerCtl audioMixerCtl { get; protected set; }

    /// <summary>
    /// アニメーションコントローラ
    /// </summary>
    public static AnimCtl animCtl { get; protected set; }

    public static InputCtl inputCtl { get; protected set; }

    /// <summary>
    /// シーン開始時に開始するシーンの名前
    /// </summary>
    [SceneSelect]
    public string startSceneName = "SearchMap";

	#region Thread

	private int mainThreadId;

	/// <summary>
	/// Compares against the id that Start records; until then, mainThreadId is 0.
	/// </summary>
	public bool isMainThread{
		get {
			return Thread.CurrentThread.ManagedThreadId == this.mainThreadId;
		}
	}

	#endregion

	IEnumerator Start()
    {
		// A second main destroys its own GameObject and leaves the existing instance and static
		// fields untouched.
		if (instance != null)
		{
			Destroy(this.gameObject);
			yield break;
		}
		this.mainThreadId = Thread.CurrentThread.ManagedThreadId;

        // The cast keeps the low 32 bits of the tick count as the seed.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
        DG.Tweening.DOTween.Init (
			recycleAllByDefault:true,
			useSafeMode:true,
			logBehaviour:DG.Tweening.LogBehaviour.ErrorsOnly
		);


		instance = this;

        this.mainCamera = this.GetComponentInChildren<Camera>("Main Camera");
        this.canvas = this.GetComponentInChildren<Canvas>("CanvasOverlay");

        // コントローラの初期化
        crossFade = new CrossFadeCtl(this.mainCamera, this.GetComponentInChildren<Camera>("CrossFadeCamera"));
        // The controllers are built before any fade call below, because those calls go through
        // fadePlaneCtl.
        fadePlaneCtl = new FadePlaneCtl(this.GetComponentInChildren<Image>("ImageFade"));
        sceneCtl = new SceneCtl();
		audioMixerCtl = new AudioMixerCtl ();
        animCtl = new AnimCtl();
        inputCtl = new InputCtl();

        busyEffectCtl = new BusyEffectCtl();
        // Needs children named NowLoading and Wait; a missing name makes the indexer throw
        // KeyNotFoundException and stops Start.
        nowLoading = busyEffectCtl.Entry(this.childDict["NowLoading"].gameObject);
        nowBusy = busyEffectCtl.Entry(this.childDict["Wait"].gameObject);

        ResetEventSystem();

        // A zero-time WhiteOut or BlackOut covers the screen at once while loading runs. Other
        // effect values leave the screen uncovered.
        if (!this.isCalledFromOther)
        {
            switch (this.sceneChangeEffect)
            {
                case SceneChangeAction.Effect.WhiteOut:
                    WhiteOut(0f);
                    break;
                case SceneChangeAction.Effect.BlackOut:
                    BlackOut(0f);
                    break;
            }
        }

		// The base versions of all three hooks end immediately, so start-up continues in the same
		// frame unless a subclass overrides them.
		yield return PrepearInitializeAssetBundleAsync ();
        yield return InitializeAssetBundleManager();

        yield return SoundCtl.Initialize();

        // The BGM and SE controllers are created only after SoundCtl.Initialize has finished.
        bgmCtl = new BgmCtl(this.gameObject);
        seCtl = new SeCtl(this.gameObject);

        yield return PrepearAsync();

        // A null or empty startSceneName ends start-up without entering a scene.
        if (!string.IsNullOrEmpty(this.startSceneName))
        {
			Func<SceneBase, IObservable<SceneBase>> sceneInStream = null;
            // WhiteOut and BlackOut select the same overlay fade-in; any other effect passes a
            // null stream to Jump.
            switch (this.sceneChangeEffect)
            {
                case SceneChangeAction.Effect.WhiteOut:
                    sceneInStream = (newScene) => fadePlaneCtl.fadePlaneOverlay.FadeInObservable(FadePlaneCtl.defaultFadeTime).Select(_ => newScene);
                    break;
                case SceneChangeAction.Effect.BlackOut:
                    sceneInStream = (newScene) => fadePlaneCtl.fadePlaneOverlay.FadeInObservable(FadePlaneCtl.defaultFadeTime).Select(_ => newScene);
                    break;
            }
            // Start waits for the Jump stream to complete, so the done log appears only after
            // that.
            yield return sceneCtl.Jump(null, this.startSceneName, null, null, sceneInStream).StartAsCoroutine();
        }

        Debug.Log("main.Start() done");
    }

    /// <summary>
    /// アセットバンドル初期化前の準備
    /// </summary>
    protected virtual IEnumerator PrepearInitializeAssetBundleAsync()
    {
        yield break;
    }

    /// <summary>
    /// アセットバンドル管理の初期化
    /// </summary>
    public virtual IEnumerator InitializeAssetBundleManager()
    {
        yield break;
    }

    /// <summary>
    /// 開始時の全準備完了を待つ
    /// </summary>
    protected virtual IEnumerator PrepearAsync()
    {
        yield break;
    }

    /// <summary>
    /// ResourceCtl and busyEffectCtl are null-checked, but animCtl is used directly; Start assigns
    /// it before its first yield.
    /// </summary>
    protected void Update()
    {
        if (ResourceCtl.instance != null)
        {
            ResourceCtl.instance.Update();
        }
        if (busyEffectCtl != null)
        {
            busyEffectCtl.Update();
        }
        animCtl.Update();
    }

    protected void LateUpdate()
    {
        inputCtl.LateUpdate();
    }

    public Dictionary<string, Camera> GetCommonCameraDict()
    {
        return this.GetComponentDict<Camera>();
    }

	/// <summary>
	/// 待ち受けスタックを使ってインタフェースを制御
	/// </summary>
	private StackState<bool> mLockState = new StackState<bool>(16);

	/// <summary>
	/// The EventLock child; its activeSelf is what isLockEventSystem reports.
	/// </summary>
	GameObject mEventSystemGameObject;
	/// <summary>
	/// Kept so that ResetEventSystem can dispose it. Otherwise, an older subscription would keep
	/// driving the object after a reset.
	/// </summary>
	IDisposable mEventSystemSubscription;
    /// <summary>
    /// Clears all lock levels and reattaches the lock object; a reset replaces the subscription
    /// made by the one before.
    /// </summary>
    protected void ResetEventSystem()
    {
        this.mLockState.Clear();
        mEventSystemGameObject = this.childDict["EventLock"].gameObject;
        mEventSystemGameObject.SetActive(false);
        // The object and the state both start inactive, so a reset leaves the lock off.
        this.mLockState.state.Value = false;
        if (mEventSystemSubscription != null) mEventSystemSubscription.Dispose();
        mEventSystemSubscription = this.mLockState.state.Subscribe((bool active) => mEventSystemGameObject.SetActive(active));
    }

    public static int lockEventSystemLevel
    {
        get
        {
            return instance.mLockState.Count;
        }
    }

    /// <summary>
    /// Pushes a level, sets it to locked and returns its id. Pair each call with
    /// PopLockEventSystem(id), as Share does around its capture.
    /// </summary>
    public static int LockEventSystem()
    {
        int state = instance.mLockState.Push();
        instance.mLockState.Value = true;
        return state;
    }

	/// <summary>
	/// Same as LockEventSystem, but returns the IDisposable from PushHandle instead of an id.
	/// </summary>
	public static IDisposable LockEventSystemHandle()
	{
		IDisposable handle = instance.mLockState.PushHandle ();
		instance.mLockState.Value = true;
		return handle;
	}

    /// <summary>
    /// Also pushes a new level, but sets it to false while earlier levels stay on the stack. Pop it
    /// with the returned id.
    /// </summary>
    public static int UnlockEventSystem()
    {
        int state = instance.mLockState.Push();
        instance.mLockState.Value = false;
        return state;
    }

	public static IDisposable UnlockEventSystemHandle()
	{
		IDisposable handle = instance.mLockState.PushHandle ();
		instance.mLockState.Value = false;
		return handle;
	}

    /// <summary>
    /// The default id of -1 is passed to Pop unchanged.
    /// </summary>
    public static void PopLockEventSystem(int id = -1)
    {
        instance.mLockState.Pop(id);
    }

    /// <summary>
    /// StackTrace(false) omits file and line data. The result has one method name per line,
    /// innermost first, beginning with GetCallStackStrings itself.
    /// </summary>
    public static string GetCallStackStrings()
    {
        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(false);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (var sframe in st.GetFrames())
        {
            sb.Append(sframe.GetMethod().Name);
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>
    /// イベントシステムロック中判定
    /// </summary>
    public static bool isLockEventSystem
    {
        get
        {
            // Reports the EventLock object's own active flag, not the stack depth.
            return instance.mEventSystemGameObject.activeSelf;
        }
    }

    /// <summary>
    /// 最初からリセット
    /// </summary>
    public virtual void Reset()
    {
        // Starts ResetAsync without waiting, so this returns before the reset is done.
        ResetAsync().ToObservable().StartAsCoroutine();
    }

    /// <summary>
    /// 最初からリセット
    /// </summary>
    IEnumerator ResetAsync()
    {
        // Order of steps: remove scenes, reset the lock, free unused assets and collect garbage,
        // wait for ResourceCtl, reinitialize it, then jump to startSceneName.
        sceneCtl.RemoveAll();

        ResetEventSystem();

		Resources.UnloadUnusedAssets ();
		GC.Collect ();

        // アセットバンドルのアンロード
        if (ResourceCtl.instance != null)
        {
			// Polls once per frame so that ResourceCtl is reinitialized only when it is not busy.
			while (ResourceCtl.instance.isBusy) {
				yield return null;
			}
            yield return ResourceCtl.instance.Initialize();
        }

		Func<SceneBase, IObservable<SceneBase>> sceneInStream = null;
		// The jump is started but not awaited, and it receives a null fade-in stream.
		sceneCtl.Jump (null, this.startSceneName, null, null, sceneInStream).StartAsCoroutine ();
    }

    /// <summary>
    /// Clears the plane's color before handing off to plane.WhiteOut; BlackOut does the same with
    /// plane.BlackOut.
    /// </summary>
    public static void WhiteOut(float time = FadePlaneCtl.defaultFadeTime)
    {
        var plane = fadePlaneCtl.fadePlaneOverlay;
        plane.color = Color.clear;
        plane.WhiteOut(time);
    }

    public static void BlackOut(float time = FadePlaneCtl.defaultFadeTime)
    {
        var plane = fadePlaneCtl.fadePlaneOverlay;
        plane.color = Color.clear;
        plane.BlackOut(time);
    }

    public static void FadeIn(float time = FadePlaneCtl.defaultFadeTime)
    {
        fadePlaneCtl.fadePlaneOverlay.FadeIn(time);
    }

    public static bool IsFading()
    {
        return fadePlaneCtl.fadePlaneOverlay.isBusy;
    }

    /// <summary>
    /// アクションが登録されているかチェックして動作する
    /// </summary>
    public static void TryAction(Action action)
    {
        // A null action is skipped; an exception thrown by the action propagates to the caller.
        // The generic overloads behave the same way.
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// アクションが登録されているかチェックして動作する(1引数)
    /// </summary>
    public static void TryAction<T>(Action<T> action, T param)
    {
        if (action != null)
        {
            action(param);
        }
    }

    /// <summary>
    /// アクションが登録されているかチェックして動作する(2引数)
    /// </summary>
    public static void TryAction<T1, T2>(Action<T1, T2> action, T1 param1, T2 param2)
    {
        if (action != null)
        {
            action(param1, param2);
        }
    }

    /// <summary>
    /// 非同期サブスクリプションを解除
    /// </summary>
    public static void TryDispose(ref IDisposable disposable)
    {
        // Because the reference is passed by ref, the caller's field is nulled, so a second call
        // does nothing.
        if (disposable != null)
        {
            disposable.Dispose();
            disposable = null;
        }
    }

    /// <summary>
    /// 登録されていたら削除する
    /// </summary>
    public static void TryDestroy(ref GameObject gameObject)
    {
        if (gameObject != null)
        {
            // Unity defers Destroy to the end of the frame, but the caller's reference is nulled
            // at once.
            GameObject.Destroy(gameObject);
            gameObject = null;
        }
    }

    /// <summary>
    /// 引数のデフォルト値を作る
    /// </summary>
    public static Dictionary<string, object> ApplyDefalutArgument(object argument, Dictionary<string, object> defaultDict)
    {
        //引数がなければDefault返す
        if (argument == null)
        {
            // Returns a copy, so callers cannot change defaultDict through the result.
            return new Dictionary<string, object>(defaultDict);
        }

        //値を上書きしてもロジック的に邪魔にならないように新しく作る
        var targetDict = new Dictionary<string, object>(argument as Dictionary<string, object>);
        // Caller values win and defaults fill only missing keys. Example: argument {hp: 5} with
        // defaults {hp: 1, mp: 2} gives {hp: 5, mp: 2}. A non-null argument that is not a
        // Dictionary<string, object> becomes null in the cast, and the copy constructor throws
        // ArgumentNullException.
        foreach (var pair in defaultDict)
        {
            object value;
            if (!targetDict.TryGetValue(pair.Key, out value))
            {
                targetDict[pair.Key] = pair.Value;
            }
        }
        return targetDict;
    }
}
