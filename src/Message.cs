/*
 * Types a message into a UI Text character by character, splitting it into pages at each literal
 * \p. Assigning text loads the first page and enters Playing. Update spends a timer on
 * SendCharactor, which reveals one character per step, raises onCharactor and loads following
 * pages. When the last page is full, the state becomes End. SendAction is the advance input: in
 * Playing it fills the current page at once, and in End it loads the next page or moves to GoNext
 * when none remain. The static skip flag forces zero speed and makes Update advance End pages
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Utage;
using System;

public class Message : MonoBehaviour
{
	// 状態
	public enum State
	{
		Idle,		// アイドル
		Playing,	// テキスト送り中
		End,		// テキスト送り終了。次を待っている
		GoNext,		// テキストがもう無いので、要求を待っている
	}

	public State state { get; protected set; }

	// 文字送りのスピード
    public float speed = 0.05f;
    public static bool skip = false;

	float realSpeed
	{
		get
		{
            // At zero speed the timer in Update never rises above zero, so every remaining
            // character goes out in one frame.
            if (skip) return 0f;
			return speed * globalSpeedRate;
		}
	}

	// 表示中のメッセージ
	List<string> mMessageList = new List<string>();
	/// <summary>
	/// Index of the page being typed. It moves ahead as soon as a non-last page is full, before
	/// that next page's text is loaded.
	/// </summary>
	int mMessageIndex = 0;

	// 経過時間
	float mTimer = 0f;

	// UIでの表示用
	UnityEngine.UI.Text mText;
	public GameObject messageIcon;

	public bool isPlaying
	{
		// Becomes false when SendAction in End moves past the last page, or after Clear empties
		// the list.
		get { return this.mMessageIndex < this.mMessageList.Count; }
	}

	public void Clear()
	{
		this.mMessageList.Clear();
		this.mMessageIndex = 0;

		this.state = State.Idle;

		this.mText.text = string.Empty;
		// Relies on Awake having fetched the generator.
		this.mTextGenerator.LengthOfView = 0;
		this.ShowSendMessageIcon(false);
	}

	void ShowSendMessageIcon(bool show)
	{
		if (this.messageIcon != null)
		{
			this.messageIcon.SetActive(show);
		}
	}


	public delegate void OnCharactorCallback(char c);
	public event OnCharactorCallback onCharactor;

    public string text
	{
		set
		{
			// StringSplitOptions.None keeps empty pages, so "a\p\pb" gives three pages with an
			// empty middle one.
			this.mMessageList = value.Split(new string[]{ "\\p" }, System.StringSplitOptions.None).ToList();
			this.mMessageIndex = 0;
            this.mText.text = this.mMessageList[this.mMessageIndex];
            this.mTextGenerator.LengthOfView = 0;
			this.mTimer = 0f;

			this.state = State.Playing;

			// With zero speed, the first page is completed through SendAction instead of being
			// typed.
			if (this.realSpeed == 0.0f)
			{
				this.SendAction();
			}
			else
			{
				this.ShowSendMessageIcon(false);
			}
		}
	}

	public void SendAction()
	{
		if (this.state == State.Playing)
		{
			// A page already whole has moved the index on; its next page loads with the next character.
			if (this.mTextGenerator.TextData.Length <= this.mTextGenerator.LengthOfView)
			{
				return;
			}
			// 表示中のテキストを全部表示する
			if (0f < this.mTextGenerator.PreferedHeight)
			{
				// The jump to full length happens only when PreferedHeight is positive.
				this.mTextGenerator.LengthOfView = this.mTextGenerator.TextData.Length;
			}

			// On the last page the state becomes End and the advance icon appears. Otherwise the
			// index moves on, and the timer gets one step of delay before SendCharactor loads the
			// next page.
			if (this.mMessageList.Count <= this.mMessageIndex + 1)
			{
				this.state = State.End;
				this.ShowSendMessageIcon(true);
			}
			else
			{
				this.mMessageIndex++;
				this.mTimer += this.realSpeed;
			}
		}
		else if (this.state == State.End)
		{
			// Past the last page the state is GoNext, which only a new text or Clear leaves.
			// Otherwise the next page loads and typing resumes.
			this.mMessageIndex++;
			if (this.mMessageList.Count <= this.mMessageIndex)
			{
				this.state = State.GoNext;
			}
			else
			{
				this.state = State.Playing;
	            this.mText.text = this.mMessageList[ this.mMessageIndex ];
	            this.mTextGenerator.LengthOfView = 0;
			}
			this.ShowSendMessageIcon(false);
		}
	}

	void Awake()
	{
		this.mText = GetComponent<UnityEngine.UI.Text>();

		// 待機中のアイコンを非表示
		if (this.messageIcon != null)
		{
			this.messageIcon.SetActive(false);
		}
		
		mTextGenerator = GetComponent<UguiNovelTextGenerator>();

		// 式計算のコールバックを設定
		TextParser.CallbackCalcExpression = CallbackCalcExpression;
	}

    void Update()
	{
		if (state == State.Playing)
		{
			mTimer -= Time.deltaTime;
            
            // Several characters can go out per frame. With speed 0.05 and a 0.16 s frame, the
            // timer goes -0.16, -0.11, -0.06, -0.01, then 0.04, so four are sent.
            while (mTimer <= 0)
			{
				float speed = 0f;
				// A true result means the last page finished and the state left Playing, so the
				// loop must stop.
				if (SendCharactor(out speed))
				{
					break;
				}
				else
				{
					mTimer += speed;
				}
			}
		}
		else if (this.state == State.End)
		{
			// スキップ中だったら
			if (skip)
			{
				SendAction();
			}
		}
	}

	// 次の文字を表示
	bool SendCharactor(out float speed)
	{
		speed = this.realSpeed;

		if (this.mTextGenerator.TextData.Length <= this.mTextGenerator.LengthOfView)
		{
			// Once the current page has no more to show, the next page's text is loaded and typing
			// starts over at its first character.
			this.mText.text = this.mMessageList[this.mMessageIndex];
			this.mTextGenerator.LengthOfView = 0;
		}
		if (this.mTextGenerator.LengthOfView < this.mTextGenerator.TextData.Length)
		{
			// Listeners get the character about to be revealed, before the count rises.
			if(onCharactor != null) onCharactor(mTextGenerator.TextData.CharList[mTextGenerator.LengthOfView].Char);

			CharData cd = this.mTextGenerator.TextData.CharList[this.mTextGenerator.LengthOfView];
			// A character with its own speed tag sets the delay before the next one, still scaled
			// by globalSpeedRate.
			if (cd.CustomInfo.IsSpeed)
			{
				speed = cd.CustomInfo.speed * globalSpeedRate;
			}
		}

		this.mTextGenerator.LengthOfView += 1;
		if (this.mTextGenerator.TextData.Length <= this.mTextGenerator.LengthOfView)
		{
			// テキストが全部送られた
			if (this.mMessageList.Count <= this.mMessageIndex + 1)
			{
				this.state = State.End;
				if (messageIcon != null)
				{
					messageIcon.SetActive(true);
				}
				return true;
			}

			// With the index moved, the next call's check at the top loads the following page.
			this.mMessageIndex++;
		}

		return false;
	}

	/// <summary>
	/// テキスト送りスピードのグローバル設定倍率
	/// </summary>
    public static float globalSpeedRate = 1.0f;
	UguiNovelTextGenerator mTextGenerator;

	/// <summary>
	/// Set as TextParser's expression callback in Awake. It wraps the expression in a Lua return
	/// tostring(...) call run through m.lua.luaState.doString and returns that result.
	/// </summary>
	static object CallbackCalcExpression(string param)
	{
		return m.lua.luaState.doString("return tostring(" + param + ")");
	}
}
