/*
 * Runs a three-step picker over layers, levels (floors) and areas. PrepareAsync loads the icon
 * sprites, waits for Lua, builds one AreaState per layer-level-area id and wires every button and
 * toggle. The area states start from built-in defaults and are overwritten from Lua tables when a
 * main menu is passed in; completion flags are then derived from them. The shared selectArea array
 * holds the current pick: each move method rebuilds panels from areaStateDict and plays the layer
 * animators, and Show uses the entries still at zero to restore the matching view. Purchase
 * entries come from Lua or a built-in list, and submitting turns the pick into a map number
 * through Lua and jumps to the search map scene.
 */
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using Utage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.Events;
using SLua;


/// <summary>
/// Layer, level and area numbers each run from 1 to 3, fixed in SettingAreaInfo. A 0 in selectArea
/// means that tier has not been chosen yet.
/// </summary>
public class BaseCampAreaSelect : SceneBase
{
    // =====================================================================
    // --------------------------- Member
    // =====================================================================
    public SpriteDictionary	spriteAreaIcon	= new SpriteDictionary();

    // ----------------------------------------------
    // エリア管理情報.
    private	Dictionary<string, AreaState>	areaStateDict	= new Dictionary<string, AreaState>();


    /// <summary>
    /// エリア状態.
    /// </summary>
    private class AreaState
    {
        // エリアID.
        public	string		id			= null;

        // 区画番号
        public	int			layerNo		= 0;
        // フロア番号.
        public	int			levelNo		= 0;
        // エリア番号.
        public	int			areaNo		= 0;



        // --------------------------------
        // 表示情報.

        // 新規フラグ.
        public	bool		New		= false;
        // ショートタイトル. (例: AREA 1)
        public	string		ShortName		= null;
        // エリア名. (日本語)
        public	string		NameJ			= null;
        // エリア名. (アルファベット表記)
        public	string		NameE			= null;
        // 推奨探索ランク.
        public	int			RecommendRank	= 0;
        // 背景アイコン.
        public	string		Icon			= null;

        // アクセス可能.
        public	bool		IsAccess	= false;
        // 公開済み.
        public	bool		IsReleased	= false;
        // 探索可能.
        public	bool		IsPlayable	= false;
        // クリア.
        public	bool		IsClear	= false;

        // サブミッション１コンプリート.
        public	bool		IsSubClear1	= false;
        // サブミッション２コンプリート.
        public	bool		IsSubClear2	= false;
        // サブミッション３コンプリート.
        public	bool		IsSubClear3	= false;

        // サブミッション１名称.
        public	string		SubName1		= null;
        // サブミッション２名称.
        public	string		SubName2		= null;
        // サブミッション３名称..
        public	string		SubName3		= null;
        // サブミッション１名称. アルファベット.
        public	string		SubNameN1		= null;
        // サブミッション２名称. アルファベット.
        public	string		SubNameN2		= null;
        // サブミッション３名称. アルファベット.
        public	string		SubNameN3		= null;

        // データ取得率.
        public	float		DataRate		= 0;
        // ポイント取得率.
        public	float		PointRate		= 0;
        // スキャン取得率.
        public	float		ScanRate		= 0;

        // 修復ポイント.
        public	int 		FixationPoint = 0;

        // データ取得率．コンプリート.
        public	bool		IsDataComplete	= false;
        // ポイント取得率．コンプリート
        public	bool		IsPointComplete	= false;
        // スキャン取得率．コンプリート.
        public	bool		IsScanComplete	= false;
        // サブミッションコンプリート
        public	bool		IsSubComplete	= false;
        // 突破率100%.
        public	bool		IsComplete		= false;

        // 全突破率
        public float allCompleteRate {
            get {
                // Plain mean of the three rates. With the defaults from SettingAreaInfo (1.0, 0.2,
                // 0.5) it gives 1.7 / 3 ≈ 0.567. GetLayerFixRates and GetAreaFixRates read this
                // value.
                return (DataRate + PointRate + ScanRate) / 3.0f;	// 平均.
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCampAreaSelect+AreaState"/> class.
        /// </summary>
        /// <param name="layer">オオブロック番号.</param>
        /// <param name="level">大ブロック番号.</param>
        /// <param name="area">小ブロック番号.</param>
        public AreaState(int layer, int level, int area)
        {
            // The id comes from Area.GetId, the same key used for every areaStateDict lookup, so
            // the stored numbers and the id always describe the same area.
            this.id = Area.GetId(layer, level, area);

            this.layerNo = layer;
            this.levelNo = level;
            this.areaNo = area;
        }

        /// <summary>
        /// Determines if is sub clear the specified index.
        /// </summary>
        /// <returns><c>true</c> if is sub clear the specified index; otherwise, <c>false</c>.</returns>
        /// <param name="index">Index.</param>
        public bool IsSubClear(int index)
        {
            // Indexes are 1-based to match the Lua mission numbering. Any value other than 1, 2 or
            // 3 falls to default and reports not cleared.
            switch(index)
            {
                default: return false;
                case  1: return IsSubClear1;
                case  2: return IsSubClear2;
                case  3: return IsSubClear3;
            }   
        }

    }


    /// <summary>
    /// 区画情報；
    /// </summary>
    private class Layer
    {
        /// <summary>
        /// Layer number, stored into selectArea[0] when this layer's button is pressed and used to
        /// build animation state names such as "LayerOn2".
        /// </summary>
        public int index;

        // レイヤーのゲームオブジェクト.
        public GameObject gameObject;

        // フロアのトグルグループ.
        public ToggleGroup toggleGroup;

        // Animator.
        public Animator animator;

        // CanvasGroup.
        public CanvasGroup canvasGroup;

        /// <summary>
        /// The NEW label object under layerset/img_namebk; it is shown or hidden only through
        /// isNew.
        /// </summary>
        public GameObject goNew;


        /// <summary>
        /// Components are looked up on fixed child paths. Transform.Find returns null for a missing
        /// path, so a hierarchy without "layerset" or "layerset/img_namebk/text_new" throws here.
        /// </summary>
        public Layer(int index, GameObject gameObject)
        {
            this.index = index;

            this.gameObject = gameObject;

            // A NodeRadio is added when the object lacks one, so the isLock setter can always call
            // Select on it.
            this.nodeRadio = gameObject.GetComponent<NodeRadio>();
            if (this.nodeRadio == null)
            {
                this.nodeRadio = gameObject.AddComponent<NodeRadio>();
            }
            this.toggleGroup = gameObject.GetComponent<ToggleGroup>();
            this.animator = gameObject.GetComponent<Animator>();
            this.canvasGroup = gameObject.transform.Find("layerset").GetComponent<CanvasGroup>();
            this.goNew = gameObject.transform.Find("layerset/img_namebk/text_new").gameObject;
        }

        /// <summary>
        /// Backing field for isLock. The property setter also switches the visual, so assign
        /// through the property to keep the two in step.
        /// </summary>
        private bool mIsLock = false;
        public bool isLock
        {
            get
            {
                return this.mIsLock;
            }
            set
            {
                // Locking selects the "layerset_locked" node and unlocking selects the plain
                // "layerset" node. The visual is switched before the flag is stored.
                nodeRadio.Select(value ? "layerset_locked" : "layerset");

                this.mIsLock = value;
            }
        }

        /// <summary>
        /// Write-only: it only shows or hides the NEW label and keeps no flag of its own.
        /// </summary>
        public bool isNew
        {
            set { this.goNew.SetActive(value); }
        }

        /// <summary>
        /// Set once in the constructor; the protected setter keeps outside code to reading it.
        /// </summary>
        public NodeRadio nodeRadio
        {
            get; protected set;
        }

    }

    /// <summary>
    /// メインメニュー.
    /// </summary>
    private BaseCampMainMenu mMainMenuScene;

    /// <summary>
    /// やちよの開放状況管理.
    /// Index: 区画番号.
    /// </summary>
    private Dictionary<int,Layer> mLayerAry;

    /// <summary>
    /// 無効になっているやちよの見た目情報.
    /// </summary>
    private WindowSetting		ws;

    /// <summary>
    /// 名前取得テーブル.
    /// </summary>
    private Dictionary<int,string>	mLayerName;
    /// <summary>
    /// Keyed by level number and filled from the "Name"/"level" message table. SettingArea joins it
    /// with the layer name in the area header.
    /// </summary>
    private Dictionary<int,string>	mLevelName;

    // =====================================================================
    // --------------------------- Member


    // ---------------------------------
    // 型。

    /// <summary>
    /// 移動先表示
    /// </summary>
    private enum slideEndState
    {
        /// <summary>
        /// These values index the X positions in SlideFootPanel: Layer maps to 800 and Level maps
        /// to 0.
        /// </summary>
        Layer  =0,	// 区画選択.
        Level  =1,	// フロア選択.
        Area   =2,	// エリア選択.
    }

    /// <summary>
    /// 移動挙動.
    /// </summary>
    private enum slideMoveType
    {
        /// <summary>
        /// These values index the duration array in SlideFootPanel: Stop jumps in 0 seconds and
        /// Move tweens over 0.1 seconds.
        /// </summary>
        Stop  =0,
        Move  =1,
    }

    /// <summary>
    /// 各レイヤーの完了情報.
    /// </summary>
    private	Dictionary<string, int>	mCompleteNum	= null;


    /// <summary>
    /// 現在選択しているレイヤー.
    /// </summary>
    protected	int[]	selectArea	= new int[3]{ 1, 1, 0 };


    /// <summary>
    /// フッターパネル.
    /// </summary>
    private RectTransform mRectFootPanel;

    /// <summary>
    /// 移動アニメーション.
    /// </summary>
    private Animator mAnimatorPageSlide;

    /// <summary>
    /// フロア選択上部パネル.
    /// </summary>
    private CanvasGroup mCanvasGroupArea;

    /// <summary>
    /// 区画選択上部パネル.
    /// </summary>
    private CanvasGroup mCanvasGroupLayer;

    /// <summary>
    /// エリアボタンのプレハブ.
    /// </summary>
    private PrefabCache areabuttonCache;

    /// <summary>
    /// レイヤー数.
    /// </summary>
    private int[] mLayerNum;

    /// <summary>
    /// レベル数.
    /// </summary>
    private int[] mLevelNum;

    /// <summary>
    /// エリア数.
    /// </summary>
    private int[] mAreaNum;

    /// <summary>
    /// レイヤーとレベルとエリアの初期化が終わっているか.
    /// これがないと、全てイベントシステムにより、一番最初のTabボタンの階層1が選択されて、アニメーションが行われてしまう.
    /// </summary>
    private bool isSettingArea;

    /// <summary>
    /// 購入できるアイテムリスト.
    /// </summary>
    private PurchaseInfo[] purchaseInfos;


    // =====================================================================
    // --------------------------- BaseMethod
    // =====================================================================

    /// <summary>
    /// エリア状態データ.
    /// </summary>
    /// <returns>The area state.</returns>
    /// <param name="layer">Layer.</param>
    /// <param name="level">Level.</param>
    /// <param name="area">Area.</param>
    private AreaState GetAreaState(int layer, int level, int area)
    {
        // This is an indexer lookup, so an id missing from areaStateDict throws
        // KeyNotFoundException. Only numbers from the three fixed arrays, or ids added by
        // SetupAreaInfo, are valid.
        string id	= Area.GetId(layer, level, area);

        return this.areaStateDict[id];
    }

    /// <summary>
    /// Layers. 区画数を返す.
    /// </summary>
    /// <returns>The layer count.</returns>
    public int GetLayerCount()
    {
        // The count comes from the array set in SettingAreaInfo, so it is 3 and is only valid
        // after that method has run.
        return this.mLayerNum.Length;
    }

    /// <summary>
    /// フロア数を返す.
    /// </summary>
    /// <returns>The level count.</returns>
    public int GetLevelCount(int layer)
    {
        // The layer argument does not change the result; every layer reports the length of
        // mLevelNum.
        return this.mLevelNum.Length;
    }

    /// <summary>
    /// エリア数を返す.
    /// </summary>
    /// <returns>The area count.</returns>
    public int GetAreaCount(int layer, int level)
    {
        // Both arguments are ignored; every level reports the length of mAreaNum, which is 3.
        return this.mAreaNum.Length;
    }



    /// <summary>
    ///  エリアが突破済みですか？.
    /// </summary>
    /// <returns><c>true</c>, if area cleared was ised, <c>false</c> otherwise.</returns>
    /// <param name="layer">Layer.</param>
    /// <param name="level">Level.</param>
    /// <param name="area">Area.</param>
    public bool IsAreaCleared(int layer, int level, int area)
    {
        string id	= Area.GetId(layer, level, area);

        // This throws for unknown ids in the same way as GetAreaState.
        return this.areaStateDict[id].IsClear;
    }

    /// <summary>
    /// 停止状態に戻します.
    /// </summary>
    public void Reset()
    {
        // Puts the footer at the level-view position (x = 0) with no tween. It then restarts the
        // page-slide animator from the first frame of its "Normal" state.
        this.SlideFootPanel(slideEndState.Level , slideMoveType.Stop);
        this.mAnimatorPageSlide.Play("Normal", -1, 0);	// 正規の状態にしておきます.
    }



    // =======================================================
    // Scene 読み込み直後.


    public override IEnumerator PrepareAsync()
    {
        // The icon sprites must be loaded before any area button or detail panel reads
        // spriteAreaIcon for its icon image.
        yield return spriteAreaIcon.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_areaicon.png");

        // Disposal is registered right after loading so the sprites are released with the scene.
        // The null check and the reset to null stop a second run from disposing twice.
        onDispose += () =>
        {
            if (spriteAreaIcon != null)
            {
                spriteAreaIcon.Dispose();
                spriteAreaIcon = null;
            }
        };

        // Everything below calls into Lua, so the coroutine yields one frame at a time until the
        // Lua side reports it is initialized.
        while (!m.isLuaInitialized)
        {
            yield return null;
        }

        // Windowを取得.
        this.ws = this.GetComponentInChildren<WindowSetting>("window");
        this.ws.setWindowSetting();	// Windowの初期化.

        // エリアボタンのプレハブキャッシュ.
        areabuttonCache = new PrefabCache();
        // The area button prefab under "Content" becomes the pool that SettingArea draws one
        // button per area from.
        areabuttonCache.InitializeFromChildlens(childDict["Content"], 0);

        // Must be set before SettingAreaInfo runs. A null argument is allowed and turns off the
        // Lua area data, the submit jump, the menu-bound events and the menu cleanup.
        this.mMainMenuScene = (BaseCampMainMenu)argument;

        // Captured by the submit handler below, which writes the chosen map into it.
        var playerInfo = SearchMapPlayerInfo.GetInstance();

        // 取得物情報.
        this.SetupPurchaseInfos();

        // ---------------------------------
        // 解放されたか判定.
        var newOpenAreaList	= (LuaTable)m.lua.luaState.getFunction("bcGetFirstOpenAreas").call();
        // The Lua list is only logged here. The NEW markers themselves come from bcIsAreaNew in
        // SetupAreaInfo.
        if( 0 < newOpenAreaList.Count() )
        {
            Debug.Log("new open area:" + String.Join(",", newOpenAreaList.Select((a)=>(string)a.value).ToArray()));
        }

        // Must run after mMainMenuScene is assigned, because the Lua area table is only read when
        // a main menu exists. It must also run before the Layer objects are built, since
        // IsLayerNew reads areaStateDict.
        this.SettingAreaInfo();


        // ---------------------------------
        this.mLayerAry = new Dictionary<int,Layer>();
        // One Layer wrapper per layer number, found by the child names "layer1", "layer2" and
        // "layer3".
        foreach( int layer in this.mLayerNum )
        {
            Layer l = new Layer(layer, this.childDict["layer" + layer].gameObject);
            this.mLayerAry[layer] = l;

            // A layer shows NEW when any of its areas is both accessible and new; with the
            // defaults only layer 1 does.
            l.isNew = this.IsLayerNew(layer);
        }

        // 区画名称.
        this.mLayerName = m.GetMessageTable("Name", "layer").ToDictionary((pair)=>(int)(double)pair.key, (pair)=>(string)pair.value);
        // Lua numeric keys arrive as double, so each key is unboxed as double and then truncated
        // to int; a key of 2.0 becomes 2. Keys that collide after truncation make ToDictionary
        // throw.
        this.mLevelName = m.GetMessageTable("Name", "level").ToDictionary((pair)=>(int)(double)pair.key, (pair)=>(string)pair.value);

        // フッターパネル.
        this.mRectFootPanel		= this.GetComponentInChildren<RectTransform>("panel_levelselect");

        // ページスライドのアニメーション.
        this.mAnimatorPageSlide	= this.GetComponentInChildren<Animator>("node");
        // The area view panel and the layer/level view panel. The move and SlideDefault methods
        // swap their alpha and raycast blocking so only one is used at a time.
        this.mCanvasGroupArea	= this.GetComponentInChildren<CanvasGroup>("area");
        this.mCanvasGroupLayer	= this.GetComponentInChildren<CanvasGroup>("layer");

        // Needs mLayerAry and the finished area states. It also fills mCompleteNum, which
        // SettingLevel reads, so it must come before any level view is shown.
        this.SettingLayerPanel();


        // ---------------------------------
        // 使わないボタンを無効にします.
        childDict["closebutton"].gameObject.SetActive(false); // 閉じるボタン使いません.


        // 戻るボタン.
        this.ws.setButtonNameOnClick("backbutton", WindowSetting.SePattern.Cancel, () =>
        {
            // Hides this scene and shows the main menu when one exists; without a main menu the
            // back button does nothing.
            this.CloseAreaSelect();
        });


        // ---------------------------------
        Action<Layer> SetupLayerToLevel = ( layer )=>
        {
           	// 次の選択をみている.
            WindowSetting.setButtonOnClick(layer.canvasGroup.GetComponentInChildren<Button>(true), WindowSetting.SePattern.Conf, () =>
            {
                // The handler captures the Layer passed to SetupLayerToLevel, so each button
                // stores its own layer number.
                this.selectArea[0] = layer.index;

                // false means a forward move, which also rebuilds the level panel for the newly
                // chosen layer.
                this.MoveLayerToLevel(false);

                // The event coroutine is started and not awaited, so the view change above is
                // already under way when it runs.
                CallEventAsync("level_select").ToObservable().StartAsCoroutine();
            });
        };
        foreach( int layer in this.mLayerNum )
        {
           	SetupLayerToLevel(this.mLayerAry[layer]);
        }


        // ---------------------------------
        Action<int, Toggle> SetupLevelToLevelDetail = (level, toggle) =>
        {
            WindowSetting.setToggleOnClick(toggle, WindowSetting.SePattern.Conf, (isOn) =>
            {
                // Only a toggle turning on moves forward. Toggles switched off, including those
                // cleared by SetAllTogglesOff in the move methods, are ignored.
                if (isOn)
              	{
              	    // 次の選択をみている.
                    this.selectArea[1] = level;

                    // Forward move: this builds the area buttons for selectArea[0]-selectArea[1]
                    // and hides the level panel.
                    this.MoveLevelToArea(false);

                    CallEventAsync("area_select").ToObservable().StartAsCoroutine();
                }
            });
        };
        foreach( int layer in this.mLayerNum )
        {
            Layer l = this.mLayerAry[layer];

            foreach( int level in this.mLevelNum )
            {
            	// Each layer has toggles named "layerbutton1" to "layerbutton3". The level number
            	// goes in as a lambda parameter, so each handler keeps its own value.
            	SetupLevelToLevelDetail(level, l.canvasGroup.transform.Find("layerbutton" + level).GetComponent<Toggle>());
            }
        }


        // ---------------------------------
        // 階層選択完了
        this.ws.setButtonNameOnClick("button_submitarea", WindowSetting.SePattern.Decide, () =>
        {
            // マップを読み込んでいるページが終わってから探索シーンを始める.
            if (this.mMainMenuScene != null)
            {
                /// ================================================
                /// 探索のシーンを直接立ち上げて探索できるので、
                /// エリアの選択情報をシーン引数で渡します.
                /// 各エリア情報はluaで参照できるようにします.
                
                var area_id_str = string.Join("-", selectArea.Select(a => a.ToString()).ToArray());
                // selectArea {2,1,3} is joined into "2-1-3" for Lua's smSelectArea. The returned
                // number arrives as double and is truncated to the int map number.
                var mapNo = (int)(double)m.lua.luaState.getFunction("smSelectArea").call(area_id_str);

          		// nodeNo -1 and isMapCleared false start the map from the beginning. The save
          		// follows these writes so the new choice is stored before the map data is loaded
          		// and the scene jumps.
          		playerInfo.mapNo       = mapNo;
                playerInfo.nodeNo      = -1;
                playerInfo.isMapCleared = false;

                SaveDataCtl.SaveSaveData(false);	// 明示的に保存しておきます.

                SearchMap.LoadSaveData(mapNo); // マップは読み込みます
                /// ================================================

                main.sceneCtl.Jump(this, "SearchMap", new Dictionary<string, object>
                {
                    {"mapNo", mapNo},
                    {"nodeNo", -1},

                }, SceneCtl.Effect.WhiteOut)
                .Subscribe();
            }
        });


        // メインメニューを削除するタイミングで、メインメニューも削除する.
        if (this.mMainMenuScene != null)
        {
            // The main menu object passed in as argument is destroyed when this scene goes out.
            this.onSceneOut += () =>
            {
                Destroy(this.mMainMenuScene.gameObject);
            };
        }

        // ---------------------------------
        // 公式HP.
        WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_Wwaitofficial"), WindowSetting.SePattern.Conf, () => {
            m.OpenOfficial().ToObservable().StartAsCoroutine();
        });

        // Twitter.
        WindowSetting.setButtonOnClick(GetComponentInChildren<Button>("button_Wwaittwitter"), WindowSetting.SePattern.Conf, () =>
        {
            m.OpenTwitter().ToObservable().StartAsCoroutine();
        });

        // ---------------------------------
        // ユーザーランク. (全てのエリアで初回クリアした時のランク.)
        this.GetComponentInChildren<Text>("text_userrank").text = string.Format("User Level\n<size=28>{0}</size>", playerInfo.rank.value);
    }


    /// <summary>
    /// 区画からフロアへ移動.
    /// </summary>
    /// <param name="isBack">If set to <c>true</c> is back.</param>
    private void MoveLayerToLevel(bool isBack)
    {
        // Going back keeps the level panel as it is; only a forward move rebuilds it for
        // selectArea[0].
        if (!isBack)
        {
            this.SettingLevel(this.selectArea);
        }

        Layer layer = this.mLayerAry[this.selectArea[0]];

        // Clears any level toggle left on, so the next press produces a fresh change to on.
        if (layer.toggleGroup.AnyTogglesOn())
        {
            layer.toggleGroup.SetAllTogglesOff();
        }

        // State names are built from the layer number and direction: layer 2 plays "LayerOn2"
        // forward and "LayerOn2bk" backward. Play starts at time 0 so the transition animates.
        layer.animator.Play("LayerOn" + this.selectArea[0] + (isBack ? "bk" : string.Empty), 0, 0);

        foreach (int layerNo in this.mLayerNum)
        {
            if (layerNo == this.selectArea[0])
            {
                continue;
            }

            // Every other layer plays "LayerOff" forward or "LayerOffbk" backward.
            this.mLayerAry[layerNo].animator.Play("LayerOff" + (isBack ? "bk" : string.Empty), 0, 0);
        }

        // A forward move ends at the level view with the footer at x = 0. A backward move ends at
        // the layer view with the footer at x = 800. Both tween over 0.1 seconds.
        this.SlideFootPanel(isBack ? slideEndState.Layer : slideEndState.Level, slideMoveType.Move);
    }

    /// <summary>
    /// フロアからエリアへ移動.
    /// </summary>
    /// <param name="isBack">If set to <c>true</c> is back.</param>
    private void MoveLevelToArea(bool isBack)
    {
        // サブエリア情報の更新.
        if (!isBack)
        {
            // A forward move builds the area buttons for the chosen level; a backward move
            // rebuilds the level panel instead.
            this.SettingArea(this.selectArea);
        }
        else
        {
            this.SettingLevel(this.selectArea);
        }

        Layer layer = this.mLayerAry[this.selectArea[0]];

        if (layer.toggleGroup.AnyTogglesOn())
        {
            layer.toggleGroup.SetAllTogglesOff();
        }

        // Normalized time 1 jumps to the last frame, so the layer is already in its end pose while
        // the page slide plays.
        layer.animator.Play(isBack ? "LayerOn" + this.selectArea[0] : "LayerOff", 0, 1f);

        // A forward move hides this layer's level panel and stops it taking input while the area
        // panel appears; a backward move does the reverse.
        this.mLayerAry[this.selectArea[0]].canvasGroup.alpha    = isBack ? 1 : 0;
        this.mLayerAry[this.selectArea[0]].canvasGroup.blocksRaycasts = isBack;

        this.mCanvasGroupArea.blocksRaycasts   = !isBack;
        this.mCanvasGroupArea.alpha            = isBack ? 0 : 1;
        this.mCanvasGroupLayer.alpha           = isBack ? 1 : 0;

        // Both directions restart the page-slide "On" state from its first frame.
        this.mAnimatorPageSlide.Play("On", 0, 0);

        // The footer targets mirror MoveLayerToLevel: forward uses the Layer position (x = 800)
        // and back uses the Level position (x = 0).
        this.SlideFootPanel(isBack ? slideEndState.Level : slideEndState.Layer, slideMoveType.Move);
    }


    /// <summary>
    /// 初期表示.
    /// </summary>
    private void SlideDefault()
    {
        // All zeros mark nothing chosen, which is the case Show checks to pick this layout.
        this.selectArea[0] = 0;
        this.selectArea[1] = 0;
        this.selectArea[2] = 0;

        foreach (int layerNo in this.mLayerNum)
        {
            Layer layer = this.mLayerAry[layerNo];

            if (layer.toggleGroup.AnyTogglesOn())
            {
                layer.toggleGroup.SetAllTogglesOff();
            }

            // In the overview every layer is shown and clickable.
            layer.canvasGroup.alpha = 1;
            layer.canvasGroup.blocksRaycasts = true;
            layer.animator.Play("LayerOffbk");
        }

        this.mCanvasGroupArea.alpha = 0;
        this.mCanvasGroupArea.blocksRaycasts = false;
        this.mCanvasGroupLayer.alpha = 1;

        this.mAnimatorPageSlide.Play("On", 0, 0);

        // The footer snaps to x = 800 with no tween.
        this.SlideFootPanel(slideEndState.Layer, slideMoveType.Stop);
    }

    /// <summary>
    /// 状態復帰用初期表示. 区画番号指定版.
    /// </summary>
    /// <param name="layer">区画番号.</param>
    private void SlideDefault(int layer)
    {
        // Level and area are reset to 0, so a later Show returns to this same level view.
        this.selectArea[0] = layer;
        this.selectArea[1] = 0;
        this.selectArea[2] = 0;

        // The level panel is rebuilt for the layer before the animators are set.
        this.SettingLevel(this.selectArea);

        foreach (int layerNo in this.mLayerNum)
        {
            Layer l = this.mLayerAry[layerNo];

            if (l.toggleGroup.AnyTogglesOn())
            {
                l.toggleGroup.SetAllTogglesOff();
            }

            l.canvasGroup.alpha = 1;
            l.canvasGroup.blocksRaycasts = true;
        }

        // The chosen layer jumps to the end of "LayerOn<n>" and the other layers jump to the end
        // of "LayerOff", giving the level view with no transition.
        this.mLayerAry[this.selectArea[0]].animator.Play("LayerOn" + this.selectArea[0], 0, 1f);

        foreach (int layerNo in this.mLayerNum)
        {
            if (layerNo == this.selectArea[0])
            {
                continue;
            }

            this.mLayerAry[layerNo].animator.Play("LayerOff", 0, 1);
        }

        this.mCanvasGroupArea.alpha = 0;
        this.mCanvasGroupArea.blocksRaycasts = false;
        this.mCanvasGroupLayer.alpha = 1;

        this.mAnimatorPageSlide.Play("On", 0, 0);

        // The footer snaps to x = 0.
        this.SlideFootPanel(slideEndState.Level, slideMoveType.Stop);
    }

    /// <summary>
    /// 状態復帰用初期表示. 区画番号・フロア番号.
    /// </summary>
    /// <param name="layer">Layer.</param>
    /// <param name="level">Level.</param>
    private void SlideDefault(int layer, int level)
    {
        this.selectArea[0] = layer;
        this.selectArea[1] = level;
        this.selectArea[2] = 0;

        // サブエリア情報の更新.
        this.SettingArea(this.selectArea);

        Layer l = this.mLayerAry[this.selectArea[0]];

        l.toggleGroup.SetAllTogglesOff();	// OK.
        l.canvasGroup.alpha                   = 0;
        l.canvasGroup.blocksRaycasts          = false;

        // toggleGroup sits on the same GameObject as the Layer's animator, so this jumps that
        // layer's animator to its last frame.
        l.toggleGroup.GetComponent<Animator>().Play("LayerOn" + this.selectArea[0], 0, 1);

        foreach (int layerNo in this.mLayerNum)
        {
            if (layerNo == this.selectArea[0])
            {
                continue;
            }

            this.mLayerAry[layerNo].toggleGroup.GetComponent<Animator>().Play("LayerOff", 0, 1);
        }

        this.mCanvasGroupArea.alpha        = 1;
        this.mCanvasGroupArea.blocksRaycasts = true;
        this.mCanvasGroupLayer.alpha       = 0;

        this.mAnimatorPageSlide.Play("On", 0, 0);

        // Unlike the other restore paths, this one tweens the footer to x = 800 over 0.1 seconds.
        this.SlideFootPanel(slideEndState.Layer, slideMoveType.Move);
    }



    /// <summary>
    /// 指定エリアがデータ取得率、発見ポイントの両方が100%になっているかを調べる.
    /// </summary>
    /// <returns><c>true</c>, if sub clear was ised, <c>false</c> otherwise.</returns>
    /// <param name="areaInfo">Area info.</param>
    /// <param name="areaId">Area identifier.</param>
    /// <param name="index">Index.</param>
    private bool IsSubClear(LuaTable areaInfo, string areaId, int index)
    {
        // Asks Lua's bcIsSumissionCleard with the area id and the 1-based index; the areaInfo
        // table is not read. The result is unboxed straight to bool.
        return (bool)m.lua.luaState.getFunction("bcIsSumissionCleard").call(areaId, index);
    }

    /// <summary>
    /// サブミッション情報から文字列を取り出す.
    /// </summary>
    /// <returns>The sub name.</returns>
    /// <param name="areaInfo">Area info.</param>
    /// <param name="index">Index.</param>
    /// <param name="typeIndex">Type index.</param>
    private string GetSubName(LuaTable areaInfo, int index, int typeIndex)
    {
        // Reads mission[index][typeIndex] from the area's Lua table. SetupAreaInfo uses typeIndex
        // 1 for the Japanese name and 2 for the alphabet name.
        LuaTable t = (LuaTable)((LuaTable)areaInfo["mission"])[index];

        return (string)t[typeIndex];
    }

    /// <summary>
    /// エリアに関する情報の初期化をします.
    /// </summary>
    private void SettingAreaInfo()
    {
        // The numbering 1 to 3 is fixed for all three tiers. The count methods, every nested loop
        // and the child name lookups depend on these arrays.
        this.mLayerNum   = new int[] { 1, 2, 3 };
        this.mLevelNum   = new int[] { 1, 2, 3 };
        this.mAreaNum    = new int[] { 1, 2, 3 };

        // 作り直していきます.
        this.areaStateDict.Clear();

        foreach (int layer in this.mLayerNum)
        {
            // Default access cascades downward: only layer 1, its level 1 and that level's area 1
            // pass every check. So 1-1-1 is the only accessible and NEW area until Lua data
            // overrides it.
            bool isLayerAccess = true;
            if (layer != 1)
            {
                isLayerAccess = false;
            }

            foreach (int level in this.mLevelNum)
            {
                bool isLevelAccess = true;
                if (!isLayerAccess || level != 1)
                {
                    isLevelAccess = false;
                }

                foreach( int area in this.mAreaNum)
                {
                    bool isAreaAccess = true;
                    bool isNew = true;		// NEW! の文字を出すかどうか.

                    if (!isLevelAccess || area != 1)
                    {
                        isAreaAccess = false;
                        isNew = false;
                    }

                    // isFirstLevel drives IsReleased, so by default the level 1 areas of every
                    // layer are released: 1-1-x, 2-1-x and 3-1-x.
                    bool isFirstLevel = (level == 1);

                    AreaState s = new AreaState(layer, level, area);

                    s.New				= isNew;
                    s.ShortName			= string.Format("AREA {0}", area);
                    s.NameJ				= string.Format("エリア{0}-{1}-{2}の名称", layer, level , area);
                    s.NameE				= "aaaaa";
                    s.RecommendRank		= level;	// 推奨ランクはレベルを参照.

                    s.Icon				= "forest";

                    s.IsAccess			= isLayerAccess && isLevelAccess && isAreaAccess;
                    s.IsClear			= false;

                    s.IsPlayable		= s.IsAccess;
                    if (area != 1)
                    {
                        s.IsPlayable		= s.IsAccess;
                    }
                    s.IsReleased        = isFirstLevel;	// 開放は一番始めのエリアを参照.

                    s.IsSubClear1		= false;
                    s.IsSubClear2		= false;
                    s.IsSubClear3		= false;

                    s.SubName1			= "ミッション１";
                    s.SubName2			= "ミッション２";
                    s.SubName3			= "ミッション３";
                    s.SubNameN1			= "miss1";
                    s.SubNameN2			= "miss2";
                    s.SubNameN3			= "miss3";

                    // Placeholder rates. With data at 1.0, only IsDataComplete turns true in the
                    // second pass, so no default area counts as complete.
                    s.DataRate			= 1.0f;
                    s.PointRate			= 0.2f;
                    s.ScanRate			= 0.5f;

                    s.FixationPoint	    = 0;

                    // Stored under the same id that GetAreaState builds, so later lookups find
                    // these defaults unless SetupAreaInfo overwrites them.
                    this.areaStateDict[s.id] = s;
                }
            }
        }
        // Lua area data is only pulled in when a main menu was passed; otherwise the defaults
        // above stay in place.
        if (this.mMainMenuScene != null)
        {
        	this.ReferenceAreaInfo();
        }

        // The second pass runs after the Lua data, so the derived flags reflect the final rates
        // and sub-mission results.
        foreach (int layer in this.mLayerNum)
        {
            foreach (int level in this.mLevelNum)
            {
                foreach (int area in this.mAreaNum)
                {
                    AreaState s = this.GetAreaState(layer, level, area);

                    // 各種完了データがそろったので書き込み.
                    s.IsDataComplete	= (s.DataRate  == 1.0f);
                    // This is exact float equality, so a rate must be exactly 1.0; 0.999 stays
                    // incomplete.
                    s.IsPointComplete	= (s.PointRate == 1.0f);
                    s.IsScanComplete	= (s.ScanRate  == 1.0f);

                    bool isSComp	= s.IsSubClear1 && s.IsSubClear2 && s.IsSubClear3;
                    s.IsSubComplete	= isSComp;

                    bool isDComp	= s.IsDataComplete;
                    bool isPComp	= s.IsPointComplete;
                    bool isScComp	= s.IsScanComplete;

                    // Full completion needs all three rates at 1.0 and all three sub-missions
                    // cleared; IsClear plays no part in it.
                    s.IsComplete	= isDComp && isPComp && isScComp && isSComp;
                }
            }
        }

        // エリアの初期化が終わっている.
        this.isSettingArea	= true;
    }




    /// <summary>
    /// 区画内に新しくアクセス可能なが存在するか問い合わせる.
    /// </summary>
    /// <returns><c>true</c> 存在する<c>false</c> 存在しない.</returns>
    /// <param name="layer">区画番号.</param>
    private bool IsLayerNew(int layer)
    {
        // Linear scan over every area that returns true as soon as any area in the layer is both
        // accessible and NEW.
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            if (a.layerNo != layer)
            {
                continue;
            }

            if (a.IsAccess && a.New)
            {
                // サブエリア回っていないかもしれないが、
                // 有効な区画にまだ一度も入ったことがない.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 指定したフロアに新しくアクセス可能なエリアが存在するか問い合わせる.
    /// </summary>
    /// <returns><c>ture</c>存在する.<c>false</c>存在しない.</returns>
    private bool isLevelNew(int layer, int level)
    {
        // Same test as IsLayerNew narrowed to one level. SettingLevel uses it to choose the
        // "level_new" node.
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            if (a.layerNo != layer || a.levelNo != level)
            {
                continue;
            }

            if (a.IsAccess && a.New)
            {
                // サブエリア回っていないかもしれないが、
                // 有効な区画にまだ一度も入ったことがない.
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// 指定したレイヤの全エリアをクリアしているか.
    /// layer「0」の場合は true.
    /// </summary>
    /// <returns><c>true</c>, if layer cleared was ised, <c>false</c> otherwise.</returns>
    /// <param name="layer">Layer.</param>
    private bool isLayerCleared(int layer)
    {
        // Layer 0 or below counts as cleared, which lets isPrepareLevelCleared treat the level
        // before 1-1 as done.
        if (layer <= 0) { return true; }

        int count = 0;
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            if (a.layerNo != layer)
            {
                continue;
            }

            if (!a.IsClear)
            {
                return false;
            }
            count++;
        }

        // A layer with no areas in the dictionary is not cleared, so a number outside the stored
        // layers never counts as done.
        if (count == 0) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// /// 指定したレイヤの全エリアをクリアしているか.
    /// layer「0」, level「0」場合は true.
    /// </summary>
    /// <returns><c>true</c>, if level cleared was ised, <c>false</c> otherwise.</returns>
    /// <param name="layer">Layer.</param>
    /// <param name="level">Level.</param>
    private bool isLevelCleared(int layer, int level)
    {

        // Any non-positive layer or level counts as cleared, matching isLayerCleared's rule for
        // the step before 1-1.
        if (layer <= 0 || level <= 0) { return true; }

        int count = 0;
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            if (a.layerNo != layer || a.levelNo != level)
            {
                continue;
            }

            if (!a.IsClear)
            {
                return false;
            }
            count++;
        }

        if(count == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 指定したレイヤとレベルの一つ前の情報を参照する.
    /// レイヤの（L1）の場合は、ナギ区画（1voL0）の情報を参照する.
    /// </summary>
    /// <returns><c>true</c>, if prepare level cleared was ised, <c>false</c> otherwise.</returns>
    /// <param name="layer">Layer.</param>
    /// <param name="level">Level.</param>
    private bool isPrepareLevelCleared(int layer, int level)
    {
        // Steps back one level. (2,1) becomes (1,3), using the last entry of mLevelNum; (1,1)
        // becomes (0,3), which isLevelCleared reports as cleared; (2,3) becomes (2,2).
        if (level == 1)
        {
            // 下の区画へ.
            layer--;

            level = this.mLevelNum[this.mLevelNum.Length - 1];
        }
        else
        {
            level--;
        }

        return this.isLevelCleared(layer, level);
    }

    /// <summary>
    /// 探索許可証を購入できるか返します.
    /// </summary>
    /// <returns><c>true</c>,存在する <c>false</c> 存在しない.</returns>
    public bool IsExistPurchasableProduct()
    {
        // True when any released, unpurchased product belongs to a level whose area 1 is
        // accessible. With the built-in list and the default states, 1-2 and 1-3 are unpurchased
        // but their area 1 is not accessible, so the result is false.
        foreach (PurchaseInfo info in this.purchaseInfos)
        {
            if (info.isRelease && !info.isPurchased && !this.IsLevelLock(info.layer, info.level))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    ///    探索可能な全てのエリアをクリアしている.
    /// </summary>
    /// <returns>The clear all playable areas.</returns>
    public bool IsClearAllPlayableAreas()
    {
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            // Cleared and unplayable areas are skipped, so the result is false only when some
            // playable area is uncleared; an empty dictionary returns true.
            if (a.IsClear || !a.IsPlayable)
            {
                continue;
            }
            if (!a.IsClear)
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// エリア選択を閉じる.
    /// </summary>
    private void CloseAreaSelect()
    {
        // Without a main menu there is nothing to return to, so nothing happens.
        if (this.mMainMenuScene != null)
        {
            // 一旦非表示にして、メニュー画面を表示する.
            gameObject.SetActive(false);
            this.mMainMenuScene.Show();
        }
    }



    /// <summary>
    /// レイヤーパネルの初期化をします.
    /// </summary>
    private void SettingLayerPanel()
    {
        // Rebuilt on every call. Keys look like "1-2clear" and "1-2complete" and hold per-level
        // counts that SettingLevel prints.
        this.mCompleteNum = new Dictionary<string, int>();

        // 区画情報.
        foreach (int layer in this.mLayerNum)
        {
            int allClear    = 0;    // （突破）.
            int allComplete = 0;    // （完全突破）.

            foreach (int level in this.mLevelNum)
            {
                int clear       = 0;   // （エリア突破）.
                int complete    = 0;   // （エリア完全突破）.

                foreach (int area in this.mAreaNum)
                {
                    AreaState s = this.GetAreaState(layer, level, area);

                    bool isClear	= s.IsClear;
                    bool isComplete	= s.IsComplete;

                    clear		+= isClear    ? 1 : 0;

                    if (isComplete)
                    {
                        complete++;
                    }
                }

                // For example, layer 1 level 2 with areas cleared, cleared and uncleared stores 2
                // under "1-2clear".
                this.mCompleteNum[layer + "-" + level + "clear"]    = clear;
                this.mCompleteNum[layer + "-" + level + "complete"]  = complete;

                // 区画の突破率に利用.
                allClear	+= clear;
                // The layer totals add up the level counts for the layer's summary text.
                allComplete	+= complete;
            }

            // 表示メッセージ.
            string showText = "<color=#aaaaaa>------- INACCESSIBLE -------</color>";

            Layer l = this.mLayerAry[layer];
            // Lock state depends on whether the previous layer is fully cleared, not on this
            // layer's own area states.
            l.isLock = this.IsLayerLock(layer);	// まだアクセス出来ないやち. A0 A1 が表示できない.


            if (l.isLock)
            {
                // 開放フラグが false .
            }
            else
            {
                // An unlocked layer shows its summed clear and complete counts; a locked one keeps
                // the INACCESSIBLE text.
                showText = string.Format("<color=#C8FFFFFF>CLEAR</color> {0}  \t<color=#F1C232>COMPLETE</color> {1}" , allClear , allComplete);
            }

            // The text objects are found by the names "text_layer1" to "text_layer3".
            this.GetComponentInChildren<Text>("text_layer" + layer).text	= showText;
        }
    }

    /// <summary>
    ///  「区画」全体のロック情報を更新します.
    /// </summary>
    /// <returns><c>true</c> 表示できない.<c>false</c> 表示できる.</returns>
    private bool IsLayerLock(int layerNo)
    {
        // 区画１の場合は、常に開放.
        if (layerNo <= 1)
        {
            // 「区画１」は常に開放.
            return false;
        }

        // 前の区画がクリアしている場合、探索可能.
        return !this.isLayerCleared(layerNo-1);
    }

    /// <summary>
    ///  「Class」全体のロック情報を更新します.
    /// </summary>
    /// <returns><c>true</c>アクセス不可能.<c>false</c> アクセス可能.</returns>
    private bool IsLevelLock(int layerNo, int levelNo)
    {
        // A level's accessibility is that of its first area, so level 2-3 is checked through the
        // id for 2-3-1.
        string area_id	= Area.GetId(layerNo, levelNo, 1);

        // 取得出来る情報がない場合は、アクセス不可能.
        AreaState a;
        // A missing entry counts as locked.
        if (this.areaStateDict.TryGetValue(area_id, out a))
        {
            if (a.IsAccess)
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// アクセス可能な「Class」の区画数を返す.
    /// </summary>
    /// <returns>The accessible level count.</returns>
    public int GetAccessibleLevelCount()
    {
        int count	= 0;

        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            // Only area 1 entries are counted, so the result is the number of accessible levels
            // across all layers.
            if (a.areaNo != 1)
            {
                continue;
            }

            if (a.IsAccess)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// アクセスフラグが立っているClassの数を返す.
    /// </summary>
    /// <returns>The accessible level rate.</returns>
    public float GetAccessibleLevelRate()
    {
        // Divides by levels per layer times layers, 3 × 3 = 9. With the default states one level
        // is open, giving 1/9 ≈ 0.111.
        return (float)this.GetAccessibleLevelCount() / (float)(this.GetLevelCount(1) * this.GetLayerCount());
    }

    /// <summary>
    /// アクセスフラグが立っているエリアの数を返す.
    /// </summary>
    /// <returns>The accessible area rate.</returns>
    public float GetAccessibleAreaRate(int layer, int level)
    {
        int count = 0;
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            if (a.layerNo != layer || a.levelNo != level)
            {
                continue;
            }

            if(a.IsAccess)
            {
                count++;
            }
        }

        // The accessible areas in one level are divided by the fixed area count of 3, so level 1-1
        // with the defaults gives 1/3.
        return (float)count / (float)this.GetAreaCount(layer, level);
    }

    /**
     *  各区画の突破状況を返す.
     */
    /// <summary>
    /// 区画の突破状況を返す.
    /// </summary>
    /// <returns>区画突破状況.</returns>
    public float[] GetLayerFixRates()
    {
        // 機能：区画突破状況を返す.

        float[]  rates	= Enumerable.Repeat(0f, GetLayerCount()).ToArray();
        // One slot per layer, indexed by layer number minus 1. Each slot collects the sum of
        // allCompleteRate and the number of areas added.
        int[] counts	= Enumerable.Repeat(0, GetLayerCount()).ToArray();
        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            int index	= a.layerNo - 1;
            counts[index] ++;
            rates[index]	+= a.allCompleteRate;
        }

        // 平均
        for(int i=0; i<rates.Length; i++)
        {
            // Sum divided by count gives the mean per layer. With the defaults each layer has 9
            // areas at about 0.567, so every entry is about 0.567.
            rates[i]	/= counts[i];
        }

        return rates;
    }

    /// <summary>
    /// 層の突破状況を返す
    /// </summary>
    /// <returns>区画突破状況.</returns>
    public float[] GetAreaFixRates(int layer, int level)
    {
        // 機能：区画突破状況を返す.

        float[]  rates	= Enumerable.Repeat(0f, GetAreaCount(layer, level)).ToArray();

        foreach( KeyValuePair<string,AreaState> pair in this.areaStateDict )
        {
            AreaState a = pair.Value;

            if (a.layerNo != layer || a.levelNo != level)
            {
                continue;
            }

            // Each area in the level writes its own slot by area number minus 1; slots with no
            // matching area stay 0.
            int index	= a.areaNo - 1;
            rates[index]	= a.allCompleteRate;
        }

        return rates;
    }

    // =======================================================
    // --------- 階層選択.

    /// <summary>
    /// 各フロア状態の初期化.
    /// </summary>
    /// <param name="selectArea">Select area.</param>
    private void SettingLevel(int[] selectArea)
    {
        // Only the layer entry of the selection is used; the level and area entries are ignored
        // here.
        int layerNo	= selectArea[0];

        // 未開放 Lv の表示の準備.
        this.SettingLevelNotReleased(layerNo);
        
        // mLayerName is read by indexer, so a layer number without a message entry throws.
        this.GetComponentInChildren<Text>("text_layernameall").text = this.mLayerName[layerNo];

        foreach (int levelNo in this.mLevelNum)
        {
            // These defaults describe a locked level and are replaced only when IsLevelLock says
            // the level is open.
            string nodeSting			= "level_locked";
            string showTextLevelUp		= "\t  \t";
            string showTextLevelDown	= "<color=#aaaaaa>------- INACCESSIBLE -------</color>";

            if (!this.IsLevelLock(layerNo, levelNo))
            {
                // アクセスフラグが立っていたら、アクセス可能になる.
                nodeSting		= this.isLevelNew(layerNo, levelNo) ? "level_new" : "level_empty";
                // The counts are read from mCompleteNum, so they are as of the last
                // SettingLayerPanel run, which happens once in PrepareAsync.
                showTextLevelDown	= string.Format("<color=#C8FFFFFF>CLEAR</color> {0}  \t<color=#F1C232>COMPLETE</color> {1}" ,
                                        this.mCompleteNum[layerNo + "-" + levelNo + "clear"] ,
                                        this.mCompleteNum[layerNo + "-" + levelNo + "complete"] );
            }

            // Class名.
            this.GetComponentInChildren<NodeRadio>("node_level" + levelNo).Select(nodeSting);
            // Labels read layer-level, for example "2-3".
            this.GetComponentInChildren<Text>("text_levelnum" + levelNo).text	= string.Format("{0}-{1}", layerNo, levelNo);

            this.GetComponentInChildren<Text>("text_level" + levelNo).text =  showTextLevelUp + showTextLevelDown;
        }
    }

    /// <summary>
    /// エリア状態の初期化.
    /// </summary>
    /// <param name="selectArea">Select area.</param>
    private void SettingArea(int[] selectArea)
    {
        // The purchase-button step runs before the area buttons are rebuilt.
        this.SettingAreaPurchases(selectArea);
        this.GetComponentInChildren<Text>("text_layernamearea").text = string.Format("{0}  {1}" , this.mLayerName[selectArea[0]] , this.mLevelName[selectArea[1]]);

        // エリアボタンをいったんすべてリリースします.
        this.areabuttonCache.ReleaseAll();

        // エリア数分ループ.
        foreach (int areaNo in this.mAreaNum)
        {
            // Prefide からインスタンシエイトして生成.
            // this.areabuttonCache.Get() はActive(true)されてくる保証がないので対処します.
            PrefabRootObject child = this.areabuttonCache.Get();
            child.gameObject.SetActive(true);

            // 名称において進呈値を振り分けた子オブジェクトに付け加える（"areaButton"）
            child.name = "areabutton" + areaNo;

            // ------ Like WindowSetting.setButtonOnClick() ------
            // ボタン本体に、方向動作を仕込む.
            WindowSetting.setButtonOnClick(child.GetComponent<Button>(), WindowSetting.SePattern.Conf, () =>
            {
                // ====================================================
                this.ws.selectWindowState("AreaSelect", string.Empty, "閉じる",false);
                // This writes into the array passed in. Callers pass this.selectArea, so the
                // pressed area is recorded for the submit button and for Show. areaNo is captured
                // per loop iteration.
                selectArea[2]	= areaNo;

                // area1-x-xの情報を渡す
                this.SettingAreaDetail(selectArea);

                CallEventAsync("area_confirmation").ToObservable().StartAsCoroutine();	// コールバック調整を終わらせる.
            });

            string areaId	= Area.GetId(selectArea[0], selectArea[1], areaNo);
            // Indexer lookup: every number in mAreaNum must have a state for the chosen layer and
            // level.
            AreaState s     = this.areaStateDict[areaId];

            // Inaccessible buttons cannot be pressed, and only one of the "Accessible" /
            // "Inaccessible" child groups is shown.
            child.GetComponent<Button>().interactable	= s.IsAccess;

            child.childDict["Accessible"].gameObject.SetActive(s.IsAccess);
            child.childDict["Inaccessible"].gameObject.SetActive(!s.IsAccess);

            // アクセス可能になる.
            if (s.IsAccess)
            {
                // Accessible buttons get a tint of RGBA (200, 255, 255, 230) out of 255.
                child.GetComponent<Image>().color = new Color(200.0f / 255.0f, 1f, 1f, 230.0f / 255.0f);

                // 各要素をセットする.
                // 新規.
                child.childDict["text_new"].gameObject.SetActive(s.New);

                // 推奨探索ランク
                child.GetComponentInChildren<Text>("text_arearank").text	= string.Format("Level\n<size=28>{0}</size>", s.RecommendRank);

                // アイコン.
                child.GetComponentInChildren<Image>("img_Aareaicon").sprite	= spriteAreaIcon[Area.IconToSpriteName(s.Icon)];

                // エリア名. (アルファベッド)
                child.GetComponentInChildren<Text>("text_Aareaname").text	= string.Format("{0} {1}", s.ShortName, s.NameJ);

                // 進捗状況.
                child.GetComponentInChildren<Image>("rate_datanow").fillAmount	= s.DataRate;		// データ取得.
                child.GetComponentInChildren<Image>("rate_pointnow").fillAmount	= s.PointRate;		// ポイント取得.
                child.GetComponentInChildren<Image>("rate_scannow").fillAmount	= s.ScanRate;		// スキャン取得.


                bool isDComp	= s.IsDataComplete;
                bool isPComp	= s.IsPointComplete;
                bool isScComp	= s.IsScanComplete;

                child.childDict["img_datacomplete"].gameObject.SetActive(isDComp);
                child.childDict["img_pointcomplete"].gameObject.SetActive(isPComp);
                child.childDict["img_scancomplete"].gameObject.SetActive(isScComp);

                // サブターゲットの取得状況.
                for(int i=1; i<=3; i++)
                {
                    // The markers sub1 to sub3 switch between the "img_subA" node for cleared and
                    // the "img_subN" node for not cleared.
                    child.GetComponentInChildren<NodeRadio>("sub" + i).Select("img_sub" + (s.IsSubClear(i) ? "A" : "N"));
                }

                bool isSComp	= s.IsSubComplete;
                bool isComp		= s.IsComplete;

                child.childDict["img_subtargetcomplete"].gameObject.SetActive(isSComp);

                // 達成率.
                child.childDict["img_clearpanel"].gameObject.SetActive(s.IsClear && !isComp);
                // The clear panel shows only while the area is not fully complete, so at most one
                // of the two panels is visible.
                child.childDict["img_completepanel"].gameObject.SetActive(isComp);


                // ================================
                // エリア探索状況を表示する.
                // データ分析率.
                child.GetComponentInChildren<Image>("rate_datanow").fillAmount		= s.DataRate;		// データ取得.
                child.GetComponentInChildren<Image>("rate_pointnow").fillAmount	= s.PointRate;	// ポイント取得.
                child.GetComponentInChildren<Image>("rate_scannow").fillAmount		= s.ScanRate;		// スキャン取得.


                // 修復ポイント合計修復ポイント表示は複位置：
                child.GetComponentInChildren<Text>("text_totalfix").text	= string.Format("{0:#,0}" , s.FixationPoint);
            }
            else
            {
                // Locked buttons get a fixed dark colour of (71, 60, 60, 255) out of 255 and show
                // only the short name and the alphabet name.
                child.GetComponent<Image>().color = new Color(71.0f / 255.0f, 60.0f / 255.0f, 60.0f / 255.0f, 1f);
                child.GetComponentInChildren<Text>("text_Iareanum").text	= s.ShortName;
                child.GetComponentInChildren<Text>("text_Iareaname").text	= s.NameE;
            }
        }
    }

    private void SettingAreaPurchases(int[] selectArea)
    {
        // 「エリアを購入する」のボタン.
        int layerNo	= selectArea[0];
        int levelNo	= selectArea[1];

        // Nothing is touched until both a layer and a level are chosen.
        if (layerNo <= 0 || levelNo <= 0)
        {
            return;
        }
        Button b = this.GetComponentInChildren<Button>("button_buyarea");

        // ================================
        // ここから　自動的に非表示にした.
        bool isShow	= false;
        // The buy-area button is hidden whenever this runs with a layer and a level chosen.
        b.gameObject.SetActive(isShow);
    }


    /// <summary>
    /// エリア情報を更新する.
    /// </summary>
    /// <param name="selectArea">エリア番号.</param>
    private void SettingAreaDetail(int[] selectArea)
    {
        // The id is built from the whole selection array, so selectArea[2] must already hold the
        // pressed area.
        string areaId	= Area.GetId(selectArea);

        AreaState s = this.areaStateDict[areaId];

        // 表示情報.
        this.GetComponentInChildren<Text>("text_Wareanum").text					= s.ShortName;		// AREA n
        // The Japanese name goes into a UguiNovelText component rather than a plain Text.
        this.GetComponentInChildren<UguiNovelText>("text_Wareaname").text				= s.NameJ;			// エリア名. (日本語)

        // エリアアイコン.
        this.GetComponentInChildren<Image>("img_Wareaicon").sprite = spriteAreaIcon[Area.IconToSpriteName(s.Icon)];

        // 修復ポイント.
        this.GetComponentInChildren<Text>("text_Wtotalfix").text				= string.Format("{0:#,0}",  s.FixationPoint);

        this.GetComponentInChildren<Image>("rate_Wdatanow").fillAmount			= s.DataRate;			// データ取得.
        this.GetComponentInChildren<Image>("rate_Wpointnow").fillAmount			= s.PointRate;		// ポイント取得.
        this.GetComponentInChildren<Image>("rate_Wscannow").fillAmount			= s.ScanRate;			// スキャン取得.

        bool isDComp	= s.IsDataComplete;
        bool isPComp	= s.IsPointComplete;
        bool isScComp	= s.IsScanComplete;

        this.childDict["img_Wdatacomplete"].gameObject.SetActive(isDComp);		// データ100%.
        this.childDict["img_Wpointcomplete"].gameObject.SetActive(isPComp);		// ポイント100%.
        this.childDict["img_Wscancomplete"].gameObject.SetActive(isScComp);		// スキャン100%.

        // サブターゲット達成成功
        for (int i = 1; i <= 3; i++)
        {
            // Same A/N marker choice as on the area buttons, here for Wsub1 to Wsub3.
            this.GetComponentInChildren<NodeRadio>("Wsub" + i).Select("img_sub" + (s.IsSubClear(i) ? "A" : "N"));
        }

        bool isSComp	= s.IsSubComplete;
        bool isComp		= s.IsComplete;

        this.childDict["img_Wsubtargetcomplete"].gameObject.SetActive(isSComp);		// サブターゲット100%.

        // 突破.
        this.childDict["img_Wclearpanel"].gameObject.SetActive(s.IsClear && !isComp);	// （突破）;
        this.childDict["img_Wcompletepanel"].gameObject.SetActive(isComp);				// （完全突破）;
    }

    public override void Show()
    {
        // The base show runs before the view is restored.
        base.Show();

        // Until SettingAreaInfo has finished, Show leaves the view alone, so the layout is not
        // driven while area states are still missing.
        if (this.isSettingArea)
        {
            // The first zero in selectArea picks the view. {0,0,0} opens the layer view, {2,0,0}
            // opens the level view of layer 2, and the starting {1,1,0} opens the area view of
            // level 1-1.
            if (this.selectArea[0] == 0)
            {
                this.SlideDefault();

                CallEventAsync("layer_select").ToObservable().StartAsCoroutine();
            }
            else if (this.selectArea[1] == 0)
            {
                this.SlideDefault(this.selectArea[0]);

                CallEventAsync("level_select").ToObservable().StartAsCoroutine();
            }
            else
            {
                this.SlideDefault(this.selectArea[0], this.selectArea[1]);

                CallEventAsync("area_select").ToObservable().StartAsCoroutine();
            }
        }
    }

    #region スライドアニメーション.

    /// <summary>
    /// スライドさせます.
    /// </summary>
    /// <param name="endState">End state.</param>
    /// <param name="move">Move.</param>
    private void SlideFootPanel(slideEndState endState, slideMoveType move)
    {
        // Layer (0) maps to x = 800 and Level (1) maps to x = 0; Stop (0) takes 0 seconds and Move
        // (1) takes 0.1 seconds.
        int[] moveX		= { 800,   0 };		// X座標をセット.
        float[] moveTime = { 0f, 0.1f };

        // DOTween moves only the anchored X position, with linear easing.
        this.mRectFootPanel.DOAnchorPosX(moveX[(int)endState], moveTime[(int)move]).SetEase(Ease.Linear);
    }

    #endregion // スライドアニメーション.

    public IEnumerator CallEventAsync(string eventName)
    {
        // Without a main menu no event runs and the coroutine ends at once.
        if(mMainMenuScene != null) {
            // The event system stays locked while the event runs. The returned level goes back to
            // PopLockEventSystem only after both the event and LuaBind.EventClose finish, so input
            // resumes at the very end.
            int level = main.LockEventSystem();
            yield return mMainMenuScene.CallEvent(eventName);
            yield return LuaBind.EventClose();
            main.PopLockEventSystem(level);
        }
    }


    // =========================================================================
    // ----------------------------------- 仮実装.
        
    /// <summary>
    /// エリア情報を参照して情報をセットアップします.
    /// </summary>
    private void ReferenceAreaInfo()
    {
        // テーブル情報の参照.
        LuaTable areaInfoTable	= m.lua.luaState.getTable("area.info");
        // Each entry of the Lua table area.info is keyed by an area id string, and each one
        // updates or creates its AreaState.
        foreach ( LuaTable.TablePair pair in areaInfoTable )
        {
            string areaId		= (string)pair.key;
            LuaTable luaTable	= (LuaTable)pair.value;


            // areaInfoTableから、情報を更新する.
            this.SetupAreaInfo(areaId, luaTable);
        }
    }

    /// <summary>
    /// エリア情報の参照からセットアップをします.
    /// </summary>
    /// <param name="areaId">Area identifier.</param>
    /// <param name="luaTable">Lua table.</param>
    private void SetupAreaInfo(string areaId, LuaTable luaTable)
    {
        AreaState s;

        // 必要なデータが準備できていない.
        if (!this.areaStateDict.TryGetValue(areaId, out s))
        {
            // Ids that SettingAreaInfo did not create are parsed into numbers and added; a null
            // parse result skips the id.
            int[] ary		= Area.IdToArray(areaId);
            if (ary == null)
            {
                return;
            }

            s = new AreaState(ary[0], ary[1], ary[2]);
            this.areaStateDict[areaId] = s;
        }


        // --------------------------------
        LuaTable table	= m.lua.luaState.getTable("globalFlag.area");
        // The per-area progress table may be absent, in which case the rate lines below fall back
        // to 0 and false.
        LuaTable areaTable	= (LuaTable)table[areaId];

        s.New				= (bool)m.lua.luaState.getFunction("bcIsAreaNew").call(areaId);
        s.ShortName			= (string)luaTable["sname"];						// AREA 1 など.
        s.NameJ				= (string)((LuaTable)luaTable["name"])[1];			// 入り江など.
        s.NameE				= (string)((LuaTable)luaTable["name"])[2];			// アルファベット.
        // A missing rank becomes -1.
        s.RecommendRank		= luaTable.GetIntValue("rank",-1);					// ？.
        s.Icon				= (string)luaTable["icon"];							// アイコン.

        s.IsAccess			= (bool)m.lua.luaState.getFunction("bcIsAreaOpen").call(areaId);
        s.IsReleased        = (bool)m.lua.luaState.getFunction("bcIsAreaReleased").call(areaId);
        s.IsPlayable        = s.IsAccess;
        // Access and playability both start from bcIsAreaOpen and are then narrowed by
        // bcIsAreaReleased, so an area that is open but unreleased gets false for both.
        s.IsAccess			= s.IsAccess && s.IsReleased;
        s.IsPlayable		= s.IsPlayable && s.IsReleased;
        s.IsClear			= (bool)m.lua.luaState.getFunction("bcIsAreaCleared").call(areaId);

        s.IsSubClear1		= this.IsSubClear(luaTable, areaId, 1);
        s.IsSubClear2		= this.IsSubClear(luaTable, areaId, 2);
        s.IsSubClear3		= this.IsSubClear(luaTable, areaId, 3);

        s.SubName1		    = this.GetSubName(luaTable, 1, 1);
        s.SubName2		    = this.GetSubName(luaTable, 2, 1);
        s.SubName3		    = this.GetSubName(luaTable, 3, 1);
        s.SubNameN1		    = this.GetSubName(luaTable, 1, 2);
        s.SubNameN2		    = this.GetSubName(luaTable, 2, 2);
        s.SubNameN3		    = this.GetSubName(luaTable, 3, 2);

        // Lua numbers arrive as double and are narrowed to float, so a dataRate of 1 becomes
        // exactly 1.0f and passes the equality test in SettingAreaInfo.
        s.DataRate          = areaTable == null ? 0 : (float)((double)areaTable["dataRate"]);
        s.PointRate         = areaTable == null ? 0 : (float)((double)areaTable["nodeRate"]);
        s.ScanRate          = areaTable == null ? 0 : (float)((double)areaTable["scanRate"]);

        // These flags are recomputed from the same rates by the second pass in SettingAreaInfo,
        // which runs after this method.
        s.IsDataComplete    = areaTable == null ? false : ((double)areaTable["dataRate"] == 1);
        s.IsPointComplete   = areaTable == null ? false : ((double)areaTable["nodeRate"] == 1);
        s.IsScanComplete    = areaTable == null ? false : ((double)areaTable["scanRate"] == 1);

        // The point total is truncated toward zero from the Lua double.
        s.FixationPoint     = areaTable == null ? 0 : ((int)((double)areaTable["point"]));
    }


    /// <summary>
    /// 全てのClassが未開放の場合は最初に購入できるClassでない限り、設置してあるボタンを出さないようにします.
    /// </summary>
    /// <param name="layerNo">Layer no.</param>
    private void SettingLevelNotReleased(int layerNo)
    {
        // 最初の1個だけボタンを設置するようにしておきます.
        for (int i = 0; i < this.mLevelNum.Length; i++)
        {
            int levelNo	= this.mLevelNum[i];
            AreaState s		= this.GetAreaState(layerNo, levelNo, 1);

            // The buy-class button shows only if the level's area 1 is unreleased and the level
            // before it is fully cleared. For 1-1 the level before counts as cleared, so the
            // button appears whenever 1-1-1 is unreleased.
            bool isShow	 = !s.IsReleased && isPrepareLevelCleared(layerNo, levelNo);
            // The buttons are named "button_buyclass1" to "button_buyclass3".
            Button b	= this.GetComponentInChildren<Button>("button_buyclass" + levelNo.ToString());
            b.gameObject.SetActive(isShow);

            if (isShow)
            {
                // The listener is set each time this method runs with the button shown;
                // setButtonOnClick clears the old listeners first, so repeated visits replace the
                // handler and do not stack.
                WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_buyclass" + levelNo), WindowSetting.SePattern.Decide, () =>
                {
                    // Pressing a shown buy-class button switches the shared window to its
                    // "WaitArea" state.
                    this.SelectCommingSoonWindow();
                });
            }
        }
    }

    /// <summary>
    /// ウィンドウの内容を書き換え. 近日公開を選択したように表示.
    /// </summary>
    private void SelectCommingSoonWindow()
    {
        this.ws.selectWindowState("WaitArea", "From W.O.C.", string.Empty, true);
    }







    /* ============================================================= */


    /// <summary>
    /// 指定した区画、フォロア（レベル）で購入できるInAppPurchaseを列挙して返す.
    /// </summary>
    /// <returns>The level purchase infos.</returns>
    /// <param name="layer">Layer.</param>
    private PurchaseInfo[] GetLevelPurchaseInfos(int layer)
    {
        // 機能：指定した区画で購入できるInAppPurchaseを列挙して返す.
        // 処理：指定した区画で改江出来る商品のInfoを返します.
        return this.purchaseInfos.Where((a) => a.layer == layer).OrderBy((a) => a.level).ToArray();
    }


    /// <summary>
    /// 購入できるアイテムリストのセットアップ.
    /// </summary>
    private void SetupPurchaseInfos()
    {
        // The built-in list is used when this is the startup scene. It needs SetId so that layer
        // and level are parsed from ids such as "1-2".
        if (isStartupScene)
        {
            // ultage起動時.
            foreach (PurchaseInfo a in mDummyPurchaseInfos)
            {
                a.SetId(a.id);
            }
            this.purchaseInfos	= mDummyPurchaseInfos;
        }
        else
        {
            // Luaから情報を取得する.
            this.purchaseInfos = this.GetPurchaseInfos();
        }

        // #26399 の対応 (Class2の商品ボタンが出ていないのにClass2が解放されてしまっている )
        // isPurchased フラグが立っていない商品のisBuyable を立てていく処理なので
        // とりあえず最初のものだけ設定しておいて購入したといことにしておく.
        bool isBuyable	= true;
        // Only the first released, unpurchased product becomes buyable, and later ones are set
        // false. With the built-in list, 1-1 is purchased, 1-2 becomes buyable and 1-3 does not.
        foreach (PurchaseInfo purchaseInfo in this.purchaseInfos)
        {
            if (purchaseInfo.isRelease && !purchaseInfo.isPurchased)
            {
                purchaseInfo.buyable	= isBuyable;
                isBuyable	= false;	// 購入した事にします.
            }
        }
    }

    /// <summary>
    /// 購入できるエリア情報を取得する.
    /// </summary>
    /// <returns>購入できるアイテムリスト.</returns>
    private PurchaseInfo[] GetPurchaseInfos()
    {
        // The Lua table purchaseTable.level is keyed by "layer-level" ids.
        LuaTable table	= m.lua.luaState.getTable("purchaseTable.level");

        List<PurchaseInfo> list = new List<PurchaseInfo>();
        foreach ( LuaTable.TablePair pair in table )
        {
            string id = (string)pair.key;
            LuaTable luaTable = (LuaTable)pair.value;

            PurchaseInfo info = new PurchaseInfo();
            info.SetId(id);
            info.name			= (string)luaTable["name"];
            info.ex				= (string)luaTable["ex"];
            info.originalPrice	= luaTable.GetIntValue("pr",-1);	// #26399に対策. nullを入れているので、-1への変換を行うようにしている.
            // A missing new price becomes -1.
            info.price			= luaTable.GetIntValue("np",-1);

            // For released products, a price of 0 marks the product purchased and a positive price
            // asks Lua for the stored flag. A negative price leaves isPurchased false.
            if (info.isRelease)
            {
                /// 無料エリア.
                if (info.price == 0)
                {
                    info.isPurchased = true;
                }
                else if (0 < info.price)
                {
                    info.UpdatePurchaseState();
                }
            }

            list.Add(info);
        }

        // Sorted by layer, then level, so SetupPurchaseInfos marks the earliest unpurchased
        // product buyable.
        return list.OrderBy((a) => a.layer).ThenBy((a) => a.level).ToArray();
    }

    /// <summary>
    /// InAppPurchaseの状態を更新する.
    /// </summary>
    public void UpdatePurchases()
    {
        // Every product, released or not, is queried again from Lua.
        foreach (PurchaseInfo a in this.purchaseInfos)
        {
            a.UpdatePurchaseState();
        }

        // 購入情報の更新をする.
        this.SettingAreaPurchases(this.selectArea);
    }


    /// <summary>
    /// 現在の、区画、フォロアに対応した購入情報を取得する.
    /// </summary>
    /// <returns>購入情報.</returns>
    private PurchaseInfo GetPurchaseInfo(int layerNo, int levelNo)
    {
        // Returns the first product matching both numbers, or null.
        foreach (PurchaseInfo info in this.purchaseInfos)
        {
            if (layerNo == info.layer && levelNo == info.level)
            {
                return info;
            }
        }

        return null;
    }


    /// <summary>
    /// 購入できる区画を開く.
    /// </summary>
    public void OpenPurchasableArea()
    {
        // Picks the first buyable product's layer and level with no area, which is the area-view
        // case in Show. If no product is buyable, the selection is left unchanged.
        foreach (PurchaseInfo info in this.purchaseInfos)
        {
            if (info.buyable)
            {
                this.selectArea[0] = info.layer;
                this.selectArea[1] = info.level;
                this.selectArea[2] = 0;
                break;
            }
        }

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 探索許可証のタイプ
    /// </summary>
    private class PurchaseInfo
    {
        /// <summary>
        /// 商品ID.
        /// </summary>
        public string id;

        /// <summary>
        /// 名前.
        /// [PACKAGE NAME]
        /// </summary>
        public string name;

        /// <summary>
        /// 説明文.
        /// [SHORT GUIDE]
        /// </summary>
        public string ex;

        /// <summary>
        /// 以前の値段.
        /// </summary>
        public int originalPrice;

        /// <summary>
        /// 値段.
        /// </summary>
        public int price;
        /// <summary>
        /// 開放する区画の番号.
        /// </summary>
        public int layer;
        /// <summary>
        /// 開放する層の番号.
        /// </summary>
        public int level;

        /// <summary>
        /// 購入可能 (開発中です. ＝  市販版では 0になるはず.)
        /// </summary>
        public bool isRelease
        {
            // A negative original price marks a product as not released, and GetPurchaseInfos
            // stores -1 when "pr" is missing.
            get
            {
                // originalPrice は #26399の対応に使っています.
                // 0 <= originalPrice <= price の関係になるため、0以上の場合はAppStore上に登録されている想定です.
                // (ultageなどの検証フロー用はビルドされないはずなので）
                return 0 <= this.originalPrice;
            }
        }

        /// <summary>
        /// 購入する.
        /// </summary>
        public bool isPurchased;

        /// <summary>
        /// 購入ボタンを表示させるかどうか.
        /// </summary>
        public bool buyable;


        /// <summary>
        /// IDをセットする.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public void SetId(string id)
        {
            // The id is split on '-', so "1-2" gives layer 1, level 2. int.Parse throws on
            // non-numeric parts, and an id with no '-' throws when ary[1] is read.
            this.id	= id;

            // 区画を抜き出す.
            string[] ary	= id.Split('-');
            this.layer	= int.Parse(ary[0]);
            this.level	= int.Parse(ary[1]);
        }

        /// <summary>
        /// 購入した場合の状態を書くロジック.
        /// </summary>
        public void Purchase()
        {
            this.isPurchased = true;
        }


        /// <summary>
        /// アプリ内で保持しているフラグから状態を
        /// isPurchasedを更新する.
        /// </summary>
        public void UpdatePurchaseState()
        {
            string geton	= this.GetIapId();

            // Lua's plIsPurachased receives the store product id built from layer and level, and
            // its result replaces isPurchased.
            this.isPurchased	= (bool)m.lua.luaState.getFunction("plIsPurachased").call(geton);
        }


        /// <summary>
        /// 区画ごとの購入IDを返す.
        /// </summary>
        /// <returns>The iap identifier.</returns>
        /// <param name="layer">Layer.</param>
        /// <param name="level">Level.</param>
        public static string GetIapId(int layer, int level)
        {
            // Layer and level fill the two placeholders of the product id, joined by underscores
            // and followed by a fixed suffix.
            return string.Format("com.brimetro.ikaitanbouki.{0}_{1}_2", layer, level);
        }

        /// <summary>
        /// InAppPurchaseのID.
        /// </summary>
        /// <returns>The iap identifier.</returns>
        private string GetIapId()
        {
            return BaseCampAreaSelect.PurchaseInfo.GetIapId(this.layer, this.level);
        }
    }


    // 開発中の商品.
    private static PurchaseInfo[] mDummyPurchaseInfos =
    {
        new PurchaseInfo()
        {
            // Layer and level are not set here; SetupPurchaseInfos fills them through SetId.
            // Because the array is static, any buyable flags written to it are shared by every
            // instance.
            id		= "1-1", name		= "表層域 Class1探索許可証", ex		= "1-1-2 ～ 1-1-3 の <color=orange>2エリア</color>が\n探索可能になる許可証",
            originalPrice	= 240, price		= 120, isPurchased	= true
        },
        new PurchaseInfo()
        {
            id 		= "1-2", name		= "表層域 Class2探索許可証", ex		= "1-2-2 ～ 1-2-3 の <color=orange>2エリア</color>が\n探索可能になる許可証",
            originalPrice	= 240, price		= 120, isPurchased	= false
        },
        new PurchaseInfo()
        {
            id 		= "1-3", name		= "表層域 Class3探索許可証",  ex		= "1-3-2 ～ 1-3-2 の <color=orange>2エリア</color>が\n探索可能になる許可証",
            originalPrice	= 240, price		= 120, isPurchased	= false
        }
    };
}
