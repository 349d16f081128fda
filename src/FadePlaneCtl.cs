/*
 * Fades a full-screen UI Image toward a colour over time. FadePlane holds the image and at most
 * one running fade stream. FadeObservable lerps the image colour from its current value to a
 * target each frame and emits once when the time is up. Fade subscribes to that observable, stores
 * the subscription as the busy marker and cancels any earlier one; setting color directly also
 * cancels the running fade. CreateFadePlane builds a screen-space overlay canvas holding one image
 * under the given parent, while the constructor wraps an existing image and starts it fully
 * transparent.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FadePlaneCtl
{
	public FadePlaneCtl (Image image)
	{
		this.fadePlaneOverlay = new FadePlane();
		fadePlaneOverlay.image = image;
		fadePlaneOverlay.image.color = Color.clear;
	}

	public FadePlane fadePlaneOverlay { get; protected set; }

    public class FadePlane : System.IDisposable
	{
        public GameObject rootGameObject;

        public Canvas canvas { get; set; }

		public Image image { get; set; }

		public Color color
		{
			get { return image.color; }
			set {
				if( null != mStream ) {
					mStream.Dispose();
					mStream = null;
				}
				image.color = value;
				// As after a fade, the image is shown unless the colour is fully transparent.
				image.enabled = ( value.a != 0.0f );
			}
		}

		private IDisposable mStream;

		private float mCurrentTime;
		private Color mStartColor;
		private Color mTargetColor;

		public bool isBusy { get { return null != mStream; } }

		public void Dispose()
		{
			// Planes built by CreateFadePlane have their canvas object destroyed; a plane wrapped
			// by the constructor only drops its image reference.
			main.TryDispose(ref mStream);

			image = null;

			if( null != rootGameObject ) {
				GameObject.Destroy(rootGameObject);
				rootGameObject = null;
			}
		}

		public IObservable<long> FadeObservable(Color color, float time = defaultFadeTime)
		{
			mCurrentTime = 0.0f;
			mStartColor = image.color;
			mTargetColor = color;

			image.enabled = true;

			// Emits once, on the first frame whose elapsed time reaches time, then completes. With
			// time 0.8, after 0.2 seconds the colour is a quarter of the way to the target. With
			// time 0, it jumps to the target on the first frame.
			return Observable.EveryUpdate().Do(_ => {
				mCurrentTime += Time.deltaTime;
				if( mCurrentTime < time )
				{
					image.color = Color.Lerp(mStartColor, mTargetColor, mCurrentTime/time);
				} else
				{
					image.color = mTargetColor;
					mCurrentTime = time;
				}
				// Disabled while fully transparent, so a finished fade-in leaves the image hidden.
				image.enabled = ( image.color.a != 0.0f );
			})
				.Where(_ => time <= mCurrentTime)
				.First();
		}

		public IObservable<long> FadeInObservable(float time = defaultFadeTime)
		{
			// Only alpha is cleared and RGB is kept, so the image turns transparent without
			// changing hue.
			var c = image.color;
			c.a = 0;

			return FadeObservable(c, time);
		}

		public IDisposable Fade(Color color, float time = defaultFadeTime, Action compAction = null)
		{
			if( null != mStream ) {
				mStream.Dispose();
				mStream = null;
			}

			mCurrentTime = 0.0f;
			mStartColor = image.color;
			mTargetColor = color;

			mStream = FadeObservable(color, time).Subscribe(_ => {
				// Clearing the stream marks the plane as not busy; it is cleared first, so a fade
				// that the callback starts keeps its own stream.
				mStream = null;
				main.TryAction(compAction);
			});

			return mStream;
		}

		public IDisposable WhiteOut(float time)
		{
			return Fade(Color.white, time, null);
		}

		public IDisposable BlackOut(float time)
		{
			return Fade(Color.black, time, null);
		}

		public IDisposable FadeIn(float time)
		{
			var c = image.color;
			c.a = 0;

			// Each helper goes through Fade, so starting one cancels any fade already running on
			// this plane.
			return Fade(c, time, null);
		}
	}

	public static FadePlane CreateFadePlane(Transform parent, int sortingOrder)
	{
		var rootObj = new GameObject("CanvasFade");
		rootObj.transform.SetParent(parent);

		var canvas = rootObj.AddComponent<Canvas>();
		rootObj.AddComponent<GraphicRaycaster>();

		// Overlay以外だと正常に表示されない。
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = sortingOrder;

		rootObj.AddComponent<HorizontalLayoutGroup>();

		var imageObj = new GameObject("ImageFade");
		imageObj.transform.SetParent(rootObj.transform);

		var image = imageObj.AddComponent<Image>();

		return new FadePlane(){
			canvas = canvas,
			rootGameObject = rootObj,
			image = image,
		};
	}

	public const float defaultFadeTime = 0.8f;
}
