/*
 * Sets up a general-purpose dialog from its argument dictionary, laid over built-in defaults.
 * Empty strings hide parts: the title frame, either button, or the whole button row when both
 * button texts are empty. When the dialog returns, onReturn maps the result ("ok", "cancel",
 * "close") to a sound key and plays the sound found there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DialogCommon : SceneBase {
	/// <summary>
	/// Every key read below must be present after the merge, because the dictionary indexer throws
	/// KeyNotFoundException for a missing key.
	/// </summary>
	static Dictionary<string, object> sDefaultArgument = new Dictionary<string, object> {
		{"title", "Title"},
		{"message", "Message"},
		{"ok", "OK"},
		{"cancel", "Cancel"},
		{"ok_enable",true},
		{"close_enable",false},
		{"ok_se","se/system/decide"},
		{"cancel_se","se/system/cancel"},
		{"close_se","se/system/cancel"},
	};
	Dictionary<string, object> argumentDict;

	public override IEnumerator PrepareAsync() {
		argumentDict=main.ApplyDefalutArgument(argument, sDefaultArgument);

		Text titleText=GetComponentInChildren<Text>("TextTitle");
		String wkTitle=(String)argumentDict["title"];
		if (!String.IsNullOrEmpty(wkTitle)) {
			titleText.text=wkTitle;
			// The title text's grandparent is the title frame, which is shown or hidden as one
			// unit.
			titleText.transform.parent.parent.gameObject.SetActive(true);
		} else {
			titleText.transform.parent.parent.gameObject.SetActive(false);
		}

		Text messageText=GetComponentInChildren<Text>("TextMessage");
		messageText.text=(String)argumentDict["message"];

		String wkOk=(String)argumentDict["ok"];
		String wkCancel=(String)argumentDict["cancel"];

		// For example, CleanCacheScene's progress dialog passes empty ok and cancel strings, so it
		// shows no buttons at all.
		if (String.IsNullOrEmpty(wkOk) && String.IsNullOrEmpty(wkCancel)) {
			childDict["Buttons"].gameObject.SetActive(false);
		} else {
			Button buttonOk=GetComponentInChildren<Button>("ButtonOk");
			Text textOk=GetComponentInChildren<Text>("TextOk");
			if (String.IsNullOrEmpty(wkOk)) {
				textOk.transform.parent.gameObject.SetActive(false);
			} else {
				// ok_enable applies only when the OK button is shown, and it can leave that button
				// visible but disabled.
				buttonOk.interactable=(Boolean)argumentDict["ok_enable"];
				textOk.text=wkOk;
				textOk.transform.parent.gameObject.SetActive(true);
			}
			Text textCancel=GetComponentInChildren<Text>("TextCancel");
			if (String.IsNullOrEmpty(wkCancel)) {
				textCancel.transform.parent.gameObject.SetActive(false);
			} else {
				textCancel.text=wkCancel;
				textCancel.transform.parent.gameObject.SetActive(true);
			}
			childDict["Buttons"].gameObject.SetActive(true);
		}

		Button buttonClose=GetComponentInChildren<Button>("ButtonClose");
		// The close button is disabled unless the caller sets close_enable to true.
		buttonClose.interactable=(Boolean)argumentDict["close_enable"];
		
		// Results other than the three known strings play no sound.
		onReturn=result => {
			switch ((String)result) {
			case "ok":
				PlaySe("ok_se");
				break;
			case "cancel":
				PlaySe("cancel_se");
				break;
			case "close":
				PlaySe("close_se");
				break;
			}
		};

		yield break;
	}

	/// <summary>
	/// Example: result "ok" looks up "ok_se", which plays "se/system/decide" by default; nothing
	/// plays when the key is missing or seCtl is null.
	/// </summary>
	private void PlaySe(String seType) {
		object soundName;
		if (argumentDict.TryGetValue(seType, out soundName) && main.seCtl!=null) {
			main.seCtl.Play(soundName.ToString());
		}
	}
}
