/*
 * Runs the event message window on the search map. PrepareAsync must run first: it finds or adds
 * the Message component on the "Text" child, wires the send button and the per-character sound,
 * fetches the window animator, builds the back log and leaves the scene hidden. Open and Close
 * play the animator's "in" and "out" states through main.animCtl and switch the scene's active
 * state. isOpen, isClosed, isPlaying and isPlayingMessage read that shared state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SearchMapScenes.Data;

/// <summary>
/// 捜索マップのイベント用メッセージ
/// </summary>
public class SearchMapMessage : SceneBase
{
	public Message message;
	private Animator	mWindowAnimator;
	public string messageCharactorSendSe;
	public SceneBase messageScene				{ get; protected set; }
	public BackLog backLog						{ get; protected set; }
	public Button sendMessageButton				{ get; protected set; }


	/// <summary>
	/// 準備
	/// </summary>
	public override IEnumerator PrepareAsync()
	{
	
		// メッセージシーンの参照取得
		messageScene = this;

		Transform	textTransform = childDict["Text"];
		message = textTransform.GetComponent<Message>();
		// A Message already on the Text child is reused; otherwise one is added, so message is set
		// once preparation ends.
		if (message == null)
		{
			message = childDict["Text"].gameObject.AddComponent<Message>();
		}

		// タグの文字へのタッチでコンフィグを隠す
		WindowSetting.setTipsOnClick(textTransform.GetComponent<Utage.UguiNovelTextEventTrigger>(), WindowSetting.SePattern.Conf
		                             , (Utage.UguiNovelTextHitArea tagArea)=>{SearchMapData.instance.ShowSimple(tagArea.Arg, true);}
		);
		
		message.messageIcon         = childDict["MessageIcon"].gameObject;
		message.onCharactor += OnCharactor;
		
		// ウィンドウアニメーションの取得
		mWindowAnimator 	= childDict["MessageWindow"].GetComponent<Animator>();
		
		// The window starts hidden until Open or OpenBackLog activates it.
		messageScene.gameObject.SetActive(false);
		
		// メッセージ送り用のボタンの取得
		sendMessageButton    = childDict["Button"].GetComponent<Button>();
		sendMessageButton.onClick.AddListener(()=>{message.SendAction();});

		messageCharactorSendSe = m.instance.mainSettings.se.messageSendCharactor;
		
		backLog = new BackLog();
		backLog.Initialize(this);
		
		yield break;
	}

	/// <summary>
	/// 破棄した時に呼ばれる
	/// </summary>
	public override void Dispose()
	{
		message = null;
		mWindowAnimator     = null;

		base.Dispose();
	}

	/// <summary>
	/// Called for each character the message reveals; the sound plays only while the system save's
	/// messageSe option is on.
	/// </summary>
	private void OnCharactor(char c)
	{
		if (m.instance.systemSaveData.messageSe)
		{
			main.seCtl.Play(messageCharactorSendSe, string.Empty);
		}
	}

	/// <summary>
	/// 開いているかどうか
	/// </summary>
	public bool isOpen
	{
		get
		{
			// The back log hides TextGroup, so the window reports closed while the back log is
			// showing.
			if (!messageScene.gameObject.activeSelf || !childDict["TextGroup"].gameObject.activeSelf)
				return false;
			
			// While the "out" animation runs, the scene is still active but this already returns
			// false.
			return !mWindowAnimator.GetCurrentAnimatorStateInfo(0).IsName("out");
		}
	}
	
	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	public void Open()
	{
		messageScene.gameObject.SetActive(true);
		childDict["TextGroup"].gameObject.SetActive(true);
		// Skipping "in" when it is already the current state keeps repeated Open calls from
		// restarting the animation.
		if (mWindowAnimator.GetCurrentAnimatorStateInfo(0).IsName("in") == false)
		{
			main.animCtl.Play(mWindowAnimator, "in", null);
		}
	}
	
	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	public void Close()
	{
		// Deactivation waits for the "out" callback, so isClosed stays false until the animation
		// ends.
		main.animCtl.Play(mWindowAnimator, "out", () => {
			messageScene.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// ウィンドウを閉じ切っているかどうか
	/// </summary>
	/// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
	public bool isClosed
	{
		get
		{
			return !messageScene.gameObject.activeSelf;
		}
	}
	
	
	public void OpenBackLog()
	{
		messageScene.gameObject.SetActive(true);
		// Only the back log is shown; its close callback hides the whole scene, not just the back
		// log.
		childDict["TextGroup"].gameObject.SetActive(false);
		backLog.Show(()=>
		             {
			messageScene.gameObject.SetActive(false);
		});
	}
	
	/// <summary>
	/// ウィンドウのアニメーション中かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
	public bool isPlaying
	{
		get
		{
			return main.animCtl.IsPlaying(mWindowAnimator);
		}
	}
	
	/// <summary>
	/// メッセージを送っているかどうか
	/// </summary>
	/// <value><c>true</c> if is send message; otherwise, <c>false</c>.</value>
	public bool isPlayingMessage
	{
		get
		{
			if (message == null)
				return false;
			
			return message.isPlaying;
		}
	}


	/// <summary>
	/// ウィンドウとテキストの位置を設定する
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		// The same local position goes to both the window and the text anchor, so they move
		// together.
		var rect = messageScene.GetComponentInChildren<RectTransform>("MessageWindow");
		rect.localPosition = position;

		rect = messageScene.GetComponentInChildren<RectTransform>("TextPosition");
		rect.localPosition = position;
	}
}
