/*
 * Drives startup, reset and global settings for the game on top of main. Awake sets the frame
 * rate, save/load and sprite-deformer sorting-layer hooks. InitializeAssetBundleManager reads app
 * info to build the bundle loader's URL. PrepearAsync wires cameras, canvases and the progress
 * bar, then caches bundles, starts Lua initialization without waiting, and loads static resources.
 * mainSettings connects those two paths: LoadStaticResources sets it, InitializeLuaScriptAsync
 * waits for it, and ReleaseAllResources clears it so that Reset's Reboot reruns both paths against
 * fresh settings. The class also holds the system save data, volume mapping, URL helpers and the
 * touch-particle swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using SLua;
using UniRx;
using Demo;

public class m : main {
	public SystemSaveData systemSaveData;
	public SoSystemSettings mainSettings;
	public LuaMessageTable messageTable;
	public Camera eventCamera;
	public Camera uiCamera;
	/// <summary>
	/// The touch particle found at startup; ChangeParticle falls back to it and parents
	/// replacements under its parent, while mParticleTouch is whichever one is emitting now.
	/// </summary>
	ParticleTouch mParticleTouchDefault;
	ParticleTouch mParticleTouch;

	/// <summary>
	/// Shared by the progress handler, which resets Length to 0 before each format.
	/// </summary>
	System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

	static m() {
		Debug.Log("called static m.m()");
	}

	private void Awake() {
		Application.targetFrameRate = 60;
		SaveDataCtl.InitializeSaveLoad();

		// Copies the prefab's spriteSortingLayer ID onto the MeshRenderer of every SpriteDeformer
		// beneath it.
		RootObjectBase.onUpdateSortingLayer = (RootObjectBase prefab) => {
			Medvedya.SpriteDeformerTools.SpriteDeformer[] SpriteDeformers = prefab.GetComponentsInChildren<Medvedya.SpriteDeformerTools.SpriteDeformer>();
			foreach(Medvedya.SpriteDeformerTools.SpriteDeformer SpriteDeformer in SpriteDeformers) {
				SpriteDeformer.meshRender.sortingLayerID = prefab.spriteSortingLayer;
			}
		};
		// Sets the layer by name on each deformer renderer, then stores the ID Unity resolved back
		// into the prefab; with no deformers, spriteSortingLayer is left unchanged.
		RootObjectBase.onSetSortingLayerName = (RootObjectBase prefab, string name) => {
			Medvedya.SpriteDeformerTools.SpriteDeformer[] SpriteDeformers = prefab.GetComponentsInChildren<Medvedya.SpriteDeformerTools.SpriteDeformer>();
			foreach(Medvedya.SpriteDeformerTools.SpriteDeformer SpriteDeformer in SpriteDeformers) {
				SpriteDeformer.meshRender.sortingLayerName = name;
				prefab.spriteSortingLayer = SpriteDeformer.meshRender.sortingLayerID;
			}
		};
	}

	protected override IEnumerator PrepearInitializeAssetBundleAsync() {
		mainCamera.backgroundColor = Color.black;
		yield break;
	}

	public static string assetBundleServerUrl = "https://s3-ap-northeast-1.amazonaws.com/example-studio.ikaitanbouki/";
	/// <summary>
	/// Read on every access, so it reflects any abUrl override made during
	/// InitializeAssetBundleManager.
	/// </summary>
	public static string assetBundleUrl {
		get { return assetBundleServerUrl + "AssetBundles/"; }
	}
	/// <summary>
	/// Built once from the initial server URL, so a later abUrl override does not move the app info
	/// location.
	/// </summary>
	public static string appInfosUrl = assetBundleServerUrl + "AppInfos/appInfos.json";
	public AppInfoCtl appInfoCtl { get; protected set; }

	/// <summary>
	/// Example: with abUrl empty and abNumber 3, the URL becomes the server URL plus
	/// "AssetBundles/3/", then the platform name and "/"; a negative abNumber skips the numbered
	/// folder.
	/// </summary>
	public override IEnumerator InitializeAssetBundleManager() {
		ResourceCtl loadInterface = null;
		appInfoCtl = new AppInfoCtl(ConvertUrl(appInfosUrl));
		yield return appInfoCtl.StartupAsync();
		AppInfo appInfo = appInfoCtl.GetAppInfo();
			if(!string.IsNullOrEmpty(appInfo.abUrl))
		{
			// This has to happen before the assetBundleUrl property is read below, otherwise the
			// default server would be used.
			assetBundleServerUrl = appInfo.abUrl;
		}

		// This local shadows the static property; only the loader built here gets the numbered,
		// per-platform path.
		string assetBundleUrl = m.assetBundleUrl;
		if(0 <= appInfo.abNumber) {
			assetBundleUrl = System.IO.Path.Combine(assetBundleUrl, appInfo.abNumber.ToString());
		}
		if(!assetBundleUrl.EndsWith("/")) { assetBundleUrl += "/"; }
		assetBundleUrl = assetBundleUrl + AppUtil.GetPlatformName() + "/";
		loadInterface = new ResourceLoadWWWOwnCache(assetBundleUrl);
		if(!string.IsNullOrEmpty(appInfoCtl.appInfos.infoServerUrl)) {
			// urlTop feeds urlNews, urlAgreement, urlPolicy, urlCommercial and urlLicense.
			urlTop = appInfoCtl.appInfos.infoServerUrl;
		}
		if(loadInterface != null) {
			yield return loadInterface.Initialize();
			// The callback is attached only after Initialize has finished.
			loadInterface.errorCallBack = ResourceErrorCallback;
		}
	}

	/// <summary>
	/// Waits until any dialog already showing is closed, shows the error dialog, polls every frame
	/// until button_error is clicked, then hides it.
	/// </summary>
	IEnumerator ResourceErrorCallback(string message) {
		GameObject goErrorDialog = childDict["ErrorMessage"].gameObject;
		while(goErrorDialog.activeSelf) {
			yield return null;
		};
		bool busy = true;
		goErrorDialog.SetActive(true);
		WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_error"), WindowSetting.SePattern.Decide, () => {
			busy = false;
		});
		while(busy) {
			yield return null;
		}
		goErrorDialog.SetActive(false);
	}

	public static readonly string urlFaq = "https://www.studio.example/ikaitanboukiqa";
	public static readonly string urlContact = "https://www.studio.example/contact";

	public static string urlNews { get { return urlTop + "infomation/index.html"; } }
	public static readonly string urlOfficial = "https://www.studio.example/ikaitanbouki";
	public static string urlAgreement { get { return urlTop + "help/terms_of_service.html"; } }
	public static string urlPolicy { get { return urlTop + "help/privacy_policy.html"; } }
	public static string urlCommercial { get { return urlTop + "help/specific_trade.html"; } }
	public static readonly string urlTwitter = "https://twitter.com/Example_Studio";
	public static readonly string urlGoods = "https://suzuri.jp/example_studio";
	public static readonly string urlFacebook = "https://www.facebook.com/examplestudio";
	public static string urlLicense { get { return urlTop + "help/license.html"; } }

	public static string urlTop = "http://infomation.studio.example/ikaitanbouki/";

	public static bool isLuaInitialized = false;

	/// <summary>
	/// After SLua starts, these entries are set to nil in Lua's io table, so scripts cannot call
	/// those io functions.
	/// </summary>
	static readonly string[] ioDisableFunctions = { "input", "output", "open", "close", "read", "write", "tmpfile" };

	public static TakosanDemo takosanDemo {
		get { return TakosanDemo.instance; }
	}
	/// <summary>
	/// The main camera renders to a texture shown through the RawImage, and the crossfade overlay
	/// shows the crossfade camera's texture.
	/// </summary>
	protected override IEnumerator PrepearAsync() {
		uiCamera = GetComponentInChildren<Camera>("CameraUI");

		var crossFadeCamera = crossFade.crossFadeCamera;
		Lib.AlphaBlend screenOverlay = crossFade.screenOverlay;
		screenOverlay.texture = crossFadeCamera.targetTexture;

		RawImage mainImage = GetComponentInChildren<RawImage>("RawImage");
		mainImage.texture = mainCamera.targetTexture;

		eventCamera = GetComponentInChildren<Camera>("CameraFinish");
		// Before each new scene prepares, its screen-space-camera canvases are switched to world
		// space and bound to eventCamera.
		sceneCtl.onPreparePrepareAsync += (SceneBase newScene) => {
			foreach(var canvasItem in newScene.GetComponentDict<Canvas>()) {
				Canvas canvas = canvasItem.Value;
				if (canvas.renderMode == RenderMode.ScreenSpaceCamera) {
					canvas.renderMode = RenderMode.WorldSpace;
					canvas.worldCamera = eventCamera;
				}
			}
		};

		saving = busyEffectCtl.Entry(childDict["Saving"].gameObject);

		progressCtl = GetComponent<ProgressController>();
		progressCtl.onStart.AddListener(() => {
			childDict["ProgressBar"].gameObject.SetActive(true);
		});
		// A rate of 0.5 scales the gauge to half width and shows "50.0%".
		progressCtl.onValueChanged.AddListener((float rate) => {
			GetComponentInChildren<Image>("ImageProgressGage").transform.localScale = new Vector3(rate, 1, 1);
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("{0:0.0}%", rate * 100f);
			GetComponentInChildren<Text>("TextProgress").text = stringBuilder.ToString();
		});
		progressCtl.onComplete.AddListener(() => {
			// Waits one frame plus 0.1 s before hiding, so the final value stays on screen
			// briefly.
			Observable.NextFrame().Delay(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
			{
				childDict["ProgressBar"].gameObject.SetActive(false);
			});
		});

		yield return TakosanDemo.Initialize();

		yield return CacheAll();
		// Started without waiting, so it runs alongside LoadStaticResources; it stalls until that
		// call sets mainSettings. It also re-initializes the progressCtl that CacheAll has just
		// used.
		InitializeLuaScriptAsync().ToObservable().StartAsCoroutine();
		yield return LoadStaticResources();
		yield return BackupCtl.StaticInitialize();

		mParticleTouch = instance.GetComponentInChildren<ParticleTouch>("ParticleTouch");
		mParticleTouchDefault = mParticleTouch;

		InitializeWebView();

		takosanDemo.ReleaseAll();
	}

	/// <summary>
	/// Applies only when the loader is a ResourceLoadWWWOwnCache. The dialog, background and
	/// progress start appear on the first progress callback, so nothing shows if that callback
	/// never runs.
	/// </summary>
	public IEnumerator CacheAll() {
		if(ResourceCtl.instance.GetType() != typeof(ResourceLoadWWWOwnCache)) { yield break; }
		bool openBottom = false;
		if(takosanDemo.isBottomOpen) { openBottom = true; takosanDemo.BeginGenerate(); }
		progressCtl.Initialize(1);
		progressCtl.processMax = 1;
		GameObject goDialog = childDict["DownloadingAssetBundles"].gameObject;
		GameObject goBg = childDict["DownloadingBg"].gameObject;
		yield return  ((ResourceLoadWWWOwnCache)ResourceCtl.instance).CacheAll(
			(rate, count, all) => {
				if(!goDialog.activeSelf)
				{
					goDialog.SetActive(true);
					goBg.SetActive(true);
					progressCtl.Start();
				}
				// The generate interval moves linearly from the default at rate 0 to 0.3 at rate
				// 1; at rate 0.5 it sits halfway between them.
				takosanDemo.generateInterval = TakosanDemo.defaultGenerateInterval + (0.3f - TakosanDemo.defaultGenerateInterval) * rate;
				progressCtl.rate = rate;
				GetComponentInChildren<Text>("text_assetCount").text = "(" + count + "/" + all + ")";
			},
			new string[] { // 利用を優先するもの（同一ファイルの場合の優先順位が高い）
				"^searchmap/animation/9\\d{2}",
				"^searchmap/data/mapevent/9\\d{2}",
				"^searchmap/prefab", // なにより優先する
				"^searchmap/prefabscene/9\\d{2}",
			},
			new string[] { // ダウンロードスルーファイル
				"^searchmap/prefab/effect",
			}
		);
		if(goDialog.activeSelf)
		{
			goDialog.SetActive(false);
			goBg.SetActive(false);
			progressCtl.Complete();
		}
		// Demo generation is released only if it was started here.
		if(openBottom) { takosanDemo.ReleaseAll(); }
	}

	/// <summary>
	/// The SLua server is created only on the first run, when isLuaInitialized is false. Later
	/// runs, such as Reboot, reuse the existing state and only reload and rerun main and main_pack.
	/// </summary>
	IEnumerator InitializeLuaScriptAsync() {
		progressCtl.Initialize(1);
		progressCtl.processMax = 1;

		if(!isLuaInitialized) {
			progressCtl.EntryProcess(10, InitializeSluaAsync);
		}

		string mainLua = null;
		string mainPackLua = null;

		progressCtl.EntryProcess(2, ResourceCtl.instance.LoadAssetBundleAssetAsync<UnityEngine.TextAsset>(
			"Main", "main", (TextAsset textAsset) => {
				mainLua = textAsset.text;
			}
		));
		progressCtl.EntryProcess(2, ResourceCtl.instance.LoadAssetBundleAssetAsync<UnityEngine.TextAsset>(
			"Main", "main_pack", (TextAsset textAsset) => {
				mainPackLua = textAsset.text;
			}
		));
		// Both text assets must have loaded before their strings are run below.
		progressCtl.StartProcess();
		while(!progressCtl.completed) {
			yield return null;
		}

		// Set by LoadStaticResources and cleared by ReleaseAllResources.
		while(mainSettings == null) { yield return null; }

		if(!isLuaInitialized) {
			string initRequire = @"
require 'TablePersistence'
import ""UnityEngine""
if not UnityEngine.GameObject then
	error(""Click Make/All to generate lua wrap file"")
end

math.randomseed(os.clock())
";
			// Loads TablePersistence, imports UnityEngine, raises a Lua error if the generated
			// wrappers are absent, and seeds math.random from os.clock.
			lua.luaState.doString(initRequire, "init");
		}

		Debug.Log("execute main");
		// main runs before main_pack, which runs in the same Lua state after it.
		lua.luaState.doString(mainLua, "main.lua");
		Debug.Log("execute main_pack");
		lua.luaState.doString(mainPackLua, "main_pack.lua");


		Debug.Log("execute resetSaveData");
		// The Lua reset builds a fresh state; the SaveDataCtl load that follows replaces it with
		// the main, pcs and bgm save files.
		lua.luaState.getFunction("resetSaveData").call();
		// The saved progress, where there is one, replaces the fresh state.
		SaveDataCtl.LoadSaveData(new List<SaveDataCtl.SaveFile>() { SaveDataCtl.mainSaveFile, SaveDataCtl.pcsSaveFile, SaveDataCtl.bgmSaveFile });

		Debug.Log("LuaCtl.Initialize");
		LuaCtl.Initialize(lua.luaState);

		Debug.Log("get messageTable");
		// Must come after main and main_pack have run, because it reads their global messageTable.
		messageTable = new LuaMessageTable(lua.luaState.getTable("messageTable"));
		Debug.Log("script initialized");

		// Set last, so a run that fails partway will rebuild SLua on the next try.
		isLuaInitialized = true;
	}

	/// <summary>
	/// Assigns the new LuaSvr through the lua property into LuaCtl. It maps init percent p to
	/// handle.rate, so 40 becomes 0.4. It polls each frame until the completion callback has
	/// removed the io functions.
	/// </summary>
	IEnumerator InitializeSluaAsync(ProgressController.Handle handle) {
		bool completedLua = false;
		lua = new LuaSvr();
		lua.init((int p) => {
			Debug.Log("lua init..." + p + "%");
			handle.rate = p / 100f;
		}, () => {
			SLua.LuaTable ioLuaTable = lua.luaState.getTable("io");
			foreach(string key in ioDisableFunctions) {
				ioLuaTable[key] = null;
			}
			completedLua = true;
		});

		while(!completedLua) {
			yield return null;
		}
	}

	// Update is called once per frame
	void Update () {
		base.Update();
	}

	/// <summary>
	/// Runs inside nowLoading.Busy(), which is disposed when the block exits. The audio mixer must
	/// be registered first, because ApplySystemSettings looks up "GameAudioMixer" from the settings
	/// callback.
	/// </summary>
	public IEnumerator LoadStaticResources() {
		using(nowLoading.Busy()) {
			yield return audioMixerCtl.EntryAssetBundleAudioMixer("Main");
			yield return seCtl.EntryBank("se/system");
			yield return ResourceCtl.instance.LoadAssetBundleAssetAsync(
				"Main", "SoSystemSettings", (SoSystemSettings _mainSettings) => {
					mainSettings = _mainSettings;
					// The settings' string becomes the AES password before the system save data is
					// loaded.
					AesCryptgraphy.password = mainSettings.rstring;

					LoadSystemSaveData();
					ApplySystemSettings();
				});
			yield return SearchMap.StaticInitialize();
		}
	}

	public void DebugPrint() {
		Debug.Log("DebugPrint!");
	}

	readonly string systemSettingsPath = "savedata/systemSettings.json";

	public void SaveSystemSaveData() {
		PersistentFile.SaveJson(systemSaveData, systemSettingsPath);
	}

	/// <summary>
	/// Returns true if the JSON file loaded. Otherwise it builds defaults with the bgm and se
	/// volumes from mainSettings and returns false, so mainSettings must already be set.
	/// </summary>
	public bool LoadSystemSaveData() {
		if(PersistentFile.LoadJson(systemSettingsPath, out systemSaveData)) {
			return true;
		} else {
			systemSaveData = new SystemSaveData();
			systemSaveData.volume.bgm = mainSettings.volumeDefault.bgm;
			systemSaveData.volume.se = mainSettings.volumeDefault.se;
			return false;
		}
	}

	/// <summary>
	/// Deleting the file makes the reload fall back to defaults; the mixer and message speed change
	/// only when ApplySystemSettings is called.
	/// </summary>
	public void ResetSystemSaveData() {
		PersistentFile.Remove(systemSettingsPath);
		LoadSystemSaveData();
	}

	public void ApplySystemSettings() {
		var audioMixer = audioMixerCtl.audioMixerDict["GameAudioMixer"];
		audioMixer.SetFloat("BgmVolume", SliderValueToVolume(systemSaveData.volume.bgm));
		audioMixer.SetFloat("SeVolume", SliderValueToVolume( systemSaveData.volume.se));

		// messageSpeed is an index into messageSpeedRate, so it must be within that array's
		// bounds.
		Message.globalSpeedRate = mainSettings.messageSpeedRate[systemSaveData.messageSpeed];
	}

	static readonly float volumeMin = -80;
	static readonly float volumeMax = 0;
	/// <summary>
	/// Maps a 0..1 slider through 1-(1-s)^2 onto -80..0 dB. Slider 0.5 gives inv 0.5 and modify
	/// 0.75, so the result is -80 + 80*0.75 = -20 dB; 0 gives -80 and 1 gives 0.
	/// </summary>
	public static float SliderValueToVolume(float slider)
	{
		float inv = 1 - slider;
		float modify = 1 - inv * inv; ////指数関数的な音量変化をさせる。
		return volumeMin + (volumeMax - volumeMin) * modify;
	}
	/// <summary>
	/// The inverse of SliderValueToVolume: -20 dB gives rate 0.75, then 1 - sqrt(0.25) = 0.5. A
	/// volume above 0 makes the square root's argument negative, and Mathf.Sqrt returns NaN.
	/// </summary>
	public static float VolumeToSliderValue(float volume)
	{
		float rate = (volume - volumeMin) / (volumeMax - volumeMin);
		return 1 - Mathf.Sqrt(1 - rate);
	}

	public static ParticleTouch particleTouch {
		get { return instance.mParticleTouch; }
	}

	/// <summary>
	/// Hides main.instance; it is null when the base instance is not an m.
	/// </summary>
	public new static m instance {
		get { return main.instance as m; }
	}

	/// <summary>
	/// Stored in LuaCtl.lua, so this class and LuaCtl share one LuaSvr.
	/// </summary>
	public static SLua.LuaSvr lua {
		get { return LuaCtl.lua; }
		set { LuaCtl.lua = value; }
	}

	public ProgressController progressCtl { get; protected set; }

	public static SoSystemSettings.TicketCount ticketSettings { get { return instance.mainSettings.ticket; } }

	public static string GetMessage(string category, string id) {
		return instance.messageTable.GetMessage(category, id);
	}
	public static LuaTable GetMessageTable(string category, string id) {
		return instance.messageTable.GetMessageTable(category, id);
	}

	public void CameraReset() {
		CameraPlay("Normal");
		UiCameraPlay("Normal");
	}

	/// <summary>
	/// The Animator is enabled before playing, and the completion callback is empty.
	/// </summary>
	public Animator CameraPlay(string stateName) {
		Animator animator = mainCamera.GetComponent<Animator>();
		animator.enabled = true;
		animCtl.Play(animator, stateName, () => {});
		return animator;
	}

	public Animator UiCameraPlay(string stateName) {
		Animator animator = uiCamera.GetComponent<Animator>();
		animator.enabled = true;
		animCtl.Play(animator, stateName, () => {});
		return animator;
	}

	public static BusyEffectCtl.BusyEffect saving;

	/// <summary>
	/// Starts ResetAsync as a coroutine and returns without waiting for it.
	/// </summary>
	public override void Reset() {
		ResetAsync().ToObservable().StartAsCoroutine();
	}
	/// <summary>
	/// Everything is released first, then Lua and static resources are reloaded, and only then is
	/// the start scene entered with a white-out.
	/// </summary>
	private IEnumerator ResetAsync() {
		yield return ReleaseAllResources();
		yield return Reboot();
		sceneCtl.Jump(null, startSceneName, null, SceneCtl.Effect.WhiteOut).StartAsCoroutine();
	}

	/// <summary>
	/// Waits until the loader is idle before tearing down. mainSettings is cleared so that a rerun
	/// of Lua initialization waits for freshly loaded settings. The audio controllers are released
	/// before the loader is re-initialized, and unused assets are unloaded and GC run one frame
	/// later.
	/// </summary>
	public IEnumerator ReleaseAllResources() {
		if(ResourceCtl.instance != null)
		{
			while(ResourceCtl.instance.isBusy) { yield return null; }
		}
		mainSettings = null;

		if(Adv.instance != null) {
			Adv.instance.Dispose();
		}
		Adv.Destroy();
		TutorialArrow.Destroy();

		sceneCtl.RemoveAll();
		ResetEventSystem();

		FlushLuaStateCache();

		seCtl.ReleaseAllResources();
		bgmCtl.ReleaseAllResources();
		audioMixerCtl.ReleaseAllResources();
		if(ResourceCtl.instance != null) {
			yield return ResourceCtl.instance.Initialize();
		}
		yield return null;
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Runs Lua initialization and static resource loading concurrently and finishes when both have
	/// completed.
	/// </summary>
	public IEnumerator Reboot(SceneBase scene = null) {
		yield return Observable.WhenAll(
			InitializeLuaScriptAsync().ToObservable(),
			LoadStaticResources().ToObservable()
		).StartAsCoroutine();
	}

	/// <summary>
	/// A negative ticketMin replaces both bounds with the settings' movie range and ignores the
	/// passed ticketMax; for example, -1 with movieMin 1 and movieMax 3 yields 1, 2 or 3.
	/// </summary>
	public int GetTicketByWatchMovie(int ticketMin, int ticketMax) {
		if(ticketMin < 0) {
			ticketMin = this.mainSettings.ticket.movieMin;
			ticketMax = this.mainSettings.ticket.movieMax;
		}
		// The int overload of Random.Range excludes its upper bound, so ticketMax + 1 lets ticketMax
		// come up too.
		return UnityEngine.Random.Range(ticketMin, ticketMax + 1);
	}

	/// <summary>
	/// Gives "1 - 3" for a range, or a single number such as "2" when both bounds are equal.
	/// </summary>
	public string GetTicketByWatchMovieString() {
		if(this.mainSettings.ticket.movieMin != this.mainSettings.ticket.movieMax) {
			return string.Format("{0} - {1}", this.mainSettings.ticket.movieMin, this.mainSettings.ticket.movieMax);
		} else {
			return this.mainSettings.ticket.movieMin.ToString();
		}
	}

	public static void FlushLuaStateCache() {
		SearchMapPlayerInfo.FlushCache();
		Gear.FlushCache();
	}

	WebView webView;
	public void InitializeWebView() {
		webView = GetComponentInChildren<WebView>("WebView");
	}
	public IEnumerator OpenUrl(string url) {
		return webView.OpenUrlAsync(ConvertUrl(url));
	}

	/// <summary>
	/// Appends "?" followed by year, month, day, the AM/PM designator, 12-hour hour and minute, so
	/// the resulting URL changes every minute.
	/// </summary>
	public static string ConvertUrl(string url) {
		return url + "?" + DateTime.Now.ToString("yyyyMMddtthhmm");
	}

	public void SetLutTexture(string cameraName, Texture2D lutTexture)
	{
		// A null LUT is ignored; the effect is found by the camera's name among this object's
		// children.
		if(lutTexture == null) { return; }
		AmplifyColorEffect amplifyColor = instance.GetComponentInChildren<AmplifyColorEffect>(cameraName);
		amplifyColor.LutTexture = lutTexture;
	}
	public void SetLutTexture(Camera camera, Texture2D lutTexture) {
		SetLutTexture(camera.name, lutTexture);
	}

	/// <summary>
	/// Each opener waits one frame; the first two hand the URL to the system through
	/// Application.OpenURL, while the rest load it in the in-app web view with the timestamp query.
	/// </summary>
	public static IEnumerator OpenTwitter() { yield return null; Application.OpenURL(urlTwitter); }
	public static IEnumerator OpenOfficial() { yield return null; Application.OpenURL(urlOfficial); }
	public static IEnumerator OpenLicense() { yield return null; yield return instance.OpenUrl(urlLicense); }
	public static IEnumerator OpenNews() { yield return null; yield return instance.OpenUrl(urlNews); }
	public static IEnumerator OpenAgreement() { yield return null; yield return instance.OpenUrl(urlAgreement); }
	public static IEnumerator OpenPolicy() { yield return null; yield return instance.OpenUrl(urlPolicy); }
	public static IEnumerator OpenCommercial() { yield return null; yield return instance.OpenUrl(urlCommercial); }

	/// <summary>
	/// Whichever particle is emitting is stopped first. Passing null restores the default one.
	/// Otherwise the given object is placed at the local origin under the default's parent, takes
	/// the default's camera, starts emitting and is cleared, so it must carry a ParticleTouch.
	/// </summary>
	public void ChangeParticle(GameObject gameObject) {
		if(gameObject == null) { // 元に戻す
			if(mParticleTouch != null) {
				mParticleTouch.isEmit = false;
			}
			mParticleTouch = mParticleTouchDefault;
			mParticleTouch.isEmit = true;
		} else {
			if(mParticleTouch != null) {
				mParticleTouch.isEmit = false;
			}
			gameObject.transform.SetParent(mParticleTouchDefault.transform.parent, false);
			gameObject.transform.localPosition = Vector3.zero;
			mParticleTouch = gameObject.GetComponent<ParticleTouch>();
			mParticleTouch.camera = mParticleTouchDefault.camera;
			mParticleTouch.isEmit = true;
			mParticleTouch.Clear();
		}
	}
}
