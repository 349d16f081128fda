/*
 * Builds and shows the search map's area map. PrepareAsync loads the menu and area-icon sprites
 * and creates the ViewMap, its scrolling ViewMapWindow and the point detail pool. Setup fills
 * these from searchMap.mapInfo and the area table, and Show lays out the map, centers it on a
 * node, draws the result gauges and runs the "map" node event. Clicking a map point opens a detail
 * window that lists its events and offers a warp button backed by Lua. The gear scene writes into
 * this class through ApplyOpenMark and openLevel, and openLevel forwards to viewMap, so
 * PrepareAsync must run first.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using SLua;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace SearchMapScenes
{
    /// <summary>
    /// One event entry of a map point, shown as an icon-and-text row in the point detail window.
    /// </summary>
    public class EventInfo
    {
        public EventType type;
        public string text;
        public Sprite sprite;
    }

    /// <summary>
    /// One node of the map. right and down hold the route to the neighbour on that side and start
    /// as None; events, searchedRate and isExistSubmission feed the point detail window.
    /// </summary>
    public class MapPoint
    {
        public int nodeNo;
        public int x;
        public int y;
        public PointType type;
        public RouteType right = RouteType.None;
        public RouteType down = RouteType.None;
        public bool rightRevert;
        public bool downRevert;
        public EventInfo[] events;
        public Image imageEventMark;
        public float searchedRate;
        public bool isExistSubmission;
    }

    public class SearchMapMap : SceneBase
    {
        public SpriteDictionary spriteUiMenu = new SpriteDictionary();
        public SpriteDictionary spriteAreaIcon = new SpriteDictionary();

        //シーンの保持
        public SearchMap searchMap { get; protected set; }

        //プレファブ
        public ViewMap viewMap { get; protected set; }
        public ViewMapWindow viewMapWindow { get; protected set; }

        Text textAreaNum;
        Text textAreaName;
        Image imageAreaIcon;

        // 表示切替
        public bool isShowTalkerAllways = false;
        public bool isShowAnimalsAllways = false;
        public bool isShowEnemyAllways = false;
        public bool isShowTreasureAllways = false;
        public bool isShowCampAllways = false;

        private WindowSetting ws;

        public override IEnumerator PrepareAsync()
        {
            searchMap = SearchMap.instance;
            // This instance keeps its own window controller, separate from the gear scene's static
            // one.
            ws = childDict["window"].GetComponent<WindowSetting>();
            ws.setWindowSetting();

            yield return spriteUiMenu.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu0.png");
            yield return spriteAreaIcon.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_areaicon.png");

            // 参照を切っておく
            onDispose += () =>
            {
                // Runs on disposal and frees both sprite sets; nulling them turns any later run
                // into a no-op.
                if (spriteUiMenu != null)
                {
                    spriteUiMenu.Dispose();
                    spriteUiMenu = null;
                }
                if (spriteAreaIcon != null)
                {
                    spriteAreaIcon.Dispose();
                    spriteAreaIcon = null;
                }
            };

            // Waits for Lua before binding handlers and views, since the detail window's warp and
            // the result display call Lua functions.
            while (!m.isLuaInitialized) { yield return null; }

            GetComponentInChildren<Button>("backbutton").onClick.AddListener(() =>
            {
                ReturnToMain();
            });

            GetComponentInChildren<WindowExpSetting>("window_addexp").setWindowExpSetting();

            viewMap = new ViewMap();
            viewMap.Initialize(this, spriteUiMenu);
            viewMapWindow = new ViewMapWindow();
            viewMapWindow.Initialize(this, viewMap);

            textAreaNum = GetComponentInChildren<Text>("text_areanum");
            textAreaName = GetComponentInChildren<Text>("text_areaname");
            imageAreaIcon = GetComponentInChildren<Image>("img_areaicon");

            InitializePointDetailWindow();

        }

        /// <summary>
        /// Returns immediately; the move to viewMap.nowPoint runs on the next frame.
        /// </summary>
        public override IEnumerator ReadyAsync()
        {
            // 大きさが決まってから現在地へ移動
            Observable.NextFrame().Subscribe(_ => viewMapWindow.MoveTo(viewMap.nowPoint.x, viewMap.nowPoint.y, 0));
            yield break;
        }

        public Tweener MoveTo(int nodeNo, float time)
        {
            return viewMapWindow.MoveTo(nodeNo, time);
        }

        //エリアIDを保持しておく
        public string areaId;

        /// <summary>
        /// The value lives in viewMap, so reads and writes require PrepareAsync to have created
        /// viewMap.
        /// </summary>
        public OpenLevel openLevel
        {
            get { return viewMap.openLevel; }
            set { viewMap.openLevel = value; }
        }

        /// <summary>
        /// OpenLevel values are compared by order, so any level at or above the threshold counts as
        /// open.
        /// </summary>
        bool isOpenNormalPoint { get { return OpenLevel.NormalPoint <= openLevel; } }
        bool isOpenAllPointPosition { get { return OpenLevel.NormalPoint <= openLevel; } }
        bool isOpenAll { get { return OpenLevel.All <= openLevel; } }

        /// <summary>
        /// Must follow PrepareAsync. Area texts and the icon change only when the area table has an
        /// entry for searchMap.areaId; otherwise the previous texts stay.
        /// </summary>
        public void Setup()
        {
            // マップとウィンドウの中身を作成
            viewMap.Setup(searchMap.mapInfo);
            viewMap.pointOnClickAction = PointOnClickAction;

            viewMapWindow.Setup();
            /// Areaの情報からTextを更新 
            areaId = searchMap.areaId;
            Area.Table areaParam = Area.GetParameter(areaId);
            if (areaParam != null)
            {
                textAreaNum.text = areaParam.shortName;
                textAreaName.text = areaParam.name;
                imageAreaIcon.sprite = spriteAreaIcon[Area.IconToSpriteName(areaParam.icon)];
            }
        }

        /// <summary>
        /// Reads the Lua result table and draws old and new gauge pairs for data, node and scan
        /// counts, the sub-mission marks, the watch hand and the time zone text.
        /// </summary>
        void UpdateResult()
        {
            SearchMapPlayerInfo playerInfo = SearchMapPlayerInfo.GetInstance();
            LuaTable result = (LuaTable)m.lua.luaState.getFunction("smGetResult").call();

            float[] rate;
            // 新規データ
            rate = GetResultRate(result, "data");
            GetComponentInChildren<Image>("rate_dataold").fillAmount = rate[0];
            GetComponentInChildren<Image>("rate_datanow").fillAmount = rate[1];
            // 新規ポイント
            rate = GetResultRate(result, "node");
            GetComponentInChildren<Image>("rate_pointold").fillAmount = rate[0];
            GetComponentInChildren<Image>("rate_pointnow").fillAmount = rate[1];

            // サブミッション
            LuaTable sub = (LuaTable)result["new.subMission"];
            // For each sub-mission key, activates img_subA when its value is true and img_subN
            // otherwise, inside "sub" + key; for example, key 1 selects sub1.
            foreach (LuaTable.TablePair pair in sub)
            {
                object key = pair.key;
                bool useSub = (bool)pair.value;
                // 表示しているお助け切り替え
                GetComponentInChildren<RectTransform>("sub" + key).Find("img_sub" + (useSub ? "A" : "N")).gameObject.SetActive(true);
            }
            // Three sub slots exist; a table of length 2 shows sub1 and sub2 and hides sub3.
            int subcount = 3;
            int arrivalCount = sub.length();
            for (int i = 1; i <= subcount; i++)
            {
                childDict["sub" + i].gameObject.SetActive(i <= arrivalCount);
            }

            // 新規探索
            rate = GetResultRate(result, "scan");
            GetComponentInChildren<Image>("rate_scanold").fillAmount = rate[0];
            GetComponentInChildren<Image>("rate_scannow").fillAmount = rate[1];

            // Lua numbers arrive as double, hence the double cast before int. The hand starts at
            // -15 degrees and turns 30 degrees per step: a value of 3 from SMTM_GETTIME gives time
            // 2 and a z angle of -75.
            int time = ((int)(double)m.lua.luaState.getFunction("SMTM_GETTIME").call()) - 1;
            childDict["header_watch"].localRotation = Quaternion.Euler(0, 0, -15 - 30 * time);

            string zone = (string)m.lua.luaState.getFunction("SMTM_GETTIMEZONE").call();
            GetComponentInChildren<Text>("text_watch").text = zone;

        }

        /// <summary>
        /// Builds the [old, now] fractions of the maximum from keys such as "old.dataCnt",
        /// "new.dataCnt" and "new.dataMax"; counts of 3 and 5 with a maximum of 10 give fill
        /// amounts of 0.3 and 0.5.
        /// </summary>
        float[] GetResultRate(LuaTable result, string name)
        {
            float[] rate = new float[2];
            int countOld = result.GetIntValue("old." + name + "Cnt", -1);
            int countNow = result.GetIntValue("new." + name + "Cnt", -1);
            int countMax = result.GetIntValue("new." + name + "Max", -1);
            rate[0] = (float)countOld / (float)countMax;
            rate[1] = (float)countNow / (float)countMax;
            return rate;
        }

        /// <summary>
        /// Bit 2 controls talkers, 4 animals, 8 enemies, 64 treasure and 128 camps; other bits are
        /// ignored. For example, 66 turns on talkers and treasure and clears the other three, and
        /// the -1 fallback from ApplyGearAbility sets all five.
        /// </summary>
        public void ApplyOpenMark(int markBits)
        {
            // 表示切替
            isShowTalkerAllways = 0 != (markBits & 2);
            isShowAnimalsAllways = 0 != (markBits & 4);
            isShowEnemyAllways = 0 != (markBits & 8);
            isShowTreasureAllways = 0 != (markBits & 64);
            isShowCampAllways = 0 != (markBits & 128);
        }


        /// <summary>
        /// Roots the map in the window content and redraws it before positioning on nodeNo. It then
        /// updates the gauges, hides the main interface and runs the "map" node event, calling
        /// SetAdvSettings when that event emits.
        /// </summary>
        public void Show(int nodeNo)
        {
            gameObject.SetActive(true);

            viewMap.SetMapRoot(viewMapWindow.rectContent);
            viewMap.UpdateMap();
            // 大きさが決まっていないので、指定位置に移動
            viewMap.SetPosition(nodeNo);
            viewMapWindow.MoveTo(nodeNo, 0);

            // 大きさが決まったらもう1回初期化
            Observable.NextFrame().Subscribe(_ => viewMapWindow.MoveTo(nodeNo, 0));

            UpdateResult();
            searchMap.mInterface.Hide();

            // アドベンチャー側のレイヤーの整理
            Adv.windowPriority = 150;
            Adv.messageWindow.SetPosition(Vector3.zero);
            Adv.instance.SetLayer("UI");
            // アドベンチャー実行
            searchMap.CallCurrentNodeEvent("map", null).ToObservable().Subscribe(_ =>
            {
                searchMap.SetAdvSettings();
            });
        }

        /// <summary>
        /// The scene hides and the main interface returns only when the search map exists.
        /// </summary>
        void ReturnToMain()
        {
            if (searchMap != null)
            {
                gameObject.SetActive(false);
                searchMap.mInterface.Show();
            }
        }

        /// <summary>
        ///ここから下　ポイント詳細ウィンドウ
        /// </summary>
        PrefabCache prefabEventCharacterDetal;
        /// <summary>
        /// Pool of event rows built from the PointDetail children and refilled on each point click.
        /// </summary>
        void InitializePointDetailWindow()
        {
            prefabEventCharacterDetal = new PrefabCache();
            prefabEventCharacterDetal.InitializeFromChildlens(childDict["PointDetail"], 0);
        }
        /// <summary>
        /// Assigned to viewMap.pointOnClickAction in Setup. It fills the PointDetail panel with a
        /// coloured position title, the searched rate as a percentage (0.375 shows "37.5%") and one
        /// pooled row per event, after releasing the previous rows.
        /// </summary>
        void PointOnClickAction(MapPoint mapPoint, PrefabRootObject prefabMapPoint)
        {
            string title = string.Empty;
            // 座標情報の取得（0入場時はnullとなるため、ノード移動可能かつ、シーンが有効なときのみ用いる）
            if (searchMap != null)
            {
                title = searchMap.mapScene.viewMap.GetPositionMessageByNodeNo(mapPoint.nodeNo);
                title = "<color=#FFFCCEFF>" + title + "</color>";
            }
            ws.selectWindowState("PointDetail", title+" Point Detail", "閉じる", true);
            GetComponentInChildren<Text>("text_scanrate").text = mapPoint.searchedRate.ToString("0.0%");

            prefabEventCharacterDetal.ReleaseAll();
            foreach (EventInfo info in mapPoint.events)
            {
                PrefabRootObject prefabDetail = prefabEventCharacterDetal.Get();
                prefabDetail.gameObject.SetActive(true);

                prefabDetail.GetComponentInChildren<Image>().sprite = info.sprite;
                prefabDetail.GetComponentInChildren<Text>().text = info.text;
            }
            // The && short-circuits, so Lua isMovedNodeGlobal is queried only for points that have
            // a sub-mission.
            bool existWarp = mapPoint.isExistSubmission && (bool)m.lua.luaState.getFunction("isMovedNodeGlobal").call(mapPoint.nodeNo);
            // Warpボタンの非表示切替
            childDict["SubTargetWarp"].gameObject.SetActive(existWarp);

            // call lua function
            WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_Wwarp"), WindowSetting.SePattern.Conf, () =>
            {
                // The window closes first; Lua SM_WARP then moves to the node, and the main
                // interface returns.
                ws.Close();
                m.lua.luaState.getFunction("SM_WARP").call(mapPoint.nodeNo);
                ReturnToMain();
            });
        }
    }
}
