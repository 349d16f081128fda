/*
 * Shows the spreadsheet files in a fixed event folder as rows, and each row's button plays that
 * event. PrepareAsync waits for Lua, builds the row pool, then fills it. A click hides this screen
 * while the event runs, then shows it again and fades in.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EchoEventViewer : SceneBase
{
	private static readonly string echoEventPath = "Assets/ResourcesAssetBundleData/Echo/Event";
	private PrefabCache eventPrefabCache = new PrefabCache();
	
    public EchoEventViewer()
    {

    }

	public override IEnumerator PrepareAsync()
	{
        while (!m.isLuaInitialized)
        {
            yield return null;
        }

		eventPrefabCache.InitializeFromChildlens(childDict["Content_eventList"], 0);
		UpdateEventList();
	}

	public static bool IsEventExcelFile(string path)
	{
		// Office lock files such as "~$intro.xlsx" are rejected, while "intro.xlsm" passes.
		if (Path.GetFileNameWithoutExtension(path).StartsWith("~$")) {
			return false;
		}

		return path.EndsWith(".xlsx") || path.EndsWith(".xlsm");
	}

	private void UpdateEventList()
	{
		eventPrefabCache.ReleaseAll();
		// Keys are file names without the extension, so "a.xlsx" next to "a.xlsm" gives a
		// duplicate key and ToDictionary throws.
		var dict = Directory.GetFiles(echoEventPath).Where(IsEventExcelFile).ToDictionary(Path.GetFileNameWithoutExtension, a => a);
		foreach (var e in dict.Keys.OrderBy(a => a))
		{
            SetupEventPrefab(e);
		}
	}

	private void SetupEventPrefab(string eventName)
	{
		var entryRoot = eventPrefabCache.Get();
		entryRoot.gameObject.SetActive(true);

		entryRoot.GetComponentInChildren<Text>("text_id").text = eventName;
		var btn = entryRoot.GetComponentInChildren<Button>("button_ok");
		// Clearing first keeps a pooled row from also firing an event it showed before.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() => {
			CallEchoEvent(eventName).ToObservable().StartAsCoroutine();
		});
	}

	private IEnumerator CallEchoEvent(string eventName)
	{
		Hide();
		yield return EchoScene.CallEvent(this, eventName);
		Show();
        m.instance.CameraReset();
		main.FadeIn(0.8f);
	}

	public override bool Hide()
	{
		// Hide reports false when the screen is already moved away from the origin, where Show places it.
		if (transform.localPosition != Vector3.zero) {
			return false;
		}
        // Moving the screen 20 units down is what the next Hide call detects as already hidden.
        transform.localPosition = new Vector3(0, -20, 0);
		return true;
	}

	public override void Show()
	{
        transform.localPosition = Vector3.zero;
	}
}
