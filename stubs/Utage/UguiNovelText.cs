// Stand-in for Utage's novel text components (Utage.UguiNovelText, UguiNovelTextGenerator); Utage is not in the project.
// The generator parses the text into characters and keeps how many of them are shown (LengthOfView, -1 = all).
// Nothing is drawn: sizes and positions are measured as UnityEngine.UI.Text measures them.
using UnityEngine;
using UnityEngine.UI;

namespace Utage
{
	public class UguiNovelText : Text
	{
		UguiNovelTextGenerator mTextGenerator;
		public UguiNovelTextGenerator TextGenerator
		{
			get
			{
				if (mTextGenerator == null)
				{
					mTextGenerator = GetComponent<UguiNovelTextGenerator>();
					if (mTextGenerator == null) mTextGenerator = gameObject.AddComponent<UguiNovelTextGenerator>();
				}
				return mTextGenerator;
			}
		}

		public int LengthOfView
		{
			get { return TextGenerator.LengthOfView; }
			set { TextGenerator.LengthOfView = value; }
		}

		/// Local position of the end of the shown characters (bottom of their line).
		public Vector3 CurrentEndPosition
		{
			get
			{
				var data = TextGenerator.TextData;
				int count = (LengthOfView < 0) ? data.Length : Mathf.Min(LengthOfView, data.Length);
				float x = 0f;
				int line = 0;
				for (int i = 0; i < count; ++i)
				{
					char c = data.CharList[i].Char;
					if (c == '\n') { x = 0f; ++line; }
					else x += c < 0x80 ? fontSize * 0.5f : fontSize;
				}
				return new Vector3(x, -(line + 1) * fontSize * lineSpacing, 0f);
			}
		}
	}

	public class UguiNovelTextGenerator : MonoBehaviour
	{
		string mParsedText;
		TextData mTextData;

		public int LengthOfView { get; set; }

		UguiNovelText novelText
		{
			get { return GetComponent<UguiNovelText>(); }
		}

		/// The characters of the current text, parsed again whenever the text has changed.
		public TextData TextData
		{
			get
			{
				string text = novelText != null ? novelText.text : string.Empty;
				if (mTextData == null || text != mParsedText)
				{
					mParsedText = text;
					mTextData = TextParser.Parse(text);
				}
				return mTextData;
			}
		}

		/// Height of the parsed text's lines; 0 while there is nothing to show.
		public float PreferedHeight
		{
			get
			{
				var data = TextData;
				if (data.Length == 0) return 0f;
				int lines = 1;
				foreach (var c in data.CharList) if (c.Char == '\n') ++lines;
				var text = novelText;
				return lines * text.fontSize * text.lineSpacing;
			}
		}
	}
}
