/*
 * Drives a popup window whose content is one selectable child node. Buttons are wired so that a
 * click plays a system sound effect and then opens the matching node with its own title, close
 * text and footer setting. The node name "Close" hides the window instead. ButtonList holds the
 * per-button settings: setWindowSetting wires them all, and PushButton triggers one by button
 * name. The static helpers attach the same play-sound-then-act pattern to buttons, toggles, text
 * tips and event triggers, with playback switched globally by isPlaySe.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Linq;


public class WindowSetting : MonoBehaviour
{
		private	bool isWindowSetting = false;

		#region SerializeField
		[SerializeField] NodeRadio			mNodeWindow = null;							//Root	WindowController

		[SerializeField] GameObject			mObjHeader =null;
		[SerializeField] GameObject			mObjFooter =null;								//Close	Button

		[SerializeField] Text				mTextTitleWindow =null;						//Tips	Title	{ '◯◯◯の使い方' }
		[SerializeField] Text				mTextCloseWindow =null;						//Tips	Text	{ '閉じる' }
		#endregion


		public Action						onCloseOnce;									//一回だけ呼びたい。呼んだらnullにしよう...
		public List<ButtonStatus>			ButtonList;										//テンポラリで一時的に保存するリストです


		/// <summary>
		/// Values index seAry: Cancel is 0, Decide is 1, and Conf and Invalid are both 2. None
		/// takes 3 and is filtered out before any lookup.
		/// </summary>
		public enum SePattern
		{
			Cancel,
			Decide,
			Conf,
			Invalid = Conf,
			None,
		}

		static readonly string[] seAry = new[]{
			"se/system/cancel",
			"se/system/decide",
			"se/system/UI_SCI-FI_Confirm_Dry_stereo",
			"se/system/cancel",
		};

		public static bool isPlaySe = true;

		//有効なボタンを全て取得する
		public void setWindowSetting()
		{
			foreach( var bs in ButtonList )
			{
				// Each lambda captures its own bs, since a foreach variable is fresh for each
				// iteration.
				setButtonOnClick(bs.button, bs.se, ()=>selectWindowState(bs.nodeName, bs.title, bs.closeText, bs.isOnFooter));
			}
		}
		
		//名称から呼ぶ
		public void PushButton( string buttonName )
		{
			foreach( var bs in ButtonList )
			{
				if( bs.button.name == buttonName )
				{
					PlaySe( bs.se );
					selectWindowState(bs.nodeName, bs.title, bs.closeText, bs.isOnFooter);
					return;
				}
			}
		}
		
		/// Button
		public static Button setButtonOnClick(Button button, SePattern se, UnityAction act)
		{
			return setButtonOnClick(button, GetSeName(se), act);
		}
		public static Button setButtonOnClick(Button button, string seName, UnityAction act)
		{
			// Existing listeners are removed first, so wiring the same button again replaces its
			// handler instead of adding a second one.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
				{
					PlaySe(seName);
					act();
				});
			return button;
		}
		public Button setButtonNameOnClick(string buttonName, SePattern se, UnityAction act)
		{
			var rootObject = TransformExtension.GetComponentInParent<RootObjectBase>(transform, false);

			var button = rootObject.GetComponentInChildren<Button>( buttonName );

			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
				{
					PlaySe(se);
					act();
				});
			return button;
		}
		
		/// Toggle
		public static void setToggleOnClick(Toggle toggle, SePattern se, UnityAction<bool> act)
		{
			toggle.onValueChanged.RemoveAllListeners();
			toggle.onValueChanged.AddListener((isOn) =>{
				PlaySe(se);
				act(isOn);
			});
		}
		
		/// Tips
		public static void setTipsOnClick(Utage.UguiNovelTextEventTrigger tips, SePattern se, UnityAction<Utage.UguiNovelTextHitArea> act)
		{
			tips.OnClick.RemoveAllListeners();
			tips.OnClick.AddListener((tag) =>{
				PlaySe(se);
				act(tag);
			});
		}
		
		/// EventTrigger
		public static void setEventTrigger(EventTrigger trigger, EventTriggerType type, SePattern se, UnityAction act)
		{
			// Unlike the helpers above, this appends a new entry and keeps existing ones, so each
			// call adds another handler.
			var entry = new EventTrigger.Entry();
			entry.eventID = type;

			entry.callback.AddListener((data) =>
				{
					PlaySe(se);
					act();
				});

			trigger.triggers.Add(entry);
		}



		//ウィンドウ動作の設定、状態の設定
		public void selectWindowState(string nodeName, string titleText ="", string closeText ="閉じる", bool isOnFooter =false)
		{
			switch(nodeName)
			{
				default:
					// A title of "" or a single space hides the header; any other text shows the
					// header and is written to the title label.
					mObjHeader.SetActive( titleText != string.Empty && titleText != " " );
					if(titleText != string.Empty && titleText != " ")
						mTextTitleWindow.text = titleText;

					mObjFooter.SetActive( isOnFooter );
					if(isOnFooter)
						mTextCloseWindow.text = closeText != string.Empty ? closeText : "閉じる";


					// The node is picked by name; for example, nodeName "Help" selects
					// "window_help".
					mNodeWindow.Select("window_"+ nodeName.ToLower());
					gameObject.SetActive(true);
					break;

				case "Close":
					gameObject.SetActive(false);

					// The close callback is cleared after it runs, so it fires on the first close
					// only, until it is set again.
					if(onCloseOnce != null)
					{
						onCloseOnce();
						onCloseOnce = null;
					}
					break;
			}
		}
		
		public void Close(){ selectWindowState( "Close", string.Empty ); }
		
		
		public static string GetSeName(SePattern se)
		{
			if( se == SePattern.None ){ return null;}
			return seAry[(int)se];
		}
		
		public static void PlaySe(SePattern se)
		{
			if( se == SePattern.None ){ return;}
			PlaySe(seAry[(int)se]);
		}

		public static void PlaySe(string se)
		{
			// Nothing plays when sounds are globally off or the name is null or empty, which also
			// covers SePattern.None via GetSeName.
			if( isPlaySe && !string.IsNullOrEmpty( se ) )
			{
				main.seCtl.Play(se);
			}
		}

		[System.Serializable]
		public struct ButtonStatus
		{
			public Button button;
			public string nodeName;
			public string title;
			public string closeText;
			public SePattern se;
			public bool isOnFooter;
		}
}
