/*
 * Shows a music-room list built from the Lua table "musicPlayer.info", one row per entry, with a
 * play toggle and a title. Locked tracks show a placeholder title and a disabled toggle. Turning a
 * toggle on plays that track; turning the last one off returns to the base camp default BGM. A
 * header shows the title and detail of the track in titleBgmName, and Show rebuilds the whole
 * list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SLua;
using UnityEngine.UI;

public class MusicPlayer : SceneBase
{
	public bool openAllBgm;

	/// <summary>
	/// Name of the track shown in the header, used by Play to skip replaying a track already shown.
	/// </summary>
	private string titleBgmName;
	private PrefabCache prefabCache = new PrefabCache();
	private Dictionary<string, Toggle> toggleDict = new Dictionary<string, Toggle>();

	public override IEnumerator PrepareAsync()
	{
		while(!m.isLuaInitialized)
		{
			yield return null;
		}

		this.prefabCache.InitializeFromChildlens(this.childDict["Content"], 0);

		UpdateMusicList();

		WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_back"), WindowSetting.SePattern.Decide, () =>
		{
		});
	}

	private void UpdateMusicList()
	{
		// Captured once per rebuild and used by every toggle handler below.
		string defaultBgm = BaseCampMainMenu.defaultBgm;

		LuaTable musicInfoList = (LuaTable)m.lua.luaState["musicPlayer.info"];
		prefabCache.ReleaseAll();
		this.toggleDict.Clear();
		foreach(LuaTable.TablePair pair in musicInfoList)
		{
			string title = "？？？？？";
			LuaTable luaInfo = (LuaTable)pair.value;
			string bgmName = (string)luaInfo["bgm"];
			bool open = IsBgmOpened(bgmName, luaInfo);
			if(open)
			{
				title = (string)luaInfo["title"];
			}

			var prefab = prefabCache.Get();
			prefab.gameObject.SetActive(true);
			prefab.GetComponentInChildren<Text>("text_title").text = title;
			Toggle togglePlay = prefab.GetComponentInChildren<Toggle>("button_play");
			this.toggleDict[bgmName] = togglePlay;
			togglePlay.interactable = open;
			// Toggles share a group; turning one off reverts to the default BGM only when no other
			// toggle in that group is still on.
			WindowSetting.setToggleOnClick(togglePlay, WindowSetting.SePattern.Decide, (onoff) =>
			{
				string playText = "Play";
				if(onoff)
				{
					Play(bgmName);
					// The label changes to "Stop" only for tracks other than the default BGM,
					// which keeps "Play".
					if(bgmName != defaultBgm)
					{
						playText = "Stop";
					}
				}
				else
				{
					if(!togglePlay.group.AnyTogglesOn())
					{
						Play(defaultBgm);
					}
				}
				prefab.GetComponentInChildren<Text>("text_play").text = playText;
			});
		}

		{
			string bgmName = null;
			foreach(var soundHandle in main.bgmCtl.GetPlayingHandles())
			{
				// The first playing handle's bundle name gives the track name after its last
				// slash, e.g. "bgm/track01" gives "track01"; with nothing playing it stays null.
				bgmName = soundHandle.assetBundleName.Substring(soundHandle.assetBundleName.LastIndexOf('/') + 1);
				break;
			}
			SetPlayingTitle(bgmName);
		}
	}

	private void Play(string bgmName)
	{
		// A call for the track already shown does nothing, so the track is not restarted.
		if(titleBgmName != bgmName)
		{
			main.bgmCtl.Play(bgmName);
			SetPlayingTitle(bgmName);
		}
	}

	private void SetPlayingTitle(string bgmName)
	{
		titleBgmName = bgmName;

		string title  = string.Empty;
		string detail = string.Empty;

		LuaTable luaInfo = GetBgmInfo(bgmName);
		if(luaInfo != null)
		{
			title = (string)luaInfo["title"];
			detail = (string)luaInfo["detail"];
			// The matched track's toggle is switched on so the list agrees with the header.
			this.toggleDict[bgmName].isOn = true;
		}
		this.GetComponentInChildren<Text>("text_title").text = title;
		this.GetComponentInChildren<Text>("text_detail").text = detail;
	}

	private LuaTable GetBgmInfo(string bgmName)
	{
		LuaTable musicInfoList = (LuaTable)m.lua.luaState["musicPlayer.info"];
		foreach(LuaTable.TablePair pair in musicInfoList)
		{
			LuaTable luaInfo = (LuaTable)pair.value;
			if(bgmName == (string)luaInfo["bgm"])
			{
				return luaInfo;
			}
		}
		return null;
	}

	private bool IsBgmOpened(string bgmName, LuaTable luaInfo)
	{
		// A track is open when openAllBgm is set or its Lua "open" number is non-zero; otherwise
		// an entry under its name in "bgmFlag.open" opens it.
		bool isOpen = this.openAllBgm? true : ((double)luaInfo["open"] != 0);
		if(!isOpen)
		{
			LuaTable luaOpenTable = (LuaTable)m.lua.luaState["bgmFlag.open"];
			if(luaOpenTable[bgmName] != null)
			{
				isOpen = true;
			}
		}

		return isOpen;
	}

	public override void Show()
	{
		base.Show();
		this.UpdateMusicList();
	}

	public override bool Hide()
	{
		return base.Hide();
	}
}
