/*
 * A ticket window scene that InitializeAsync overlays once and keeps hidden as a static instance,
 * switching a NodeRadio between four panels: confirm, not enough, got and consumed. Consume fills
 * each panel's texts and stores a per-panel open action in mOnOpenActionDict, then Show runs the
 * action for the chosen panel. ShowMovie and GetTicketAsync register only the Get panel to report
 * tickets from a rewarded ad or a direct grant. The close and background buttons run mOnOutRange,
 * which Show resets to Cancel and the Get and Consumed panels replace. Consume and Cancel results
 * reach the caller's callback through main.TryAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// チケット確認ウィンドウ
/// </summary>
public class WindowTicket : SceneBase {

    /// <summary>
    /// 消費アクションパラメータ
    /// </summary>
    public class Parameter {

        /// <summary>
        /// 消費する必要があるチケット数
        /// </summary>
        public int needTicket = 3;

        /// <summary>
        /// 消費可能パラメータ
        /// </summary>
        public ConfirmParameter confirm = new ConfirmParameter();

        /// <summary>
        /// 消費不可能時のパラメータ
        /// </summary>
        public NgParameter ng = new NgParameter();

        /// <summary>
        /// 消費成功時のパラメータ
        /// </summary>
        public ConsumeParameter consume = new ConsumeParameter();

        /// <summary>
        /// 消費完了ウィンドウを表示するかどうか
        /// </summary>
        public bool isShowConsumeWindow {
            get {
                // The consumed panel appears only when consume.title is non-empty; with the
                // default empty title a successful spend reports Consume at once.
                return !string.IsNullOrEmpty(consume.title);
            }
        }
    }

    /// <summary>
    /// 消費可能確認ウィンドウパラメーター
    /// </summary>
    public class ConfirmParameter {
        public string title = "Data Open";
        public string message = "要件";
        public string ok = "消費する";
    }

    /// <summary>
    /// 消費不可能ウィンドウパラメータ
    /// </summary>
    public class NgParameter {
        public string message;
        public string title = "Ticket Chance";
    }

    /// <summary>
    /// 消費完了ウィンドウパラメータ
    /// </summary>
    public class ConsumeParameter {
        /// <summary>
        /// The empty default keeps isShowConsumeWindow false unless the caller sets a title.
        /// </summary>
        public string title = string.Empty;
        public string message = "チケットを消費しました";
    }

    /// <summary>
    /// ウィンドウの表示タイプ
    /// </summary>
    private enum Type {
        Confirm,
        Ng,
        Get,
        Consumed
    }

    /// <summary>
    /// ウィンドウの結果
    /// </summary>
    public enum Result {
        Consume,
        Cancel
    }

    /// <summary>
    /// 表示パラメータ
    /// </summary>
    private Parameter param;

    /// <summary>
    /// 取得したチケット数
    /// </summary>
    private int getedTickets;

    /// <summary>
    /// ノードラジオ
    /// </summary>
    public NodeRadio mNodeRadio;

    /// <summary>
    /// ウィンドウタイトル
    /// </summary>
    public Text mTextTitle;

    /// <summary>
    /// ウィンドウ外タップ時
    /// </summary>
    private Action mOnOutRange;

    /// <summary>
    /// プレイヤー情報
    /// </summary>
    public SearchMapPlayerInfo playerInfo;

    /// <summary>
    /// 完了時コールバック
    /// </summary>
    private Action<Result> mCompAction;

    /// <summary>
    /// 各ウィンドウを開くときの処理
    /// </summary>
    private Dictionary<Type, Action> mOnOpenActionDict = new Dictionary<Type, Action>();

    /// <summary>
    /// インスタンス
    /// </summary>
    public static WindowTicket instance { 
        get; 
        protected set; 
    }

    /// <summary>
    /// ウィンドウ初期化
    /// </summary>
    public static IEnumerator InitializeAsync() {

        // 既に存在する場合は生成せず終了
        if (instance != null) {
            // A second call keeps the existing instance and overlays no second scene.
            yield break;
        }

        // シーン表示位置設定
        var sceneOffset = new SceneCtl.SceneOffset();
        // With layer 11, order in layer becomes offsetOrderInLayerBase times 11 and z becomes -11,
        // placing this window in front of lower layers.
        var offsetLayer = 11;
        sceneOffset.offsetOrderInLayer = SceneCtl.SceneOffset.offsetOrderInLayerBase * offsetLayer;
        sceneOffset.offsetPosition = new Vector3(0f, 0f, -1f * offsetLayer);

        // 重ね合わせでのシーン表示開始
        yield return main.sceneCtl.Overlap(null, "WindowTicket", null, null, sceneOffset)
            .StartAsCoroutine(
                (SceneBase scene) => {
                    instance = (WindowTicket)scene;
                    // The scene starts hidden; Show or GetTicketAsync activates it later.
                    instance.gameObject.SetActive(false);
                }
                );
    }

    /// <summary>
    /// 破棄時処理
    /// </summary>
    public override void Dispose() {
        // Clearing the static reference lets a later InitializeAsync overlay a fresh window.
        instance = null;
        base.Dispose();
    }

    /// <summary>
    /// シーン表示前処理
    /// </summary>
    public override IEnumerator PrepareAsync() {

        // ノードラジオ
        mNodeRadio = GetComponentInChildren<NodeRadio>("node_window");

        // ウィンドウタイトル
        mTextTitle = GetComponentInChildren<Text>("text_Wtitle");

        // クローズボタン
        WindowSetting.setButtonOnClick(
            GetComponentInChildren<Button>("button_Wclose"),
            WindowSetting.SePattern.Cancel,
            () => { mOnOutRange(); }
        );

        // 背景タップ
        WindowSetting.setButtonOnClick(
            GetComponentInChildren<Button>("button_Wbk"),
            WindowSetting.SePattern.Cancel,
            () => { mOnOutRange(); }
        );

        // Both buttons read mOnOutRange when clicked, not when wired, so they run whatever Show or
        // the last open action assigned.
        yield break;
    }

    /// <summary>
    /// ウインドウ表示
    /// </summary>
    public void Consume(Parameter param, Action<Result> compAction) {

        // パラメータが空の場合は作成
        if (param == null) {
            // Defaults apply, so a null parameter asks for 3 tickets.
            param = new Parameter();
        }

        // 作成
        this.param = param;
        mCompAction = compAction;
        // isCosumable and the count texts read this player info, so it is refreshed on every call.
        playerInfo = SearchMapPlayerInfo.instance;
        gameObject.SetActive(true);

        // 各ウィンドウ初期化
        InitializeConfirm();
        InitializeNg();
        // If the Get panel opens in this flow, its close returns to Confirm or Ng based on the
        // count after the tickets were added.
        InitializeGet(() => {
            if (isCosumable) {
                Show(Type.Confirm);
            } else {
                Show(Type.Ng);
            }
        });
        InitializeConsume();

        // チケットに余裕があればConfirmウィンドウ、余裕がなければ
        // Ngウィンドウを表示
        if (isCosumable) {
            Show(Type.Confirm);
        } else {
            Show(Type.Ng);
        }
    }

    /// <summary>
    /// チケットを消費可能かどうか
    /// </summary>
    private bool isCosumable {
        get {
            // For example, needing 3 while holding 2 gives false, so Ng opens and the held count
            // turns red.
            return param.needTicket <= playerInfo.ticket;
        }
    }

    /// <summary>
    /// 動画広告表示
    /// </summary>
    public void ShowMovie(int rewardTicketMin, int rewardTicketMax, Action<int> compAction = null) {

        // 作成
        param = new Parameter();
        playerInfo = SearchMapPlayerInfo.instance;
        InitializeGet(() => {
            // The window closes first, then the caller gets the ticket count from this ad.
            Close();
            main.TryAction(compAction, getedTickets);
        });

        // 広告再生
        ShowMovieInner(rewardTicketMin, rewardTicketMax);
    }

    /// <summary>
    /// 動画広告表示処理
    /// </summary>
    private void ShowMovieInner(int rewardTicketMin = -1, int rewardTicketMax = -1) {

        // 初期化
        getedTickets = 0;
        // getedTickets is reset before playback; only a Finished result awards tickets and opens
        // the Get panel, any other result leaves the window as it is.
        var movie = new UnityAdsMovie(result => {

            // 再生に成功したら
            if (result == UnityAdsMovie.Result.Finished) {
                // The amount comes from GetTicketByWatchMovie with the given range, is added to
                // the player, then shown by the Get panel.
                getedTickets = m.instance.GetTicketByWatchMovie(rewardTicketMin, rewardTicketMax);
                playerInfo.AddTicket(getedTickets);
                Show(Type.Get);
            }
        });
        movie.ShowRewardedAd();
    }

    /// <summary>
    /// チケット取得処理
    /// </summary>
    public IEnumerator GetTicketAsync(int ticket) {
        param = new Parameter();
        playerInfo = SearchMapPlayerInfo.instance;
        // Tickets are added before the panel opens, so the held count on the Get panel already
        // includes them.
        playerInfo.AddTicket(ticket);
        getedTickets = ticket;
        var isWait = true;
        gameObject.SetActive(true);
        InitializeGet(() => {
            Close();
            isWait = false;
        });
        Show(Type.Get);

        // ウィンドウ消去待機
        while (isWait) {
            // Waits one frame per loop until the Get button or a close or background tap clears
            // isWait.
            yield return null;
        }
    }

    /// <summary>
    /// 指定タイプのウィンドウを表示
    /// </summary>
    private void Show(Type type) {
        gameObject.SetActive(true);
        // Cancel is set before the open action so the Get and Consumed panels can override it,
        // while Confirm and Ng keep it.
        mOnOutRange = Cancel;
        Action openAction;
        // A type with no registered action only activates the object; ShowMovie and GetTicketAsync
        // register only Get.
        if (mOnOpenActionDict.TryGetValue(type, out openAction)) {
            openAction();
        }
    }

    /// <summary>
    /// 設定したコールバックメソッドにConsumeを通知する
    /// </summary>
    private void Consume() {
        // Reports Consume, then hides the window.
        main.TryAction(mCompAction, Result.Consume);
        Close();
    }

    /// <summary>
    /// 設定したコールバックメソッドにCancelを通知する
    /// </summary>
    private void Cancel() {
        main.TryAction(mCompAction, Result.Cancel);
        Close();
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// </summary>
    private void Close() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Confirm画面を初期化
    /// </summary>
    private void InitializeConfirm() {

        // 作成
        var p = param.confirm;
        // These texts are set once per Consume call, not each time the panel opens.
        GetComponentInChildren<Text>("text_Wuseexp").text = p.message;
        GetComponentInChildren<Text>("text_Wusebuttonexp").text = p.ok;

        // OKボタン
        WindowSetting.setButtonOnClick(
            GetComponentInChildren<Button>("button_Wuse"),
            WindowSetting.SePattern.Decide,
            () => {

                // 消費可能なチケットがあれば消費
                if (isCosumable) {
                    // The count is checked again at click time; if it allows, the Lua function
                    // plConsumeTicket is called with the required count.
                    var lua = m.lua.luaState;
                    var consumeTicket = lua.getFunction("plConsumeTicket");
                    consumeTicket.call(param.needTicket);

                    // 消費完了ウィンドウを表示しないなら
                    if (!param.isShowConsumeWindow) {
                        // With no consumed panel, Consume is reported right away.
                        Consume();
                        return;
                    }
                    // The Consumed panel reports Consume only when dismissed through its out-range
                    // action.
                    Show(Type.Consumed);
                    return;
                }
                // If the count no longer allows the spend, the Ng panel opens instead.
                Show(Type.Ng);
            }
        );

        // キャンセルボタン
        WindowSetting.setButtonOnClick(
            GetComponentInChildren<Button>("button_Wuseclose"),
            WindowSetting.SePattern.Cancel,
            () => { Cancel(); }
        );

        // 開くとき
        mOnOpenActionDict[Type.Confirm] = () => {
            mNodeRadio.Select("window_ticketuse");
            mTextTitle.text = p.title;
            // Counts refresh on every open, so returning from the Get panel shows the updated
            // total.
            GetComponentInChildren<Text>("text_Wusenownum").text = GetPlayerTicketString();
            GetComponentInChildren<Text>("text_Wuserequirenum").text = GetNeedTicketString();
        };
    }

    /// <summary>
    /// プレイヤーの所持数の文字列を取得
    /// </summary>
    private string GetPlayerTicketString() {
        var s = playerInfo.ticket.ToString();
        if (!isCosumable) {
            // Unity rich-text markup paints the held count red when it is below the requirement.
            s = string.Format("<color=red>{0}</color>", s);
        }
        return s;
    }

    /// <summary>
    /// 必要なチケット数の文字列を取得
    /// </summary>
    private string GetNeedTicketString() {
        return param.needTicket.ToString();
    }

    /// <summary>
    /// 消費不可能画面を初期化
    /// </summary>
    private void InitializeNg() {

        // 作成
        var p = param.ng;
        var message = p.message;
        if (string.IsNullOrEmpty(message)) {
            // An empty caller message falls back to the NotEnoughTicket text from m.GetMessage.
            message = m.GetMessage("Ticket", "NotEnoughTicket");
        }
        GetComponentInChildren<Text>("text_wngexp").text = message;
        // The required count is written once per Consume call.
        GetComponentInChildren<Text>("text_Wngrequirenum").text = param.needTicket.ToString();

        // 閉じるボタン
        WindowSetting.setButtonOnClick(
            GetComponentInChildren<Button>("button_Wngclose"),
            WindowSetting.SePattern.Cancel,
            () => { Cancel(); }
        );

        // 開くとき
        mOnOpenActionDict[Type.Ng] = () => {
            mNodeRadio.Select("window_ticketng");
            mTextTitle.text = p.title;
            GetComponentInChildren<Text>("text_Wngnownum").text = GetPlayerTicketString();
        };
    }

    /// <summary>
    /// 取得画面を初期化
    /// </summary>
    private void InitializeGet(Action actionClose) {

        // 取得ボタン
        WindowSetting.setButtonOnClick(
            GetComponentInChildren<Button>("button_Wget"),
            WindowSetting.SePattern.Conf,
            () => {
                // actionClose depends on the caller: returning to Confirm or Ng, reporting the ad
                // reward, or ending the GetTicketAsync wait.
                actionClose();
            }
        );

        // 開くとき
        mOnOpenActionDict[Type.Get] = () => {
            mNodeRadio.Select("window_ticketget");
            mTextTitle.text = "Ticket Get!";
            // The close and background buttons also run actionClose, so dismissing this panel
            // never reports Cancel.
            mOnOutRange = actionClose;
            GetComponentInChildren<Text>("text_Wgetnum").text = getedTickets.ToString();
            GetComponentInChildren<Text>("text_Wgetnownum").text = playerInfo.ticket.ToString();
        };
    }

    /// <summary>
    /// 消費完了画面を初期化
    /// </summary>
    private void InitializeConsume() {

        // 作成
        var p = param.consume;

        // メッセージ
        GetComponentInChildren<Text>("text_Wokexp").text = p.message;

        // 開くとき
        mOnOpenActionDict[Type.Consumed] = () => {
            mNodeRadio.Select("window_ticketok");
            mTextTitle.text = p.title;
            // Dismissing the consumed panel reports Consume, since the tickets are already spent.
            mOnOutRange = () => { Consume(); };
        };
    }
}
