/*
 * Runs the search-map console: the footer toggles (Data, Map, Gear, Menu, Action, Move, Item), the
 * direction arrows, the energy gauge and UI tint, the incoming-call panel and the press-and-hold
 * search loop. Initialize stores the SearchMap, InitializeConsole then finds widgets by name and
 * wires their listeners once, and Setup refreshes the per-scene parts each time the console is
 * shown for a node. Most game decisions are delegated to Lua functions and tables (scenario,
 * localFlag, smUiMove and others), and the C# side reads their results back. Shared state includes
 * `state`, mLastHitObject, actionFunctionList and isSearching. BeginSearch and EndSearch switch
 * `state` between None and Hold. Async Lua events run under main.LockEventSystem, and each
 * completion callback pops the returned level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UniRx;
using UniRx.Triggers;
using SLua;
using TextFx;

/// <summary>
///
/// サーチマップでのメニュー
/// </summary>
public class SearchMapMenu : SceneBase
{
    /// <summary>
    /// Set by Initialize. InitializeConsole and nearly every other method dereference it, so
    /// Initialize has to be called first.
    /// </summary>
    private SearchMap mSearchMap;
    public SearchMap searchMap { get { return mSearchMap; } }
    /// <summary>
    /// Root scene whose named children supply every widget looked up in InitializeConsole and the
    /// Initialize* helpers.
    /// </summary>
    SceneBase mMenuScene = null;
    public SceneBase menuScene { get { return mMenuScene; } }
    /// <summary>
    /// A single dialog whose Select(name) switches the visible panel, such as "DialogAction" or
    /// "DialogMove". CloseDialog selects nothing and hides it again.
    /// </summary>
    NodeRadio mNodeRadioDialog;
    EffectSearching mEffectSearching;

    // ダメージ
    TextFx.TextFxUGUI textFxDamage;
    // 回復
    TextFx.TextFxUGUI textFxRepair;

    public Canvas canvas { get; protected set; }
    public Camera cameraUi { get; protected set; }
    /// <summary>
    /// Built in InitializeConsole from the damage and repair text objects, which start hidden.
    /// </summary>
    public PopupNumber playerEnergyPopup { get; protected set; }

    /// <summary>
    /// UpdateSearch multiplies the searched-object base time by 0.6 and skips the per-object search
    /// time. For example, a base of 0.5 s becomes 0.3 s.
    /// </summary>
    public bool isQuickSearch = false; // 急いで探索するなら true

    public void Initialize(SearchMap searchMap)
    {
        mSearchMap = searchMap;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// The footer toggles set Map, Gear, Menu, Action and Move. BeginSearch sets None and EndSearch
    /// sets Hold. UpdateInfomation only reacts to None and Destroy.
    /// </summary>
    public enum State
    {
        Initializing,
        Destroy,
        Hold,
        None,
        Think,

        Action,
        Move,

        Map,
        Data,
        Gear,
        Menu,
    }

    /// <summary>
    /// Written only by this class; other code reads it to know which console mode is active.
    /// </summary>
    public State state { get; protected set; }

    ToggleGroup mToggleGroup;

    public Toggle toggleMove { get; protected set; }
    Toggle mButtonAction;
    bool mIsMoving = false;
    public LogEntry logScreen;

    private class LockableButton
    {
        public GameObject normal;
        public Button locked;
    }
    /// <summary>
    /// Keyed by "Data", "Map", "Gear", "Menu", "Action", "Move" and "Item". LockButton ignores keys
    /// that are not here.
    /// </summary>
    Dictionary<string, LockableButton> mUiLockableButton = new Dictionary<string, LockableButton>();

    /// <summary>
    /// GetArrowAnimationStates asks Lua for enemy distances only when this is true. Otherwise every
    /// arrow uses the Default animation.
    /// </summary>
    public bool isEnableEnemyAntenna = false; // 敵サーチ中 true

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="menuScene"></param>
    public void InitializeConsole(SceneBase menuScene)
    {
        // UpdateSearch uses this camera to turn the pointer position into a ray.
        cameraUi = m.instance.eventCamera;

        var sm = mSearchMap;

        mMenuScene = menuScene;
        canvas = menuScene.GetComponentInChildren<Canvas>();

        // Holds the footer toggles. The off handlers call AnyTogglesOn to tell a switch to another
        // toggle (still on) apart from everything being closed (resume searching).
        mToggleGroup = menuScene.GetComponentInChildren<ToggleGroup>("ToggleGroup");

        mNodeRadioDialog = menuScene.GetComponentInChildren<NodeRadio>("Dialog");
        // The dialog starts hidden; OpenDialog activates it when a toggle needs one.
        mNodeRadioDialog.gameObject.SetActive(false);

        // マスク画面を隠すイベント
        EventTrigger.Entry entryDialogHide = new EventTrigger.Entry();
        // Pressing the dialog's mask closes it and turns every toggle off. This runs each toggle's
        // off branch, which resumes searching once none remain on. The press is ignored while
        // Adv.isHighLighting is set.
        entryDialogHide.eventID = EventTriggerType.PointerDown;
        entryDialogHide.callback.AddListener(
            (_) =>
            {
                if (Adv.isHighLighting) return;

                CloseDialog();
                ClearToggle();
            }
        );
        mNodeRadioDialog.GetComponent<EventTrigger>().triggers.Add(entryDialogHide);

        // エフェクト
        mEffectSearching = sm.childDict["EffectSearching"].GetComponent<EffectSearching>();
        // UpdateSearch starts every search timing from this value and keeps it as the minimum for
        // unsearched objects.
        mEffectSearching.searchedSearchTime = SearchMap.settings.selectObjectSettings.searchedSearchTime;

        //
        InitializePlayerParameter();
        // InitializePlayerParameter, called just before, sets playerInfo, which Move and
        // IsHaveGuts read later. The move and action setups each register their toggle in
        // mUiLockableButton.
        InitializeArrowButtons();
        InitializeMoveButton();
        InitializeActionButtons();

        // Data ボタン
        {
            var lockableButton = new LockableButton();
            var button = menuScene.GetComponentInChildren<Toggle>("footer_menubL");
            // Same pattern as the other footer toggles. Turning on ends the search and opens the
            // panel. Turning off resumes searching with the cancel sound only when no toggle is
            // left on, and closes the dialog either way.
            button.onValueChanged.AddListener(isEnable =>
            {
                if (isEnable)
                {
                    EndSearch();
                    PlayUiTouchSe();

                    var mes = string.Empty; // データベースは無条件で開ける
                    SearchMapScenes.Data.SearchMapData.instance.Show(mes);
                }
                else
                {
                    if (!mToggleGroup.AnyTogglesOn())
                    {
                        main.seCtl.Play("se/system/cancel");
                        BeginSearch();
                    }

                    CloseDialog();
                }
            });

            lockableButton.normal = button.gameObject;
            // The locked twin is found by suffixing the toggle's name, for example
            // "footer_menubL_locked".
            lockableButton.locked = menuScene.GetComponentInChildren<Button>(button.name + "_locked");
            mUiLockableButton["Data"] = lockableButton;
        }

        // Map ボタン
        {
            var lockableButton = new LockableButton();
            var button = menuScene.GetComponentInChildren<Toggle>("footer_menus0");
            button.onValueChanged.AddListener(isEnable =>
            {
                if (isEnable)
                {
                    EndSearch();
                    PlayUiTouchSe();

                    // Opens the map centred on the current node.
                    state = State.Map;
                    searchMap.mapScene.Show(searchMap.nodeNo);
                }
                else
                {
                    if (!mToggleGroup.AnyTogglesOn())
                    {
                        main.seCtl.Play("se/system/cancel");
                        BeginSearch();
                    }

                    CloseDialog();
                }
            });

            lockableButton.normal = button.gameObject;
            lockableButton.locked = menuScene.GetComponentInChildren<Button>(button.name + "_locked");
            mUiLockableButton["Map"] = lockableButton;
        }

        //
        // Gear
        //
        {
            var lockableButton = new LockableButton();
            var button = menuScene.GetComponentInChildren<Toggle>(@"footer_menus2");
            button.onValueChanged.AddListener(isEnable =>
            {
                if (isEnable)
                {
                    EndSearch();
                    PlayUiTouchSe();

                    state = State.Gear;
                    searchMap.gearScene.Show();
                    // The console is hidden after the gear scene is shown, so Hide's result does
                    // not affect the gear scene.
                    Hide();
                }
                else
                {
                    if (!mToggleGroup.AnyTogglesOn())
                    {
                        main.seCtl.Play("se/system/cancel");
                        BeginSearch();
                    }

                    CloseDialog();
                }
            }
            );

            lockableButton.normal = button.gameObject;
            lockableButton.locked = menuScene.GetComponentInChildren<Button>(button.name + "_locked");
            mUiLockableButton["Gear"] = lockableButton;
        }

        // Menu
        {
            var lockableButton = new LockableButton();
            var button = menuScene.GetComponentInChildren<Toggle>(@"footer_menus3");
            // Only the on state is handled here. Turning this toggle off runs no code, and the
            // submenu is opened by activating its game object.
            button.onValueChanged.AddListener(isEnable =>
            {
                if (isEnable)
                {
                    PlayUiTouchSe();

                    CloseDialog();
                    state = State.Menu;
                    Hide();
                    sm.subMenuScene.gameObject.SetActive(true);
                }
            }
            );

            lockableButton.normal = button.gameObject;
            lockableButton.locked = menuScene.GetComponentInChildren<Button>(button.name + "_locked");
            mUiLockableButton["Menu"] = lockableButton;
        }


        // Registers "Item" in mUiLockableButton alongside the footer toggles above.
        InitializeItemButtons();

        // 下部ウィンドウ
        ws = menuScene.GetComponentInChildren<WindowSetting>("window");
        // Stored in ws; nothing else in this class reads it after this call.
        ws.setWindowSetting();

        // ダメージと回復
        textFxDamage = menuScene.GetComponentInChildren<TextFxUGUI>(@"text_hpdamage");
        textFxRepair = menuScene.GetComponentInChildren<TextFxUGUI>(@"text_hprepair");
        textFxDamage.gameObject.SetActive(false);
        textFxRepair.gameObject.SetActive(false);

        playerEnergyPopup = new PopupNumber();
        playerEnergyPopup.Initialize(textFxDamage.gameObject, textFxRepair.gameObject, 2); // ダメージと回復

        // ロック中
        var animatorSystemLocked = menuScene.GetComponentInChildren<Animator>("system_locked");
        // Every locked twin plays "system_locked" from normalised time 0 on the same animator and
        // plays the cancel sound, so repeated taps restart the animation.
        foreach (var pair in mUiLockableButton)
        {
            var button = pair.Value.locked;
            button.onClick.AddListener(() =>
                {
                    animatorSystemLocked.gameObject.SetActive(true);
                    animatorSystemLocked.Play("system_locked", -1, 0.0f);
                    main.seCtl.Play("se/system/cancel");
                }
            );
        }

        // アンテナ
        antenna = new Antenna(sm);

        // Searches write progress text here through logScreen.text.
        logScreen = sm.logScene.GetComponentInChildren<LogEntry>();

        InitializeSrGear();

        InitializeCall();

        // The header shows the rate with one decimal as a percentage; for example, 0.375 is shown
        // as "37.5%".
        searchedObjectRateInMap.Subscribe(
            rate =>
            {
                this.GetComponentInChildren<Text>("header_scantext_value").text = rate.ToString("0.0%");
            }
        );

        //
        // Tips
        //
        InitializeTips();

        // Ticket
        var textHeaderTicket = this.GetComponentInChildren<Text>("header_tickettext_value");
        // AddTo(this) ends the subscription with this component. A ticket value of 3 is shown as
        // "x 3".
        searchMap.playerInfo.ticket.Subscribe(value => textHeaderTicket.text = "x " + value).AddTo(this);
    }

    void PlayUiTouchSe()
    {
        // Falls back to the system decide sound when the settings give no UI move sound.
        main.seCtl.Play(SearchMap.settings.se.uiMove ?? @"se/system/decide"); // UI タップ音
    }

    /// <summary>
    /// Setting this true makes the subscription in InitializeItemButtons redraw the item panel and
    /// reset the flag to false.
    /// </summary>
    public UniRx.BoolReactiveProperty dirtyUpdateItem = new UniRx.BoolReactiveProperty();
    /// <summary>
    /// Only the header scan text subscribes to this in InitializeConsole.
    /// </summary>
    public UniRx.FloatReactiveProperty searchedObjectRateInMap = new UniRx.FloatReactiveProperty();

    /// <summary>
    /// Pool of action-choice entries built from the children of "Actions"; EntryAction draws one
    /// entry per action.
    /// </summary>
    PrefabCache actionChoiceCache = new PrefabCache();

    void InitializeActionButtons()
    {
        var lockableButton = new LockableButton();
        var button = menuScene.GetComponentInChildren<Toggle>("footer_menubC");
        mButtonAction = button;
        // Stays disabled until an object with actions is selected, through UpdateActionState or
        // UpdateSearch.
        mButtonAction.interactable = false; // 起動時は false

        actionChoiceCache.InitializeFromChildlens(menuScene.childDict["Actions"], 0);

        button.onValueChanged.AddListener(isEnable =>
        {
            if (isEnable)
            {
                PlayUiTouchSe();

                // With actions listed for the last object, it opens the action dialog and fills
                // one entry per ActionInfo. With none, it asks the object controller to highlight
                // the objects that do have actions.
                if (0 < actionFunctionList.Count)
                {
                    EndSearch();
                    state = State.Action;
                    OpenDialog("DialogAction");

                    // Entries handed out the previous time the dialog opened are returned to the
                    // pool before a fresh set is drawn for the current list.
                    actionChoiceCache.ReleaseAll(); // こうしないと不具合が起きる
                    for (int i = 0; i < actionFunctionList.Count; ++i)
                    {
                        EntryAction(i);
                    }
                }
                else
                {
                    searchMap.searchObjCtl.SelectActionableObjects();
                }
            }
            else
            {
                if (!mToggleGroup.AnyTogglesOn())
                {
                    // Closing the action toggle also drops the actionable-object highlight started
                    // in the no-actions branch.
                    if (searchMap.searchObjCtl.selectState == SearchMapScenes.SearchMapSearchObjectCtl.SelectState.Actionable)
                    {
                        searchMap.searchObjCtl.ClearSelectObject();
                    }

                    // The cancel sound is skipped while events are locked, for example when
                    // DecideAction's completion clears the toggles.
                    if (!main.isLockEventSystem)
                    {
                        main.seCtl.Play("se/system/cancel");
                    }
                    BeginSearch();
                }

                CloseDialog();
            }
        }
        );

        lockableButton.normal = button.gameObject;
        lockableButton.locked = menuScene.GetComponentInChildren<Button>(button.name + "_locked");
        mUiLockableButton["Action"] = lockableButton;
    }

    //
    void EntryAction(int index)
    {
        // actionInfo and its ticket cost are captured by the click closure. Later changes to
        // actionFunctionList do not alter an entry already drawn.
        var actionInfo = actionFunctionList[index];
        var actionTicket = actionInfo.ticket;
        var root = actionChoiceCache.Get();
        root.gameObject.SetActive(true);
        WindowSetting.setButtonOnClick(root.GetComponentInChildren<Button>("ButtonAction"), SearchMap.settings.se.decideAction, () =>
            {
                // Actions that cost tickets go through the ticket confirm window. DecideAction
                // runs only when the result is Consume.
                if (0 < actionTicket)
                {
                    // For example, an action with ticket 2 asks the ticket window to consume 2.
                    // Any result other than Consume leaves the dialog state as it is.
                    var param = new WindowTicket.Parameter();
                    param.needTicket = actionTicket;
                    param.confirm.title = "Select Action";
                    param.confirm.message = m.GetMessage("Ticket", "ChoiceActionMessage");
                    WindowTicket.instance.Consume(param, result =>
                        {
                            if (result == WindowTicket.Result.Consume)
                            {
                                DecideAction(actionInfo);
                            }
                        }
                    );
                }
                else
                {
                    DecideAction(actionInfo);
                }
            }
        );
        root.GetComponentInChildren<Text>("TextAction").text = actionInfo.message;
        // The ticket badge and count appear only for paid actions; for example, a cost of 3 is
        // shown as "x<size=14> </size>3".
        var existTicket = 0 < actionInfo.ticket;
        root.childDict["ImageTicket"].gameObject.SetActive(existTicket);
        if (existTicket)
        {
            root.GetComponentInChildren<Text>("TextTicketNum").text = "x<size=14> </size>" + actionInfo.ticket;
        }
    }

    //
    void DecideAction(ActionInfo actionInfo)
    {
        // Runs the last selected object's Lua event named by the action label. It locks the event
        // system for the duration, and on completion resumes searching, clears the toggles, pops
        // the lock and finally checks for a pending scene change. mLastHitObject must still be set
        // when this runs.
        CloseDialog();

        var level = main.LockEventSystem();
        searchMap.CallObjectEvent(mLastHitObject.name, actionInfo.label).StartAsCoroutine(_ =>
            {
                BeginSearch();

                ClearToggle();

                main.PopLockEventSystem(level);

                if (CheckNextScene()) return;
            }
        );
    }

    /// <summary>
    /// One choice in the action dialog: display text, Lua event label and ticket cost. Filled by
    /// AddObjectAction.
    /// </summary>
    private class ActionInfo
    {
        public string message;
        public string label;
        public int ticket;
    }

    /// <summary>
    /// Cleared and rebuilt by UpdateActionList for each object; its count decides whether the
    /// action button is enabled.
    /// </summary>
    private List<ActionInfo> actionFunctionList = new List<ActionInfo>();

    void InitializeItemButtons()
    {
        // The flag is reset inside the handler, so each true triggers exactly one UpdateItem.
        dirtyUpdateItem.Subscribe(
            dirty =>
            {
                if (!dirty) return;

                UpdateItem();
                dirtyUpdateItem.Value = false;
            }
        );
        // Drawing the item panel once at start-up comes from this first set.
        dirtyUpdateItem.Value = true;

        // アイテム画面
        var button = menuScene.GetComponentInChildren<Button>("Item");
        button.onClick.AddListener(() =>
            {
                PlayUiTouchSe();

                searchMap.itemScene.gameObject.SetActive(true);
            }
        );

        // ロック状態
        var lockableButton = new LockableButton();
        lockableButton.normal = button.gameObject;
        lockableButton.locked = menuScene.GetComponentInChildren<Button>("Item_locked");
        mUiLockableButton["Item"] = lockableButton;
    }

    void UpdateItem()
    {
        var imgItemIcon = menuScene.GetComponentInChildren<Image>("img_itemicon");
        var textItemEx = menuScene.GetComponentInChildren<Text>("text_itemex");

        // Reads localFlag.item from Lua. Its name and icon strings drive the item panel.
        var tableItem = m.lua.luaState.getTable(@"localFlag.item");
        var name = (string)tableItem["name"];
        var icon = (string)tableItem["icon"];

        bool activeItemIcon = false;
        // An empty name shows the no-item text and hides the icon. A named item shows its icon
        // only if the icon key exists in spriteUiData0.
        if (string.IsNullOrEmpty(name))
        {
            name = @"アイテムなし";
        }
        else
        {
            Sprite sprite;
            if (!string.IsNullOrEmpty(icon) && SearchMapScenes.Data.SearchMapData.instance.spriteUiData0.TryGetValue(icon, out sprite))
            {
                imgItemIcon.sprite = sprite;
                activeItemIcon = true;
            }
        }
        textItemEx.text = name;
        imgItemIcon.gameObject.SetActive(activeItemIcon);
    }

    /// <summary>
    /// 各パーツの更新を行う
    /// </summary>
    public void Setup()
    {
        // Called per scene after InitializeConsole; it reactivates the console and reapplies state
        // that depends on the current node.
        gameObject.SetActive(true);

        // Replays the stored antenna level, since ApplyAntennaState skips playing while the
        // animator is inactive.
        antenna.ApplyAntennaState();

        // マップの座標を調整する
        if (searchMap.mapScene != null) searchMap.mapScene.viewMap.SetPosition(searchMap.nodeNo);

        SetupTips();
        UpdateSearchedAllRate();
        InitializeSearch();

        // 時計
        int t = (int)(double)m.lua.luaState.getFunction(@"SMTM_GETTIME").call() - 1;
        // The Lua time comes back as a double and is cast to int before 1 is subtracted. The hand
        // angle is -15 - 30t degrees; for example, a Lua time of 3 gives t = 2 and -75 degrees.
        childDict["header_watch"].localRotation = Quaternion.Euler(0, 0, -15 + (-30) * t);

        // 時間帯
        UpdateTimeZone();

        // ミニマップ
        InitializeMiniMap();
    }

    /// <summary>
    /// Shows the Lua time-zone string in the header watch text.
    /// </summary>
    public void UpdateTimeZone()
    {
        var timezone = (string)m.lua.luaState.getFunction(@"SMTM_GETTIMEZONE").call();
        this.GetComponentInChildren<Text>("text_watch").text = timezone;
    }

    /// <summary>
    /// 次のシーンに移動するなどの時に処理する。true を返すとそのまま画面をまたぐ処理。
    /// </summary>
    public bool CheckNextScene()
    {
        // 動かないが、データを流したいとき。
        var nextSceneName = (string)m.lua.luaState[@"scenario.nextSceneName"];
        // The checks run in a fixed order: a named next scene, then a go-back node, then a warp,
        // then a map change. The first that applies starts its transition and returns true, so
        // callers stop their own follow-up.
        if (!string.IsNullOrEmpty(nextSceneName))
        {
            if (nextSceneName == @"SearchMapResult")
            {
                // "SearchMapResult" goes through GoResult; any other name goes to GoOtherScene.
                searchMap.GoResult().ToObservable().StartAsCoroutine();
            }
            else
            {
                // その他指定シーン
                searchMap.GoOtherScene(nextSceneName).ToObservable().StartAsCoroutine();
            }
            return true;
        }

        // 戻る移動かチェックする
        int goBackNodeNo = (int)(double)m.lua.luaState.getFunction(@"smCheckGoBack").call();
        // smCheckGoBack returns a negative number when there is nothing to go back to. A
        // non-negative node returns true even if no movable link reaches it, in which case no move
        // starts.
        if (0 <= goBackNodeNo)
        {
            SearchMap.Direction direction;
            if (GetPrevDirection(goBackNodeNo, out direction))
            {
                Move(direction);
            }
            return true;
        }

        //
        if (CheckWarp()) return true;

        // 別マップに移動
        var localFlag = m.lua.luaState.getTable(@"localFlag");
        // Only positive map ids trigger a change. The flag is then set back to -1 so the change is
        // not started again on the next check.
        int mapId = localFlag.GetIntValue(@"warpToMap", -1);
        if (0 < mapId)
        {
            searchMap.ChangeMapAsync(mapId).ToObservable().StartAsCoroutine();

            localFlag[@"warpToMap"] = -1;
            return true;
        }

        return false;
    }

    /// <summary>
    /// A warpTo of -1 or any negative value means no warp. Once it is non-negative, both branches
    /// start a transition and set isWarp, and warpTo is reset to -1 afterwards.
    /// </summary>
    bool CheckWarp()
    {
        var localFlag = m.lua.luaState.getTable(@"localFlag");
        // localFlag.warpParam must be a table with a "type" entry whenever warpTo is set.
        var warpToSceneId = localFlag.GetIntValue(@"warpTo", -1);
        if (warpToSceneId < 0) return false;

        var warpParam = (LuaTable)localFlag[@"warpParam"];

        var isWarp = false;
        switch ((string)warpParam[@"type"])
        {
            case "move":
            {
                // 通常移動
                var dir = warpParam.GetIntValue("direction", -1) - 1;
                // Lua gives the direction 1-based, so Lua 1 becomes Direction 0, the "arrow_up"
                // slot. This is the reverse of the dir + 1 sent in DecideMoveDirection.
                searchMap.CrossFadeScene(warpToSceneId, (SearchMap.Direction)dir, 0).ToObservable().StartAsCoroutine();
                isWarp = true;
            }
                break;
            default:
            {
                var warpInCameraAnim = (string)warpParam[@"warpInCameraAnim"];
                var warpOutCameraAnim = (string)warpParam[@"warpOutCameraAnim"];
                // Non-"move" warps read the camera animations, background colour and time string
                // from warpParam, and pass them unchanged to WarpScene.
                Color bgColor = (Color)warpParam[@"bgColor"];
                var timeStr = (string)warpParam[@"time"];
                // エフェクト付きワープ
                searchMap.WarpScene(warpToSceneId, bgColor, warpInCameraAnim, warpOutCameraAnim, timeStr).ToObservable().StartAsCoroutine();
                isWarp = true;
            }
                break;
        }

        //
        localFlag[@"warpTo"] = -1;

        // True whenever warpTo was non-negative, because both switch branches set isWarp.
        return isWarp;
    }

    #region ナビゲートメニュー
    /// <summary>
    /// 指定のボタンを有効化／無効化する
    /// </summary>
    public void LockButton(string name, bool isLock)
    {
        // Unknown names are ignored. Locking hides the normal control and shows its locked twin,
        // which plays the locked animation when tapped.
        LockableButton lockableButton;
        if (mUiLockableButton.TryGetValue(name, out lockableButton))
        {
            lockableButton.normal.SetActive(!isLock);
            lockableButton.locked.gameObject.SetActive(isLock);
        }
    }

    /// <summary>
    /// Shows the shared dialog and switches it to the named panel.
    /// </summary>
    void OpenDialog(string name)
    {
        mNodeRadioDialog.gameObject.SetActive(true);
        mNodeRadioDialog.Select(name);
    }

    public void CloseDialog()
    {
        // The panel selection is cleared before hiding, so the next OpenDialog starts from no
        // panel.
        mNodeRadioDialog.Select(string.Empty);
        mNodeRadioDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// True from a press on the search area until the search completes, is cancelled on release, or
    /// the pointer is lifted.
    /// </summary>
    bool isSearching { get; set; }

    public void ClearToggle()
    {
        // Every toggle that was on fires its off handler here, so this can resume searching and
        // close the dialog as a side effect.
        mToggleGroup.SetAllTogglesOff();
    }

    #endregion

    #region 移動

    /// <summary>
    /// 方向ボタン４つの index などの設定。
    /// </summary>
    static readonly string[] arrowNodeNames = new string[] { "arrow_up", "arrow_left", "arrow_right", "arrow_down" };
    /// <summary>
    /// These arrays are indexed by the Direction value; InitializeArrowButton fills slot (int)dir.
    /// </summary>
    PrefabRootObject[] mArrowObjects = new PrefabRootObject[arrowNodeNames.Length];
    TweenFloat[] arrowSizeTweens = new TweenFloat[arrowNodeNames.Length];
    Button[] buttonMoveDirection = new Button[arrowNodeNames.Length];

    void InitializeArrowButtons()
    {
        for (int i = 0; i < arrowNodeNames.Length; ++i)
        {
            var nodeName = arrowNodeNames[i];
            // The Direction value is the position in arrowNodeNames, so the name order has to
            // match the enum order.
            var dir = (SearchMap.Direction)i;
            InitializeArrowButton(nodeName, dir);
        }
    }

    void InitializeArrowButton(string name, SearchMap.Direction dir)
    {
        var index = (int)dir;
        var go = menuScene.childDict[name].GetComponent<PrefabRootObject>();
        var button = go.GetComponentInChildren<Button>();
        // Arrows start hidden; ShowArrowButtons activates the movable ones.
        go.gameObject.SetActive(false);
        button.onClick.AddListener(() =>
            {
                DecideMoveDirection(dir);
            }
        );

        mArrowObjects[index] = go;
        buttonMoveDirection[index] = button;

        var tween = new TweenFloat();
        tween.Value = 1;
        arrowSizeTweens[index] = tween;
        // Each arrow's scale follows its tween, and SelectMoveDirection animates that tween.
        tween.Subscribe(size => button.transform.localScale = new Vector3(size, size, 1)).AddTo(this);
    }

    #region ボタン

    /// <summary>
    /// 移動ボタン押下イベント、ボタン状態の設定
    /// </summary>
    void InitializeMoveButton()
    {
        var lockableButton = new LockableButton();
        var button = menuScene.GetComponentInChildren<Toggle>("footer_menubR");
        // The flick handler listens on the same toggle's EventTrigger, and in FlickAndButton mode
        // it starts moves from flicks.
        var eventTrigger = button.GetComponent<EventTrigger>();
        var flickMove = new SearchMapScenes.FlickMove(this, eventTrigger);
        flickMove.mode = SearchMapScenes.FlickMove.Mode.FlickAndButton;

        toggleMove = button;
        button.onValueChanged.AddListener(isEnable =>
        {
            if (isEnable)
            {
                EndSearch();
                PlayUiTouchSe();
                // The StartMove path runs only when the mode is ButtonOnly. With the mode set just
                // above, turning the toggle on only ends the search and plays the tap sound.
                if (flickMove.mode == SearchMapScenes.FlickMove.Mode.ButtonOnly)
                {
                    StartMove(isCancel =>
                    {
                        if (!isCancel)
                        {
                            StartSelectMoveDirection();
                        }
                    });
                }
                return;
            }
            CloseDialog();

            // 移動ボタン押されて、マップウィンドウ閉じ中の場合は、以下の処理は実施しない
            if (!mIsMoving)
            {
                // This path handles a normal close rather than the end of a move, which Move marks
                // through mIsMoving. The cancel sound plays only if arrows were visible and events
                // are unlocked.
                if (!mToggleGroup.AnyTogglesOn())
                {
                    if (!main.isLockEventSystem && IsArrowButtonsShow())
                    {
                        main.seCtl.Play("se/system/cancel");
                    }
                    BeginSearch();
                }

                HideArrowButtons();
            }
            else
            {
                // The first off after Move only clears the flag and resumes searching, because the
                // arrows were already hidden when the direction was chosen.
                mIsMoving = false;
                BeginSearch();
            }
        }
        );
        lockableButton.normal = button.gameObject;
        lockableButton.locked = menuScene.GetComponentInChildren<Button>(button.name + "_locked");
        mUiLockableButton["Move"] = lockableButton;
    }

    /// <summary>
    /// フリックによる移動開始したら、ボタンもタップした判定に
    /// </summary>
    public void SelectToggleMove()
    {
        // Turning the toggle on runs its on handler, so a flick behaves like a tap on the move
        // toggle.
        toggleMove.isOn = true;
    }

    /// <summary>
    /// Runs the Lua "move" event. A cancel result clears the toggles after the caller's callback
    /// has run.
    /// </summary>
    public void StartMove(System.Action<bool> resultAction)
    {
        CallMoveEvent("move", isCancel =>
            {
                resultAction(isCancel);
                if (isCancel)
                {
                    ClearToggle();
                }
            }
        );
    }

    public void CancelMove()
    {
        ClearToggle();
    }

    public void StartSelectMoveDirection(System.Action<bool, int> resultAction = null)
    {
        // With no movable direction the mask is 0: no dialog opens, state stays as it was and
        // resultAction is not called.
        int movableBits = ShowArrowButtons();

        if (movableBits != 0)
        {
            OpenDialog(@"DialogMove");
            // The map view is re-parented into the move dialog's "Content" node before the
            // mini-map is updated for the current node.
            searchMap.mapScene.viewMap.SetMapRoot(childDict["Content"]);
            UpdateMiniMap();
            state = State.Move;
            CallMoveEvent("move_select", isCancel =>
                {
                    if (resultAction != null) resultAction(isCancel, movableBits);
                    if (isCancel)
                    {
                        ClearToggle();
                    }
                }
            );
        }
    }

    public void PushMoveButton(SearchMap.Direction dir)
    {
        // Same effect as tapping the arrow, so it runs DecideMoveDirection with its sound and
        // dialog handling.
        buttonMoveDirection[(int)dir].onClick.Invoke();
    }

    // 移動方向決定
    public void DecideMoveDirection(SearchMap.Direction dir)
    {
        // Falls back to the system decide sound when the settings give no move-decide sound.
        main.seCtl.Play(SearchMap.settings.se.uiMoveDecide ?? "se/system/decide");
        HideArrowButtons();
        CloseDialog();

        // The neighbour node is looked up before the event so Lua receives it as param1.
        int nextNodeNo = searchMap.GetNextNodeNo(dir);

        // Lua receives the neighbour node and a 1-based direction (dir + 1), matching the -1
        // applied to warp directions in CheckWarp.
        CallMoveEvent("move_selected", isCancel =>
            {
                // A scene change requested by the event takes precedence, so neither Move nor the
                // cancel path runs.
                if (CheckNextScene()) return;

                if (!isCancel)
                {
                    // 移動数をインクリメント
                    m.lua.luaState.getFunction("playInfoCtl.incPlayInfo").call("movedCount");

                    // The chosen direction is stored on playerInfo before Move starts the
                    // transition.
                    playerInfo.moveDirection = (int)dir;
                    Move(dir);
                }
                else
                {
                    ClearToggle();

                    // On cancel the node's search-start event is replayed, since the player stays
                    // on the same node.
                    searchMap.SearchStartEventAsync().ToObservable().StartAsCoroutine();
                }
            },
            nextNodeNo, // param1
            dir + 1 // param2
        );
    }

    public void SelectMoveDirection(SearchMap.Direction direction)
    {
        // The chosen arrow jumps to 1.1 and then tweens to 1.2 over 0.4 s, looping with no end.
        // The other arrows ease back to 1 over 0.2 s.
        var powerUnit = 0.4f;
        for (int i = 0; i < arrowSizeTweens.Length; ++i)
        {
            //
            if (i == (int)direction)
            {
                arrowSizeTweens[i].Value = 1.1f;
                arrowSizeTweens[i].To(1.2f, powerUnit, Ease.Linear).SetLoops(-1).SetEase(Ease.OutQuad);
            }
            else
            {
                arrowSizeTweens[i].To(1f, powerUnit * 0.5f, Ease.Linear).SetEase(Ease.OutQuad);
            }
        }
    }

    private void ResetMoveButtonAnimation()
    {
        for (int i = 0; i < arrowSizeTweens.Length; ++i)
        {
            // Setting Value drives the scale subscription, so every arrow returns to scale 1.
            arrowSizeTweens[i].Value = 1;
        }
    }

    /// <summary>
    /// One Lua table is reused for every move event; fields are overwritten on each call, and null
    /// parameters are written as well.
    /// </summary>
    LuaTable luaMoveEventParam;

    Coroutine CallMoveEvent(string eventName, System.Action<bool> compAction, object param1 = null, object param2 = null)
    {
        int level = main.LockEventSystem();

        // Created on first use, so the Lua state must be ready before the first move event.
        if (luaMoveEventParam == null) luaMoveEventParam = new LuaTable(m.lua.luaState);
        luaMoveEventParam[@"event"] = eventName;
        luaMoveEventParam[@"param1"] = param1;
        luaMoveEventParam[@"param2"] = param2;

        // Runs smUiMove.callEvent, then waits for the close event, then pops the lock and passes
        // the Lua flag smUiMove.cancel to compAction.
        return searchMap.LuaFunctionAsync(@"smUiMove.callEvent", luaMoveEventParam).ToObservable().SelectMany(_ => searchMap.CloseEventObservable()).StartAsCoroutine(_ =>
            {
                main.PopLockEventSystem(level);
                compAction.Invoke((bool)m.lua.luaState[@"smUiMove.cancel"]);
            }
        );
    }

    public void Move(SearchMap.Direction dir)
    {
        // The Lua scenario time advances before the cost check, whatever the outcome of the move.
        m.lua.luaState.getFunction("scenario.sendTime").call();

        int costs = mSearchMap.GetMoveCost(mSearchMap.nodeNo, dir);
        // The move succeeds when its cost fits in the current energy or the "guts" gear effect is
        // active. For example, cost 5 with energy 3 and no guts takes the fade-out-and-return
        // path.
        if (costs <= (int)playerInfo.energy || IsHaveGuts())
        {
            var link = searchMap.mapInfo.nodes[mSearchMap.nodeNo].l[(int)dir];
            var localFlag = m.lua.luaState.getTable(@"localFlag");
            // The link's mse value is passed to Lua through localFlag.mapSeMove before the
            // crossfade starts.
            localFlag[@"mapSeMove"] = link.mse;

            mSearchMap.CrossFadeScene(dir, costs).ToObservable().StartAsCoroutine();
        }
        else
        {
            mSearchMap.FadeOutAndReturnScene(dir, costs);
        }

        // Marks a move in progress so the move toggle's next off event is treated as the move's
        // end.
        mIsMoving = true;

        // Clears the selected object and resets the mini message and action button for the new
        // scene.
        ClearSelectObject();
    }

    private bool IsHaveGuts()
    {
        return this.playerInfo.IsUsingSrGearEffect("guts");
    }

    /// <summary>
    /// 移動方向のボタンを移動可能方向に対してのみ有効にする
    /// </summary>
    private int ShowArrowButtons()
    {
        // i is shared by both loops: the first covers the node's entries in node.l, the second
        // hides any arrow beyond them.
        int i = 0;
        var nodeNo = mSearchMap.nodeNo;
        var node = mSearchMap.mapInfo.nodes[nodeNo];

        // A node with no entries returns 0 and leaves the arrows as they were.
        if (node.l.Length == 0)
        {
            return 0;
        }

        int movableBits = 0;

        var animationHashs = GetArrowAnimationStates(nodeNo);
        for (; i < node.l.Length; i++)
        {
            GameObject go = mArrowObjects[i].gameObject;

            SearchMap.Direction nodeDirection = (SearchMap.Direction)i;
            bool isEnableMove = IsMovableDirection(nodeNo, nodeDirection);
            go.SetActive(isEnableMove);
            if (isEnableMove)
            {
                // Direction i sets bit i. For example, movable up and right (indices 0 and 2) give
                // 0b101, which is 5.
                movableBits |= 1 << i;
                var cost = "0";
                // Costs are shown only when the move needs energy. Otherwise the label stays "0"
                // and is drawn empty.
                if (searchMap.IsNeedMoveEnergy(nodeNo, nodeDirection))
                {
                    cost = node.l[i].mc;
                    var nextNodeNo = node.l[i].n;
                    // A cost with '-' after the first character is a range. Each part goes through
                    // ApplyMoveEffector, and the range collapses to one value if the first two
                    // results match; for example, "3-5" becoming 2 and 2 shows "2".
                    if (string.IsNullOrEmpty(cost))
                    {
                        cost = "0";
                    }
                    else if (0 < cost.IndexOf('-'))
                    {
                        // 複数票示
                        string[] costs = cost.Split('-');

                        costs = costs.Select(a =>
                            {
                                return searchMap.ApplyMoveEffector(nodeNo, nextNodeNo, int.Parse(a)).ToString();
                            }
                        ).ToArray();

                        if (costs[0] == costs[1])
                        {
                            cost = costs[0];
                        }
                        else
                        {
                            cost = string.Join("-", costs);
                        }
                    }
                    else
                    {
                        // 単一表示
                        cost = searchMap.ApplyMoveEffector(nodeNo, nextNodeNo, int.Parse(cost)).ToString();
                    }
                }

                // A zero cost shows no number on the arrow.
                go.GetComponentInChildren<Text>().text = cost == "0" ? string.Empty : cost;
                // The animation hash for this arrow comes from the antenna distances computed
                // before the loop.
                SetArrowAnimation(go, animationHashs[i]);
            }

        }

        // Continues from the index where the node's entries ended, hiding the arrows the node has
        // no entry for.
        for (; i < arrowNodeNames.Length; ++i)
        {
            mArrowObjects[i].gameObject.SetActive(false);
        }

        return movableBits;
    }

    void SetArrowAnimation(GameObject arrowGameObject, int stateHash)
    {
        // @note 次フレームで一つだけアニメーションが再生されず停止してしまう問題の対策
        Observable.NextFrame().Subscribe(_ =>
            {
                // The state is played on the next frame. The animator is disabled right after
                // Play.
                var animator = arrowGameObject.GetComponent<Animator>();
                animator.enabled = false;
                animator.Play(stateHash);
            }
        );
    }

    /// <summary>
    /// 移動出来る方向なのか
    /// </summary>
    bool IsMovableDirection(int nodeNo, SearchMap.Direction direction)
    {
        // Movability is decided by mapInfo for the node and direction.
        return mSearchMap.mapInfo.IsMovable(nodeNo, direction);
    }


    /// <summary>
    /// Unlike ShowArrowButtons, this checks every direction up to Direction.Max and ignores the
    /// node's entry count, and it changes no arrow.
    /// </summary>
    int GetMovableBits()
    {
        var nodeNo = searchMap.nodeNo;
        int movableBits = 0;
        for (int i = 0; i < (int)SearchMap.Direction.Max; ++i)
        {
            if (IsMovableDirection(nodeNo, (SearchMap.Direction)i))
            {
                movableBits |= 1 << i;
            }
        }
        return movableBits;
    }

    /// <summary>
    /// 前回の選択肢がある場合はそのノード番号を渡します
    /// </summary>
    bool GetPrevDirection(int prevNodeNo, out SearchMap.Direction direction)
    {
        // Max is the "no direction" result returned with false.
        direction = SearchMap.Direction.Max;
        if (prevNodeNo < 0) return false;

        var nodeNo = searchMap.nodeNo;

        var nodeData = mSearchMap.mapInfo.nodes[nodeNo];
        // The first entry that links to prevNodeNo and is currently movable gives the direction.
        for (int i = 0; i < nodeData.l.Length; ++i)
        {
            if (prevNodeNo == nodeData.l[i].n)
            {
                var dir = (SearchMap.Direction)i;
                if (IsMovableDirection(nodeNo, dir))
                {
                    direction = dir;
                    return true;
                }
            }
        }

        return false;
    }


    #endregion

    public void UpdateMoveButton()
    {
        // While Adv.isHighLighting is set, the move toggle's interactable state is left untouched.
        if (Adv.isHighLighting) return;

        // The move toggle is enabled when at least one direction is movable.
        var movableBits = GetMovableBits();

        // 現状の目的地へ移動不可能の時は、のMove(仮)ボタンをタップできないように
        toggleMove.interactable = (movableBits != 0);
    }

    void HideArrowButtons()
    {
        ResetMoveButtonAnimation();
        // Hides every arrow, including the ones ShowArrowButtons already left off.
        mArrowObjects.ForEach(root => root.gameObject.SetActive(false));
    }

    bool IsArrowButtonsShow()
    {
        // ShowArrowButtons shows the arrows of the movable directions alone, so any one counts.
        return mArrowObjects.Any(root => root.gameObject.activeSelf);
    }

    #endregion

    #region 敵アンテナ

    /// <summary>
    /// Order matters: GetArrowAnimationHash uses the threshold index to pick red then yellow, and
    /// the last entry is the Default state.
    /// </summary>
    readonly int[] mArrowAnimationHashs = new int[] { Animator.StringToHash(@"red"), Animator.StringToHash(@"yellow"), Animator.StringToHash(@"Default") };
    /// <summary>
    /// A shared buffer returned by GetArrowAnimationStates and overwritten on each call, sized by
    /// Direction.Max.
    /// </summary>
    int[] mArrowAnimationStates = new int[(int)SearchMap.Direction.Max];

    /// <summary>
    /// The last hash, "Default".
    /// </summary>
    int defaultArrowAnimationHash { get { return mArrowAnimationHashs[mArrowAnimationHashs.Length - 1]; } }

    int[] GetArrowAnimationStates(int nodeNo)
    {
        // Without the enemy antenna every direction gets Default.
        if (!isEnableEnemyAntenna)
        {
            for (int i = 0; i < mArrowAnimationStates.Length; ++i)
            {
                mArrowAnimationStates[i] = defaultArrowAnimationHash;
            }
        }
        else
        {
            var node = mSearchMap.mapInfo.nodes[nodeNo];
            // The Lua table of distances is 1-based, so direction i reads entry i + 1. Each entry
            // must be a number because it is cast to double.
            var distances = (LuaTable)m.lua.luaState.getFunction("charCtl.getEnemyDistances").call(node.x, node.y);

            for (int i = 0; i < mArrowAnimationStates.Length; ++i)
            {
                mArrowAnimationStates[i] = GetArrowAnimationHash((double)distances[i + 1]);
            }
        }

        return mArrowAnimationStates;
    }

    /// <summary>
    /// Each threshold index maps to red then yellow. enemyAntennaDitances should therefore be
    /// ascending and have at most three entries (a third one maps to Default), or the hash lookup
    /// goes out of range. Distances beyond every threshold use Default.
    /// </summary>
    int GetArrowAnimationHash(double distance)
    {
        var soSearchMapSettings = SearchMap.settings;
        // The first threshold the distance does not exceed picks the animation; for example,
        // thresholds {2, 5} and distance 4 give yellow.
        for (int i = 0; i < soSearchMapSettings.enemyAntennaDitances.Length; i++)
        {
            if (distance <= soSearchMapSettings.enemyAntennaDitances[i])
            {
                return mArrowAnimationHashs[i];
            }
        }

        return defaultArrowAnimationHash;
    }

    #endregion

    #region アンテナ

    /// <summary>
    /// Maps the distance between the player position and the portal position to a footer antenna
    /// level, and plays the matching "AntennaN" animator state.
    /// </summary>
    public class Antenna
    {
        Animator animeAntena;

        public Antenna(SearchMap searchMap)
        {
            animeAntena = searchMap.menuScene.GetComponentInChildren<Animator>(@"footer_antenna");
        }

        Vector2 mPosition = Vector2.zero;
        Vector2 mPortalPosition = Vector2.zero;
        /// <summary>
        /// -1 means no level has been set yet; ApplyAntennaState shows it as level 0.
        /// </summary>
        int mLevel = -1;

        // ポータル地点
        public int portalNodeNo = -1;

        public int level
        {
            get { return mLevel; }
            set
            {
                // The animation is replayed only when the level changes, and the stored value is
                // updated either way.
                if (mLevel != value)
                {
                    ApplyAntennaState(value);
                }
                mLevel = value;
            }
        }

        /// <summary>
        /// アンテナ状態を適用する
        /// </summary>
        public void ApplyAntennaState()
        {
            ApplyAntennaState(mLevel);
        }

        public void ApplyAntennaState(int level)
        {
            // A negative level is drawn as "Antenna0".
            if (level < 0)
                level = 0;
            // Nothing plays while the antenna is inactive. Setup reapplies the stored level
            // through the parameterless overload.
            if (animeAntena.gameObject.activeInHierarchy)
            {
                animeAntena.Play(string.Format(@"Antenna{0}", level));
            }
        }

        public Vector2 position
        {
            get { return mPosition; }
            set
            {
                // Setting the position recomputes the level from the distance to the current
                // portal position.
                mPosition = value;
                level = PositionToLevel(value);
            }
        }

        public Vector2 portalPosition
        {
            get { return mPortalPosition; }
            set
            {
                mPortalPosition = value;
                // Moving the portal recomputes the level for the unchanged player position.
                level = PositionToLevel(mPosition);
            }
        }

        /// <summary>
        /// アンテナレベルの計算
        /// </summary>
        int PositionToLevel(Vector2 position)
        {
            return PositionToLevel((position - mPortalPosition).magnitude);
        }

        int PositionToLevel(float distance)
        {
            // The thresholds are read in order and the first one above the distance wins, giving
            // Length - i. With {10, 20, 30}, distance 15 gives 2, distance 5 gives 3 and distance
            // 40 gives 0.
            float[] antennaDitances = SearchMap.settings.antennaDitances;
            for (int i = 0; i < antennaDitances.Length; ++i)
            {
                if (distance < antennaDitances[i])
                {
                    return antennaDitances.Length - i;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Created in InitializeConsole; Setup reapplies its state for each scene.
    /// </summary>
    public Antenna antenna;

    #endregion

    #region SR装備

    public void InitializeSrGear()
    {
        var node = menuScene.childDict["node_setgear"];
        viewSrGearEquip = new SearchMapScenes.ViewSrGearEquip();
        // Built once with the equip node and gear sprites; UpdateSrGearStatus redraws it later.
        viewSrGearEquip.Initialize(node, searchMap.spriteUiSrGear);
        viewSrGearEquip.Update();
    }

    public void UpdateSrGearStatus()
    {
        viewSrGearEquip.Update();
    }

    SearchMapScenes.ViewSrGearEquip viewSrGearEquip;

    #endregion

    #region 会話

    public void InitializeCall()
    {
        gameObjectCall = menuScene.childDict["footer_bkcall"].gameObject;
        animatorCall = menuScene.GetComponentInChildren<Animator>("footer_bkcall");
        // Hashes are cached so the call coroutines can compare them with the animator's current
        // short name hash.
        nameHashIncomingCallStart = Animator.StringToHash(@"IncomingCallStart");
        nameHashCallStart = Animator.StringToHash(@"CallStart");

        var buttonReceive = menuScene.GetComponentInChildren<Button>("ButtonReceive");
        buttonReceive.onClick.AddListener(() =>
            {
                Debug.Log("!");
                // Read by CallWaitReceive; the flag stays true until the next wait starts.
                isReceive = true;
            }
        );

        // The call panel starts hidden; CallStart and CallDisp show it.
        gameObjectCall.SetActive(false);
    }

    GameObject gameObjectCall;
    Animator animatorCall;
    int nameHashIncomingCallStart;
    int nameHashCallStart;
    bool isReceive = false;

    public IEnumerator CallStart(string name)
    {
        gameObjectCall.SetActive(true);
        var textCallinguser = menuScene.GetComponentInChildren<Text>("text_callinguser");
        textCallinguser.text = name;

        // The incoming-call animation restarts from normalised time 0.
        animatorCall.Play(@"IncomingCallStart", -1, 0f);

        // Waiting one frame lets the animator enter the new state before the loop tests its hash.
        yield return null;

        while (animatorCall.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(nameHashIncomingCallStart))
        {
            yield return null;
        }
    }

    /// <summary>
    /// A time of zero or less waits for the receive button alone. A positive time counts down by
    /// each frame's delta and ends early once the remaining time is within one frame; for example,
    /// 1 s at 60 fps ends after about 60 frames.
    /// </summary>
    public IEnumerator CallWaitReceive(float autoReceiveTime)
    {
        // Clearing the flag first means a tap made before this wait does not count.
        isReceive = false;
        while (!isReceive)
        {
            if (0.0f < autoReceiveTime)
            {
                var dt = Time.deltaTime;
                if (autoReceiveTime <= dt)
                {
                    break;
                }

                autoReceiveTime -= dt;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Same pattern as CallStart: start "CallStart", wait a frame, then wait until the state
    /// changes.
    /// </summary>
    public IEnumerator CallReceive()
    {
        animatorCall.Play(@"CallStart", -1, 0f);

        yield return null;

        while (animatorCall.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(nameHashCallStart))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Shows or hides the call panel. Showing it also plays the steady "Call" state.
    /// </summary>
    public void CallDisp(bool isDisp)
    {
        gameObjectCall.SetActive(isDisp);

        if (isDisp)
        {
            animatorCall.Play(@"Call");
        }
    }

    public IEnumerator CallEnd()
    {
        animatorCall.Play(@"CallEnd", -1, 0f);

        // The panel is hidden only after the end animation stops playing.
        while (animatorCall.IsPlaying())
        {
            yield return null;
        }

        gameObjectCall.SetActive(false);
    }

    #endregion

    #region ミニマップ

    void InitializeMiniMap()
    {
        // Scenes without a map scene get no mini-map, and UpdateMiniMap then does nothing.
        if (searchMap.mapScene == null) return;

        viewMapWindow = new SearchMapScenes.ViewMapWindow();
        viewMapWindow.Initialize(this, searchMap.mapScene.viewMap);
        viewMapWindow.Setup();
    }

    SearchMapScenes.ViewMapWindow viewMapWindow;
    WindowSetting ws;

    void UpdateMiniMap()
    {
        if (searchMap.mapScene == null) return;

        searchMap.mapScene.viewMap.UpdateMap();
        searchMap.mapScene.viewMap.SetPosition(searchMap.nodeNo);
        // Moves the mini-map window to the current node with a duration of 0.
        viewMapWindow.MoveTo(searchMap.nodeNo, 0.0f);
    }

    #endregion

    #region  Search

    // 最後に探索対象になったオブジェクト
    RootObjectBase mLastHitObject;
    /// <summary>
    /// The same object as searchMap.playerInfo, cached by InitializePlayerParameter for energy,
    /// move direction and gear effects.
    /// </summary>
    SearchMapPlayerInfo playerInfo;

    /// <summary>
    /// When non-empty, this animator state replaces the energy-based UI colour on the next gauge
    /// update.
    /// </summary>
    public string uiBackColorAnimationState;
    /// <summary>
    /// Set true to force the gauge and UI colour to redraw on the next frame; the per-frame update
    /// also sets it on energy changes.
    /// </summary>
    public bool updateGageReq;

    EventTrigger mEventTriggerBottom;
    EventTrigger.Entry mEventEntrySearchAreaDown;
    EventTrigger.Entry mEventEntrySearchAreaUp;
    /// <summary>
    /// Set by BeginSearch and cleared by EndSearch, so EndSearch reports whether searching was
    /// active.
    /// </summary>
    bool mIsBottomEventEntried;

    /// <summary>
    /// Null when no object is selected.
    /// </summary>
    public GameObject searchingGameObject
    {
        get { return mLastHitObject != null ? mLastHitObject.gameObject : null; }
    }

    public void UpdateInfomation()
    {
        switch (state)
        {
            case State.None:
                // A cleared map starts the result screen once, and Destroy keeps later calls from
                // starting it again.
                if (searchMap.isClear)
                {
                    searchMap.GoResult().ToObservable().StartAsCoroutine();
                    state = State.Destroy;
                }
                break;
            case State.Destroy:
                break;
        }

        // Tells the object controller whether some object is selected.
        mSearchMap.searchObjCtl.Update(mIsSelectedObject);
    }

    bool mIsSelectedObject
    {
        get { return mSearchMap.searchObjCtl.selectState != SearchMapScenes.SearchMapSearchObjectCtl.SelectState.None; }
    }

    /// <summary>
    /// Dropping the last object before UpdateActionState makes the action button reflect whether
    /// any object on screen is actionable.
    /// </summary>
    public void SceneExit()
    {
        mLastHitObject = null;
        UpdateActionState();
    }

    void ClearSelectObject()
    {
        mSearchMap.searchObjCtl.ClearSelectObject();
        miniMessage.text = mesNoSelect;
        mButtonAction.interactable = false;
    }

    /// <summary>
    /// The name is looked up among the current scene root's children. Objects without a
    /// RootObjectBase are treated like missing ones and clear the selection.
    /// </summary>
    public void SelectObject(string gameObjectName)
    {
        Transform objectTransform;
        if (searchMap.GetCurrentSceneRoot().childDict.TryGetValue(gameObjectName, out objectTransform))
        {
            mLastHitObject = objectTransform.GetComponent<RootObjectBase>();
            if (mLastHitObject != null)
            {
                var objectState = GetObjectState(gameObjectName);
                SelectObject(gameObjectName, objectState);
            }
        }
        else
        {
            mLastHitObject = null;
        }

        if (mLastHitObject == null)
        {
            ClearSelectObject();
        }

        UpdateMiniInfomation();
        UpdateActionState();
    }

    /// <summary>
    /// The previous selection and the action button are cleared before the new object is selected
    /// and its blink restarts.
    /// </summary>
    void SelectObject(string hitGameObjectName, SearchMapScenes.ObjectState state)
    {
        ClearSelectObject();
        mSearchMap.searchObjCtl.Select(hitGameObjectName, state);
        mSearchMap.searchObjCtl.ResetBlink();
    }

    void SearchedObject()
    {
        mSearchMap.searchObjCtl.Searched();
        mSearchMap.searchObjCtl.ResetBlink();
    }

    /// <summary>
    /// Marks the named object as searched in the object controller.
    /// </summary>
    public void SetSearchedObject(string name)
    {
        mSearchMap.searchObjCtl.Searched(name);
    }

    // エネルギーゲージと UI 色
    void InitializePlayerParameter()
    {
        var settings = SearchMap.settings;
        playerInfo = mSearchMap.playerInfo;
        playerEnergy = new TweenFloat();
        // The tween starts at the current energy, so the gauge shows no animation on the first
        // frame.
        playerEnergy.Value = (int)playerInfo.energy;

        var textEnergy = menuScene.GetComponentInChildren<Text>("footer_hptext_min");
        var textEnergyMax = menuScene.GetComponentInChildren<Text>("footer_hptext_max");
        var imageEnergy = menuScene.GetComponentInChildren<Image>("footer_hp_full");
        // Set to -1 so the first frame always differs and draws the text and gauge.
        int energy = -1;
        int energyMax = -1;

        // Also sets the gauge fill. The colour table is expected to be sorted by rate; the colour
        // is interpolated between the entries around the rate. With {0 red, 0.5 yellow, 1 green},
        // rate 0.25 gives the colour halfway from red to yellow. A rate above every entry gives
        // white.
        System.Func<float, Color> GetPlayerEnergyGaugeColor = rate =>
        {
            imageEnergy.fillAmount = rate;
            var colorTable = settings.energyGageColorTable;
            var prev = colorTable[0];
            var color = Color.white;
            for (int i = 0; i < colorTable.Length; ++i)
            {
                var current = colorTable[i];
                if (rate <= current.rate)
                {
                    if (current.rate == rate)
                    {
                        color = current.color;
                        break;
                    }

                    var t = (rate - prev.rate) / (current.rate - prev.rate);
                    return Color.Lerp(prev.color, current.color, t);
                }
                prev = current;
            }
            return color;
        };

        System.Action<float> SetPlayerEnergyGaugeColor = rate =>
        {
            var color = GetPlayerEnergyGaugeColor(rate);
            // Each element keeps its own alpha; only RGB follows the gauge colour.
            color.a = imageEnergy.color.a;
            imageEnergy.color = color;
            color.a = textEnergy.color.a;
            textEnergy.color = color;
        };

        var animatorHeader = menuScene.GetComponentInChildren<Animator>("header_bk");
        var animatorFooter = menuScene.GetComponentInChildren<Animator>("footer_bk");
        // Header and footer always play the same state at the same speed.
        PlayUiColorAnimation = (stateHash, speed) =>
        {
            animatorHeader.enabled = true;
            animatorHeader.Play(stateHash);
            animatorHeader.speed = speed;
            animatorFooter.enabled = true;
            animatorFooter.Play(stateHash);
            animatorFooter.speed = speed;
        };
        // True while either animator is still playing.
        IsPlayingUiColorAnimation = () => animatorHeader.IsPlaying() || animatorFooter.IsPlaying();

        // State hashes are precomputed in the same order as uiColorTable, so the index i picks
        // both entry and state.
        var stateHashs = settings.uiColorTable.Select(a => Animator.StringToHash(a.stateName)).ToArray();

        // Picks the state of the lower entry around the rate and interpolates the speed. With
        // speed 1 at 0.2 and 3 at 0.6, rate 0.4 gives t = 0.5, so the lower state plays at speed
        // 2. A rate above every entry plays the last state at speed 1.
        System.Action<float> SetUiColor = rate =>
        {
            if (!string.IsNullOrEmpty(uiBackColorAnimationState))
            {
                PlayUiColorAnimation(Animator.StringToHash(uiBackColorAnimationState), 1f);
                return;
            }

            var colorTable = settings.uiColorTable;
            var prev = colorTable[0];
            for (int i = 0; i < colorTable.Length; ++i)
            {
                var current = colorTable[i];
                if (rate <= current.rate)
                {
                    if (current.rate == rate)
                    {
                        PlayUiColorAnimation(stateHashs[i], current.speed);
                        return;
                    }

                    var t = (rate - prev.rate) / (current.rate - prev.rate);
                    PlayUiColorAnimation(stateHashs[i - 1], prev.speed + (current.speed - prev.speed) * t);
                    return;
                }
                prev = current;
            }

            PlayUiColorAnimation(stateHashs[stateHashs.Length - 1], 1f);
        };

        // Checked every frame of the menu scene; the gauge redraws only on frames where
        // updateGageReq was raised.
        menuScene.UpdateAsObservable().Subscribe(_ =>
            {
                // energy is an int cache of the tweened value, compared with the float itself, so
                // the text and gauge redraw on every frame the value is not a whole number.
                if (energy != playerEnergy.Value)
                {
                    energy = (int)playerEnergy.Value;
                    textEnergy.text = energy.ToString();
                    updateGageReq = true;
                }

                // A change in max energy updates its text and forces a gauge redraw.
                if (energyMax != (int)playerInfo.energyMax)
                {
                    textEnergyMax.text = playerInfo.energyMax.ToString();
                    energyMax = (int)playerInfo.energyMax;
                    updateGageReq = true;
                }

                if (updateGageReq)
                {
                    // The rate uses the cached int values and is clamped to 0–1; for example, 30
                    // of 120 gives 0.25.
                    var rate = Mathf.Clamp((float)energy / (float)energyMax, 0f, 1f);
                    SetPlayerEnergyGaugeColor(rate);
                    SetUiColor(rate);
                    updateGageReq = false;
                }
            }
        );
    }

    /// <summary>
    /// Callers tween this value to animate the energy text and gauge.
    /// </summary>
    public TweenFloat playerEnergy { get; protected set; }
    /// <summary>
    /// Exposed so other code can play a header and footer colour state at a given speed.
    /// </summary>
    public System.Action<int, float> PlayUiColorAnimation { get; protected set; }
    public System.Func<bool> IsPlayingUiColorAnimation { get; protected set; }

    // MiniMessage
    public SearchMapMiniMessage miniMessage { get; protected set; }
    public Text textTips { get; protected set; }

    // 探索中テキスト
    readonly string mesNoSelect = @"...";
    // 不明OBJのテキスト
    string mesUnknown = @"unknown";

    /// <summary>
    /// Replaced in InitializeSearch by the settings value, then by the area's value when one
    /// exists.
    /// </summary>
    float defaultSearchTime = 1.0f;

    void InitializeSearch()
    {
        // Text shown for objects whose state is Unknown or whose name Lua does not provide.
        mesUnknown = m.GetMessage(@"SearchMap", @"UnsearchedObject");

        //
        mEventTriggerBottom = menuScene.GetComponentInChildren<EventTrigger>("ButtonBottom");

        mEventEntrySearchAreaDown = new EventTrigger.Entry();
        mEventEntrySearchAreaDown.eventID = EventTriggerType.PointerDown;
        mEventEntrySearchAreaDown.callback.AddListener(
            _ =>
            {
                // A press starts searching only if Lua and the highlight allow it. UpdateSearch(0)
                // raycasts at once without advancing any timer, and ClearToggle closes the open
                // footer panels.
                if (isSearchable)
                {
                    isSearching = true;
                    UpdateSearch(0.0f);
                    ClearToggle();
                }
            }
        );

        mEventEntrySearchAreaUp = new EventTrigger.Entry();
        mEventEntrySearchAreaUp.eventID = EventTriggerType.PointerUp;
        mEventEntrySearchAreaUp.callback.AddListener(
            _ =>
            {
                // Releasing the press ends the search through CancelSearch, unless the search
                // already completed.
                CancelSearch();
            }
        );

        mEventTriggerBottom.triggers.Add(mEventEntrySearchAreaDown);
        mEventTriggerBottom.triggers.Add(mEventEntrySearchAreaUp);

        // Runs every frame for the menu scene's lifetime; UpdateSearch returns at once unless a
        // press is active.
        Observable.EveryUpdate().Subscribe(_ => UpdateSearch(Time.deltaTime)).AddTo(menuScene);

        miniMessage = new SearchMapMiniMessage(
            menuScene.GetComponentInChildren<Text>("footer_msg_text"),
            menuScene.GetComponentInChildren<Image>("footer_msgicon"),
            searchMap.spriteUiMenu
        );
        miniMessage.text = mesNoSelect;

        // デフォルト探索時間
        defaultSearchTime = SearchMap.settings.selectObjectSettings.defaultSearchTime;

        // An area parameter overrides the settings' default search time.
        Area.Table areaTable = Area.GetParameter(searchMap.areaId);
        if (areaTable != null)
        {
            defaultSearchTime = areaTable.defaultSearchTime;
        }
    }

    static bool isSearchable
    {
        get
        {
            // ロックかどうかはシナリオに問いたい
            bool isLocked = (bool)m.lua.luaState.getFunction("smUiIsLockedSearch").call();
            // Lua decides the lock first; Adv highlighting also blocks searching.
            if (isLocked) return false;

            if (Adv.isHighLighting) return false;

            return true;
        }
    }

    // 更新
    void UpdateSearch(float deltaTime)
    {
        // Nothing happens unless a press on the search area is active.
        if (!isSearching) return;

        // 探索
        var ray = cameraUi.ScreenPointToRay(Input.mousePosition);
        // Casts 100 units into the 2D physics world from the pointer position.
        var hit2D = Physics2D.Raycast(ray.origin, ray.direction, 100.0f);
        if (hit2D.collider != null)
        {
            // The collider may sit on a child, so the RootObjectBase is looked up in the parents.
            var hitObject = GetSearchableObject(hit2D.collider);
            var hitName = hitObject.name.ToString();

            if (IsSearchable(hitName))
            {
                var isComplete = false;
                // A newly hit object sets the timer, starts the effect and becomes the selection.
                // The same object on later frames advances the timer, and completes it when the
                // object is not yet searched and Searching returns false.
                if (hitObject != mLastHitObject)
                {
                    // エフェクト表示位置設定
                    var searchTime = mEffectSearching.searchedSearchTime;

                    // The base time is searchedSearchTime. An unsearched object raises it to its
                    // own search time, or scales it by 0.6 in quick mode. For example, a base of
                    // 0.5 with an object time of 2.0 gives 2.0.
                    var state = GetObjectState(hitName);

                    if (state != SearchMapScenes.ObjectState.Searched)
                    {
                        if (state != SearchMapScenes.ObjectState.Searched)
                        {
                            if (isQuickSearch)
                            {
                                // 急いで探索するなら短くする
                                searchTime *= 0.6f;
                            }
                            else
                            {
                                // 新しい探索オブジェクトの場合
                                var reqSearchTime = GetObjectSearchTime(hitName);
                                // The per-object time can only lengthen the base time, never
                                // shorten it.
                                if (searchTime < reqSearchTime)
                                {
                                    searchTime = reqSearchTime;
                                }
                            }

                            var mes = m.GetMessage(@"LogEntry", @"Searching");
                            if (!string.IsNullOrEmpty(mes))
                            {
                                logScreen.text = mes;
                            }
                        }
                        // Starts the search effect with the chosen duration.
                        mEffectSearching.Begin(searchTime);
                    }
                    else
                    {
                        // 調査済なら一瞬で終わる
                        mEffectSearching.Reset();
                    }

                    SelectObject(hitObject.name, state); // 見つけた！

                    // 探索！のパーティクル追加
                    m.particleTouch.StopContinue();

                    // The action button is enabled only when the hit object is searched and lists
                    // at least one action.
                    mButtonAction.interactable = UpdateActionList(hitName);
                }
                else if (GetLastHitObjectState() != SearchMapScenes.ObjectState.Searched && !mEffectSearching.Searching(deltaTime)) // 探索中
                {
                    // 調査完了
                    isComplete = true;
                }

                // 調査終了処理
                if (isComplete)
                {
                    // Completing a search ends the search state and the press before the Lua
                    // searched-event chain starts. The method returns, so mLastHitObject keeps the
                    // value it already had.
                    EndSearch();
                    mEffectSearching.Complete();
                    isSearching = false;
                    CallSearchedEvent().StartAsCoroutine();

                    return; // 見つけた
                }

                // Storing the hit after the checks lets the next frame recognise it as the same
                // object.
                mLastHitObject = hitObject;

                UpdateMiniInfomation();
            }
            else
            {
                // Hitting something that Lua does not allow to be searched resets the effect and
                // clears the selection.
                mEffectSearching.Reset();

                ClearSelectObject();
                mLastHitObject = null;
                UpdateMiniInfomation();
            }
        }
        else
        {
            // Pointing at nothing also resets the effect and clears the selection.
            mEffectSearching.Reset();

            ClearSelectObject();
            mLastHitObject = null;
            UpdateMiniInfomation();
        }
    }

    // 調査キャンセル
    void CancelSearch()
    {
        // 探索キャンセルイベントの呼び出し
        if (isSearching)
        {
            // The failure effect plays only when an object was under the pointer.
            if (mLastHitObject != null)
            {
                mEffectSearching.Failure();
            }

            // The action button and footer effect are refreshed for the last object before the
            // cancel is handled.
            UpdateActionState();

            // 探索イベント中に入らないように注意
            if (GetLastHitObjectState() == SearchMapScenes.ObjectState.Searched)
            {
                // Releasing on an already searched object runs the searched chain at once.
                // Otherwise the node's "search_cancel" event runs.
                EndSearch();
                CallSearchedEvent().StartAsCoroutine();
            }
            else
            {
                searchMap.CallCurrentNodeEvent("search_cancel").ToObservable().StartAsCoroutine();
            }
        }

        // Cleared even when no search was active, so a stray release leaves the state consistent.
        isSearching = false;
    }

    SearchMapScenes.ObjectState GetLastHitObjectState()
    {
        if (mLastHitObject == null) return SearchMapScenes.ObjectState.None;
        string name = mLastHitObject.name;
        // The object must be registered in objectDict by name, or the lookup throws.
        return searchMap.searchObjCtl.objectDict[name].state;
    }

    /// <summary>
    /// The chain runs the object's "search" event, then smObjSearchAfter, then marks the object
    /// searched if Lua's counter says so. It then runs "searched" and shows the object's data, and
    /// finally either changes scene or resumes searching with the node's search-start event.
    /// </summary>
    IObservable<Unit> CallSearchedEvent()
    {
        var gameObjectName = mLastHitObject.name;

        // This lock covers the search event and smObjSearchAfter; it is popped before the
        // "searched" event takes a second lock of its own.
        int level = main.LockEventSystem();
        return searchMap.CallObjectEvent(gameObjectName, @"search")
            .SelectMany(_ => LuaCtl.CallAsCoroutineAsync(@"smObjSearchAfter", gameObjectName, null, null).ToObservable())
            .SelectMany(_ =>
                {
                    // 調査完了
                    bool isSearched = IsSearched(gameObjectName);
                    // IsSearched reads the Lua counter after the events, so an event that did not
                    // record the search leaves the object unsearched.
                    if (isSearched)
                    {
                        SearchedObject();
                    }

                    UpdateMiniInfomation();
                    main.PopLockEventSystem(level);

                    if (isSearched)
                    {
                        // .searched
                        level = main.LockEventSystem();
                        return searchMap.CallObjectEvent(gameObjectName, @"searched")
                            .SelectMany(__ =>
                                {
                                    main.PopLockEventSystem(level);
                                    return ShowSearchedObjectData();
                                }
                            )
                            .SelectMany(__ =>
                                {
                                    // A pending scene change ends the chain with a single Unit
                                    // instead of resuming the search.
                                    if (CheckNextScene()) return Observable.ReturnUnit();

                                    BeginSearch();

                                    return searchMap.SearchStartEventAsync().ToObservable();
                                }
                            );
                    }
                    else
                    {
                        // An object that stays unsearched skips the "searched" event but still
                        // shows its data and resumes the search.
                        return ShowSearchedObjectData()
                            .SelectMany(__ =>
                                {
                                    if (CheckNextScene()) return Observable.ReturnUnit();

                                    BeginSearch();

                                    return searchMap.SearchStartEventAsync().ToObservable();
                                }
                            );
                    }
                }
            );
    }

    IObservable<Unit> ShowSearchedObjectData()
    {
        // Shows the searched object's data through the Lua function dtShowSearchedObjectData.
        return searchMap.CallLuaFunctionEvent(@"dtShowSearchedObjectData").ToObservable();
    }

    public void UpdateMiniInfomation()
    {
        // Starts from the "..." text. The last object's name and icon replace it when it is active
        // and not Unknown; an inactive object is dropped as the selection.
        string strMes = mesNoSelect;
        var type = SearchMapMiniMessage.Type.Attention;
        Sprite sprite = null;

        if (mLastHitObject != null)
        {
            // 最後の調査対象が、アクティブかチェック
            if (mLastHitObject.gameObject.activeInHierarchy)
            {
                var name = mLastHitObject.name;
                // Unknown objects show the unknown text with the attention type rather than their
                // name.
                if (GetObjectState(name) != SearchMapScenes.ObjectState.Unknown)
                {
                    strMes = GetObjectName(name);
                    // アイコンも適応する
                    sprite = GetObjectCategoryIcon(name);
                }
                else
                {
                    type = SearchMapMiniMessage.Type.Attention;
                    strMes = mesUnknown;
                }
            }
            else
            {
                mLastHitObject = null;
            }
        }

        if (miniMessage != null)
        {
            // A category icon takes precedence; without one, the message type decides the icon.
            if (sprite != null)
            {
                miniMessage.sprite = sprite;
            }
            else
            {
                miniMessage.type = type;
            }
            miniMessage.text = strMes;
        }
    }

    /// <summary>
    /// 探索対象の情報をミニ画面から消去する
    /// </summary>
    public void ClearMiniInfomation()
    {
        // Clears the mini message without touching the selection or the action button.
        if (miniMessage != null)
        {
            miniMessage.type = SearchMapMiniMessage.Type.Attention;
            miniMessage.text = mesNoSelect;
        }
    }

    public void UpdateSearchedAllRate()
    {
        // Asks Lua for the rate of searched objects in the map and ignores the return value.
        m.lua.luaState.getFunction(@"smObjGetSearchedAllRate").call();
    }

    /// <summary>
    /// Appends one choice to actionFunctionList. UpdateActionList clears the list, calls the
    /// object's Lua "action" function, and counts what was appended between the two.
    /// </summary>
    public void AddObjectAction(string message, string label, int ticket)
    {
        actionFunctionList.Add(new ActionInfo { message = message, label = label, ticket = ticket });
    }

    LuaTable GetObjectLuaTable(string objectName)
    {
        // Builds the path from the current node and object; for example, node "12" and object
        // "Box" read scenario.n12.Box.
        var nodeName = "n" + searchMap.nodeNoString;
        return m.lua.luaState.getTable(string.Format(@"scenario.{0}.{1}", nodeName, objectName));
    }

    /// <summary>
    /// Returns the Lua function without calling it, or null when the object has no table.
    /// </summary>
    LuaFunction GetObjectActionFunction(string objectName, string action)
    {
        var objectLuaTable = GetObjectLuaTable(objectName);
        if (objectLuaTable == null)
            return null;

        return (LuaFunction)objectLuaTable[action];
    }

    object CallObjectAction(string objectName, string action)
    {
        var objectLuaTable = GetObjectLuaTable(objectName);
        if (objectLuaTable == null)
            return null;

        var function = (LuaFunction)objectLuaTable[action];
        if (function != null)
        {
            // The object's table is passed as the first argument, so the Lua function receives its
            // own table.
            return function.call(objectLuaTable);
        }

        return null;
    }

    RootObjectBase GetSearchableObject(Collider2D collider)
    {
        // Includes the collider's own object when searching for RootObjectBase.
        return collider.gameObject.GetComponentInParent<RootObjectBase>();
    }

    public bool IsSearchable(string gameObjectName)
    {
        if (string.IsNullOrEmpty(gameObjectName))
            return false;

        // An empty name returns false without calling Lua; otherwise the Lua result must be a
        // boolean.
        return (bool)m.lua.luaState.getFunction("isSearchable").call(gameObjectName);
    }

    public bool IsSearchableTarget(string gameObjectName)
    {
        return (bool)m.lua.luaState.getFunction("isSearchableTarget").call(gameObjectName);
    }

    public string GetObjectName(string gameObjectName)
    {
        var name = CallObjectAction(gameObjectName, @"name");
        // An object without a Lua name shows the unknown text.
        if (name == null)
            return mesUnknown;

        return System.Convert.ToString(name);
    }

    public float GetObjectSearchTime(string gameObjectName)
    {
        // The object's search_time replaces the default and is divided by the Lua scanspeed_rate.
        // For example, 3.0 s at rate 1.5 gives 2.0 s.
        var searchTime = defaultSearchTime;
        var objectSearchTime = CallObjectAction(gameObjectName, @"search_time");
        if (objectSearchTime != null)
        {
            searchTime = (float)(double)objectSearchTime;
        }

        var searchEffector = (LuaTable)m.lua.luaState.getFunction("plGetSearchEffector").call();
        searchTime = (float)(searchTime / (double)searchEffector[@"scanspeed_rate"]); // スキャンスピードのアップ
        return searchTime;
    }

    public Sprite GetObjectCategoryIcon(string gameObjectName)
    {
        var dataManager = SearchMapScenes.Data.SearchMapData.instance;
        var smObjGetRegisterData = (LuaTable)m.lua.luaState.getFunction("smObjGetRegisterData").call(gameObjectName);
        // A missing data manager, missing registration or empty registration shows the unknown
        // icon.
        if (dataManager == null || smObjGetRegisterData == null || smObjGetRegisterData.Count() == 0)
            return miniMessage.GetTypeSprite(SearchMapMiniMessage.Type.Unknown);

        // Lua tables are 1-based, so entry 1 is the data name used to find the category.
        var name = (string)smObjGetRegisterData[1];
        SearchMapScenes.Data.DataElement dataElement;
        if (!dataManager.TryGetDataElement(name, out dataElement))
        {
            // 未登録の場合は「？」マーク
            return miniMessage.GetTypeSprite(SearchMapMiniMessage.Type.Unknown);
        }

        return dataElement.category.spriteIconSmall;
    }

    public string[] GetObjectDatas(string gameObjectName)
    {
        var smObjGetRegisterData = (LuaTable)m.lua.luaState.getFunction("smObjGetRegisterData").call(gameObjectName);
        if (smObjGetRegisterData == null) return null;

        // Every registration value is cast to string, in table order.
        return smObjGetRegisterData.Select(a => (string)a.value).ToArray();
    }

    public void ClearActionList()
    {
        actionFunctionList.Clear();
    }

    public bool UpdateActionList(string objectName)
    {
        // Cleared first, so an unsearched object ends with an empty list and no actions.
        actionFunctionList.Clear();

        // 調査済みのオブジェクトのみ
        if (!IsSearched(objectName))
        {
            return false;
        }

        // The object's Lua "action" function fills actionFunctionList through AddObjectAction, and
        // its return value is ignored.
        CallObjectAction(objectName, "action");

        return 0 < actionFunctionList.Count;
    }

    /// <summary>
    /// オブジェクトの名前からアクション状態を更新する
    /// </summary>
    /// <param name="gameObjectName"></param>
    /// <returns>true の場合アクション可能</returns>
    public bool UpdateActionState(string gameObjectName)
    {
        // The action button follows whether the object has actions.
        var result = UpdateActionList(gameObjectName);
        mButtonAction.interactable = result;
        return result;
    }

    public void UpdateActionState(bool activeActionEffect = true)
    {
        bool existAction = false;
        // With an object selected, its actions decide the button. Without one, the button is
        // enabled if any object on screen is actionable, but existAction stays false.
        if (mLastHitObject != null)
        {
            existAction = UpdateActionState(mLastHitObject.name);
        }
        else
        {
            mButtonAction.interactable = searchMap.searchObjCtl.IsExistActionableObject();
            existAction = false;
        }

        // The action highlight shows only for a selected object with actions, and only when
        // activeActionEffect is true.
        childDict["footer_menubC_normal"].gameObject.SetActive(existAction && activeActionEffect);
    }

    // 
    public void BeginSearch()
    {
        // Returning to None lets UpdateInfomation check for map clear again.
        state = State.None;

        // Marks searching active so a later EndSearch reports true.
        if (!mIsBottomEventEntried)
        {
            mIsBottomEventEntried = true;
        }

        // Refreshes the move and action buttons for the current node and selection.
        UpdateMoveButton();
        UpdateActionState();
    }

    // 探索中断
    public bool EndSearch()
    {
        // Moves to Hold and returns true only if a search was active; a second call returns false
        // and leaves state unchanged.
        if (mIsBottomEventEntried)
        {
            state = State.Hold;
            mIsBottomEventEntried = false;
            return true;
        }
        return false;
    }
    #endregion

    #region Console と Main の切り替え

    /// <summary>
    /// Shows the map, moves the console to the current scene position and clears the toggles.
    /// </summary>
    public override void Show()
    {
        searchMap.Show();
        ShowMainConsole();

        // The node's search-start event runs only when no event holds the lock.
        if (main.lockEventSystemLevel == 0)
        {
            searchMap.SearchStartEventAsync().ToObservable().StartAsCoroutine();
        }
    }

    public override bool Hide()
    {
        // The console is moved away only if the map agreed to hide, and the result is passed to
        // the caller.
        if (searchMap.Hide())
        {
            HideMainConsole();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Console and log are placed at the current scene position, and the toggles are cleared.
    /// </summary>
    public void ShowMainConsole()
    {
        menuScene.transform.localPosition = SearchMap.currentScenePosition;
        searchMap.logScene.transform.localPosition = SearchMap.currentScenePosition;
        ClearToggle();
    }

    /// <summary>
    /// Console and log are moved to the crossfade position.
    /// </summary>
    public void HideMainConsole()
    {
        menuScene.transform.localPosition = SearchMap.crossFadeScenePosition;
        searchMap.logScene.transform.localPosition = SearchMap.crossFadeScenePosition;
    }

    #endregion

    #region Tips
    /// <summary>
    /// Header text that SetTipsMessage writes to.
    /// </summary>
    void InitializeTips()
    {
        textTips = this.GetComponentInChildren<Text>("header_msg_text");
    }

    // 外から Tips をセットし直すときに使う
    void SetupTips()
    {
        // Asks Lua to resume the tips each time Setup runs.
        m.lua.luaState.getFunction("smResumeTips").call();
    }

    public void SetTipsMessage(string message = null)
    {
        // Without a message, the Lua default tip is shown without animation. An explicit message
        // also replays the panel's "On" animation from the start.
        if (string.IsNullOrEmpty(message))
        {
            message = (string)m.lua.luaState.getFunction("smGetTipsMessage").call();
        }
        else
        {
            this.GetComponentInChildren<Animator>("panel_tips").Play(@"On", -1, 0.0f);
        }
        textTips.text = message;
    }
    #endregion

    #region 関数 : 調査済取得

    public static bool IsSearched(string objectName)
    {
        var function = m.lua.luaState.getFunction("smObjGetCurrentSceneEventCounter");
        // The object counts as searched when the Lua event counter for the current scene is above
        // zero.
        int count = System.Convert.ToInt32(function.call(objectName));
        return 0 < count;
    }

    public static SearchMapScenes.ObjectState GetObjectState(string objectName)
    {
        // Lua returns the state as a double, which is cast to int and then to ObjectState.
        return (SearchMapScenes.ObjectState)(int)(double)m.lua.luaState.getFunction("smObjGetState").call(objectName);
    }

    #endregion
}
