// Stand-in for DOTween's shortcut extensions on Transform, RectTransform and Component (plug-in not in the project).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {
	/// <summary>Tweens of a transform's values, with the transform as target.</summary>
	public static class ShortcutExtensions {
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return V3(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
		}
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return V3(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
		}
		public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			return F(target, () => target.localPosition.x, x => {
				var p = target.localPosition;
				p.x = snapping ? (float)Math.Round(x) : x;
				target.localPosition = p;
			}, endValue, duration);
		}
		/// <summary>Fast turns the short way round; FastBeyond360 turns through the full angles given;
		/// the axis-add modes add the angles to the current ones.</summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return Rotate(V3(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration), mode);
		}
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return Rotate(V3(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration), mode);
		}
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) {
			return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) {
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		/// <summary>Moves to endValue in numJumps hops of jumpPower height.</summary>
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) {
			// This stub builds the jump as a single tween and returns a Tweener, whereas DOTween's
			// DOJump returns a Sequence.
			return Jump(target, () => target.position, v => target.position = Snap(v, snapping), endValue, jumpPower, numJumps, duration);
		}
		public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) {
			return Jump(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, jumpPower, numJumps, duration);
		}

		/// <summary>Swings out by punch and back, vibrato times, fading; elasticity scales the swing
		/// to the other side. Ends where it started.</summary>
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) {
			return Punch(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), punch, duration, vibrato, elasticity);
		}
		public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) {
			return Punch(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, vibrato, elasticity);
		}
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) {
			return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
		}

		/// <summary>Shakes by up to strength, vibrato shakes a second, each turning from the last by
		/// up to randomness degrees; fadeOut lowers it to nothing. Ends where it started. Position
		/// shakes in x and y, rotation about z, scale on every axis.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) {
			return Shake(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), new Vector3(strength, strength, 0f), duration, vibrato, randomness, fadeOut);
		}
		public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) {
			return Shake(target, () => target.localEulerAngles, v => target.localEulerAngles = v, new Vector3(0f, 0f, strength), duration, vibrato, randomness, fadeOut);
		}
		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) {
			return Shake(target, () => target.localScale, v => target.localScale = v, new Vector3(strength, strength, strength), duration, vibrato, randomness, fadeOut);
		}

		public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) {
			return F(target, () => target.anchoredPosition.x, x => {
				var p = target.anchoredPosition;
				p.x = snapping ? (float)Math.Round(x) : x;
				target.anchoredPosition = p;
			}, endValue, duration);
		}

		/// <summary>Acts on the tweens whose target is this component; returns how many.</summary>
		public static int DOPause(this Component target) { return DOTween.Pause(target); }
		public static int DORestart(this Component target, bool includeDelay = true) { return DOTween.Restart(target, includeDelay); }

		internal static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration).SetTarget(target);
		}
		internal static TweenerCore<Color, Color, ColorOptions> C(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
			return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration).SetTarget(target);
		}
		static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
			return new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration).SetTarget(target);
		}

		static TweenerCore<Vector3, Vector3, VectorOptions> Rotate(TweenerCore<Vector3, Vector3, VectorOptions> t, RotateMode mode) {
			// This stub treats WorldAxisAdd like LocalAxisAdd and only adds the angles to the
			// Euler angles being tweened, unlike DOTween, where WorldAxisAdd rotates about the
			// world axes.
			if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) t.isRelative = true;
			else if (mode == RotateMode.Fast) t.fixChange = c => new Vector3(Wrap(c.x), Wrap(c.y), Wrap(c.z));
			return t;
		}
		/// <summary>An angle brought into -180..180.</summary>
		static float Wrap(float angle) {
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}

		static Tweener Jump(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration) {
			numJumps = Math.Max(numJumps, 1);
			return new PathTweener(getter, setter, endValue, duration, true, (start, end, t) => {
				float hop = t * numJumps % 1f;
				if (t >= 1f) hop = 0f;
				return start + (end - start) * t + new Vector3(0f, jumpPower * 4f * hop * (1f - hop), 0f);
			}).SetTarget(target);
		}

		static Tweener Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity) {
			int swings = Math.Max(vibrato, 1);
			return new PathTweener(getter, setter, Vector3.zero, duration, false, (start, end, t) => {
				float s = (float)Math.Sin(t * swings * Math.PI);
				if (s < 0f) s *= elasticity;
				return start + punch * (s * (1f - t));
			}).SetTarget(target);
		}

		static Tweener Shake(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 strength, float duration, int vibrato, float randomness, bool fadeOut) {
			// Offsets at evenly spaced moments; the last one is back at the start.
			int count = Math.Max((int)(vibrato * duration), 2);
			var offsets = new Vector3[count + 1];
			// The seed starts at 1 and goes up by one per shake, so shakes repeat the same way on
			// each run; DOTween draws its shakes from UnityEngine.Random instead.
			var random = new System.Random(sShakeSeed++);
			float angle = (float)(random.NextDouble() * 360.0);
			for (int i = 0; i < count; ++i) {
				float fade = fadeOut ? 1f - (float)i / count : 1f;
				var axis = new Vector3(Rnd(random), Rnd(random), Rnd(random));
				float turn = angle * (float)Math.PI / 180f;
				offsets[i] = new Vector3(strength.x * (float)Math.Cos(turn) * axis.x, strength.y * (float)Math.Sin(turn) * axis.y, strength.z * (float)Math.Cos(turn) * axis.z) * fade;
				angle += 180f + (float)((random.NextDouble() * 2.0 - 1.0) * randomness);
			}
			return new PathTweener(getter, setter, Vector3.zero, duration, false, (start, end, t) => {
				float at = Math.Min(Math.Max(t, 0f), 1f) * count;
				int i = Math.Min((int)at, count - 1);
				return start + offsets[i] + (offsets[i + 1] - offsets[i]) * (at - i);
			}).SetTarget(target);
		}
		static int sShakeSeed = 1;
		static float Rnd(System.Random random) { return 0.5f + (float)random.NextDouble() * 0.5f; }

		static Vector3 Snap(Vector3 v, bool snapping) {
			return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
		}
	}
}
