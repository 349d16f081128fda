/*
 * Sets up a Unity scene root: InitializeScene stores the argument, deactivates scene cameras whose
 * names match shared cameras, points world-space canvases at those shared cameras, and disables a
 * duplicate event system. Fields link the scene to its parent, result and return callback, and the
 * empty async phases are for overriding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
public class SceneBase : RootObjectBase
{
	public bool isStartupScene
	{
		get;
		protected internal set;
	}

	public delegate void OnSceneOutHandler();

	public object argument;

	public object result;

	public Action<object> onReturn;

	public SceneBase parentScene;

	public Func<SceneBase, IObservable<SceneBase>> createSceneReturnStream;

	public bool locked;

	public OnSceneOutHandler onSceneOut;

	public void InitializeScene(object argument)
	{
		this.argument = argument;
		Dictionary<string, Camera> commonCameraDict = main.instance.GetCommonCameraDict();
		foreach (Camera camera in GetComponentDict<Camera>().Values)
		{
			Camera commonCamera;
			// A same-named shared camera exists, so this scene's copy is switched off.
			if (commonCameraDict.TryGetValue(camera.name, out commonCamera))
			{
				camera.gameObject.SetActive(false);
			}
		}
		foreach (Canvas canvas in GetComponentDict<Canvas>().Values)
		{
			// Overlay canvases and canvases without a camera have nothing to remap.
			if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				continue;
			}
			if (null == canvas.worldCamera)
			{
				continue;
			}
			Camera sharedCamera;
			if (commonCameraDict.TryGetValue(canvas.worldCamera.name, out sharedCamera))
			{
				canvas.worldCamera = sharedCamera;
			}
		}
		Transform eventSystemTransform;
		// Only a child named "EventSystem" holding something other than the current event system
		// is disabled.
		if (childDict.TryGetValue("EventSystem", out eventSystemTransform) && eventSystemTransform.GetComponent<UnityEngine.EventSystems.EventSystem>() != UnityEngine.EventSystems.EventSystem.current)
		{
			eventSystemTransform.gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
	}

	public virtual IEnumerator PrepareAsync()
	{
		yield break;
	}

	public virtual IEnumerator ReadyAsync()
	{
		yield break;
	}

	public virtual IEnumerator StartAsync()
	{
		yield break;
	}

	public virtual void OnSceneOut()
	{
		if (onSceneOut != null)
		{
			onSceneOut();
		}
	}

	public override void Dispose()
	{
		// On a Unity object, this comparison also treats a destroyed object as null.
		if (this != null && !isDisposed)
		{
			if (main.sceneCtl != null)
			{
				main.sceneCtl.sceneList.Remove(this);
			}
			base.Dispose();
		}
	}

	public virtual bool Hide()
	{
		// False means the scene was already hidden and nothing changed.
		if (!gameObject.activeSelf)
		{
			return false;
		}
		gameObject.SetActive(false);
		return true;
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}
}
