/*
 * Lists the entries of the Lua table echoPlayer.info, with a title and enabled buttons only for
 * entries whose open rule passes. Choosing an entry puts its title and detail in the header. Its
 * play button runs the event through a fade-out, a hidden screen, an asset unload and a fade-in.
 * Show rebuilds the list, so an entry opened by a played event is available on return.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SLua;
using UniRx;

public class EchoPlayer : SceneBase
{
	public bool openAll = false;
	public System.Action onPlayEcho = null;
	public System.Action onEndEcho = null;
    private PrefabCache prefabCache = new PrefabCache();

    public EchoPlayer()
    {

    }

    public override IEnumerator PrepareAsync()
    {
        while (!m.isLuaInitialized)
        {
            yield return null;
        }
        prefabCache.InitializeFromChildlens(childDict["Content"], 0);
        UpdateEchoList();
        WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_back"), WindowSetting.SePattern.Decide, () => {
        });
    }

	private void UpdateEchoList()
	{
		var luaInfo = (LuaTable)m.lua.luaState[@"echoPlayer.info"];
		prefabCache.ReleaseAll();
		foreach (LuaTable.TablePair kv in luaInfo)
		{
			// Locked entries keep this placeholder, and their buttons are disabled below.
			var title = "？？？？？";
			var info = (LuaTable)kv.value;
			var id = (string)info["id"];
			var isOpened = IsOpened(id, info);
			if (isOpened)
			{
				title = (string)info["title"];
			}

			var entryRoot = prefabCache.Get();
			entryRoot.gameObject.SetActive(true);

			entryRoot.GetComponentInChildren<Text>("text_title").text = title;
			var entryButton = entryRoot.GetComponent<Button>();
			var playButton = entryRoot.GetComponentInChildren<Button>("button_play");

			entryButton.interactable = isOpened;
			playButton.interactable = isOpened;
			WindowSetting.setButtonOnClick(entryButton, WindowSetting.SePattern.Conf, () =>
			{
				SetTitle(id);
			});
			WindowSetting.setButtonOnClick(playButton, WindowSetting.SePattern.Decide, () =>
			{
				SetTitle(id);
				CallEchoEventAsync(id).ToObservable().StartAsCoroutine();
			});
		}
		// Blanks the header after a rebuild, since GetEchoInfo(null) matches only an entry that
		// has no id.
		SetTitle(null);
	}

	private void SetTitle(string id = null)
	{
		var title = string.Empty;
		var detail = string.Empty;
		var info = GetEchoInfo(id);
		if (info != null)
		{
			title = (string)info["title"];
			detail = (string)info["detail"];
		}
		GetComponentInChildren<Text>("text_title").text  = title;
		GetComponentInChildren<Text>("text_detail").text = detail;
	}

	private LuaTable GetEchoInfo(string id)
	{
		var luaInfo = (LuaTable)m.lua.luaState[@"echoPlayer.info"];
		foreach (LuaTable.TablePair kv in luaInfo)
		{
			var info = (LuaTable)kv.value;
			// Linear scan, so the first entry with a matching id wins.
			if (id == (string)info["id"])
			{
				return info;
			}
		}
		return null;
	}

	private bool IsOpened(string id, LuaTable luaInfo)
	{
		var func = (string)luaInfo["open"];
		// An entry with no "open" rule name counts as open, and so does every entry when openAll
		// is set.
		var opened = openAll || string.IsNullOrEmpty(func);
		if (!opened)
		{
			var judgeOpen = (LuaFunction)((LuaTable)m.lua.luaState[@"echoPlayer.judgeOpen"])[func];
			// A rule name that is not found in echoPlayer.judgeOpen also counts as open.
			if (judgeOpen == null)
			{
				return true;
			}

			var param = (LuaTable)luaInfo["param"];
			// The first two items of the Lua array "param" are passed to the rule, because Lua
			// arrays start at index 1.
			return (bool)judgeOpen.call(param[1], param[2]);
		}
		return opened;
	}
    
    public override void Show()
    {
		base.Show();
        UpdateEchoList();
    }
    public override bool Hide()
    {
        return base.Hide();
    }

	private IEnumerator CallEchoEventAsync(string id)
	{
		// Input stays locked until the black-out and the BGM fade finish.
		main.LockEventSystem();
		main.BlackOut(0.8f);
        main.bgmCtl.FadeOutObservable(0.6f, string.Empty).StartAsCoroutine();
		while (main.IsFading())
		{
			yield return null;
		}
		Hide();

        main.TryAction(onPlayEcho);
        main.PopLockEventSystem(-1);
		yield return LuaBind.EchoCallEvent(id);
		yield return null;
		// After the event, unused assets are unloaded and a collection is forced before onEndEcho
		// runs and the screen returns.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
        main.TryAction(onEndEcho);
        
		Show();
		main.FadeIn(0.8f);
	    main.bgmCtl.Play(BaseCampMainMenu.defaultBgm, string.Empty);
		// Input is locked again until the fade-in ends.
		main.LockEventSystem();
		while (main.IsFading()) {
			yield return null;
		}
		main.PopLockEventSystem(-1);
	}
}
