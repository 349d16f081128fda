/*
 * Runs one echo event scene: a coroutine prepares the scene, plays its Lua-scripted event, then
 * returns to the previous scene. PrepareAsync waits for Lua and the adventure system, loads and
 * runs the event's Lua chunk, creates scene root 0 and calls the Lua "prepare" event. StartAsync
 * then runs the start effect, the "start" event, the end effect and event close, in that order.
 * Lua event code calls EntryObject and GetObject, which place prefabs under, and look objects up
 * in, the current numbered scene root.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UniRx;

/// <summary>
/// エコーシーン
/// </summary>
public class EchoScene : SceneBase
{
	/// <summary>
	/// The one live EchoScene; PrepareAsync destroys any later component while this is set, and
	/// OnDestroy clears it.
	/// </summary>
	public static EchoScene instance;

	#region シーン処理
	// static default argument.
	#region デフォルトパラメータ

	/// <summary>
	/// デフォルトパラメータ
	/// </summary>
	private static Dictionary<string, object> sDefaultArgument = new Dictionary<string, object>()
	{
		{ "eventName", string.Empty },
	};
	#endregion

	public string sceneName = "ec000";

	public override System.Collections.IEnumerator PrepareAsync()
	{
		if(instance != null)
		{
			GameObject.Destroy(this);
			yield break;
		}
		instance = this;

		// LUAの初期化待ち
		while(!m.isLuaInitialized)
		{
			yield return null;
		}

		// アドベンチャーの初期化
		yield return Adv.Initialize();

		transformSceneRoot = this.childDict["scene"];

		// 引き数無しならデフォルトパラメータを設定する.
		if (this.argument == null)
		{
			// With no argument, the shared default entry is set to this component's sceneName
			// ("ec000" unless changed) so that it can supply eventName.
			sDefaultArgument["eventName"] = this.sceneName;
		}
		Dictionary<string, object> argumentDict = main.ApplyDefalutArgument(this.argument, sDefaultArgument);
		// The resolved event name is also the asset name loaded from the "echo/event" bundle and
		// the Lua chunk name, e.g. "ec000" runs as "ec000.lua".
		this.sceneName = (string)argumentDict["eventName"];

		// シーンのイベントをロードして実行
		yield return ResourceCtl.instance.LoadAssetBundleAssetAsync("echo/event", this.sceneName, new System.Action<TextAsset>((textAsset) =>
		{
			// Lua の実行
			m.lua.luaState.doString(textAsset.text, this.sceneName + ".lua");
		}));

		// Root 0 must exist before the prepare event because EntryObject parents new objects to
		// currentSceneRoot by default.
		SetCurrentScene(0);

		// prepareイベント
		yield return CallEventAsync("prepare");
	}

	/// <summary>
	/// エコーシーンを呼び出してイベントを実行する.
	/// </summary>
	public static IEnumerator CallEvent(SceneBase scene, string eventName)
	{
		// Pushes an EchoScene over the caller with only eventName set, and waits for that scene
		// call to finish.
		yield return main.sceneCtl.Call(scene, "EchoScene", new Dictionary<string, object>()
		{
			{ "eventName", eventName }
		}).StartAsCoroutine();
	}

	/// <summary>
	/// シーンのルート
	/// </summary>
	/// <value>The transform scene root.</value>
	public Transform transformSceneRoot { get; protected set; }

	/// <summary>
	/// 現在のシーンルート
	/// </summary>
	/// <value>The current scene root.</value>
	public RootObjectBase currentSceneRoot { get; protected set; }

	/// <summary>
	/// シーン番号のルート管理
	/// </summary>
	private Dictionary<int, RootObjectBase> sceneRootDict = new Dictionary<int, RootObjectBase>();

	/// <summary>
	/// 現在のシーン番号
	/// </summary>
	/// <value>The current scene number.</value>
	public int currentSceneNo { get; protected set; }

	/// <summary>
	/// Reuses the root for a number or creates one under transformSceneRoot, so transformSceneRoot
	/// must already be set.
	/// </summary>
	void SetCurrentScene(int no)
	{
		RootObjectBase newScene = null;
		if(!sceneRootDict.TryGetValue(no, out newScene))
		{
			// The root is named with three digits: 0 becomes "000", 12 becomes "012".
			var newSceneRoot = new GameObject(no.ToString("D3"));
			newSceneRoot.transform.SetParent(this.transformSceneRoot, false);

			newScene = newSceneRoot.AddComponent<RootObjectBase>();
			sceneRootDict[no] = newScene;
		}

		this.currentSceneRoot = newScene;
	}

	IEnumerator CallEventAsync(string eventName)
	{
		// Every scene event goes through the Lua entry "echoEvents.main" with the event name as
		// its argument.
		yield return LuaCtl.CallEventAsync("echoEvents.main", eventName);
	}

	/// <summary>
	/// イベント終了
	/// </summary>
	public IEnumerator CloseEvent()
	{
		yield return LuaBind.EventClose();
	}

	/// <summary>
	/// フェード付きでシーンスタートを行う
	/// </summary>
	public override IEnumerator StartAsync()
	{
		// 開始イベント
		yield return LuaCtl.CallEventAsync("common.echo", "start_effect");

		yield return CallEventAsync("start");

		// 終了イベント
		yield return LuaCtl.CallEventAsync("common.echo", "end_effect");

		yield return CloseEvent();

		// 背景シーンに戻る
		main.sceneCtl.Return(this).Subscribe();
	}

	private void OnDestroy()
	{
		// The check stops a destroyed duplicate from clearing the live instance.
		if (instance == this) { instance = null; }
		transformSceneRoot = null;
		currentSceneRoot = null;
	}
	#endregion

	#region lua // シーン

	/// <summary>
	/// プレハブ解析用
	/// </summary>
	static readonly Regex sPrefabPathRegex = new Regex(@"(.*)/(.*)");

	/// <summary>
	/// ロード済みプレハブのキャッシュ
	/// </summary>
	private Dictionary<string, GameObject> customGameObjectCache = new Dictionary<string, GameObject>();

	/// <summary>
	/// オブジェクト設置
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="path">Path.</param>
	/// <param name="compAction">Comp action.</param>
	/// <param name="parent">Parent.</param>
	public IEnumerator EntryObject(string id, string path, System.Action<Transform> compAction, Transform parent = null)
	{
		// An empty path still completes, with a null transform, so callers always get their
		// callback.
		if(string.IsNullOrEmpty(path))
		{
			compAction.Invoke(null);
			yield break;
		}

		if(parent == null)
		{
			parent = this.currentSceneRoot.transform;
		}

		GameObject prefabCache;
		// Cache hit: the prefab is instantiated and the callback runs within this same step, with
		// no asset load.
		if(this.customGameObjectCache.TryGetValue(path, out prefabCache))
		{
			var instance = this.InstantiateCustomGameObject(prefabCache, id, parent);
			compAction.Invoke(instance);
			yield break;
		}

		// The greedy first group takes everything up to the last slash: "echo/obj/Door" gives
		// bundle "echo/obj" and asset "Door".
		var match = sPrefabPathRegex.Match(path);
		var assetBundleName = match.Groups[1].Value;
		var assetName = match.Groups[2].Value;

		yield return ResourceCtl.instance.LoadAssetBundleAssetAsync(assetBundleName, assetName, new System.Action<GameObject>((prefab) =>
		{
			// The cache is keyed by the full path, so a later entry of the same path skips the
			// load.
			this.customGameObjectCache[path] = prefab;
			var instance = this.InstantiateCustomGameObject(prefab, id, parent);
			compAction.Invoke(instance);
		}));
	}

	/// <summary>
	/// プレハブをインスタンス化し、設定する
	/// </summary>
	/// <returns>The custom game object.</returns>
	/// <param name="prefab">Prefab.</param>
	/// <param name="id">Identifier.</param>
	/// <param name="parent">Parent.</param>
	private Transform InstantiateCustomGameObject(GameObject prefab, string id, Transform parent)
	{
		var gameObject  = GameObject.Instantiate<GameObject>(prefab, parent);
		var transform   = gameObject.transform;

		var instanceName = id;
		if(string.IsNullOrEmpty(id))
		{
			// Without an id, Unity's "(Clone)" suffix is cut from the instance name: "Door(Clone)"
			// becomes "Door".
			instanceName = transform.name.Substring(0, transform.name.Length - "(Clone)".Length);
		}

		// The prefab must carry a PrefabRootObject on its root, which registers the instance under
		// that name on the parent.
		var rootObject = transform.GetComponent<PrefabRootObject>();
		rootObject.Setup(instanceName, parent);
		rootObject.RelateToAssetBundle(this.assetBundleName, this.assetName);

		// Objects are handed back inactive; showing them is left to the caller.
		gameObject.SetActive(false);

		return transform;
	}

	/// <summary>
	/// 現在のシーンに登録されているゲームオブジェクトを返す
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="id">Identifier.</param>
	public GameObject GetObject(string id)
	{
		Transform transform;
		// Only the current scene root is searched; an id not registered there gives null.
		if(!currentSceneRoot.childDict.TryGetValue(id, out transform))
		{
			return null;
		}
		return transform.gameObject;
	}

	#endregion
}
