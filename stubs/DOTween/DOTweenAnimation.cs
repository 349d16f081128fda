// Stand-in for DOTween Pro's DG.Tweening.DOTweenAnimation (plug-in not in the project).
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core {
	public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }
}

namespace DG.Tweening {
	/// <summary>
	/// A tween set up on a GameObject: it is made on Start from the fields and plays then unless
	/// autoPlay is off. Color and Fade act on the target (a Graphic, SpriteRenderer or CanvasGroup),
	/// the other types on the transform.
	/// </summary>
	public class DOTweenAnimation : MonoBehaviour {
		public DOTweenAnimationType animationType;
		public Component target;
		public float duration = 1f;
		public float delay;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;
		public LoopType loopType;
		public string id = "";
		public bool isRelative;
		public bool autoPlay = true;
		public bool autoKill = true;
		public Vector3 endValueV3;
		public float endValueFloat;
		public Color endValueColor = Color.white;
		public Tween tween;

		void Start() {
			CreateTween();
			if (!autoPlay && tween != null) tween.Pause();
		}

		void OnDestroy() {
			if (tween != null) tween.Kill();
			tween = null;
		}

		public void CreateTween() {
			switch (animationType) {
			case DOTweenAnimationType.Move: tween = transform.DOMove(endValueV3, duration); break;
			case DOTweenAnimationType.LocalMove: tween = transform.DOLocalMove(endValueV3, duration); break;
			case DOTweenAnimationType.Rotate: tween = transform.DORotate(endValueV3, duration); break;
			case DOTweenAnimationType.LocalRotate: tween = transform.DOLocalRotate(endValueV3, duration); break;
			case DOTweenAnimationType.Scale: tween = transform.DOScale(endValueV3, duration); break;
			case DOTweenAnimationType.Color:
				if (Target<Graphic>() != null) tween = Target<Graphic>().DOColor(endValueColor, duration);
				else if (Target<SpriteRenderer>() != null) tween = Target<SpriteRenderer>().DOColor(endValueColor, duration);
				break;
			case DOTweenAnimationType.Fade:
				if (Target<Graphic>() != null) tween = Target<Graphic>().DOFade(endValueFloat, duration);
				else if (Target<SpriteRenderer>() != null) tween = Target<SpriteRenderer>().DOFade(endValueFloat, duration);
				else if (Target<CanvasGroup>() != null) tween = Target<CanvasGroup>().DOFade(endValueFloat, duration);
				break;
			}
			if (tween == null) return;
			tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetRelative(isRelative).SetAutoKill(autoKill);
			if (!string.IsNullOrEmpty(id)) tween.SetId(id);
		}

		T Target<T>() where T : Component {
			return target as T ?? GetComponent<T>();
		}

		/// <summary>Plays the tween, making it first if Start has not yet.</summary>
		public void DOPlay() {
			if (tween == null) CreateTween();
			if (tween != null) tween.Play();
		}

		public void DOPause() {
			if (tween != null) tween.Pause();
		}

		/// <summary>Plays again from the start; fromHere remakes a relative tween from where the target is now.</summary>
		public void DORestart(bool fromHere = false) {
			if (tween == null || !tween.IsActive() || (fromHere && isRelative)) {
				if (tween != null) tween.Kill();
				CreateTween();
			}
			else tween.Restart();
		}

		public void DOKill() {
			if (tween != null) tween.Kill();
			tween = null;
		}
	}
}
