// Stand-in for DOTween's Tween, Tweener, TweenerCore, plug-in options and the tween settings extensions
// (plug-in not in the project).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core {
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// A tweener from the value its getter reads when it starts to its end value, written through its setter.
	/// T2 is T1 for every tween the stand-in makes.
	/// </summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
		public T1 startValue;
		public T2 endValue;
		public T2 changeValue;
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;
		/// Turns an absolute change into the one played (the shortest way round for rotations).
		internal Func<T2, T2> fixChange;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) {
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			DOTween.Add(this);
		}

		internal override void Startup() {
			startValue = getter();
			if (isRelative) endValue = (T2)Values.Add(startValue, endValue, 1f);
			changeValue = (T2)Values.Add(endValue, startValue, -1f);
			if (!isRelative && fixChange != null) changeValue = fixChange(changeValue);
		}

		internal override void Set(float eased, int loopOffset) {
			setter((T1)Values.Add(startValue, changeValue, eased + loopOffset));
		}
	}

	/// <summary>The arithmetic the tweened value types need.</summary>
	internal static class Values {
		/// <summary>a + b * t.</summary>
		internal static object Add(object a, object b, float t) {
			switch (a) {
			case float f: return f + (float)b * t;
			case Vector2 v: return v + (Vector2)b * t;
			case Vector3 v: return v + (Vector3)b * t;
			case Color c:
				var d = (Color)b;
				return new Color(c.r + d.r * t, c.g + d.g * t, c.b + d.b * t, c.a + d.a * t);
			}
			throw new NotSupportedException("DOTween stand-in cannot tween " + a.GetType());
		}
	}
}

namespace DG.Tweening.Plugins.Options {
	public struct FloatOptions { }
	public struct VectorOptions { }
	public struct ColorOptions { }
}

namespace DG.Tweening {
	/// <summary>
	/// A tween: waits its delay, plays its duration for its loops with its ease, and calls back.
	/// DOTween's runner steps it each frame; it starts (reads its start value) on its first step.
	/// </summary>
	public abstract class Tween {
		public object id;
		public object target;
		public float timeScale = 1f;
		internal float duration, delay, elapsed, delayElapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = DOTween.defaultEaseType;
		internal bool isRelative, autoKill = true, isPlaying = true, isActive = true, isComplete, started;
		internal TweenCallback onComplete, onUpdate, onKill;

		internal abstract void Startup();
		/// <summary>Writes the value at the eased position, plus whole changes for incremental loops.</summary>
		internal abstract void Set(float eased, int loopOffset);

		internal void Update(float deltaTime) {
			if (!isActive || !isPlaying || isComplete) return;
			deltaTime *= timeScale;
			if (delayElapsed < delay) {
				delayElapsed += deltaTime;
				if (delayElapsed < delay) return;
				deltaTime = delayElapsed - delay;
			}
			elapsed += deltaTime;
			Goto(elapsed, true);
		}

		void Goto(float time, bool withCallbacks) {
			if (!started) {
				started = true;
				Startup();
			}
			int loop = 0;
			float position = 1f;
			bool end = loops >= 0 && (duration <= 0 || time >= duration * loops);
			if (end) loop = Math.Max(loops - 1, 0);
			else if (duration > 0) {
				loop = (int)(time / duration);
				position = (time - loop * duration) / duration;
			}
			Apply(position, loop);
			if (withCallbacks && onUpdate != null) onUpdate();
			if (end) {
				isComplete = true;
				if (withCallbacks && onComplete != null) onComplete();
				if (autoKill) Kill();
			}
		}

		void Apply(float position, int loop) {
			if (loopType == LoopType.Yoyo && loop % 2 == 1) position = 1f - position;
			Set(Eases.Evaluate(ease, position), loopType == LoopType.Incremental ? loop : 0);
		}

		/// <summary>Jumps to the end (a tween with infinite loops is left as it is).</summary>
		public void Complete() { Complete(true); }
		public void Complete(bool withCallbacks) {
			if (!isActive || isComplete || loops < 0) return;
			elapsed = Math.Max(duration, 0f) * loops;
			delayElapsed = delay;
			Goto(elapsed, withCallbacks);
		}

		public void Kill(bool complete = false) {
			if (!isActive) return;
			if (complete) {
				Complete();
				if (!isActive) return;
			}
			isActive = false;
			if (onKill != null) onKill();
		}

		public void Pause() { isPlaying = false; }
		public void Play() { isPlaying = true; }

		/// <summary>Rewinds to the start value it read first and plays again.</summary>
		public void Restart(bool includeDelay = true) {
			if (!isActive) return;
			elapsed = 0;
			delayElapsed = includeDelay ? 0 : delay;
			isComplete = false;
			isPlaying = true;
			if (started) Apply(0f, 0);
		}

		public bool IsActive() { return isActive; }
		public bool IsPlaying() { return isActive && isPlaying && !isComplete; }
	}

	public abstract class Tweener : Tween { }

	/// <summary>
	/// A Vector3 tweener whose value at each moment a path gives from the start and end values
	/// (punch, shake, jump).
	/// </summary>
	internal class PathTweener : Tweener {
		readonly DOGetter<Vector3> mGetter;
		readonly DOSetter<Vector3> mSetter;
		readonly Func<Vector3, Vector3, float, Vector3> mPath;
		readonly bool mRelativeEnd;
		Vector3 mStart, mEnd;

		internal PathTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, bool relativeEnd, Func<Vector3, Vector3, float, Vector3> path) {
			mGetter = getter;
			mSetter = setter;
			mEnd = end;
			mRelativeEnd = relativeEnd;
			mPath = path;
			this.duration = duration;
			DOTween.Add(this);
		}

		internal override void Startup() {
			mStart = mGetter();
			if (isRelative && mRelativeEnd) mEnd += mStart;
		}

		internal override void Set(float eased, int loopOffset) {
			mSetter(mPath(mStart, mEnd, eased));
		}
	}

	/// <summary>The chained settings. Each returns the tween it was called on.</summary>
	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween {
			t.ease = ease == Ease.Unset ? DOTween.defaultEaseType : ease;
			return t;
		}
		/// <summary>-1 loops for ever; the loop type stays as it is when not given.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween {
			t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
			return t;
		}
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
			t.loopType = loopType;
			return t.SetLoops(loops);
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween {
			t.delay = delay;
			return t;
		}
		/// <summary>The end value is taken as a change from the start value.</summary>
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween {
			if (!t.started) t.isRelative = isRelative;
			return t;
		}
		public static T SetId<T>(this T t, object id) where T : Tween {
			t.id = id;
			return t;
		}
		public static T SetTarget<T>(this T t, object target) where T : Tween {
			t.target = target;
			return t;
		}
		public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween {
			t.autoKill = autoKill;
			return t;
		}
		/// <summary>Replaces the callback set before.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.onComplete = action;
			return t;
		}
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween {
			t.onUpdate = action;
			return t;
		}
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween {
			t.onKill = action;
			return t;
		}
	}

	/// <summary>The easing curves: position 0..1 in, eased position out (0 at 0, 1 at 1).</summary>
	internal static class Eases {
		const float Pi = (float)Math.PI;
		const float Back = 1.70158f;

		internal static float Evaluate(Ease ease, float t) {
			switch (ease) {
			case Ease.Linear: return t;
			case Ease.InSine: return 1f - Cos(t * Pi / 2f);
			case Ease.OutSine: return Sin(t * Pi / 2f);
			case Ease.InOutSine: return (1f - Cos(t * Pi)) / 2f;
			case Ease.InQuad: return In(t, 2);
			case Ease.OutQuad: return Out(t, 2);
			case Ease.InOutQuad: return InOut(t, 2);
			case Ease.InCubic: return In(t, 3);
			case Ease.OutCubic: return Out(t, 3);
			case Ease.InOutCubic: return InOut(t, 3);
			case Ease.InQuart: return In(t, 4);
			case Ease.OutQuart: return Out(t, 4);
			case Ease.InOutQuart: return InOut(t, 4);
			case Ease.InQuint: return In(t, 5);
			case Ease.OutQuint: return Out(t, 5);
			case Ease.InOutQuint: return InOut(t, 5);
			case Ease.InExpo: return t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
			case Ease.OutExpo: return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
			case Ease.InOutExpo:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
			case Ease.InCirc: return 1f - Sqrt(1f - t * t);
			case Ease.OutCirc: return Sqrt(1f - (t - 1f) * (t - 1f));
			case Ease.InOutCirc:
				return t < 0.5f ? (1f - Sqrt(1f - 4f * t * t)) / 2f : (Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) / 2f;
			case Ease.InElastic: return 1f - Elastic(1f - t);
			case Ease.OutElastic: return Elastic(t);
			case Ease.InOutElastic: return t < 0.5f ? (1f - Elastic(1f - 2f * t)) / 2f : (1f + Elastic(2f * t - 1f)) / 2f;
			case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
			case Ease.OutBack: return 1f - Evaluate(Ease.InBack, 1f - t);
			case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2f * t) / 2f : (1f + Evaluate(Ease.OutBack, 2f * t - 1f)) / 2f;
			case Ease.InBounce: return 1f - Bounce(1f - t);
			case Ease.OutBounce: return Bounce(t);
			case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
			default: return Evaluate(DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType, t);
			}
		}

		static float In(float t, int p) { return Pow(t, p); }
		static float Out(float t, int p) { return 1f - Pow(1f - t, p); }
		static float InOut(float t, int p) { return t < 0.5f ? Pow(2f, p - 1) * Pow(t, p) : 1f - Pow(2f - 2f * t, p) / 2f; }

		/// <summary>Overshoots and settles: a sine decaying over a third of a period.</summary>
		static float Elastic(float t) {
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return Pow(2f, -10f * t) * Sin((10f * t - 0.75f) * (2f * Pi / 3f)) + 1f;
		}

		/// <summary>Falls to 1 and bounces three times, each lower.</summary>
		static float Bounce(float t) {
			const float k = 7.5625f, d = 2.75f;
			if (t < 1f / d) return k * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
			t -= 2.625f / d;
			return k * t * t + 0.984375f;
		}

		static float Sin(float x) { return (float)Math.Sin(x); }
		static float Cos(float x) { return (float)Math.Cos(x); }
		static float Sqrt(float x) { return (float)Math.Sqrt(Math.Max(x, 0f)); }
		static float Pow(float x, float p) { return (float)Math.Pow(x, p); }
	}
}
