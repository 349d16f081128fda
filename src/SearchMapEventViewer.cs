/*
 * Lets a developer pick a scenario event from the Lua table "scenario.viewer" and play it.
 * PrepareAsync wires the UI once. Open rebuilds the event list from Lua each time the viewer is
 * shown. Pressing a row's OK button runs CallEventAsync, which hides the viewer and locks input.
 * It can optionally reload scripts and save or clear flags, warps to the event's node, and runs
 * the event. It then unlocks input and reopens the viewer unless a scene change is pending. The
 * Lua tables are cached in eventLuaTable by their full id, and each UpdateEventList rebuilds that
 * cache.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using SLua;

/// <summary>
/// 自作のシナリオイベントの再生確認用のビューワー
/// </summary>
public class SearchMapEventViewer : SceneBase
{
    //-------------------------------------------------
    PrefabCache eventPrefabCache = new PrefabCache();
    /// <summary>
    /// Maps each full event id, such as "scenario.town.open", to its Lua table. It is rebuilt by
    /// UpdateEventList and used after a reload to check that an id still exists.
    /// </summary>
    Dictionary<string, LuaTable> eventLuaTable = new Dictionary<string, LuaTable>();

    Toggle toggleSaveFlags;
    Toggle toggleClearEntryEvent;
    Toggle toggleAlwaysReloadScript;
    Text textDetail;
    Text textNodeNo;
    InputField inputNodeNo;
    Button buttonMove;
    ToggleGroup toggleGroupEvent;
    System.IDisposable debugConsoleOnhandle;

    /// <summary>
    /// Stripped from the front of ids only for display; the full id is still used for lookups and
    /// calls.
    /// </summary>
    readonly string labelPrefix = "scenario.";

    bool isSaveFlags { get { return !toggleSaveFlags.isOn; } }
    /// <summary>
    /// The null check lets this be read safely even before PrepareAsync has found the toggle.
    /// </summary>
    bool isClearEntryEvent { get { return toggleClearEntryEvent != null && toggleClearEntryEvent.isOn; } }
    //-------------------------------------------------
    public override IEnumerator PrepareAsync()
    {
        eventPrefabCache.InitializeFromChildlens(childDict["Content_eventList"], 0);
        GetComponentInChildren<Button>("btn_close").onClick.AddListener(() => {
            Close();
        });
        textDetail = GetComponentInChildren<Text>("text_detail");
        toggleGroupEvent = GetComponentInChildren<ToggleGroup>("Viewport_eventList");
        toggleSaveFlags = GetComponentInChildren<Toggle>("toggle_saveFlags");
        toggleSaveFlags.isOn = false;
        toggleClearEntryEvent = GetComponentInChildren<Toggle>("toggle_clearEntryEvent");
        toggleClearEntryEvent.isOn = true;
        GetComponentInChildren<Button>("btn_reload").onClick.AddListener(() =>
        {
            ReloadScript();
        });
        toggleAlwaysReloadScript = GetComponentInChildren<Toggle>("toggle_alwaysReloadScript");
        textNodeNo = GetComponentInChildren<Text>("text_nodeno");
        inputNodeNo = GetComponentInChildren<InputField>("input_nodeno");
        buttonMove = GetComponentInChildren<Button>("btn_move");
        // The move button hides the viewer, warps to the typed node and reopens the viewer when
        // the warp coroutine finishes. It reopens even when WarpTo rejects the node as out of
        // range. Text that does not parse as an int is ignored, and the viewer stays open.
        WindowSetting.setButtonOnClick(buttonMove, WindowSetting.SePattern.Conf,  () =>
        {
            int nodeNo;
            if(int.TryParse(textNodeNo.text, out nodeNo))
            {
                Close();
                WarpTo(nodeNo).ToObservable().StartAsCoroutine(_ =>
                {
                    Open();
                });
            }
        });
        yield break;
    }
    //-------------------------------------------------
    static readonly string bottomTitle = new string('邉', 32);
    /// <summary>
    /// Sort key for the event list. An event without a "title" gets the fixed 32-character
    /// bottomTitle, so OrderBy never compares a null title.
    /// </summary>
    static string GetEventTitle(LuaTable.TablePair pair)
    {
        LuaTable luaTable = (LuaTable)pair.value;
        return (string)luaTable["title"] ?? bottomTitle;
    }
    /// <summary>
    /// Shows the viewer and rebuilds the list so newly loaded or reloaded scenario tables appear.
    /// It also pre-fills the node field with the map's current node when a SearchMap instance
    /// exists.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);//起爆剤
        UpdateEventList();
        var searchMap = SearchMap.instance;
        if (searchMap != null)
        {
            inputNodeNo.text = searchMap.nodeNo.ToString();
        }
    }
    /// <summary>
    /// Disposes any console subscription before hiding, so the handle is not disposed twice on the
    /// next Close.
    /// </summary>
    public void Close()
    {
        if(debugConsoleOnhandle != null)
        {
            debugConsoleOnhandle.Dispose();
            debugConsoleOnhandle = null;
        }
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns all pooled rows, then builds one row per entry of the Lua table. Rows are ordered by
    /// title, and entries with equal titles are ordered by key. If "scenario.viewer" is missing or
    /// not a table, the list stays empty. The detail text and selection are always reset
    /// afterwards.
    /// </summary>
    void UpdateEventList()
    {
        eventPrefabCache.ReleaseAll();
        eventLuaTable.Clear();
        var viewer = m.lua.luaState["scenario.viewer"] as LuaTable;
        if (viewer != null)
        {
            foreach (var pair in viewer.OrderBy(GetEventTitle).ThenBy(pair => pair.key))
            {
                var id = (string)pair.key;
                var luaTable = (LuaTable)pair.value;
                eventLuaTable[id] = luaTable;
                SetupEventPrefab(id, luaTable);
            }
        }
        textDetail.text = string.Empty;
        toggleGroupEvent.SetAllTogglesOff();
    }
    /// <summary>
    /// Takes a row from the pool and fills it for one event.
    /// </summary>
    private void SetupEventPrefab(string id, LuaTable luaTable)
    {
        PrefabRootObject rootObject = eventPrefabCache.Get();
        rootObject.gameObject.SetActive(true);

        var title = (string)luaTable["title"] ?? string.Empty;
        var detail = (string)luaTable["detail"] ?? string.Empty;
        //スクリプトプレフィックス"scenario."が付いていたら省略して表示
        var label = id;
        // For example, the id "scenario.town.open" shows as "town.open", while an id without the
        // prefix is shown unchanged.
        if (label.StartsWith(labelPrefix))
        {
            label = label.Substring(labelPrefix.Length);
        }
        rootObject.GetComponentInChildren<Text>("text_id").text = label;
        rootObject.GetComponentInChildren<Text>("text_title").text = title;
        Toggle toggle = rootObject.GetComponent<Toggle>();
        // Pooled rows are reused across rebuilds, so old listeners are removed first. Without
        // that, a row would also fire handlers bound to an earlier event id.
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener((bool isOn) => {
            if (isOn) textDetail.text = detail;
        });
        Button button = rootObject.GetComponentInChildren<Button>("button_ok");
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            textDetail.text = detail;
            CallEventAsync(id, luaTable).ToObservable().StartAsCoroutine();
        });
    }
    /// <summary>
    /// Input stays locked until the reload coroutine finishes and the list has been rebuilt.
    /// </summary>
    void ReloadScript()
    {
        main.LockEventSystem();
        ReloadScriptAsync().ToObservable().StartAsCoroutine(_ =>
        {
            main.PopLockEventSystem(-1);
        });
    }
    IEnumerator ReloadScriptAsync()
    {
        SearchMap searchMap = SearchMap.instance;
        yield return searchMap.ReloadScriptAsync();
        UpdateEventList();
    }
    /// <summary>
    /// Runs one event end to end.
    /// </summary>
    IEnumerator CallEventAsync(string id, LuaTable luaTable)
    {
        Close();
        main.LockEventSystem();
        SearchMap searchMap = SearchMap.instance;
        // After a reload the cached table may be stale or gone, so the id is looked up again in
        // the rebuilt cache. If the id disappeared, only the input lock is released and the
        // coroutine stops.
        if (toggleAlwaysReloadScript.isOn)
        {
            yield return ReloadScriptAsync();
            if (!eventLuaTable.TryGetValue(id, out luaTable))
            {
                main.PopLockEventSystem(-1);
                yield break;
            }
        }
        if (isSaveFlags)
        {
            m.lua.luaState.getFunction("smvSaveFlags").call();
        }
        if (isClearEntryEvent)
        {
            m.lua.luaState.getFunction("smvClearEntryEvent").call();
        }
        // The event table is read again straight from the Lua global, not from the luaTable
        // argument.
        LuaTable luaViewerTable = m.lua.luaState.getTable("scenario.viewer");
        LuaTable luaEventTable = luaViewerTable.getValueDirect(id) as LuaTable;
        int eventNodeNo = luaEventTable.GetIntValue("nodeNo", -1);
        // A negative or missing "nodeNo", which defaults to -1, means no warp. The viewer also
        // skips the warp when the event's node is the current node.
        if (0 <= eventNodeNo && eventNodeNo != searchMap.nodeNo)
        {
            yield return WarpTo(eventNodeNo);
        }
        yield return LuaCtl.CallEventAsync(luaEventTable, "prepare");
        // For example, "scenario.town.open" splits into table "scenario.town" and event "open",
        // and an id with no dot gives an empty table name.
        string[] names = id.Split('.');
        string tableName = string.Join(".", names.Where((name, index) => index < names.Length - 1).ToArray());
        string eventName = names.Last();
        yield return LuaCtl.CallEventAsync(tableName, eventName);
        // Flags are resumed only after the event has closed, mirroring the save made before it
        // started.
        yield return searchMap.CloseEvent();
        if (isSaveFlags)
        {
            m.lua.luaState.getFunction("smvResumeFlags").call();
        }
        main.PopLockEventSystem(-1);
        //終了したのが、シーン切替えだったらビューワーを開けない
        if (searchMap.mInterface.CheckNextScene()) yield break;
        Open();
    }
    /// <summary>
    /// Warps the map to a node, fading through black. Numbers below 0 or beyond the map's node list
    /// are ignored without warping.
    /// </summary>
    IEnumerator WarpTo(int nodeNo)
    {
        SearchMap searchMap = SearchMap.instance;
        if (nodeNo < 0 || searchMap.mapInfo.nodes.Count <= nodeNo)
        {
            yield break;
        }
        yield return searchMap.WarpScene(nodeNo, UnityEngine.Color.black);
    }
}
