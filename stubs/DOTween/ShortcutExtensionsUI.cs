// Stand-in for DOTween's shortcut extensions on UI graphics, canvas groups and sprite renderers
// (plug-in not in the project).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	/// <summary>Tweens of colours, alphas and fills, with the component as target.</summary>
	public static class ShortcutExtensionsUI {
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration) {
			return ShortcutExtensions.C(target, () => target.color, c => target.color = c, endValue, duration);
		}
		public static TweenerCore<float, float, FloatOptions> DOFade(this Graphic target, float endValue, float duration) {
			return ShortcutExtensions.F(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);
		}
		/// <summary>
		/// The end value is not clamped to 0..1 here, unlike DOTween, which clamps it before
		/// tweening; Image itself still clamps every fill amount it is given.
		/// </summary>
		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) {
			return ShortcutExtensions.F(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
		}
		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) {
			return ShortcutExtensions.F(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) {
			return ShortcutExtensions.C(target, () => target.color, c => target.color = c, endValue, duration);
		}
		public static TweenerCore<float, float, FloatOptions> DOFade(this SpriteRenderer target, float endValue, float duration) {
			return ShortcutExtensions.F(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);
		}

		static Color Alpha(Color color, float alpha) {
			color.a = alpha;
			return color;
		}
	}
}
