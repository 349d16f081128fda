// Stand-in for TextFx's uGUI text (TextFx.TextFxUGUI, TextFxAnimationManager); TextFx is not in the project.
// An animation runs letter by letter over stand-in time: each letter starts letterDelay after the one before
// and takes letterDuration; m_animation_speed_factor scales the time. Nothing is drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TextFx
{
	public class TextFxUGUI : Text
	{
		TextFxAnimationManager mAnimationManager;
		public TextFxAnimationManager AnimationManager
		{
			get { return mAnimationManager ?? (mAnimationManager = new TextFxAnimationManager(this)); }
		}

		public void SetText(string text)
		{
			this.text = text;
		}

		void Update()
		{
			AnimationManager.Update(Time.deltaTime);
		}
	}

	/// Serializable, so a cloned text gets its own manager.
	[Serializable]
	public class TextFxAnimationManager
	{
		static readonly Regex RichTextTag = new Regex(@"</?[a-z]+(=[^>]*)?>");

		TextFxUGUI mText;
		float mTime;
		float mDuration;

		public float m_animation_speed_factor = 1f;
		public float letterDelay = 0.05f;
		public float letterDuration = 0.5f;

		public bool Playing { get; private set; }

		internal TextFxAnimationManager(TextFxUGUI text) { mText = text; }

		/// Starts an animation over the current letters after delay seconds (every animation index runs the same timing).
		public void PlayAnimation(float delay, int animationIndex)
		{
			int letters = RichTextTag.Replace(mText.text, string.Empty).Replace("\n", string.Empty).Length;
			mTime = -delay;
			mDuration = letters == 0 ? 0f : (letters - 1) * letterDelay + letterDuration;
			Playing = true;
		}

		internal void Update(float deltaTime)
		{
			if (!Playing) return;
			mTime += deltaTime * m_animation_speed_factor;
			if (mTime >= mDuration) Playing = false;
		}
	}
}
