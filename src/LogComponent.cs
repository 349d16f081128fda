/*
 * Shows a short log of at most four lines, each typed out character by character, held on screen,
 * then faded and recycled. Start clones a template into a pool of LogLine objects and runs
 * UpdateMessage every frame. Assigning text calls Add, which takes a pooled line (or the oldest
 * busy one), finishes typing on the previous newest line and reorders the line objects under this
 * transform. UpdateMessage steps each busy line through Show, Wait and FadeOut, returns disabled
 * lines to the pool, and places and blinks the cursor after the newest line's text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Utage;
using UniRx;
using UniRx.Triggers;

// ログコンポーネント
[System.Serializable]
public class LogComponent : MonoBehaviour
{
	// 挿入タイプ
	public enum InsertType
	{
		Top,    // 上へ
		Bottom, // 下へ
	}
	/// <summary>
	/// Top makes the newest line the first of the busy lines among the children; Bottom moves it to
	/// the last child.
	/// </summary>
	public InsertType insertType = InsertType.Top;

	// オリジナルのインスタンス
	public GameObject original;

	// 編集ライン
	public RectTransform cursor;

	// プロパティ
	public string text
	{
		get
		{
			// Reading always gives an empty string; only assignment does anything.
			return string.Empty;
		}

		set
		{
			Add(value);
		}    
	}

	// 最大ログ行数
	static readonly int logLineMax = 4;
	
	// 新規ログ表示時間
	static readonly float showTime = 0.05f;
	
	// 表示終了ログの消滅開始時間
	static readonly float waitTime = 3f;
	
	// 消滅時間
	static readonly float fadeTime = 0.5f;
	
	// 編集ラインの間隔
	static readonly float cursorIntervalTime = 1f;

	// 編集ライン　表示時間
	float cursorShowStartTime;
	
	// ログライン情報
	public class LogLine
	{
		// 状態
		enum State
		{
			Disable,
			Show,
			Wait,
			FadeOut,
		}

		// ゲームオブジェクト
		public GameObject gameObject;
		
		// Prefabルートオブジェクト
		public PrefabRootObject prefabRootObject;

		// 表示するためのコンポーネント
		public CanvasGroup canvasGroup;            
		public UguiNovelText text;

		// 現在の状態
		State state;

		// 状態の開始時間
		float startTime;
		
		// 表示中なのか
		public bool isDisp
		{
			// Wait counts as shown, so the cursor keeps blinking after typing ends and stops only
			// when the fade begins.
			get { return (state != State.Disable) && (state != State.FadeOut); }
		}

		// 無効になったか
		public bool isDisable
		{
			get { return state == State.Disable; }
		}

		// 表示中なのか
		public bool isBusy
		{
			get { return state == State.Show; }
		}

		// 初期化
		public LogLine( GameObject gameObject )
		{
			this.gameObject = gameObject;

			prefabRootObject = gameObject.GetComponent<PrefabRootObject>();
			this.canvasGroup = gameObject.GetComponentInChildren<CanvasGroup>();
			this.text = gameObject.GetComponentInChildren<UguiNovelText>();
			this.text.text = string.Empty;
			// Each new line starts in Disable with its object hidden, ready to wait in the pool.
			Disable();
		}
		
		// 表示開始
		public virtual void Show( string message )
		{
			gameObject.SetActive( true );
			startTime = currentTime;
			this.text.text = string.Empty;
			this.text.text = message;
			// Starts with no characters visible; Update reveals them over time.
			this.text.LengthOfView = 0;
			this.canvasGroup.alpha = 1;
			state = State.Show;
		}

		// 全て表示させる
		public void ShowAll()
		{
			// Only acts during typing, and the wait period is then timed from this call.
			if( state == State.Show )
			{
				this.text.LengthOfView = -1;
				startTime = currentTime;
				state = State.Wait;
			}
		}
		
		// 無効にする
		public void Disable()
		{
			state = State.Disable;
			gameObject.SetActive( false );
		}

		// 更新
		public void Update()
		{
			float time = currentTime;
			switch(state)
			{
			case State.Disable:    // 無効
				return; // 終わり
			case State.Show:   // 表示中
				// 文字を表示する
				float length = (time - startTime) / showTime;
				
				// length is the number of characters due so far, elapsed time divided by showTime;
				// 0.23 s after Show gives 4.6, shown as 4. While TextData is null, nothing is
				// revealed this frame.
				if( (text.TextGenerator.TextData != null) && (text.LengthOfView < length) )
				{
					int max = text.TextGenerator.TextData.Length;
					if( max <= length )
					{
						// Clamps to the full length and moves startTime to when the last character
						// was due, so the wait is timed from then and not from this frame; 10
						// characters end 0.5 s after Show.
						length = max;
						// 進行時間を調整
						startTime = startTime + showTime * max;
						
						// 文字数が最大になったので表示し終わったとみなす
						state = State.Wait;
					}
					text.LengthOfView = (int)length;
				}
				break;
			case State.Wait:   // 表示終了
				// 待ち時間表示
				if( waitTime <= (time - startTime) )
				{
					// Advancing by waitTime rather than resetting to now starts the fade exactly
					// when the wait ended.
					startTime = startTime + waitTime;
					state = State.FadeOut;
				}
				break;
			}

			// Checked after the switch so a line entering FadeOut this frame starts fading at
			// once.
			if( state == State.FadeOut )   // フェードアウト
			{
				// フェードアウト
				float alpha = 1f - ((time - startTime) / fadeTime);
				
				// Alpha falls from 1 to 0 over fadeTime; once it drops below zero, just over 0.5 s
				// into the fade, the line is disabled and UpdateMessage returns it to the pool.
				if( alpha < 0 )
				{
					Disable();
				}
				else
				{
					this.canvasGroup.alpha = alpha;
				}
			}
		}
	}
	
	// ログリスト
	List< LogLine > logLineStock = new List< LogLine >();  // 待機中
	/// <summary>
	/// Ordered oldest first: Add appends, and reuses index 0 when the pool is empty.
	/// </summary>
	List< LogLine > logLineBusy = new List< LogLine >();   // 表示中
	/// <summary>
	/// Scratch list, cleared at the start of each UpdateMessage.
	/// </summary>
	List< LogLine > logLineFinish = new List< LogLine >(); // 状態更新用
	
	// 初期化.ログラインリストの作成
	void Start ()
	{
		// オリジナルがシーン上に設置されていなかった場合
		if( this.original == null )
		{
			// Without an assigned template, the first child serves as one and is hidden so that
			// only its clones appear.
			this.original = this.transform.GetChild(0).gameObject;
			this.original.gameObject.SetActive( false );
		}

		// ログラインのインスタンスを作る
		for( int i = 0; i < logLineMax; ++ i )
		{
			GameObject instance = Instantiate( original );
			// Passing false keeps the clone's local layout values instead of its world position.
			instance.transform.SetParent( this.transform, false );
			LogLine logLine = InstantiateLogLine( instance );
			logLineStock.Add( logLine );
		}
		this.UpdateAsObservable().Subscribe(_ => this.UpdateMessage());
	}
	
	// ログラインのインスタンス作成
	// ログラインを拡張して使う場合は、ここでインスタンスを生成
	protected virtual LogLine InstantiateLogLine( GameObject instance )
	{
		// Called once per pooled line in Start; subclasses override it to put their own LogLine
		// type in the pool.
		return new LogLine( instance );
	}
	
	// 更新
	void UpdateMessage()
	{
		var isCursorBusy = false;
		logLineFinish.Clear();
		for (int i = 0; i < logLineBusy.Count; ++i)
		{
			var line = logLineBusy[i];
			line.Update();
			// Finished lines are only collected here and removed after the loop, because removing
			// from logLineBusy while indexing through it would skip entries.
			if (line.isDisable)
			{
				// フェードアウトしたので終了
				logLineFinish.Add(line);
			}
		}

		// 表示終了したものを処理
		if (0 < logLineFinish.Count)
		{
			// 待機リストへ追加して
			logLineStock.AddRange(logLineFinish);
			// ビジーリストから削除
			for (int i = 0; i < logLineFinish.Count; ++i)
			{
				logLineBusy.Remove(logLineFinish[i]);
			}
			logLineFinish.Clear();
		}

		// カーソルの表示位置を更新
		if (0 < logLineBusy.Count)
		{
			if (cursor != null)
			{
	           // The cursor follows the newest line, the last in the busy list.
	           var line = logLineBusy.Last();
           
	            // CurrentEndPosition is the end of the shown text; the offsets of the line object
	            // and of its text are added to it before it becomes the cursor's local position.
	            Vector3 cursorPos = line.text.CurrentEndPosition;
	            {
	                // 0のときはスルー
	                if (cursorPos.x != 0f && cursorPos.y != 0f)
	                {
	                    // 先頭に文字が１つもない場合、頭に行く特別処理
	                    if (line.text.LengthOfView == 0)
	                    {
	                        cursorPos.x = 0;
	                    }
	                    cursorPos.x += line.gameObject.transform.position.x;
	                    cursorPos.y += line.gameObject.transform.position.y;
	                    cursorPos.x += line.text.transform.localPosition.x;
	                    cursorPos.y += line.text.transform.localPosition.y;

	                    this.cursor.localPosition = cursorPos;
	                }
	            }
				
				// カーソルを点滅
				if (line.isDisp)
				{
					isCursorBusy = true;
					// Any cursor move restarts the blink, so the cursor is visible right after
					// each new character.
					if ((this.cursorPosition.x != cursorPos.x) || (this.cursorPosition.y != cursorPos.y))
					{
						// カーソル移動したので、表示開始
						this.cursorPosition = cursorPos;
						this.cursorShowStartTime = currentTime;
					}
					// Wraps elapsed time into the one-second interval by stepping the start
					// forward, and the cursor shows during the first half. For example, 1.3 s
					// becomes 0.3 and shows; 0.7 s hides it.
					float time = currentTime - this.cursorShowStartTime;
					if (cursorIntervalTime <= time)
					{
						time = time - cursorIntervalTime;
						this.cursorShowStartTime = this.cursorShowStartTime + cursorIntervalTime;
					}
					
					// カーソル表示
					isCursorBusy = (time < (cursorIntervalTime * 0.5f));
				}
			}
		}
		
		// カーソル表示のオンオフ
		if (cursor != null && cursor.gameObject.activeSelf != isCursorBusy)
		{
			// Toggles only on a change; the cursor is hidden when no busy line exists or the
			// newest one is fading.
			cursor.gameObject.SetActive(isCursorBusy);
		}
	}
	
	// 現在の時間
	static float currentTime
	{
		get { return Time.time; }	
	}
	
	// カーソルの表示位置
	Vector3 cursorPosition = Vector3.zero;

	// ビジー状態か
	public bool isBusy
	{
		get
		{
			// True while any line is still typing; waiting or fading lines do not count.
			for (int i = 0; i < this.logLineBusy.Count; ++i)
			{
				if (this.logLineBusy[i].isBusy) return true;
			}
			return false;
		}
	}

	// 文字列の追加
	protected LogLine Add( string logMessage )
	{
		// 待機中のラインを１つ取り出す
		LogLine line = null;
		// With every line in use, the oldest busy line at index 0 is taken over and restarted with
		// the new message.
		if( logLineStock.Count == 0 )   // 待機中がない
		{
			// 表示中のラインを１つ削除
			line = logLineBusy[ 0 ];
			logLineBusy.RemoveAt( 0 );
		}
		else    // 待機中あり
		{
			// Taking from the end of the pool avoids shifting the list.
			line = logLineStock.Last();
			logLineStock.RemoveAt( logLineStock.Count - 1 );
		}
		
		// 現在表示中のラインを全て表示させる
		if( 0 < logLineBusy.Count )
		{
			// The previous newest line jumps to its full text and begins its wait, so only the new
			// line types.
			LogLine currentLine = logLineBusy.Last();
			currentLine.ShowAll();
		}

		// 文字を表示
		line.Show( logMessage );

		// 表示中リストの最後に追加
		logLineBusy.Add( line );
		
		// ゲームオブジェクトのシーンヒエラルキー上の位置を変更
		if( this.insertType == InsertType.Bottom ) // 下へ挿入
		{
			// Detaching and reattaching makes the line the last child of this transform.
			line.gameObject.transform.SetParent( null, false );
			line.gameObject.transform.SetParent( this.transform, false );
		}
		else    // 上へ挿入
		{
			// 一度親子関係をなくして
			for( int i = 0; i < logLineBusy.Count; ++i )
			{
				logLineBusy[ i ].gameObject.transform.SetParent( null, false );
			}

			// 逆順に親子関係を作りなおす
			for( int i = logLineBusy.Count - 1; 0 <= i ; --i )
			{
				// Reattaching in reverse busy order leaves the newest line first and the oldest
				// last among the busy lines.
				logLineBusy[ i ].gameObject.transform.SetParent( this.transform, false );
			}
		}

		// Returned so subclasses can fill extra parts of the line just shown.
		return line;
	}
}
