/*
 * Cross-fades between the main camera and a second camera by driving the intensity of the
 * AlphaBlend component on the main camera. CrossOutObservable starts at full intensity and lowers
 * it every frame to zero, then switches the overlay off and, unless the flag keeps it on, the
 * second camera too. CrossInObservable raises intensity from zero to one and leaves both on. Each
 * sets its starting state when called, not when subscribed, and moves forward only while
 * subscribed. Disable switches them off at once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using Lib;

public class CrossFadeCtl
{
	private Camera mMainCamera;
	private Camera mCrossFadeCamera;
	private AlphaBlend mScreenOverlay;
	private bool mCrossFadeCameraEnable;
	
	public Camera mainCamera { get { return mMainCamera; } }
	public Camera crossFadeCamera { get { return mCrossFadeCamera; } }
	public AlphaBlend screenOverlay { get { return mScreenOverlay; } }

	public bool crossFadeCameraAlwaysEnable
	{
		get { return mCrossFadeCameraEnable; }
		set {
			if( value != mCrossFadeCameraEnable )
			{
				// Turning the flag on activates the camera immediately; turning it off leaves the
				// camera as it is until a fade-out ends or Disable runs.
				if( value && false == crossFadeCamera.gameObject.activeInHierarchy ) {
					mCrossFadeCamera.gameObject.SetActive(true);
				}
				mCrossFadeCameraEnable = value;
			}
		}
	}

	public CrossFadeCtl(Camera mainCamera, Camera crossFadeCamera)
	{
		mMainCamera = mainCamera;
		mCrossFadeCamera = crossFadeCamera;
		mCrossFadeCamera.gameObject.SetActive(false);

		mScreenOverlay = mainCamera.GetComponent<AlphaBlend>();
		// The overlay stays off until a fade starts.
		mScreenOverlay.enabled = false;
	}

	public float intensity
	{
		get { return screenOverlay.intensity; }
		set { screenOverlay.intensity = value; }
	}

	public IObservable<long> CrossOutObservable(float second)
	{
		screenOverlay.enabled = true;
		mScreenOverlay.intensity = 1.0f;
		mCrossFadeCamera.gameObject.SetActive(true);

		return Observable.EveryUpdate ().TakeWhile(_ => 0.0f < screenOverlay.intensity).Do(_ => {
			// With second = 0.5 at 60 fps, intensity falls by about 0.033 per frame and reaches
			// zero after about 30 frames.
			screenOverlay.intensity -= Time.deltaTime/second;
			if( screenOverlay.intensity < 0.0f ) {
				screenOverlay.intensity = 0.0f;
				screenOverlay.enabled = false;
				if( false == crossFadeCameraAlwaysEnable ) {
					mCrossFadeCamera.gameObject.SetActive(false);
				}
			}
		});
	}

	public IObservable<long> CrossInObservable(float second)
	{
		screenOverlay.enabled = true;
		mScreenOverlay.intensity = 0.0f;
		mCrossFadeCamera.gameObject.SetActive(true);

		// TakeWhile checks before the Do step, so the sequence completes on the frame after
		// intensity reaches one.
		return Observable.EveryUpdate ().TakeWhile(_ => screenOverlay.intensity < 1.0f).Do (_ => {
			screenOverlay.intensity += Time.deltaTime/second;
			if( 1.0f <= screenOverlay.intensity ) {
				screenOverlay.intensity = 1.0f;
			}
		});
	}

	public void Disable()
	{
		screenOverlay.enabled = false;
		if( false == crossFadeCameraAlwaysEnable ) {
			mCrossFadeCamera.gameObject.SetActive(false);
		}
	}
}
