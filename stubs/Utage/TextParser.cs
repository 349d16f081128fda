// Stand-in for Utage's text parser (Utage.TextParser, TextData, CharData); Utage is not in the project.
// Turns a novel text into its characters: markup tags (<color=..>, <size=..>, <u>, <tips=..>...) are not characters,
// <speed=s>..</speed> sets a per-character delay, and <exp=..> is replaced by the value of the expression.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Utage
{
	public class CharData
	{
		public class CustomCharInfo
		{
			public bool IsSpeed;
			public float speed;
		}

		public char Char { get; private set; }
		public CustomCharInfo CustomInfo { get; private set; }

		internal CharData(char c, CustomCharInfo customInfo)
		{
			Char = c;
			CustomInfo = customInfo;
		}
	}

	public class TextData
	{
		public List<CharData> CharList { get; private set; }
		public int Length { get { return CharList.Count; } }

		internal TextData(List<CharData> charList) { CharList = charList; }
	}

	public static class TextParser
	{
		/// Evaluates the expression of an <exp=..> tag.
		public static Func<string, object> CallbackCalcExpression;

		static readonly Regex TagRegex = new Regex(@"<(/?)([A-Za-z_]+)(?:=([^>]*))?>");

		public static TextData Parse(string text)
		{
			var list = new List<CharData>();
			var speeds = new Stack<float>();
			int pos = 0;
			text = text ?? string.Empty;
			foreach (Match tag in TagRegex.Matches(text))
			{
				AddChars(list, text.Substring(pos, tag.Index - pos), speeds);
				pos = tag.Index + tag.Length;
				string name = tag.Groups[2].Value.ToLowerInvariant();
				bool close = tag.Groups[1].Value == "/";
				if (name == "speed")
				{
					if (close) { if (speeds.Count > 0) speeds.Pop(); }
					else speeds.Push(float.Parse(tag.Groups[3].Value, CultureInfo.InvariantCulture));
				}
				else if (name == "exp" && !close)
				{
					object value = CallbackCalcExpression != null ? CallbackCalcExpression(tag.Groups[3].Value) : null;
					AddChars(list, value != null ? value.ToString() : string.Empty, speeds);
				}
			}
			AddChars(list, text.Substring(pos), speeds);
			return new TextData(list);
		}

		static void AddChars(List<CharData> list, string s, Stack<float> speeds)
		{
			foreach (char c in s)
			{
				var info = new CharData.CustomCharInfo();
				if (speeds.Count > 0)
				{
					info.IsSpeed = true;
					info.speed = speeds.Peek();
				}
				list.Add(new CharData(c, info));
			}
		}
	}
}
