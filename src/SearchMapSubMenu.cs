/*
 * Builds and runs an in-game sub menu that overlays the map or base camp screen: one instance is
 * loaded once through the scene controller, then kept and shown or hidden by activating its
 * GameObject. PrepareAsync waits for Lua to be ready, then wires the menu's page navigation,
 * retire dialog, external links, help toggles, effect shop buttons and backup controls. The
 * settings sliders write straight into the shared system save data, apply it at once and set a
 * dirty flag; the data is written to storage only when the option panel is disabled. The backup
 * buttons are kept in step with social login state by UpdateBackupWindow, which InitializeBackup
 * must assign before any login or logout handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SearchMapSubMenu : SceneBase {

    // サウンド設定系スライダー
    private Slider mSliderBgm;

    private Slider mSliderSe;

    private Slider mSliderMessage;

    private Slider mSliderMessageSe;

    /// <summary>
    /// Set by any settings slider change and cleared after the save that runs when the option panel
    /// is disabled, so many slider moves lead to a single save.
    /// </summary>
    private bool dirtySystemSaveData = false;

    // 汎用ウインドウ
    private WindowSetting ws;

    static SearchMapSubMenu instance_;

    public static SearchMapSubMenu instance {
        get {
            return instance_;
        }
        // Protected setter: only this class or a subclass can replace the shared instance.
        protected set {
            instance_ = value;
        }
    }

    public static SearchMapSubMenu GetInstance() {
        return instance;
    }

    public SearchMap searchMap {
        get;
        protected set;
    }

    /// <summary>
    /// If an instance already exists, it refreshes searchMap to the current SearchMap, hides the
    /// menu and passes it to the callback without loading anything. Otherwise it overlaps the
    /// "SearchMapSubMenu" scene and does the same once the scene arrives. Either way the menu
    /// starts inactive, so callers must activate it to show it.
    /// </summary>
    public static IEnumerator InitializeAsync(Action<SearchMapSubMenu> subMenu) {

        if(null != instance) {

            instance.searchMap = SearchMap.instance;
            instance.gameObject.SetActive(false);
            main.TryAction(subMenu, instance);

            yield break;
        }

        SceneBase subMenuScene = null;
        var sceneOffset = new SceneCtl.SceneOffset();
        // The same value sets both sort order and depth: with 10 the order-in-layer offset is the
        // base times 10 and the position is moved to z = -10.
        var offsetLayer = 10;
        sceneOffset.offsetOrderInLayer = SceneCtl.SceneOffset.offsetOrderInLayerBase * offsetLayer;
        sceneOffset.offsetPosition = new Vector3(0, 0, -1 * offsetLayer);
        yield return main.sceneCtl.Overlap(subMenuScene, "SearchMapSubMenu", null, null, sceneOffset).
            StartAsCoroutine((_subMenuScene) => {

            instance = (SearchMapSubMenu)_subMenuScene;
            instance.gameObject.SetActive(false);
            instance.searchMap = SearchMap.instance;
            main.TryAction(subMenu, instance);

        });
    }

    public override IEnumerator PrepareAsync() {
        // Polls once per frame; nothing below runs until isLuaInitialized is true.
        while(!m.isLuaInitialized) {
            yield return null;
        }

        searchMap = SearchMap.instance;

        // Read only to seed the sliders' starting values; the listeners write through m.instance
        // each time instead of through this local.
        var systemSaveData = m.instance.systemSaveData;

        this.ws = this.childDict["window"].GetComponent<WindowSetting>();
        ws.setWindowSetting();

        var nodeDetail = this.GetComponentInChildren<NodeRadio>("detail");

        // Two levels of back: on the "menu" page it hides the whole menu and shows whichever
        // screen exists underneath, SearchMap first, then BaseCampMainMenu; on any other page it
        // returns to "menu".
        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("backbutton"), WindowSetting.SePattern.Cancel, () => {
            if(nodeDetail.selectedChildName == "menu") {

                var subMenu = this.transform.root.GetComponent<SearchMapSubMenu>();
                subMenu.gameObject.SetActive(false);

                if (null != SearchMap.instance) {
                    SearchMap.instance.mInterface.Show();
                } else if(null != BaseCampMainMenu.instance) {
                    BaseCampMainMenu.instance.Show();
                }
            } else {
                nodeDetail.Select("menu");
                nodeDetail.GetComponent<Animator>().Play("On");
            }
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("header_menu"), WindowSetting.SePattern.Conf, () => {
            nodeDetail.Select("menu");
            nodeDetail.GetComponent<Animator>().Play("On");
        });

        var mainMenuButtonPrefix = "button_";

        // Each child whose name starts with "button_" opens the page named by the rest of its
        // name; for example "button_option" selects "option" and plays "On" on the Animator named
        // "option". Children without the prefix are skipped.
        foreach(Transform child in childDict["ContentMenu"]) {

            if(!child.name.StartsWith(mainMenuButtonPrefix)) {
                continue;
            }

            var buttonName = child.name.Substring(mainMenuButtonPrefix.Length);
            var animator = this.GetComponentInChildren<Animator>(buttonName);

            WindowSetting.setButtonOnClick(child.GetComponent<Button>(), WindowSetting.SePattern.Conf, () => {
                nodeDetail.Select(buttonName);
                animator.Play("On");
            });
        }

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_retire"), WindowSetting.SePattern.Conf, () => {
            main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object> {
                {"title", m.GetMessage("System", "GiveUpTitle")},
                {"message", m.GetMessage("System", "GiveUp")},
                {"ok", m.GetMessage("System", "GiveUpOk")},
                {"cancel", m.GetMessage("System", "GiveUpCancel")},
            }, (result) => {
                // Only the "ok" result ends the run through ApplyGameOver; any other result leaves
                // the game as it is.
                if(result.ToString() == "ok") {
                    searchMap.ApplyGameOver().StartAsCoroutine();
                }
            }).StartAsCoroutine();
        });

        mSliderBgm = this.childDict["SliderBgm"].GetComponent<Slider>();
        // The value is assigned before the listener is added, so loading the saved value neither
        // re-applies settings nor marks the data dirty.
        mSliderBgm.value = systemSaveData.volume.bgm;
        mSliderBgm.onValueChanged.AddListener((volume) => {
            m.instance.systemSaveData.volume.bgm = volume;
            m.instance.ApplySystemSettings();
            dirtySystemSaveData = true;
        });

        // The confirm sound plays once, when the pointer is released, rather than on every value
        // change while dragging.
        AddPointerUpEvent(mSliderBgm.gameObject, () => {
            main.seCtl.Play("se/system/decide");
        });

        mSliderSe = this.childDict["SliderSe"].GetComponent<Slider>();
        mSliderSe.value = systemSaveData.volume.se;
        mSliderSe.onValueChanged.AddListener((volume) => {
            m.instance.systemSaveData.volume.se = volume;
            m.instance.ApplySystemSettings();
            dirtySystemSaveData = true;
        });

        AddPointerUpEvent(mSliderSe.gameObject, () => {
            main.seCtl.Play("se/system/decide");

        });

        mSliderMessage = this.childDict["SliderMessage"].GetComponent<Slider>();
        mSliderMessage.value = systemSaveData.messageSpeed;
        mSliderMessage.onValueChanged.AddListener((speed) => {
            // The float slider value is truncated, so 2.7 is stored as message speed 2.
            m.instance.systemSaveData.messageSpeed = (int)speed;
            m.instance.ApplySystemSettings();
            dirtySystemSaveData = true;
        });

        AddPointerUpEvent(mSliderMessage.gameObject, () => {
            main.seCtl.Play("se/system/decide");
        });

        mSliderMessageSe = this.childDict["SliderMessageSe"].GetComponent<Slider>();
        // This slider acts as an on/off switch: true maps to 1 and false to 0, and any nonzero
        // value read back becomes true.
        mSliderMessageSe.value = systemSaveData.messageSe ? 1 : 0;

        mSliderMessageSe.onValueChanged.AddListener((onoff) => {
            m.instance.systemSaveData.messageSe = (onoff == 0 ? false : true);
            m.instance.ApplySystemSettings();
            dirtySystemSaveData = true;
        });

        AddPointerUpEvent(mSliderMessageSe.gameObject, () => {
            main.seCtl.Play("se/system/decide");
        });

        this.childDict["dialog_restore"].gameObject.SetActive(false);

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_hp"), WindowSetting.SePattern.Conf, () => {
            m.OpenOfficial().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_suzuri"), WindowSetting.SePattern.Conf, () => {
            OpenBrauser(m.urlGoods).StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_twitter"), WindowSetting.SePattern.Conf, () => {
            m.OpenTwitter().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_facebook"), WindowSetting.SePattern.Conf, () => {
            OpenBrauser(m.urlFacebook).StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_question"), WindowSetting.SePattern.Conf, () => {
            OpenBrauser(m.urlFaq).StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_contact"), WindowSetting.SePattern.Conf, () => {
            OpenBrauser(m.urlContact).StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_news"), WindowSetting.SePattern.Conf, () => {
            Debug.Log("<color=blue>レコード/「お知らせ」</color>");
            m.OpenNews().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_history"), WindowSetting.SePattern.Conf, () => {
            Adv.messageWindow.OpenBackLog();
        });

        // Each name selects a node, a button and a text by suffix, such as node_helpeasy,
        // button_helpeasy and text_helpeasy. The arrow text is chosen from the state before the
        // toggle, so closing an open node shows "▶" and opening a closed one shows "▼".
        var helpNames = new string[] { "easy", "base", "home", "area" };
        foreach(string helpName in helpNames) {
            var objNode = this.childDict["node_help" + helpName].gameObject;
            WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_help" + helpName), WindowSetting.SePattern.Conf, () => {
                this.GetComponentInChildren<Text>("text_help" + helpName).text = (objNode.activeSelf ? "▶" : "▼");
                objNode.SetActive(!objNode.activeSelf);
            });
        }

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_agreement"), WindowSetting.SePattern.Conf, () => {
            m.OpenAgreement().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_policy"), WindowSetting.SePattern.Conf, () => {
            m.OpenPolicy().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_commercial"), WindowSetting.SePattern.Conf, () => {
            m.OpenCommercial().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_licence"), WindowSetting.SePattern.Conf, () => {
            m.OpenLicense().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_credit"), WindowSetting.SePattern.Conf, () => {
            this.ws.selectWindowState("credit", "Credit", "閉じる", true);
            var textCredit = this.GetComponentInChildren<Text>("text_credit");
            textCredit.text = m.GetMessage("Help", "Credit");
        });

        // Saving is tied to the option panel being disabled, not to each slider change; the flag
        // check skips the save when nothing changed.
        childDict["option"].gameObject.OnDisableAsObservable().Subscribe(_ => {
            if(dirtySystemSaveData) {
                Debug.Log("Save SystemData.");
                m.instance.SaveSystemSaveData();
                dirtySystemSaveData = false;
            }
        });

        // Initialized before the effect buttons are wired, because both handlers reach
        // WindowEffectShop.instance.
        yield return WindowEffectShop.Initialize();

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_partyeffect"), WindowSetting.SePattern.Conf, () => {
            var partyEffectCtl = PartyEffectCtl.GetInstance();
            // The current party effect object is released while the shop is open and re-applied
            // once, through onHideOnce, when the shop hides.
            partyEffectCtl.ReleaseCurrentGameObject();

            var windowEffectShop = WindowEffectShop.instance;

            windowEffectShop.onHideOnce += () => {
                partyEffectCtl.Apply();
            };

            windowEffectShop.Show(WindowEffectShop.ProductType.Party);
        });

        WindowSetting.setButtonOnClick(this.GetComponentInChildren<Button>("button_toucheffect"), WindowSetting.SePattern.Conf, () => {
            WindowEffectShop.instance.Show(WindowEffectShop.ProductType.Touch);
        });

        this.InitializeBackup();
    }

    /// <summary>
    /// Runs on each re-activation of the menu. The retire dialog is shown only when a SearchMap
    /// exists and reports isRetirerable; for example, when opened from base camp with no SearchMap
    /// it stays hidden.
    /// </summary>
    void OnEnable() {
        // retireできる状況を渡す
        bool isRetirerable = false;
        if(null != SearchMap.instance) {
            isRetirerable = SearchMap.isRetirerable;
        }
        this.childDict["dialog_retire"].gameObject.SetActive(isRetirerable);
    }

    /// <summary>
    /// Reuses an existing EventTrigger or adds one, then appends a new entry; calling it twice on
    /// one object leaves two entries that both fire on release.
    /// </summary>
    private static void AddPointerUpEvent(GameObject gameObject, Action pointerUpAction) {
        var eventTrigger = gameObject.GetComponent<EventTrigger>();
        if(null == eventTrigger) {
            eventTrigger = gameObject.AddComponent<EventTrigger>();
        }

        var pointerUpEntry = new EventTrigger.Entry();
        pointerUpEntry.eventID = EventTriggerType.PointerUp;
        pointerUpEntry.callback.AddListener(data => {
            pointerUpAction();
        });
        eventTrigger.triggers.Add(pointerUpEntry);
    }

    /// <summary>
    /// Waits one frame before handing the URL to Application.OpenURL.
    /// </summary>
    private IEnumerator OpenBrauser(string url) {
        yield return null;
        Application.OpenURL(url);
    }

    private IEnumerator OpenUrl(string url) {
        yield return m.instance.OpenUrl(url);
    }

    /// <summary>
    /// Assigned in InitializeBackup and called after each login or logout, so InitializeBackup must
    /// run before those handlers can fire.
    /// </summary>
    private Action UpdateBackupWindow;

    private void InitializeBackup() {

        var buttonTwitterAuthorize = this.GetComponentInChildren<Button>("button_twitterAuthorize");
        var buttonTwitterDeauthorize = this.GetComponentInChildren<Button>("button_twitterDeauthorize");
        var buttonFacebookAuthorize = this.GetComponentInChildren<Button>("button_facebookAuthorize");
        var buttonFacebookDeauthorize = this.GetComponentInChildren<Button>("button_facebookDeauthorize");
        var buttonDoBackup = this.GetComponentInChildren<Button>("button_doBackup");

        UpdateBackupWindow = () => {

            var isTwitterLogined = TwitterCtl.instance.isLogined();
            var isFacebookLogined = FacebookCtl.instance.isLogined();
            var isLogined = isTwitterLogined || isFacebookLogined;

            // Each authorize button is usable only while its service is logged out and each
            // deauthorize button only while logged in; backup needs at least one login.
            buttonTwitterAuthorize.interactable = !isTwitterLogined;
            buttonTwitterDeauthorize.interactable = isTwitterLogined;
            buttonFacebookAuthorize.interactable = !isFacebookLogined;
            buttonFacebookDeauthorize.interactable = isFacebookLogined;
            buttonDoBackup.interactable = isLogined;
        };

        UpdateBackupWindow();

        WindowSetting.setButtonOnClick(buttonTwitterAuthorize, WindowSetting.SePattern.Conf, () => {
            // The event-system lock is popped on both success and error so it stays balanced, but
            // only success refreshes the buttons.
            main.LockEventSystem();
            var backupCtl = new BackupCtl();
            backupCtl.Login(TwitterCtl.instance).StartAsCoroutine((_) => {
                main.PopLockEventSystem();
                UpdateBackupWindow();
            }, (exception) => {
                main.PopLockEventSystem();
            });
        });

        WindowSetting.setButtonOnClick(buttonTwitterDeauthorize, WindowSetting.SePattern.Conf, () => {
            // LogOutAll is used here, so this button logs out of every service, not only the one
            // it belongs to.
            LogOut().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(buttonFacebookAuthorize, WindowSetting.SePattern.Conf, () => {
            main.LockEventSystem();
            var backupCtl = new BackupCtl();
            backupCtl.Login(FacebookCtl.instance).StartAsCoroutine((_) => {
                main.PopLockEventSystem();
                UpdateBackupWindow();
            }, (exception) => {
                main.PopLockEventSystem();
            });
        });

        WindowSetting.setButtonOnClick(buttonFacebookDeauthorize, WindowSetting.SePattern.Conf, () => {
            LogOut().StartAsCoroutine();
        });

        WindowSetting.setButtonOnClick(buttonDoBackup, WindowSetting.SePattern.Conf, () => {
            DoBackup().StartAsCoroutine();
        });
    }

    private IEnumerator LogOut() {
        yield return BackupCtl.LogOutAll();
        UpdateBackupWindow();
    }

    /// <summary>
    /// The event lock and busy indicator are held in using blocks, so they are released even on the
    /// early exit after a failed sign-in, which also skips the result dialog and leaves the window
    /// open.
    /// </summary>
    private IEnumerator DoBackup() {

        var message = "バックアップが終了しました";

        using(main.LockEventSystemHandle()) {
            using(main.nowBusy.Busy()) {
                var backupCtl = new BackupCtl();
                IAuthCtl authCtl = null;

                // When both services are logged in, Twitter is used.
                if(TwitterCtl.instance.isLogined()) {
                    authCtl = TwitterCtl.instance;

                } else if(FacebookCtl.instance.isLogined()) {
                    authCtl = FacebookCtl.instance;
                }

                yield return backupCtl.SignInFirebase(authCtl);

                if(backupCtl.result != BackupCtl.Result.Success) {
                    yield break;
                }

                // The message starts as the success text; any error replaces it with a generic
                // failure text, or with the exception's own message when its type is exactly
                // BackupException (a subclass still gets the generic text).
                yield return backupCtl.Backup().StartAsCoroutine((_) => { }, (exception) => {

                    message = "バックアップに失敗しました";

                    if(exception.GetType() == typeof(BackupCtl.BackupException)) {
                        message = exception.Message;
                    }
                });
            }

            // The busy scope has already ended here while the event lock is still held; after the
            // dialog is dismissed the window closes.
            yield return main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object> {
                {"title", "Backup"},
                {"message", message},
                {"ok", "OK"},
                {"cancel", string.Empty},
            }, (result) => { });

            this.ws.Close();
        }
    }
}
