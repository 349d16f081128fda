/*
 * Builds and runs the base camp home menu, with data and behaviour split between C# and Lua
 * scripts. PrepareAsync loads shared data, waits for Lua, runs the Lua init functions only on a
 * fresh entry, and loads the shop, area select, music and echo scenes as inactive overlaps. It
 * then binds player stats to text, wires the buttons, and fills the extension and passive product
 * panels from Lua tables. Show and Hide move the "offset" child off and back on screen, guarded by
 * isShow. Show also refreshes the panels, so it relies on the sub-scenes that PrepareAsync has
 * loaded.
 */
using SearchMapScenes.Data;
using SLua;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class BaseCampMainMenu : SceneBase
{
    public static string defaultBgm = "m05_acple_TheEdge";
    public bool debugEnableEvent;

    public SearchMapPlayerInfo playerInfo { get; protected set; }
    public BaseCampAreaSelect areaSelectScene { get; protected set; }
    public MusicPlayer musicPlayerScene { get; protected set; }
    public EchoPlayer echoPlayerScene { get; protected set; }

    /// <summary>
    /// Set in PrepareAsync only after Adv is ready, so readers before that point see null or the
    /// previous menu.
    /// </summary>
    public static BaseCampMainMenu instance;

    /// <summary>
    /// True when the Lua flag globalFlag.bc.scene holds a value. It skips bcInit/bcPrepare in
    /// PrepareAsync and the first-load events in StartAsync.
    /// </summary>
    private bool isResume;

    private WindowSetting ws;
    private BaseCampShop shopScene;
    private SearchMapSubMenu subMenuScene;
    private Text textWdlcnameJ;
    private Text textWdlcnameE;
    private Image imageWdlcicon;
    private Text textWdlcEx;
    private GameObject textShowShop;
    private Button buttonWdlcshop;
    public Action OpenMessageWindow;
    public Action CloseMessageWindow;

    /// <summary>
    /// Forwards to the shared Adv highlight object and holds no state of its own.
    /// </summary>
    public GameObject highLightObject { get { return Adv.highLightObject; } }
    private TotalFixRateGraph totalFixRateGraph;
    /// <summary>
    /// Always true, so CallEvent forwards every event name to Lua.
    /// </summary>
    private bool isEnableEvent { get { return true; } }
    private static bool purchaseAsked;

    /// <summary>
    /// Pools of product buttons taken from the children of "OpMain" (extensions) and "OpContent"
    /// (passives). ReleaseAll followed by Get reuses them on each refresh.
    /// </summary>
    public PrefabCache opMainCache = new PrefabCache();
    public PrefabCache opSubCache = new PrefabCache();
    public SpriteDictionary spriteUiMenu = new SpriteDictionary();
    public SearchMapAdvCharactor advChar { get; protected set; }
    /// <summary>
    /// Seconds since StartAsync finished, accumulated from Time.deltaTime each frame.
    /// </summary>
    public float time { get; protected set; }

    /// <summary>
    /// Blue marks owned or active items, red marks extensions not yet owned, and white marks
    /// passive icons not flagged blue. All three share an alpha of 230/255.
    /// </summary>
    private readonly Color colBlue = new Color(200 / 255f, 1, 1, 230 / 255f);
    private readonly Color colRed = new Color(1, 30 / 255f, 30 / 255f, 230 / 255f);
    private readonly Color colWhite = new Color(153 / 255f, 187 / 255f, 210 / 255f, 230 / 255f);


    /// <summary>
    /// Holds one row of a Lua product table for both panels. Only extensions read count and label,
    /// and only passives read rank. The default spriteIconSize is replaced by icon_sz on every
    /// build.
    /// </summary>
    private class PassiveProduct
    {
        public string nameJ;
        public string nameE;
        public Sprite spriteIcon;
        public bool isIconBlue;
        public string ex;
        public int count;
        public int rank;
        public string label;
        public float spriteIconSize = 50f;
    }

    /// <summary>
    /// The steps run in a fixed order: Lua must be ready before its globals are read, the sprite
    /// atlas must be loaded before products look up icons, and the shop and area select scenes must
    /// exist before UpdateShopNew and UpdateAreaInfo run.
    /// </summary>
    public override IEnumerator PrepareAsync()
    {
        yield return SearchMapData.InitializeAsync();
        yield return SearchMapSubMenu.InitializeAsync(subMenuInstance => { subMenuScene = subMenuInstance; });

        advChar = new SearchMapAdvCharactor(
            childDict["button_chara"]);
        advChar.SetLayer("UI");

        // Polls once per frame. Every luaState access below depends on this wait.
        while (!m.isLuaInitialized)
        {
            yield return null;
        }

        // A null flag means a fresh entry. A value that is not a string would make the cast throw.
        string resumeScene = (string)m.lua.luaState["globalFlag.bc.scene"];
        isResume = !(resumeScene == null);

        // 再開の場合は既にプログラム側の処理が済んでいる
        if (!isResume)
        {
            // bcInit runs before bcPrepare.
            LuaFunction bcInit = m.lua.luaState.getFunction("bcInit");
            bcInit.call();

            LuaFunction bcPrepare = m.lua.luaState.getFunction("bcPrepare");
            bcPrepare.call();
        }

        yield return Adv.Initialize();
        Adv.windowPriority = 50;
        Adv.messageWindow.SetPosition(Vector3.zero);
        Adv.instance.SetLayer("UI");

        instance = this;

        // UIのテクスチャを読み込む
        yield return spriteUiMenu.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu1.png");

        // ショップシーンロード
        yield return
            main.sceneCtl
            .Overlap(this, "BaseCampShop")
            .StartAsCoroutine(_scene =>
            {
                // The shop stays loaded but inactive until OpenShop activates it.
                shopScene = (BaseCampShop)_scene;
                shopScene.gameObject.SetActive(false);
                shopScene.childDict["bg"].gameObject.SetActive(false);
            });
        // どりょくウインドウ
        ws = this.GetComponentInChildren<WindowSetting>("window");
        ws.setWindowSetting();
        // UI初期設定
        playerInfo = SearchMapPlayerInfo.GetInstance();
        // Refreshed before the one-off reads of exp and rank below. Unlike the subscribed values,
        // those two are not updated again after this point.
        playerInfo.ForceUpdate();
        // Fraction of the current level reached. For example, exp 30 and expNext 120 give a fill
        // of 0.25.
        this.GetComponentInChildren<Image>("rate_fxp").fillAmount = (float)playerInfo.exp.value / (float)playerInfo.expNext.value;
        this.GetComponentInChildren<Text>("text_level").text = playerInfo.rank.value.ToString();

        // AddTo ties each subscription to this GameObject, so the text bindings end when it is
        // destroyed.
        playerInfo.energy.Subscribe(a => { this.GetComponentInChildren<Text>("text_enmin" ).text = a.ToString(); }).AddTo(this.gameObject);
        playerInfo.energyMax.Subscribe(a => { this.GetComponentInChildren<Text>("text_enmax" ).text = a.ToString(); }).AddTo(this.gameObject);
        playerInfo.ticket.Subscribe(a => { this.GetComponentInChildren<Text>("text_ticketmin" ).text = a.ToString(); }).AddTo(this.gameObject);
        playerInfo.ticketMax.Subscribe(a => { this.GetComponentInChildren<Text>("text_ticketmax" ).text = a.ToString(); }).AddTo(this.gameObject);
        playerInfo.searchSpeed.Subscribe(a => 
        {
            // searchSpeed acts as a multiplier shown as a bonus. For example, 1.25 becomes 0.25
            // and is formatted as "25%".
            this.GetComponentInChildren<Text>("text_scanrate").text = (a - 1).ToString("0%"); 
        }).AddTo(this.gameObject);
        
        // ウィンドウ用ボタン関数
        ws.setButtonNameOnClick("button_shop",      WindowSetting.SePattern.Decide, () => { OpenShop(); });
        ws.setButtonNameOnClick("button_info",      WindowSetting.SePattern.Decide, () => { Debug.Log("// TODO: Infoを開く"); });
        // Each of these buttons hides the menu before showing another screen. Those screens call
        // Show to return.
        ws.setButtonNameOnClick("button_areaselect",WindowSetting.SePattern.Decide, () => { areaSelectScene.Show(); Hide(); });
        ws.setButtonNameOnClick("button_data",      WindowSetting.SePattern.Decide, () => { SearchMapData.instance.Show(string.Empty, false, () => Show()); Hide(false); });
        ws.setButtonNameOnClick("button_menu",      WindowSetting.SePattern.Decide, () => { subMenuScene.gameObject.SetActive(true); Hide(); });
        ws.setButtonNameOnClick("button_optional",  WindowSetting.SePattern.Conf, () => 
        {
            var console = this.GetComponentInChildren<RectTransform>("Console");
            // The console counts as visible only when x is exactly 0. A click during the 0.2 s
            // slide sees a value in between, so the console slides back to 0.
            var isMoveHide = (console.localPosition.x == 0);
            console.DOLocalMoveX(isMoveHide ? -750 : 0, 0.2f); 
            // ボタン名変更
            this.GetComponentInChildren<Text>("text_optional").text = isMoveHide ? "Home\nConsole" : "Optional\nConsole"; 
            // 矢印反転
            var icon = this.GetComponentInChildren<RectTransform>("img_optional");
            icon.rotation      = Quaternion.Euler(new Vector3(0f, 0f, isMoveHide ? 45 : -135));
            icon.localPosition = new Vector3(isMoveHide ? 242.66f : 306.6f, -111.8f, 0f);
        });
        // 吹き出し
        {
            // キャラクターセリフ
            this.GetComponentInChildren<Text>("text_charaballoon").text = "次のエリアへ行きましょう！";

            // メッセージウインドウ
            var buttonBallon = this.GetComponentInChildren<Button>("button_charaballoon");
            // The balloon starts hidden and appears only when OpenMessageWindow is invoked.
            buttonBallon.gameObject.SetActive(false);

            OpenMessageWindow = () =>
            {
                // Guards against replaying the entry tween while the balloon is already up.
                if (buttonBallon.gameObject.activeSelf) return;

                buttonBallon.gameObject.SetActive(true);
                buttonBallon.GetComponent<TweenSet>().AddTween();
            };
            CloseMessageWindow = () =>
            {
                buttonBallon.gameObject.SetActive(false);
            };

            // This local is shared by both button closures below. While a navigator event is
            // running, further clicks are dropped.
            var isEventBusy = false;

            System.Action<string> CallBaseCampEvent = eventName =>
            {
                if (isEventBusy) return;   // 呼び出し中

                isEventBusy = true;

                // The flag is cleared only in the completion callback, so the next event can start
                // only after the Lua call finishes.
                LuaCtl.CallEventAsync("baseCamp.navigator", eventName)
                .ToObservable()
                .StartAsCoroutine(_ => 
                { 
                    isEventBusy = false;   // 呼び出し終了
                });
            };

            // メッセージウインドウ/終了
            WindowSetting.setButtonOnClick(buttonBallon, WindowSetting.SePattern.Conf, () =>
            {
                CloseMessageWindow();

                CallBaseCampEvent("on_close");
            });

            // キャラクターボタン
            ws.setButtonNameOnClick("button_chara", WindowSetting.SePattern.Decide, () =>
            {
                CloseMessageWindow();

                CallBaseCampEvent("on_click");
            });
        }
        // ExtensionPack 初期設定
        textWdlcnameJ = this.GetComponentInChildren<Text>("text_WbuynownameJ");
        textWdlcnameE = this.GetComponentInChildren<Text>("text_WbuynownameE");
        imageWdlcicon = this.GetComponentInChildren<Image>("img_Wbuynowicon");
        textWdlcEx = this.GetComponentInChildren<Text>("text_Wbuynowex");
        textShowShop = childDict["text_goshop"].gameObject;
        buttonWdlcshop = this.GetComponentInChildren<Button>("button_Wbuynow");

        // The pool must be initialized before UpdateExtensions asks it for buttons.
        opMainCache.InitializeFromChildlens(childDict["OpMain"]);
        UpdateExtensions();

        opSubCache.InitializeFromChildlens(childDict["OpContent"]);
        UpdatePassives();

        // エリアセレクト
        yield return
            main.sceneCtl
            .Overlap(this, "BaseCampAreaSelect", this)
            .StartAsCoroutine(scene =>
            {
                areaSelectScene = (BaseCampAreaSelect)scene;
                areaSelectScene.gameObject.SetActive(false);
                areaSelectScene.childDict["bg"].gameObject.SetActive(false);
            });
        // Must follow the overlap above, because UpdateAreaInfo reads areaSelectScene.
        UpdateAreaInfo();

        // ショップ更新
        UpdateShopNew();

        // 合計除染率
        totalFixRateGraph = new TotalFixRateGraph(this);
        totalFixRateGraph.Update();

        // Created only when no WindowInputName exists yet, so a second menu reuses it.
        if (WindowInputName.instance == null)
        {
            yield return WindowInputName.Initialize();
        }

        // 音楽ライブラリ
        yield return
            main.sceneCtl
            .Overlap(this, "MusicPlayer", this)
            .StartAsCoroutine(scene =>
            {
                musicPlayerScene = (MusicPlayer)scene;
                musicPlayerScene.gameObject.SetActive(false);
                // Back returns straight to this menu through Show, which also refreshes the
                // panels.
                musicPlayerScene.GetComponentInChildren<Button>("button_back")
                    .onClick.AddListener(() =>
                    {
                        musicPlayerScene.Hide();
                        Show();
                    });
            });

        // ヒーロー名台詞ライブラリ
        yield return
            main.sceneCtl
            .Overlap(this, "EchoPlayer", this)
            .StartAsCoroutine(scene =>
            {
                echoPlayerScene = (EchoPlayer)scene;
                echoPlayerScene.gameObject.SetActive(false);
                echoPlayerScene.GetComponentInChildren<Button>("button_back")
                    .onClick.AddListener(() =>
                    {
                        echoPlayerScene.Hide();
                        Show();
                    });
                // While an echo plays, the whole menu transform moves off screen. HideAll does not
                // touch isShow, so Show and Hide stay independent of it.
                echoPlayerScene.onPlayEcho += () =>
                {
                    HideAll();
                };
                echoPlayerScene.onEndEcho += () =>
                {
                    ShowAll();
                };
            });

        // ポストイベント
        yield return CallEvent("prepare");
    }
    #region ---[ウィンドウがわのちょっとした処理関数]


    /// <summary>
    /// Hides the menu and activates the preloaded shop, then records the visit for analytics.
    /// </summary>
    private void OpenShop()
    {
        Hide(true);
        shopScene.gameObject.SetActive(true);

        // 統計データ
        AnalyticsCtl.EnterBaseShop();
    }

    #endregion ---

    public override IEnumerator ReadyAsync()
    {
        // 背景リセット
        m.instance.CameraReset();

        // Runs on every entry, including a resumed one, unlike bcInit and bcPrepare.
        m.lua.luaState.getFunction("bcResume").call();

        yield break;
    }

    public override IEnumerator StartAsync()
    {
        if (m.instance.appInfoCtl != null)
        {
            yield return m.instance.appInfoCtl.CheckUpdateAsync();
        }

        // Set before the first-load events, so an early Show call returns without refreshing
        // again.
        isShow = true;

        #region 初回読み込み

        if (!isResume)
        {
            // Input stays locked until the start and on_home events and their closing finish. The
            // saved lock level is then popped.
            var lockLv = main.LockEventSystem();

            // ゲーム状態を送って固定表示を変更
            yield return CallEvent("start");

            yield return CallEvent("on_home");
            yield return LuaBind.EventClose();

            main.PopLockEventSystem(lockLv);

            var bcStartScene = m.lua.luaState.getFunction("bcStartScene");
            bcStartScene.call("main");

            // Saves once after the first-load sequence. A resumed entry skips this step.
            SaveDataCtl.SaveSaveData(false);
        }
        #endregion

        time = 0;
        // The counter runs for as long as this component lives.
        this.UpdateAsObservable()
        .Subscribe(_ =>
        {
            time += Time.deltaTime;
        });
    }

    public IEnumerator CallEvent(string eventName)
    {
        if (isEnableEvent)
        {
            yield return LuaCtl.CallEventAsync("baseCamp.event", eventName);
        }
    }

    /// <summary>
    /// Releases the sub-scenes and sprites this menu owns. Each field is nulled so a repeated
    /// Dispose skips it.
    /// </summary>
    public override void Dispose()
    {
        if (shopScene != null)
        {
            shopScene.Dispose();
            shopScene = null;
        }
        if (musicPlayerScene != null)
        {
            musicPlayerScene.Dispose();
            musicPlayerScene = null;
        }
        if (echoPlayerScene != null)
        {
            echoPlayerScene.Dispose();
            echoPlayerScene = null;
        }

        if (spriteUiMenu != null)
        {
            spriteUiMenu.Dispose();
            spriteUiMenu = null;
        }

        base.Dispose();
    }

    public bool isShow {
        get;
        protected set;
    }

    /// <summary>
    /// Moves only the "offset" child 2000 units down. The flag makes repeated calls no-ops.
    /// </summary>
    public void Hide(bool offsetBackGround = true)
    {
        if ( ! isShow) return;
        isShow = false;

        childDict["offset"].localPosition = new Vector3(0, -2000, 0);
    }

    /// <summary>
    /// Refreshes all four panels because purchases or clears made in other screens may have changed
    /// them. It then replays the on_home event asynchronously.
    /// </summary>
    public void Show()
    {
        if (isShow) return;
        isShow = true;

        childDict["offset"].localPosition = Vector3.zero;
        UpdateExtensions();
        UpdatePassives();
        UpdateAreaInfo();
        UpdateShopNew();

        ShowAsync()
            .ToObservable()
            .StartAsCoroutine();
    }

    private IEnumerator ShowAsync()
    {
        var lockLv = main.LockEventSystem();
        
        yield return CallEvent("on_home");
        yield return LuaBind.EventClose();

        main.PopLockEventSystem(lockLv);        
    }

    private void HideAll()
    {
        transform.localPosition = new Vector3(0, -2000, 0);
    }

    private void ShowAll()
    {
        transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Builds one slot per unit of bcShop.getExtensionProductMax and fills the first slots from the
    /// product list. For example, with a max of 4 and 2 products where only the first has count 1:
    /// slot 0 is blue and opens its feature, slot 1 is red and opens the buy-now window, and slots
    /// 2–3 are red, non-interactable, and show no name or icon.
    /// </summary>
    public void UpdateExtensions()
    {
        LuaTable list = (LuaTable)m.lua.luaState.getFunction("bcShop.getExtensionProductList").call();

        List<PassiveProduct> productList = new List<PassiveProduct>();
        foreach (var pair in list)
        {
            var product = (LuaTable)pair.value;

            var productInfo = new PassiveProduct();
            // A missing count reads as -1, which counts as not owned.
            productInfo.count       = product.GetIntValue("count", -1);

            var productData = (LuaTable)product["pp"];
            productInfo.nameJ       = (string)productData.GetArrayValue("name", 1);
            productInfo.nameE       = (string)productData.GetArrayValue("name", 2);
            productInfo.spriteIcon  = spriteUiMenu[(string)productData["icon"]];
            // Lua numbers arrive as double, so they are unboxed as double before the conversion to
            // float.
            productInfo.spriteIconSize = (float)(double)productData["icon_sz"];
            productInfo.isIconBlue  = (string)productData["icon_col"] == "blue";
            productInfo.ex          = (string)productData["ex_s"];
            productInfo.label       = (string)productData["lb"];

            productList.Add(productInfo);
        }

        // Converted from a Lua double to a slot count.
        var listSize = (int)(double)m.lua.luaState.getFunction("bcShop.getExtensionProductMax").call();

        // Returns every pooled button before reuse, so a refresh does not stack duplicates.
        opMainCache.ReleaseAll();
        for (var i = 0; i < listSize; ++i)
        {
            PassiveProduct opMainDetail = null;
            var isConfig = false;  // 購入可能か
            var isEnabledEffect = false; // 効果が有効になっているか

            if (i < productList.Count)
            {
                opMainDetail = productList[i];
                isConfig = true;
                if (0 < opMainDetail.count)
                {
                    isEnabledEffect = true;
                }
            }

            var opButton = opMainCache.Get();
            opButton.gameObject.SetActive(true);

            // ボタン無効化を制御
            opButton.GetComponent<Button>().interactable = isConfig;
            // ボタン地のグラフィック制御
            opButton.GetComponent<Image>().color = isEnabledEffect ? colBlue : colRed;

            // 円のグラフィック制御
            opButton.GetComponentInChildren<Image>("img_circle").color = isEnabledEffect ? colBlue : colRed;

            var textNameJ = opButton.GetComponentInChildren<Text>("text_nameJ");
            textNameJ.gameObject.SetActive(isConfig);
            var textNameE = opButton.GetComponentInChildren<Text>("text_nameE");
            textNameE.gameObject.SetActive(isConfig);
            var imageIcon = opButton.GetComponentInChildren<Image>("img_icon");
            imageIcon.gameObject.SetActive(isConfig);

            if (isConfig)
            {
                textNameJ.text = opMainDetail.nameJ;
                textNameJ.color = isEnabledEffect ? colBlue : colRed;
                textNameE.text = opMainDetail.nameE;
                // Keeps the English name's own alpha and swaps only its colour.
                textNameE.color = isEnabledEffect ? new Color(colBlue.r, colBlue.g, colBlue.b, textNameE.color.a) : new Color(colRed.r, colRed.g, colRed.b, textNameE.color.a);
                imageIcon.sprite = opMainDetail.spriteIcon;
                imageIcon.color = isEnabledEffect ? colBlue : colRed;
            }
            // ボタン
            if (isEnabledEffect)
            {
                WindowSetting.setButtonOnClick(opButton.GetComponent<Button>(), WindowSetting.SePattern.Decide, () =>
                {
                    // The label picks the feature to open. Any other label does nothing on click.
                    switch (opMainDetail.label)
                    {
                        case "music_player":
                            {
                                Hide();
                                musicPlayerScene.Show();
                            }
                            break;
                        case "echo_player":
                            {
                                Hide();
                                echoPlayerScene.Show();
                            }
                            break;
                        case "change_name":
                            {
                                LuaCtl.CallAsCoroutineAsync("SM_INPUTNAME", null, null, null)
                                    .ToObservable()
                                    .StartAsCoroutine();
                            }
                            break;
                    }
                });
            }
            else
            {
                if (isConfig)
                {
                    WindowSetting.setButtonOnClick(opButton.GetComponent<Button>(), WindowSetting.SePattern.Decide, () =>
                    {
                        // The buy-now window uses a fixed 89-unit icon, whatever icon_sz says.
                        ws.selectWindowState("BuyNow", "Buy Now!", "閉じる");
                        textWdlcnameJ.text = opMainDetail.nameJ;
                        textWdlcnameE.text = opMainDetail.nameE;
                        imageWdlcicon.sprite = opMainDetail.spriteIcon;
                        imageWdlcicon.GetComponent<RectTransform>().sizeDelta = new Vector2(89, 89);
                        textWdlcEx.text = opMainDetail.ex;
                        textShowShop.SetActive(true);
                        buttonWdlcshop.gameObject.SetActive(true);
                    });
                    // The window's shop button opens the shop, then switches the window to its
                    // Close state.
                    WindowSetting.setButtonOnClick(buttonWdlcshop, WindowSetting.SePattern.Decide, () =>
                    {
                        OpenShop();
                        ws.selectWindowState("Close", "", "閉じる");
                    });
                }
            }
        }
    }

    /// <summary>
    /// Turns every passive product into one button. Unlike extensions, a missing icon leaves the
    /// sprite null instead of throwing.
    /// </summary>
    public void UpdatePassives()
    {
        LuaTable list = (LuaTable)m.lua.luaState.getFunction("bcShop.getPassiveProductList").call();

        var productList = new List<PassiveProduct>(list.length());
        foreach (var pair in list)
        {
            var product = (LuaTable)pair.value;

            var productInfo = new PassiveProduct();
            // A missing rank reads as -1, which keeps the count text hidden.
            productInfo.rank        = product.GetIntValue("rank", -1);

            var productData = (LuaTable)product["pp"];
            productInfo.nameJ       = (string)productData.GetArrayValue("name", 1);
            productInfo.nameE       = (string)productData.GetArrayValue("name", 2);

            productInfo.ex          = (string)productData["ex_s"];

            Sprite productIcon;
            if (spriteUiMenu.TryGetValue((string)productData["icon"], out productIcon))
            {
                productInfo.spriteIcon  = productIcon;
            }
            productInfo.spriteIconSize = (float)(double)productData["icon_sz"];
            productInfo.isIconBlue  = (string)productData["icon_col"] == "blue";

            productList.Add(productInfo);
        }

        opSubCache.ReleaseAll();
        foreach (var opSubDetail in productList)
        {
            var opButton = opSubCache.Get();
            opButton.gameObject.SetActive(true);

            // Puts each word on its own line. For example, "Auto Scan" becomes "Auto\nScan".
            opButton.GetComponentInChildren<Text>("text_nameE").text = opSubDetail.nameE.Replace(" ", "\n");
            var icon = opButton.GetComponentInChildren<Image>("img_icon");
            icon.sprite = opSubDetail.spriteIcon;
            icon.GetComponent<RectTransform>().sizeDelta = new Vector2(opSubDetail.spriteIconSize, opSubDetail.spriteIconSize);
            icon.color = opSubDetail.isIconBlue ? colBlue : colWhite;

            var text = opButton.GetComponentInChildren<Text>("text_buynum");
            // The number is shown only for a rank above 0. For example, rank 3 shows "3", while 0
            // or -1 hides it.
            text.gameObject.SetActive(0 < opSubDetail.rank);
            text.text = opSubDetail.rank + "";

            // Opens the same window as the buy-now popup, but for information only.
            WindowSetting.setButtonOnClick(opButton.GetComponent<Button>(), WindowSetting.SePattern.Decide, () =>
            {
                ws.selectWindowState("BuyNow", "Product Detail", "OK", true);
                textWdlcnameJ.text = opSubDetail.nameJ;
                textWdlcnameE.text = opSubDetail.nameE;
                imageWdlcicon.sprite = opSubDetail.spriteIcon;
                // Scales the icon by 1.8. For example, an icon_sz of 50 is shown at 90.
                var size = opSubDetail.spriteIconSize * 1.8f;   // すこし大きく表示
                imageWdlcicon.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
                imageWdlcicon.color = opSubDetail.isIconBlue ? colBlue : colWhite;
                textWdlcEx.text = opSubDetail.ex;
                // The shop link is hidden because passives are not bought from this window.
                textShowShop.SetActive(false);
                buttonWdlcshop.gameObject.SetActive(false);
            });
        }
    }

    // エリア解放状況を更新
    private void UpdateAreaInfo()
    {
        // Layers, levels and areas are counted from 1 with inclusive bounds. A level counts as
        // cleared as soon as any one of its areas is cleared.
        for (int layer = 1; layer <= areaSelectScene.GetLayerCount(); layer++)
        {
            for (int level = 1; level <= areaSelectScene.GetLevelCount(layer); level++)
            {
                var isClear = false;
                for (int area = 1; area <= areaSelectScene.GetAreaCount(layer, level); area++)
                {
                    if (areaSelectScene.IsAreaCleared(layer, level, area))
                    {
                        isClear = true;
                        break;
                    }
                }
                // The image name is built from layer and level. For example, layer 2 and level 3
                // give "img_areabuy2-3".
                var levelImage = this.GetComponentInChildren<Image>(string.Format("img_areabuy{0}-{1}", layer, level));
                var col = levelImage.color;
                // Cleared levels are drawn at alpha 130/255 and others at 30/255, while the RGB is
                // kept.
                col.a = (isClear ? 130 : 30) / 255f;
                levelImage.color = col;
            }
        }
    }

    // 新商品
    public void UpdateShopNew()
    {
        // Reads shopScene, so it can run only after the shop overlap in PrepareAsync.
        childDict["shop_new"].gameObject.SetActive(shopScene.haveNewProduct);
    }
}
