/*
 * Runs the search map's gear screen. PrepareAsync binds four tab toggles, the movie, back and
 * energy widgets, and builds one Tab per tab index. Show then calls UpdateGears, which sorts every
 * gear into the ALL list and one list per attribute, and each Tab fills pooled panels from its
 * list. Clicking a panel runs OnClickGear, which fills the shared detail window and binds its
 * ticket, movie, shop or use buttons, and these lead to EquipGear. EquipGear asks Lua whether the
 * gear is usable, charges tickets, equips it and then refreshes tickets, panels, map effects and
 * the equip view through UpdateInfomation. PrepareAsync must finish before Show, because tabs,
 * ShowTab, ws and the equip view are created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SrGear = Gear.SrGear;
using SLua;
using UniRx;
using UniRx.Triggers;
using Utage;

///SearchMapのギアデータ
public class SearchMapGear : SceneBase
{
    public SearchMapPlayerInfo playerInfo;
    /// <summary>
    /// Window controller for the detail and message panels, held in a static field so it is shared
    /// by all instances; it is set in PrepareAsync, and every dialog method here depends on that
    /// having run.
    /// </summary>
    private static WindowSetting ws;

    public static readonly int tabMax = 4;//テーブルの数
    /// <summary>
    /// Row i holds tab i's English and Japanese titles. The first word of the English title,
    /// lowercased, becomes the type key: "REPAIR GEAR" gives "repair", mapped to index 1, and "ALL"
    /// gives "all" for index 0.
    /// </summary>
    string[,] geartypeNameAry = new string[,]{ { "ALL", "ギア一覧" },//上から使用頻度順
                                               {"REPAIR GEAR", "回復ギア" },
                                               {"PROTECT GEAR", "防備ギア" },
                                               {"SEARCH GEAR", "探査ギア" } };
    //ギアタイプと各ギアを格納
    Dictionary<string, int> gearType2IndexDict = new Dictionary<string, int>();
    /// <summary>
    /// Index 0 holds every gear and is replaced by UpdateGears on each update; indices 1 to 3 are
    /// created once in PrepareAsync and are cleared and refilled on each update.
    /// </summary>
    List<SrGear>[] gearLists = new List<SrGear>[tabMax];

    private Button mButtonMovie;

    public SpriteDictionary spriteUiSrGear = new SpriteDictionary();
    Tab[] tabs = new Tab[tabMax];

    /// <summary>
    /// Assigned in PrepareAsync and invoked from the tab toggles; it switches the header texts and
    /// slides the scroll views to tab j.
    /// </summary>
    public Action<int> ShowTab;

    /// <summary>
    /// Maps a gear's attr to a type key built from geartypeNameAry, which links each gear to its
    /// tab. UpdateGears indexes this dictionary directly, so every gear attr must be one of these
    /// three keys, or the lookup throws.
    /// </summary>
    readonly Dictionary<string, string> attr2TypeNameDict = new Dictionary<string, string>(){
        {"回復", "repair"},
        {"探査", "search"},
        {"防備", "protect"}
    };

    /// <summary>
    /// When set, a successful EquipGear clears this flag and leaves the whole gear screen through
    /// ReturnToMain.
    /// </summary>
    public bool closeRequest;

    //SearchMapシーンの保持
    public SearchMap searchMap { get; protected set; }

    public override IEnumerator PrepareAsync()
    {
        // Waits for the ticket window and then for Lua, because the handlers bound below and
        // EquipGear call into WindowTicket and Lua functions.
        yield return WindowTicket.InitializeAsync();
        while (!m.isLuaInitialized) { yield return null; }

        searchMap = SearchMap.instance;
        playerInfo = SearchMapPlayerInfo.GetInstance();

        //ウィンドウプレファブの初期情報
        ws = childDict["window"].GetComponent<WindowSetting>();
        ws.setWindowSetting();

        // Gear icons are keyed by gear id; panels and the detail window look them up by gear.id
        // and keep their current sprite when the id is missing.
        yield return spriteUiSrGear.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_gear0.png");

        RectTransform transScrollviews = GetComponentInChildren<RectTransform>("ScrollViews");
        Text textGearTypeNameE = GetComponentInChildren<Text>("text_tabnameE");
        Text textGearTypeNameJ = GetComponentInChildren<Text>("text_tabnameJ");

        ShowTab = (j =>
        {
            textGearTypeNameE.text = geartypeNameAry[j, 0];
            textGearTypeNameJ.text = geartypeNameAry[j, 1];
            //Content位置の設定
            transScrollviews.anchoredPosition = new Vector2(j * -720, 0);
            int a = tabs[j].gears.Count;
        });

        //タグ名の複数取得、それぞれからタイプ名を登録していく
        for (int i = 0; i < geartypeNameAry.GetLength(0); i++) {
            string type = geartypeNameAry[i, 0].Split(' ')[0].ToLower();
            gearType2IndexDict[type] = i;

            // idx is a new local on each iteration, so each toggle's closure keeps its own tab
            // index rather than the final value of i.
            int idx = gearType2IndexDict[type];

            WindowSetting.setToggleOnClick(GetComponentInChildren<Toggle>("type" + i), WindowSetting.SePattern.Conf, (bool isOn) =>
            {
                // Only the toggle turning on switches tabs; turning-off events are ignored.
                if (isOn) { ShowTab(idx); }
            });
        }

        // ムービーボタンの設定
        mButtonMovie = GetComponentInChildren<Button>("button_movie");
        WindowSetting.setButtonOnClick(mButtonMovie, WindowSetting.SePattern.Decide, () => ShowMovie());
        // [戻る]ボタンの設定 
        WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("backbutton"), WindowSetting.SePattern.Cancel, () =>
        {
            ReturnToMain();
        });
        Text textEnergy = GetComponentInChildren<Text>("text_Wgearnowen");
        // Rewrites the energy text every frame from playerInfo, so it stays current without any
        // explicit refresh call.
        textEnergy.gameObject.UpdateAsObservable().Subscribe(_ =>
        {
            textEnergy.text = string.Format("{0} / {1}", playerInfo.energy, playerInfo.energyMax);
        });

        // Index 0 stays null here; UpdateGears assigns it before any tab reads it.
        for (int i = 1; i < tabMax; i++) { gearLists[i] = new List<SrGear>(); }

        // Each Tab binds to childDict["Content" + i], so Content0 to Content3 must exist to match
        // tabMax.
        for (int i = 0; i < tabMax; i++) { tabs[i] = new Tab(this, i); }

        InitializeGearStatus();
    }
    /// <summary>
    /// Gear lists are rebuilt before the first tab's toggle is selected, so the panels are already
    /// filled when tab 0 appears.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        UpdateGears();
        GetComponentInChildren<Toggle>("type0").isOn = true;

        // The Adv layer changes and the "gearselect" node event run only when the search map scene
        // exists; SetAdvSettings runs when that event's coroutine emits.
        if (searchMap != null)
        {
            // アドベンチャー側のレイヤーの整理
            Adv.windowPriority = 150;
            Adv.messageWindow.SetPosition(Vector3.zero);
            Adv.instance.SetLayer("UI");
            // アドベンチャー実行
            searchMap.CallCurrentNodeEvent("gearselect", null).ToObservable().Subscribe(__ =>
            {
                searchMap.SetAdvSettings();
            });
        }
    }

    /// <summary>
    /// Reads the gear effect table from Lua and pushes it into the map scene. openMark is a bit set
    /// decoded by ApplyOpenMark, and openLevel is cast to OpenLevel, with -1 passed as the fallback
    /// for a missing key. It requires searchMap and its mapScene to be set.
    /// </summary>
    public void ApplyGearAbility()
    {
        /// 地図の新規オープンなどギアによる効果を適用
        LuaTable effector = (LuaTable)m.lua.luaState.getFunction("plGetMapEffector").call();
        SearchMapScenes.SearchMapMap map = searchMap.mapScene;
        // 新規オープンの適用
        map.ApplyOpenMark(effector.GetIntValue("openMark", -1));
        map.openLevel = (SearchMapScenes.OpenLevel)effector.GetIntValue("openLevel", -1);
    }

    void OnClickGear(SrGear gear)
    {
        // True when the player's tickets cover the price; this decides whether the ticket exchange
        // button is clickable.
        bool ticketExchange = gear.ticket <= playerInfo.ticket;
        bool isPurchased = playerInfo.IsPurchased("sr_gear", gear.id);

        // ギア単体の説明
        Text textGearName = GetComponentInChildren<Text>("text_Wselectname");
        UguiNovelText textGearExplanation = GetComponentInChildren<UguiNovelText>("text_Wselectex");
        Button buttonGearShop = GetComponentInChildren<Button>("button_Wgearshop");
        Button buttonTicket = GetComponentInChildren<Button>("button_Wgearticket");
        Text textTicketValue = GetComponentInChildren<Text>("text_Wgearticketnum");
        Button buttonMovie = GetComponentInChildren<Button>("button_Wgearmovie");
        Button buttonUse = GetComponentInChildren<Button>("button_Wgearuse");

        // The shop and movie buttons may be absent, hence the null checks. The ticket button
        // appears only for unowned gear and the use button only for owned gear.
        if (buttonGearShop != null) buttonGearShop.gameObject.SetActive(false);
        buttonTicket.gameObject.SetActive(!isPurchased);
        if (buttonMovie != null) buttonMovie.gameObject.SetActive(false);
        buttonUse.gameObject.SetActive(isPurchased);

        textGearName.text = gear.name;
        textGearExplanation.text = gear.explanation;
        Sprite sprite;
        if (spriteUiSrGear.TryGetValue(gear.id, out sprite))
        {
            GetComponentInChildren<Image>("icon_Wgearselect").sprite = sprite;
        }

        // エネルギー上限の有無によって表示項目を変更する
        Dictionary<string, string> tagDictionary = gear.tag.TagToDictionary();
        string energyMaxValue;
        bool isEnergyMaxEnable = false;
        // The EnergyNow block is shown only when the gear's tag has an "en" entry.
        if (tagDictionary.TryGetValue("en", out energyMaxValue)) isEnergyMaxEnable = true;
        childDict["EnergyNow"].gameObject.SetActive(isEnergyMaxEnable);

        // 装備後のギアの説明
        SrGear equipmentGear;
        // For "セット" gear, shows the gear already equipped under the same attr next to the selected
        // one; when there is none, or the gear is of another type, the panel is hidden.
        if (gear.type == "セット" && playerInfo.GetEquipSrGear(gear.attr, out equipmentGear))
        {
            GetComponentInChildren<RectTransform>("EquipmentGear").gameObject.SetActive(true);
            GetComponentInChildren<Text>("text_Wequipmentname").text = equipmentGear.name;
            GetComponentInChildren<UguiNovelText>("text_Wequipmentex").text = equipmentGear.explanation;
            if (spriteUiSrGear.TryGetValue(equipmentGear.id, out sprite))
            {
                GetComponentInChildren<Image>("icon_Wgearequipment").sprite = sprite;
            }
        }
        else
        {
            GetComponentInChildren<RectTransform>("EquipmentGear").gameObject.SetActive(false);
        }

        if (!isPurchased)
        {
            // チケットを持っていない場合は、交換できない
            if (buttonGearShop != null) WindowSetting.setButtonOnClick(buttonGearShop, WindowSetting.SePattern.Decide, () =>
            {
                // The shop path records one purchase and equips with no ticket charge.
                playerInfo.Purchase("sr_gear", gear.id, 1);
                EquipGear(gear);
            });
            buttonTicket.interactable = ticketExchange;
            // チケットと交換ボタンを選択
            WindowSetting.setButtonOnClick(buttonTicket, WindowSetting.SePattern.Decide, () =>
            {
                Debug.Log(gear.name + "を選択しチケットと交換");
                // EquipGear subtracts the ticket price once the gear proves usable; the button is
                // only interactable when the tickets cover the price.
                EquipGear(gear, gear.ticket);
            });
            // Shows the ticket price, for example "x 3".
            textTicketValue.text = "x " + gear.ticket.ToString();

            // チケットが手に入るムービーを見るボタンを選択
            if (buttonMovie != null)
            {
                WindowSetting.setButtonOnClick(buttonMovie, WindowSetting.SePattern.Decide, () =>
                {
                    ShowMovie(() =>
                    {
                        // After a movie, the movie button is swapped for the ticket button once
                        // the newly gained tickets cover the price.
                        if (gear.ticket <= playerInfo.ticket)
                        {
                            buttonMovie.gameObject.SetActive(false);
                            buttonTicket.gameObject.SetActive(true);
                        }
                    });
                });
            }
        }
        else
        {
            // 装備するボタンの選択
            WindowSetting.setButtonOnClick(buttonUse, WindowSetting.SePattern.Decide, () =>
            {
                EquipGear(gear);
            });
        }
        // Opens the Gear panel of the shared window only after all of its content and buttons are
        // set.
        ws.selectWindowState("Gear", "Gear Setup", "閉じる", false);
    }

    /// <summary>
    /// Lua isSrGearUsable returns a refusal message. Any non-empty text shows a dialog and returns
    /// before tickets are charged. Otherwise ticket is subtracted (0 on the shop and use paths),
    /// input is locked while EquipSrGear runs, and the completion callback unlocks with the saved
    /// level before it refreshes map effects, panels and status.
    /// </summary>
    void EquipGear(SrGear gear, int ticket = 0)
    {
        string resultMessage = (string)m.lua.luaState.getFunction("isSrGearUsable").call(gear.id);
        if (!string.IsNullOrEmpty(resultMessage))
        {

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("title", "Gear");
            param.Add("message", resultMessage);
            param.Add("cancel", string.Empty);
            main.sceneCtl.Dialog("DialogCommon", param, result =>
            {
            }).ToObservable().StartAsCoroutine();
            return;
        }
        // This is charged before the equip coroutine starts, so the refreshes in the callback
        // already see the reduced count.
        playerInfo.ticket.value -= ticket;
        int level = main.LockEventSystem();
        playerInfo.EquipSrGear(gear.id).ToObservable().StartAsCoroutine(_ =>
        {
            main.PopLockEventSystem(level);
            // ギア装備後の処理
            searchMap.ApplyGearEffect();
            UpdateInfomation();
            ws.selectWindowState("Close", string.Empty, "閉じる", false);
            if (searchMap != null) searchMap.mInterface.UpdateSrGearStatus();
            if (closeRequest)
            {
                closeRequest = false;
                ReturnToMain();
            }
        });
    }

    /// <summary>
    /// Plays a ticket movie. When it grants tickets, counts and panels are refreshed, and then
    /// onComplete, which may be null, is passed to main.TryAction.
    /// </summary>
    void ShowMovie(Action onComplete = null)
    {
        WindowTicket.instance.ShowMovie(-1, -1, getedTickets =>
        {
            if (getedTickets > 0) { UpdateInfomation(); }
            main.TryAction(onComplete);
        });
    }
    /// <summary>
    /// Writes message into the GearUse panel's text and opens that panel under title.
    /// </summary>
    public void OpenMessageDialog(string title, string message)
    {
        GetComponentInChildren<Text>("text_Wgearuse").text = message;

        ws.selectWindowState("GearUse", title, "閉じる", false);
    }
    /// <summary>
    /// Reports whether the shared window is active, whichever of its panels is showing.
    /// </summary>
    public bool IsDialogOpen()
    {
        return ws.gameObject.activeInHierarchy;
    }

    public void CloseDialog()
    {
        ws.selectWindowState("Close", string.Empty, "閉じる", false);
    }
    //ギア一覧の情報を最新に更新
    public void UpdateGears()
    {
        // Fetches all gears again, sorted by sid; index 0 gets a new list on each call, while tabs
        // 1 to 3 reuse their lists.
        gearLists[0] = Gear.GetSrGearList().OrderBy(a => a.sid).ToList();

        //ギアの加工
        for (int i = 1; i < tabMax; i++) { gearLists[i].Clear(); }
        foreach (SrGear gear in gearLists[0])
        {
            // Example: attr "防備" gives "protect", which maps to 2, so the gear lands in the
            // PROTECT GEAR tab as well as in ALL.
            string type = attr2TypeNameDict[gear.attr];
            int index = gearType2IndexDict[type];

            gearLists[index].Add(gear);
        }
        // Tab.Update(list) rebuilds every panel of the tab from its pool.
        for (int i = 0; i < tabMax; i++) { tabs[i].Update(gearLists[i]); }

        //タブの数だけギア情報を更新
        UpdateInfomation();
        // The movie button is disabled when no gear exists at all.
        mButtonMovie.interactable = 0 != gearLists[0].Count;
    }

    //チケットの情報を更新
    internal void UpdateInfomation()
    {
        // Refreshes the ticket count and each panel's state without rebuilding the panels, then
        // reapplies gear effects and the equip view. The tabs must already have been filled by
        // UpdateGears, because Tab.Update() reads their gear lists.
        GetComponentInChildren<Text>("text_myticket").text = "x " + playerInfo.ticket.ToString();
        for (int i = 0; i < tabMax; i++)
        {
            tabs[i].Update();
        }
        UpdateGearState();
    }

    //戻る
    void ReturnToMain()
    {
        // The window always closes; the scene hides and the main interface returns only when the
        // search map exists.
        ws.selectWindowState("Close", string.Empty, "閉じる", false);
        if (searchMap != null)
        {
            gameObject.SetActive(false);
            searchMap.mInterface.Show();
        }
    }
    /// ギアの表示部分をプレファブ化・非アクティブ化による効率的管理
    /// 従来：ギア個数に応じて動的にオブジェクトの個数が変化
    /// 今回：はじめから必要な個数表示させて、情報を更新したい個所のみアクティブ化
    class Tab
    {
        public SearchMapGear gearScene;
        public int index;

        /// <summary>
        /// Set by Update(list). prefabs holds one panel per entry, in the same order, and Update()
        /// relies on this when it pairs them by index.
        /// </summary>
        public List<SrGear> gears;
        /// <summary>
        /// Pool built from the tab's Content children; ReleaseAll returns every panel before a
        /// refill.
        /// </summary>
        public PrefabCache gearCache = new PrefabCache();
        public List<PrefabRootObject> prefabs = new List<PrefabRootObject>();

        /// <summary>
        /// index selects childDict["Content" + index] as the pool source, so tab 0 uses Content0.
        /// </summary>
        public Tab(SearchMapGear gearScene, int index)
        {
            this.gearScene = gearScene;
            this.index = index;
            //プレファブ生成時にギアタブも作成する
            gearCache.InitializeFromChildlens(gearScene.childDict["Content" + index], 0);
        }
        /// <summary>
        /// The list is kept by reference, so when UpdateGears clears tabs 1 to 3, this tab's list
        /// is also empty until it is refilled.
        /// </summary>
        public void Update(List<SrGear> gears)
        {
            this.gears = gears;
            prefabs.Clear();
            gearCache.ReleaseAll();
            foreach (SrGear gear in gears) { prefabs.Add(AddGearpanel(gear)); }
        }
        /// <summary>
        /// Updates the state of existing panels only; it requires an earlier Update(list), because
        /// gears is null until then.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < gears.Count; i++) { Update(prefabs[i], gears[i]); }
        }
        //ギアの表示部分を作成
        PrefabRootObject AddGearpanel(SrGear gear)
        {
            // A reused panel may still hold the previous gear's text and listeners, which the
            // steps below overwrite.
            PrefabRootObject prefabGear = gearCache.Get();

            //ギアのパネルをアクティブ
            prefabGear.gameObject.SetActive(true);
            //ギア名と説明の設定
            prefabGear.GetComponentInChildren<Text>("text_gearname").text = gear.name;
            prefabGear.GetComponentInChildren<UguiNovelText>("text_gearex").text = gear.explanation;

            //ギアボタンの設定
            Button button = prefabGear.GetComponentInChildren<Button>("gearbutton");
            // Drops the listeners left by the panel's previous gear, so a reused panel opens only
            // the current gear.
            button.onClick.RemoveAllListeners();
            WindowSetting.setButtonOnClick(button, WindowSetting.SePattern.Decide,
                    () => gearScene.OnClickGear(gear));

            // アイコンの設定
            Sprite sprite;
            // Icons are set only inside the search map scene; otherwise the prefab's sprite stays.
            if (gearScene.searchMap != null && gearScene.spriteUiSrGear.TryGetValue(gear.id, out sprite))
            {
                prefabGear.GetComponentInChildren<Image>("icon_gear").sprite = sprite;
            }

            Update(prefabGear, gear);

            return prefabGear;
        }
        /// <summary>
        /// A panel is clickable only for gear that is neither equipped nor used. Its label shows
        /// 装備中 when equipped, 使用済 when used, and 詳細 otherwise.
        /// </summary>
        void Update(PrefabRootObject prefabGear, SrGear gear)
        {
            bool isEquip = gearScene.playerInfo.IsEquipSrGear(gear.id);
            bool isUsingSrGear = gearScene.playerInfo.IsUsingSrGear(gear.id);

            // isEquipは表示されているギアが装備されているかどうか
            bool isUse = !isEquip && !isUsingSrGear;

            // 詳細情報の更新
            bool isPurchaseTicket = gearScene.playerInfo.IsPurchased("sr_gear", gear.id);

            string textValue = "詳細";
            if (isEquip) { textValue = "装備中"; }
            else if (isUsingSrGear) { textValue = "使用済"; }

            prefabGear.gameObject.SetActive(true);
            // Purchased gear shows "x 0" in place of its price, for example "x 0" rather than "x
            // 3".
            prefabGear.GetComponentInChildren<Text>("text_ticket").text = "x "+(isPurchaseTicket ? "0":gear.ticket.ToString());
            prefabGear.GetComponentInChildren<Text>("Text").text = textValue;
            Button button = prefabGear.GetComponentInChildren<Button>("gearbutton");
            button.interactable = isUse;
        }

    }
    /// <summary>
    /// Created once by InitializeGearStatus during PrepareAsync and redrawn by UpdateGearState.
    /// </summary>
    private SearchMapScenes.ViewSrGearEquip viewSrGearEquip;
    /// <summary>
    /// Builds the equipped-gear view on node_setgear, using the same gear icon set as the panels.
    /// </summary>
    private void InitializeGearStatus()
    {
        viewSrGearEquip = new SearchMapScenes.ViewSrGearEquip();
        viewSrGearEquip.Initialize(childDict["node_setgear"], spriteUiSrGear);
        viewSrGearEquip.Update();
    }
    /// <summary>
    /// Called from UpdateInfomation; Lua gear effects are applied to the map before the equipped
    /// view is redrawn.
    /// </summary>
    private void UpdateGearState()
    {
        ApplyGearAbility();
        viewSrGearEquip.Update();
    }

}
