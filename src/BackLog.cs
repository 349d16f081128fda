/*
 * Keeps a log of adventure messages and choices in a ring of 30 slots. Each slot holds name,
 * message or choice UI elements taken from pooled prefab caches. Initialize must run with the log
 * scene before any entry is added; it fills the ring, sizes the caches and wires the log button to
 * Show and the window to OnClose. Adding an entry first releases whatever the next slot still
 * holds, so once 30 entries exist, the oldest is recycled. Tip tags in logged messages open data
 * views unless disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utage;
using SearchMapScenes.Data;
using UniRx;
using UniRx.Async;

public class BackLog
{
    private static readonly int cacheMessageMax = 30;

    public static BackLog instance { get; protected set; }

    SceneBase scene;
    PrefabCache nameCache = new PrefabCache();
    PrefabCache messageCache = new PrefabCache();
    PrefabCache choiceCache = new PrefabCache();

    class EntryInfo
    {
        public PrefabRootObject name = null;
        public PrefabRootObject message = null;
        public PrefabRootObject choice = null;
    }

    List<EntryInfo> entryList = new List<EntryInfo>(cacheMessageMax);
    /// <summary>
    /// Next slot to write. It reaches 30 after the thirtieth entry and is wrapped to 0 by
    /// RemoveEntry just before the next write.
    /// </summary>
    int entryIndex = 0;
    Action closeAction;

    /// <summary>
    /// Messages are split on the two-character sequence backslash and p, and each piece becomes its
    /// own log line.
    /// </summary>
    readonly string[] messageSplitCharactor = new string[] { "\\p" };

    /// <summary>
    /// When true, tapping a tip tag only plays the confirm sound.
    /// </summary>
    public bool disableTips;

    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

    public void Initialize(SceneBase sceneBase)
    {
        instance = this;
        scene = sceneBase;

		for (var i = 0; i < cacheMessageMax; ++i)
		{
            entryList.Add(new EntryInfo());
        }

        scene.GetComponentInChildren<Button>("button_log").onClick.AddListener( () =>
                                      {
                                          WindowSetting.PlaySe(WindowSetting.SePattern.Conf);
                                          Show();
                                      });
        var componentDict = scene.GetComponentDict<PrefabRootObject>();
        nameCache.InitializeFromElement(componentDict["node_logname"], cacheMessageMax);
        messageCache.InitializeFromElement(componentDict["node_logmessage"], cacheMessageMax);
        choiceCache.InitializeFromElement(componentDict["node_logchoice"], cacheMessageMax);

        scene.GetComponentInChildren<Button>("window_log").onClick.AddListener(OnClose);
    }

    void OnClose()
    {
        if (closeAction != null)
        {
            closeAction();
            closeAction = null;
        }
    }

    public void Show(Action closeAction = null)
    {
        this.closeAction = closeAction;
        scene.childDict["window_log"].gameObject.SetActive(true);
        var scrollRect = scene.GetComponentInChildren<ScrollRect>("ScrollView");
        scrollRect.normalizedPosition = new Vector2(0,0);
    }

    void RemoveEntry()
	{
		if (cacheMessageMax <= entryIndex)
		{
			entryIndex = 0;
		}
        var entry = entryList[entryIndex];
        if (entry.name != null)
		{
            nameCache.Release(entry.name);
			entry.name = null;
		}
        if (entry.message != null)
		{
            messageCache.Release(entry.message);
			entry.message = null;
		}
        if (entry.choice != null)
		{
            choiceCache.Release(entry.choice);
			entry.choice = null;
		}
	}

    public void EntryMessage(string message)
    {
        EntryAdvMessage(null, message);
    }

	public void EntryAdvMessage(string name, string message)
	{
        var splitMessages = message.Split(messageSplitCharactor, StringSplitOptions.None);
        foreach(var splitMessage in splitMessages )
		{
            var showMessage = splitMessage;
			if (splitMessage.Length > 0 && splitMessage[splitMessage.Length - 1] == '\n')
			{
                showMessage = showMessage.Remove(showMessage.Length - 1, 1);
			}
            EntryAdvMessageInner(name, showMessage);
            name = null;
		}
	}

    public void EntryAdvMessageInner(string name, string message)
    {
        RemoveEntry();

        var entry = entryList[entryIndex++];

		if (!String.IsNullOrEmpty(name))
		{
            entry.name = nameCache.Get();
            entry.name.gameObject.SetActive(true);
            entry.name.GetComponentInChildren<Text>("text_logname").text = name;
        }

        entry.message = messageCache.Get();
        entry.message.gameObject.SetActive(true);
        entry.message.GetComponentInChildren<Text>("text_logmessage").text = message;

        WindowSetting.setTipsOnClick(entry.message.GetComponentInChildren<UguiNovelTextEventTrigger>("text_logmessage"), WindowSetting.SePattern.None, (UguiNovelTextHitArea tagArea) =>
        {
            if (disableTips)
			{
                WindowSetting.PlaySe(WindowSetting.SePattern.Conf);
                return;
            }
			else
			{
				WindowSetting.PlaySe(WindowSetting.SePattern.Conf);

				SearchMapData.instance.ShowAsync(tagArea.Arg, true)
                    .ToObservable()
					.StartAsCoroutine();
			}
        });
    }

	public void EntryChoice(string choice)
	{
        RemoveEntry();

        var entry = entryList[entryIndex++];
        entry.choice = choiceCache.Get();
        stringBuilder.Length = 0;
        stringBuilder.Append("≫ ");
        stringBuilder.Append(choice);
		entry.choice.gameObject.SetActive(true);
		entry.choice.GetComponentInChildren<Text>("text_logchoice").text = stringBuilder.ToString();
	}
}
