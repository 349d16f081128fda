// Stand-in for DOTween's DG.Tweening.DOTween and its enums (plug-in not in the project).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {
	public enum Ease {
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public delegate void TweenCallback();

	/// <summary>
	/// Creates and controls tweens. They play on a hidden runner object, one step a frame of stand-in time.
	/// </summary>
	public static class DOTween {
		public static Ease defaultEaseType = Ease.OutQuad;
		/// A tween whose target is destroyed or whose setter or callback throws is killed, not rethrown.
		public static bool useSafeMode = true;
		public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;

		static readonly List<Tween> sTweens = new List<Tween>();
		static DOTweenComponent sRunner;

		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) {
			if (useSafeMode != null) DOTween.useSafeMode = useSafeMode.Value;
			if (logBehaviour != null) DOTween.logBehaviour = logBehaviour.Value;
			Runner();
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration);
		}
		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) {
			return new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration);
		}
		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
			return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration);
		}

		/// <summary>True if a tween with this id or target is alive (playing or paused).</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) {
			return Find(targetOrId).Exists(t => !alsoCheckIfIsPlaying || t.IsPlaying());
		}
		public static int Kill(object targetOrId, bool complete = false) {
			return ForEach(targetOrId, t => t.Kill(complete));
		}
		public static int Complete(object targetOrId, bool withCallbacks = false) {
			return ForEach(targetOrId, t => t.Complete(withCallbacks));
		}
		public static int Pause(object targetOrId) {
			return ForEach(targetOrId, t => t.Pause());
		}
		public static int Restart(object targetOrId, bool includeDelay = true) {
			return ForEach(targetOrId, t => t.Restart(includeDelay));
		}

		static List<Tween> Find(object targetOrId) {
			return sTweens.FindAll(t => t.isActive && targetOrId != null && (Equals(targetOrId, t.id) || Equals(targetOrId, t.target)));
		}
		static int ForEach(object targetOrId, Action<Tween> action) {
			var found = Find(targetOrId);
			found.ForEach(action);
			return found.Count;
		}

		internal static void Add(Tween tween) {
			Runner();
			sTweens.Add(tween);
		}

		static void Runner() {
			if (sRunner != null) return;
			var go = new GameObject("[DOTween]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			sRunner = go.AddComponent<DOTweenComponent>();
		}

		/// <summary>Steps every live tween, in the order they were made.</summary>
		internal static void Update(float deltaTime) {
			foreach (var tween in sTweens.ToArray()) {
				if (!tween.isActive) continue;
				var target = tween.target as UnityEngine.Object;
				if (useSafeMode && (object)target != null && target == null) {
					tween.Kill();
					continue;
				}
				try {
					tween.Update(deltaTime);
				} catch (Exception e) {
					if (!useSafeMode) throw;
					if (logBehaviour != LogBehaviour.ErrorsOnly) Debug.LogWarning("DOTween safe mode killed a tween: " + e.Message);
					tween.Kill();
				}
			}
			sTweens.RemoveAll(t => !t.isActive);
		}

		/// <summary>Drops every tween without callbacks: their world went with the runner.</summary>
		internal static void Clear(DOTweenComponent runner) {
			if (!ReferenceEquals(runner, sRunner)) return;
			foreach (var tween in sTweens) tween.isActive = false;
			sTweens.Clear();
		}
	}

	/// <summary>The hidden object that steps the tweens each frame.</summary>
	internal class DOTweenComponent : MonoBehaviour {
		void Update() {
			DOTween.Update(Time.deltaTime);
		}
		void OnDestroy() {
			DOTween.Clear(this);
		}
	}
}
