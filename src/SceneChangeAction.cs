/*
 * Changes scene when its button is clicked or when a countdown timeout runs out. OnClick builds
 * optional fade steps from effect using the shared fade plane. The start step fades to white or
 * black and the done step fades back to transparent, each passing on the scene it was given once
 * its fade completes. It then asks the scene controller to jump, call, overlap, open a dialog or
 * return, and plays the optional sound effect.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;

public class SceneChangeAction : SceneObjectBase
{
	public enum Action
	{
		Jump,
		Call,
		Return,
		Overlap,
		Dialog,
	}

	public enum Effect
	{
		None,
		WhiteOut,
		BlackOut,
	}
		
	public Button button;

	public Action action;
	public Effect effect;

	[SceneSelect]
	public string nextScene;
	public string result;

	public Color bgColor;
	public float timeOut;

	public string actionSe;
	
	// Use this for initialization
	void Start ()
	{
		// Falls back to a Button on the same object; if none is found, only the timeout can
		// trigger a change.
		if( null == button ) {
			button = GetComponent<Button>();
		}

		if( null != button ) {
			button.onClick.AddListener(OnClick);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// A value of zero or less disables the countdown; when it drops below zero, OnClick runs
		// once.
		if( 0f < timeOut ) {
			timeOut -= Time.deltaTime;
			if( timeOut < 0f ) {
				OnClick();
			}
		}
	}
	
	void OnClick()
	{
		// Zeroed so that a click also cancels a pending timeout.
		timeOut = 0f;

		Func<SceneBase, IObservable<SceneBase>> onStart = null;
		Func<SceneBase, IObservable<SceneBase>> onDone = null;

		// Effect.None leaves both steps null.
		switch( effect )
		{
		case Effect.WhiteOut:
			onStart = (SceneBase oldScene) => main.fadePlaneCtl.fadePlaneOverlay.FadeObservable(Color.white, FadePlaneCtl.defaultFadeTime).Select(_ => oldScene);
			onDone = (SceneBase newScene) => main.fadePlaneCtl.fadePlaneOverlay.FadeInObservable(FadePlaneCtl.defaultFadeTime).Select(_ => newScene);
			break;
		case Effect.BlackOut:
            onStart = (SceneBase oldScene) => main.fadePlaneCtl.fadePlaneOverlay.FadeObservable(Color.black, FadePlaneCtl.defaultFadeTime).Select(_ => oldScene);
			onDone = (SceneBase newScene) => main.fadePlaneCtl.fadePlaneOverlay.FadeInObservable(FadePlaneCtl.defaultFadeTime).Select(_ => newScene);
			break;
		}
		
		switch (action) {
		case Action.Jump:
			main.sceneCtl.Jump (scene, nextScene, null, onStart, onDone).Subscribe();
			break;
		case Action.Call:
			main.sceneCtl.Call (scene, nextScene, null, onStart, onDone).Subscribe();
			break;
		case Action.Overlap:
			// Overlap and Return take only the start step; Dialog uses neither step and passes
			// bgColor through a SceneOffset.
			main.sceneCtl.Overlap(scene, nextScene, null, onStart).Subscribe();
			break;
		case Action.Dialog:
			var offset = new SceneCtl.SceneOffset ();
			offset.bgColor = bgColor;
			main.sceneCtl.DialogObservable (scene, nextScene, null, null, offset).Subscribe();
			break;
		case Action.Return:
			main.sceneCtl.Return(scene, result, onStart).Subscribe();
			break;
		}

		if( !string.IsNullOrEmpty(actionSe) ) {
			main.seCtl.Play(actionSe);
		}
	}
}
