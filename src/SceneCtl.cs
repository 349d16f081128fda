using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Opens and closes the screens. A screen is an engine scene loaded by name next to the others,
/// with a SceneBase on a root object. Its life cycle runs here: InitializeScene, then
/// onPreparePrepareAsync, PrepareAsync, ReadyAsync, the fade in, and StartAsync. Every change is
/// a cold stream that starts when subscribed.
/// </summary>
public class SceneCtl
{
	/// <summary>
	/// The same fades as SceneChangeAction.Effect.
	/// </summary>
	public enum Effect
	{
		None,
		WhiteOut,
		BlackOut,
	}

	/// <summary>
	/// Where a scene is drawn: its sorting order and position are moved by these. Layer n sorts
	/// offsetOrderInLayerBase * n above and sits n units nearer the camera.
	/// </summary>
	public class SceneOffset
	{
		public static int offsetOrderInLayerBase = 100;

		public int offsetOrderInLayer;
		public Vector3 offsetPosition;
		/// <summary>
		/// Colour of a dialog's background ("bg").
		/// </summary>
		public Color bgColor;

		public SceneOffset()
		{
		}

		public SceneOffset(int layer)
		{
			offsetOrderInLayer = offsetOrderInLayerBase * layer;
			offsetPosition = new Vector3(0f, 0f, -layer);
		}

		public static SceneOffset Zero()
		{
			return new SceneOffset();
		}
	}

	/// <summary>
	/// The scenes open now, oldest first. SceneBase.Dispose takes itself out.
	/// </summary>
	public List<SceneBase> sceneList = new List<SceneBase>();

	/// <summary>
	/// Raised for each new scene before its PrepareAsync.
	/// </summary>
	public event Action<SceneBase> onPreparePrepareAsync;

	/// <summary>
	/// Scenes that were there before this controller, adopted when first opened by name.
	/// </summary>
	List<SceneBase> mStartupSceneList;

	public SceneCtl()
	{
		mStartupSceneList = UnityEngine.Object.FindObjectsOfType<SceneBase>().Where(scene => scene.transform.parent == null).ToList();
	}

	/// <summary>
	/// Replaces every scene with the new one; a locked scene stays unless it is the one jumped
	/// from. onStart(from) runs before (a fade out), onDone(new scene) before its StartAsync (a
	/// fade in).
	/// </summary>
	public IObservable<SceneBase> Jump(SceneBase from, string sceneName, object argument = null, Func<SceneBase, IObservable<SceneBase>> onStart = null, Func<SceneBase, IObservable<SceneBase>> onDone = null)
	{
		return Observable.FromCoroutine<SceneBase>(observer => JumpAsync(observer, from, sceneName, argument, onStart, onDone));
	}

	public IObservable<SceneBase> Jump(SceneBase from, string sceneName, object argument, Effect effect)
	{
		Func<SceneBase, IObservable<SceneBase>> onStart = null;
		Func<SceneBase, IObservable<SceneBase>> onDone = null;
		if (effect != Effect.None)
		{
			Color color = effect == Effect.WhiteOut ? Color.white : Color.black;
			onStart = (SceneBase oldScene) => main.fadePlaneCtl.fadePlaneOverlay.FadeObservable(color, 0.8f).Select(_ => oldScene);
			onDone = (SceneBase newScene) => main.fadePlaneCtl.fadePlaneOverlay.FadeInObservable(0.8f).Select(_ => newScene);
		}
		return Jump(from, sceneName, argument, onStart, onDone);
	}

	IEnumerator JumpAsync(IObserver<SceneBase> observer, SceneBase from, string sceneName, object argument, Func<SceneBase, IObservable<SceneBase>> onStart, Func<SceneBase, IObservable<SceneBase>> onDone)
	{
		yield return Wait(onStart, from);
		foreach (var scene in sceneList.ToArray())
		{
			if (!scene.locked || scene == from)
			{
				Remove(scene);
			}
		}
		SceneBase newScene = null;
		Exception error = null;
		yield return OpenAsync(sceneName, null, argument, null, onDone, null, s => newScene = s, e => error = e);
		Finish(observer, newScene, error);
	}

	/// <summary>
	/// Opens a scene over the caller, which stays, and ends when that scene has returned, with
	/// the scene (its result set). onDone fades in the scene, and again the caller on return.
	/// </summary>
	public IObservable<SceneBase> Call(SceneBase from, string sceneName, object argument = null, Func<SceneBase, IObservable<SceneBase>> onStart = null, Func<SceneBase, IObservable<SceneBase>> onDone = null)
	{
		return Observable.FromCoroutine<SceneBase>(observer => CallAsync(observer, from, sceneName, argument, onStart, onDone));
	}

	IEnumerator CallAsync(IObserver<SceneBase> observer, SceneBase from, string sceneName, object argument, Func<SceneBase, IObservable<SceneBase>> onStart, Func<SceneBase, IObservable<SceneBase>> onDone)
	{
		yield return Wait(onStart, from);
		SceneBase scene = null;
		Exception error = null;
		yield return OpenAsync(sceneName, from, argument, null, onDone, onDone, s => scene = s, e => error = e);
		while (scene != null && sceneList.Contains(scene))
		{
			yield return null;
		}
		Finish(observer, scene, error);
	}

	/// <summary>
	/// Opens a scene on top of parent (which may be null) and ends once it has started. Without
	/// an offset it is drawn where its parent is.
	/// </summary>
	public IObservable<SceneBase> Overlap(SceneBase parent, string sceneName, object argument = null, Func<SceneBase, IObservable<SceneBase>> onStart = null, SceneOffset offset = null)
	{
		return Observable.FromCoroutine<SceneBase>(observer => OverlapAsync(observer, parent, sceneName, argument, onStart, offset, false));
	}

	/// <summary>
	/// Opens a dialog above every scene and ends once it is open; whoever opened it then sets its
	/// onReturn. The offset's bgColor colours the dialog's background.
	/// </summary>
	public IObservable<SceneBase> DialogObservable(SceneBase parent, string sceneName, Dictionary<string, object> argument, Func<SceneBase, IObservable<SceneBase>> onStart = null, SceneOffset offset = null)
	{
		return Observable.FromCoroutine<SceneBase>(observer => OverlapAsync(observer, parent, sceneName, argument, onStart, offset, true));
	}

	IEnumerator OverlapAsync(IObserver<SceneBase> observer, SceneBase parent, string sceneName, object argument, Func<SceneBase, IObservable<SceneBase>> onStart, SceneOffset offset, bool isDialog)
	{
		yield return Wait(onStart, parent);
		SceneBase scene = null;
		Exception error = null;
		yield return OpenAsync(sceneName, parent, argument, isDialog ? GetDialogOffset(offset) : offset, null, null, s => scene = s, e => error = e);
		Finish(observer, scene, error);
	}

	SceneOffset GetDialogOffset(SceneOffset offset)
	{
		int top = 0;
		foreach (var scene in sceneList)
		{
			if (scene != null)
			{
				top = Math.Max(top, scene.sceneOffset.offsetOrderInLayer / SceneOffset.offsetOrderInLayerBase);
			}
		}
		var dialogOffset = new SceneOffset(top + 1);
		if (offset != null)
		{
			dialogOffset.bgColor = offset.bgColor;
		}
		return dialogOffset;
	}

	/// <summary>
	/// Opens a dialog and ends when it has returned, handing its result ("ok", "cancel",
	/// "close") to onResult.
	/// </summary>
	public IEnumerator Dialog(string sceneName, Dictionary<string, object> argument, Action<object> onResult, SceneOffset offset = null)
	{
		SceneBase scene = null;
		Exception error = null;
		yield return OpenAsync(sceneName, null, argument, GetDialogOffset(offset), null, null, s => scene = s, e => error = e);
		if (error != null)
		{
			throw error;
		}
		while (scene != null && sceneList.Contains(scene))
		{
			yield return null;
		}
		// The dialog is destroyed by now, but its result is still held.
		if (!ReferenceEquals(scene, null) && onResult != null)
		{
			onResult(scene.result);
		}
	}

	/// <summary>
	/// Closes the scene with its result: onReturn gets it, the scene and the scenes over it go,
	/// and the stream the caller left (Call's onDone) runs on the parent, which is emitted.
	/// </summary>
	public IObservable<SceneBase> Return(SceneBase scene, object result = null, Func<SceneBase, IObservable<SceneBase>> onStart = null)
	{
		return Observable.FromCoroutine<SceneBase>(observer => ReturnAsync(observer, scene, result, onStart));
	}

	IEnumerator ReturnAsync(IObserver<SceneBase> observer, SceneBase scene, object result, Func<SceneBase, IObservable<SceneBase>> onStart)
	{
		yield return Wait(onStart, scene);
		var parent = scene.parentScene;
		var returnStream = scene.createSceneReturnStream;
		scene.result = result;
		if (scene.onReturn != null)
		{
			scene.onReturn(result);
		}
		Remove(scene);
		yield return Wait(returnStream, parent);
		observer.OnNext(parent);
		observer.OnCompleted();
	}

	/// <summary>
	/// The active components of T in every open, active scene.
	/// </summary>
	public IEnumerable<T> GetActiveComponentAll<T>() where T : Component
	{
		return sceneList.Where(scene => scene != null && scene.gameObject.activeInHierarchy).SelectMany(scene => scene.GetComponentsInChildren<T>()).ToList();
	}

	/// <summary>
	/// Closes every scene but the locked ones, before a reboot.
	/// </summary>
	public void RemoveAll()
	{
		foreach (var scene in sceneList.ToArray())
		{
			if (scene == null || !scene.locked)
			{
				Remove(scene);
			}
		}
	}

	/// <summary>
	/// Closes the scene and the unlocked scenes opened over it.
	/// </summary>
	void Remove(SceneBase scene)
	{
		if (scene == null)
		{
			sceneList.Remove(scene);
			return;
		}
		if (!sceneList.Contains(scene))
		{
			return;
		}
		foreach (var child in sceneList.Where(s => s != null && s.parentScene == scene && !s.locked).ToArray())
		{
			Remove(child);
		}
		scene.OnSceneOut();
		scene.Dispose();
		sceneList.Remove(scene);
		UnloadEngineScene(scene);
	}

	/// <summary>
	/// The engine scene a scene came from goes with it, unless it holds the boot object.
	/// </summary>
	static void UnloadEngineScene(SceneBase scene)
	{
		var loaded = scene.gameObject.scene;
		if (!scene.isStartupScene && loaded.isLoaded && (main.instance == null || loaded != main.instance.gameObject.scene))
		{
			SceneManager.UnloadSceneAsync(loaded);
		}
	}

	/// <summary>
	/// Loads the scene (or adopts a startup scene of that name) and runs its life cycle. onOpen
	/// gets the scene, or nothing when it closed itself while preparing; onError a scene that
	/// could not be loaded.
	/// </summary>
	IEnumerator OpenAsync(string sceneName, SceneBase parent, object argument, SceneOffset offset, Func<SceneBase, IObservable<SceneBase>> onDone, Func<SceneBase, IObservable<SceneBase>> onReturn, Action<SceneBase> onOpen, Action<Exception> onError)
	{
		SceneBase scene = mStartupSceneList.FirstOrDefault(s => s != null && s.gameObject.scene.name == sceneName);
		if (scene != null)
		{
			mStartupSceneList.Remove(scene);
			scene.isStartupScene = true;
		}
		else
		{
			var operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			if (operation == null)
			{
				onError(new ArgumentException("scene not loaded: " + sceneName));
				yield break;
			}
			yield return operation;
			scene = FindLoadedScene(sceneName);
			if (scene == null)
			{
				onError(new InvalidOperationException("no SceneBase in scene " + sceneName));
				yield break;
			}
		}
		scene.parentScene = parent;
		scene.createSceneReturnStream = onReturn;
		sceneList.Add(scene);
		scene.ApplySceneOffset(offset ?? (parent != null ? parent.sceneOffset : SceneOffset.Zero()));
		if (offset != null && offset.bgColor != default(Color))
		{
			var bg = scene.GetComponentInChildren<Image>("bg");
			if (bg != null)
			{
				bg.color = offset.bgColor;
			}
		}
		scene.InitializeScene(argument);
		if (onPreparePrepareAsync != null)
		{
			onPreparePrepareAsync(scene);
		}
		yield return scene.PrepareAsync();
		// A scene that finds itself not needed (a second copy) disposes itself while preparing.
		if (!sceneList.Contains(scene))
		{
			UnloadEngineScene(scene);
			yield break;
		}
		yield return scene.ReadyAsync();
		yield return Wait(onDone, scene);
		yield return scene.StartAsync();
		onOpen(scene);
	}

	/// <summary>
	/// The SceneBase on a root of the newest engine scene of that name that is not open yet.
	/// </summary>
	SceneBase FindLoadedScene(string sceneName)
	{
		for (int i = SceneManager.sceneCount - 1; 0 <= i; --i)
		{
			var loaded = SceneManager.GetSceneAt(i);
			if (loaded.name != sceneName)
			{
				continue;
			}
			foreach (var root in loaded.GetRootGameObjects())
			{
				var scene = root.GetComponent<SceneBase>();
				if (scene != null && !sceneList.Contains(scene) && !mStartupSceneList.Contains(scene))
				{
					return scene;
				}
			}
		}
		return null;
	}

	static void Finish(IObserver<SceneBase> observer, SceneBase scene, Exception error)
	{
		if (error != null)
		{
			observer.OnError(error);
			return;
		}
		if (!ReferenceEquals(scene, null))
		{
			observer.OnNext(scene);
		}
		observer.OnCompleted();
	}

	/// <summary>
	/// Waits for the stream's first value or its end; a missing stream is not waited for.
	/// </summary>
	static IEnumerator Wait(Func<SceneBase, IObservable<SceneBase>> createStream, SceneBase scene)
	{
		if (createStream == null)
		{
			yield break;
		}
		bool done = false;
		createStream(scene).Subscribe(_ => done = true, exception =>
		{
			Debug.LogError(exception.ToString());
			done = true;
		}, () => done = true);
		while (!done)
		{
			yield return null;
		}
	}
}
