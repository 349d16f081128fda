/*
 * Drives the search-map carried-item window. Initialize waits for Lua, takes or loads the UI
 * sprite sheet, readies the item prefab cache, wires the close buttons and builds the list.
 * OnEnable repeats the setup and the rebuild once sprites exist. Items come from the Lua table
 * localFlag.itemList, the selection from localFlag.item, and the limit from
 * SearchMapPlayerInfo.itemMax. Holding more items than the limit puts the window in over-limit
 * mode: the close buttons are hidden, an information panel is shown, and picking a non-important
 * item asks to discard it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SLua;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UnityEngine.UI;


public class SearchMapItemList : RootObjectBase
{
	public SpriteDictionary spriteUiData0;

	/** アイテム名 */
	Text textCurrentItemName;

	/** ゴミ箱ボタン */
	private Button buttonTrash;

	/** 閉じるボタン（フッター） */
	Button buttonClose;

	/** 閉じるボタン（ヘッダー） */
	Button buttonCloseHeader;

	/** サイズオーバーフラグ */
	bool isOverLimit;

	/** ルアー側フラグ保持用 */
	SLua.LuaTable luaLocalFlag;

	/** アイテムリスト */
	SLua.LuaTable luaItemList;

	/** プレイヤー情報 */
	SearchMapPlayerInfo playerInfo;

	/** 最大登録数 */
	int itemMax = 6;

	readonly string noneMessage = "---";

	PrefabCache itemCache = new PrefabCache();

	bool isInitializing;

	bool isOpenDialog;


	public SearchMapItemList()
	{
	}

	public IEnumerator Initialize()
	{
		// Yields one frame at a time until Lua is ready, because every later step reads Lua
		// tables.
		while( !m.isLuaInitialized )
		{
			yield return null;
		}

		if(SearchMapScenes.Data.SearchMapData.instance != null)
		{
			this.spriteUiData0 = SearchMapScenes.Data.SearchMapData.instance.spriteUiData0;
		}
		else
		{
			// デバッグ
			yield return this.SetDummy();
		}

		// A sheet loaded here is owned here, so its disposal is registered on onDispose. A sheet
		// taken from SearchMapData is not disposed by this object.
		if(this.spriteUiData0 == null)
		{
			this.spriteUiData0 = new SpriteDictionary();
			yield return this.spriteUiData0.LoadAssetBundleSubAssetsAsync(
				"SearchMap/Common",
				"ui_data0.png"
			);
			this.onDispose += ()=>{
				this.spriteUiData0.Dispose();
				this.spriteUiData0 = null;
			};
		}

		// The cache must be built before UpdateItemList calls Get on it.
		this.itemCache.InitializeFromChildlens(this.childDict["grid_root"], 0);

		// Held true around the rebuild so that switching on the selected toggle from code neither
		// closes the window nor opens the discard dialog, and its sounds are muted.
		this.isInitializing = true;

		// アクションボタンセットアップ
		this.SetupActionButtons();

		this.UpdateItemList();

		this.isInitializing = false;
	}

	IEnumerator SetDummy()
	{
		// Replaces localFlag.itemList with an empty table, then adds nine entries one after
		// another through the Lua SMIT_GET call. That is more than the default limit of six.
		LuaTable luaLocalFlag = m.lua.luaState.getTable("localFlag");
		luaLocalFlag["itemList"] = new LuaTable(m.lua.luaState);

		yield return this.AddDummyItem("きのこ", "d000_BTN-010", true);
		yield return this.AddDummyItem("岩", "d000_EVR-003");
		yield return this.AddDummyItem("１２３４５６", "d000_EVR-003");
		yield return this.AddDummyItem("１２３４５６７", "d000_BTN-010", true);
		yield return this.AddDummyItem("１２３４５６７８", "d000_EVR-003");
		yield return this.AddDummyItem("１２３４５６７８９", "d000_EVR-003");
		yield return this.AddDummyItem("１２３４５６７８９０", "d000_EVR-003");
		yield return this.AddDummyItem("１２３４５６７８９０", "d000_EVR-003");
		yield return this.AddDummyItem("１２３４５６７８９０", "d000_EVR-003");
	}

	IEnumerator AddDummyItem(string name, string icon, bool important = false)
	{
		yield return LuaCtl.CallAsCoroutineAsync("SMIT_GET", name, icon, important);
	}

	private void SetupActionButtons()
	{
		// The trash button field is never assigned, so this runs on every enable and reads the
		// list and the carry limit afresh.
		if(this.parentRootObject == null || this.buttonTrash != null)
		{
			return;
		}

		this.playerInfo = SearchMapPlayerInfo.GetInstance();
		this.itemMax = (int)this.playerInfo.itemMax;

		this.luaLocalFlag = m.lua.luaState.getTable("localFlag");
		this.luaItemList = (LuaTable)this.luaLocalFlag["itemList"];

		// Over limit means strictly more items than itemMax. With itemMax 6, seven items are over
		// and six are not.
		this.isOverLimit = this.itemMax < this.luaItemList.length();

		this.buttonClose = this.parentRootObject.GetComponentInChildren<Button>("button_Wfooterclose");
		this.buttonCloseHeader = this.parentRootObject.GetComponentInChildren<Button>("button_Wclose");

		WindowSetting.setButtonOnClick(this.buttonClose, WindowSetting.SePattern.Cancel, () => {
			this.Close();
		});

		WindowSetting.setButtonOnClick(this.buttonCloseHeader, WindowSetting.SePattern.Cancel, () => {
			this.Close();
		});

		// The confirm sound plays on every setup pass made while over the limit.
		if(this.isOverLimit)
		{
			WindowSetting.PlaySe(WindowSetting.SePattern.Conf);
		}
	}

	private void Close()
	{
		this.parentRootObject.gameObject.SetActive(false);
		return;
	}

	private void OnEnable()
	{
		// Sprites are missing until Initialize has run, and Initialize does its own setup and
		// rebuild. This pass is skipped until then.
		if(this.spriteUiData0 == null)
		{
			return;
		}

		this.isInitializing = true;

		// アクションボタンセットアップ
		this.SetupActionButtons();

		// リストアップデート
		this.UpdateItemList();

		this.isInitializing = false;
	}

	/// <summary>
	/// アイテムリスト更新
	/// </summary>
	private void UpdateItemList()
	{
		if(this.parentRootObject == null)
		{
			return;
		}

		// All prefabs go back to the cache first, then one is taken per held item and one per
		// empty slot.
		this.itemCache.ReleaseAll();

		// 持ちアイテム
		int itemCount = 0;
		
		Toggle selectedItem = null;
		List<Toggle> toggles = new List<Toggle>();
		int selectedIndex = -1;
		foreach(LuaTable.TablePair pair in this.luaItemList)
		{
			itemCount++;

			// Lua table keys arrive as double, hence the double-then-int cast.
			int index = (int)(double)pair.key;
			LuaTable luaItem = (LuaTable)pair.value;
			bool isOn;
			Toggle toggle = this.SetPrefabItem(index, luaItem, out isOn);
			toggles.Add(toggle);
			if(isOn)
			{
				selectedItem = toggle;
				// This is the 1-based position in iteration order, because itemCount was already
				// incremented. The scroll calculation below uses it.
				selectedIndex = itemCount;
			}
		}
		
		// からっぽのアイテム枠
		for(int i = itemCount ; i < this.itemMax ; ++i)
		{
			PrefabRootObject item = this.itemCache.Get();
			item.gameObject.SetActive(true);

			Text textName = item.GetComponentInChildren<Text>("text_name");
			Image imageIcon = item.GetComponentInChildren<Image>("img_icon");
			Button btnTrash = item.GetComponentInChildren<Button>("button_trash");
			Toggle tgl = item.GetComponent<Toggle>();
			tgl.interactable = false;

			textName.text = this.noneMessage;
			imageIcon.enabled = false;
			btnTrash.gameObject.SetActive(false);
		}

		if(0 <= selectedIndex)
		{
			// 選択中をスクロール範囲内に
			Observable.NextFrame().Subscribe(_=>{
				int itemCountMax = Mathf.Max(itemCount, this.itemMax);
				ScrollRect scrollRect = this.parentRootObject.GetComponentInChildren<ScrollRect>("Scroll View");
				float viewHeight = scrollRect.viewport.rect.height;
				float contentHeight = scrollRect.content.sizeDelta.y;
				float visibleCount = itemCountMax * viewHeight / contentHeight;
				float scrollValue = 0f;
				if((int)visibleCount < selectedIndex)
				{
					scrollValue = (selectedIndex - visibleCount) / (itemCountMax - visibleCount);
				}
			    scrollRect.verticalNormalizedPosition = 1.0f - scrollValue;
			});
		}

		// 効果音なし切り替え
		if(this.isInitializing)
		{
			// Sound is muted only while initializing and is turned back on below in every case.
			WindowSetting.isPlaySe = false;
		}

		// 持ち物の選択切り替え
		if(selectedItem != null)
		{
			selectedItem.isOn = true;
		}
		else
		{
			// When no item matches localFlag.item, all toggles are turned off so no reused toggle
			// keeps an old selection.
			ToggleGroup grid = this.GetComponentInChildren<ToggleGroup>("grid_root");
			grid.SetAllTogglesOff();
		}

		// 効果音切り替え
		WindowSetting.isPlaySe = true;

		string text = itemCount.ToString();
		if(this.isOverLimit)
		{
			// For example, seven items over a limit of six shows "<color=orange>7</color>/6".
			text = "<color=orange>" + text + "</color>";
		}
		
		this.parentRootObject.GetComponentInChildren<Text>("text_itemcount").text = text + "/" + this.itemMax.ToString();

		//----------------------------
		// サイズオーバー時かフッターのアクションボタン
		//----------------------------
		this.parentRootObject.childDict["infomation"].gameObject.SetActive(this.isOverLimit);
		// While over the limit only the information panel is shown. The window then closes through
		// a confirmed discard.
		this.buttonClose.gameObject.SetActive(!this.isOverLimit);
		this.buttonCloseHeader.gameObject.SetActive(!this.isOverLimit);
	}

	private Toggle SetPrefabItem(int index, LuaTable luaItem, out bool outIsOn)
	{
		// 現在選択中のアイテム
		LuaTable currentItem;
		// Read from Lua on every call and compared with each list entry below, so the selection
		// follows localFlag.item.
		currentItem = (LuaTable)this.luaLocalFlag["item"];

		// プレハブオブジェクトを生成
		PrefabRootObject item = this.itemCache.Get();
		item.gameObject.SetActive(true);

		// 画像の設定
		Text textName = item.GetComponentInChildren<Text>("text_name");
		Image imageIcon = item.GetComponentInChildren<Image>("img_icon");
		Button buttonTrash = item.GetComponentInChildren<Button>("button_trash");
		Toggle toggle = item.GetComponent<Toggle>();

		outIsOn = (LuaVar)luaItem == (LuaVar)currentItem;

		// アイテム名
		string itemName = (string)luaItem["name"];

		// 重要なアイテム
		bool isImportant = luaItem["important"] != null;

		// アイコン
		string iconName = (string)luaItem["icon"];

		// アイテム名設定
		textName.text = itemName;

		// アイコン設定
		Sprite sprite;
		if(this.spriteUiData0.TryGetValue(iconName, out sprite))
		{
			imageIcon.enabled = true;
			imageIcon.sprite = sprite;
		}

		// イベントアイテムかどうか
		bool isEventItem = false;

		// ゴミ箱ボタン（イベントアイテムと重要なアイテムには出さない）
		bool showTrash = !isEventItem && !isImportant;
		buttonTrash.gameObject.SetActive(showTrash);

		// 選択可否
		toggle.interactable = !isEventItem;

		// トグル タップされた
		WindowSetting.setToggleOnClick(toggle, WindowSetting.SePattern.None, (bool isOn) => {
			// 常にONのみ
			if(!isOn)
			{
				return;
			}
			
			// ルアー側のフラグ更新
			this.luaLocalFlag["item"] = luaItem;
			
			// データマップに反映
			this.UpdateSearchMapMenuItem();

			WindowSetting.SePattern sePattern = WindowSetting.SePattern.Decide;
			if(this.isInitializing == false && this.isOpenDialog == false)
			{
				if(this.isOverLimit == false)
				{
					// The event system is locked until the deferred close runs, which blocks taps
					// during that frame.
					main.LockEventSystem();
					Observable.NextFrame().Subscribe(_=>{
						main.PopLockEventSystem();
						this.Close();
					});
				}
				else
				{
					// 重要じゃないものなら削除確認
					if(!isImportant)
					{
						sePattern = WindowSetting.SePattern.Conf;

						// 破棄確認
						this.OpenTrashDialog(itemName);
					}
				}
			}

			WindowSetting.PlaySe(sePattern);
		});

		// ゴミ箱ボタン
		WindowSetting.setButtonOnClick(buttonTrash, WindowSetting.SePattern.Conf, () => {
			// The dialog opens before the toggle is set, so isOpenDialog is already true if the
			// toggle handler runs, and it will neither close the window nor open a second dialog.
			// Over the limit, an unselected item only gets selected here, and selecting it opens
			// the dialog through the toggle handler.
			if(this.isOverLimit == false || toggle.isOn)
			{
				// 破棄確認
				this.OpenTrashDialog(itemName);
			}

			// 選択状態にする
			toggle.isOn = true;
		});

		return toggle;
	}

	private void OpenTrashDialog(string itemName)
	{
		// Set before the dialog opens and cleared in its callback whatever the answer, including a
		// cancel.
		this.isOpenDialog = true;

		var dialogParams = new System.Collections.Generic.Dictionary<string, object>();
		dialogParams.Add("title", "Trash");
		dialogParams.Add("message", "「" + itemName + "」を破棄します\nよろしいですか？");
		dialogParams.Add("ok", "はい");
		dialogParams.Add("cancel", "いいえ");
		dialogParams.Add("close_enable", true);
		// On "ok" the current item is discarded, and when over the limit the window then closes.
		main.sceneCtl.Dialog("DialogCommon", dialogParams, (object result)=>{
			if((string)result == "ok")
			{
				this.Trash();

				if(this.isOverLimit)
				{
					this.Close();
				}
			}

			this.isOpenDialog = false;
		})
		.ToObservable()
		.StartAsCoroutine();
	}

	/// <summary>
	/// 現在選択中のアイテムを破棄する
	/// </summary>
	private void Trash()
	{
		// 現在を破棄
		m.lua.luaState.getFunction("SMIT_RELEASE").call();

		// オーバー中なら読んでもらい済としてそのままにしておく
		if(!this.isOverLimit)
		{
			// アイテムリストの更新（強制更新）
			this.UpdateItemList();
		}
	}

	/// <summary>
	/// サーチマップメニュー側のアイテム先を変更する
	/// </summary>
	private void UpdateSearchMapMenuItem()
	{
		// リストビューで更新する
		LuaBind.SmUiDirtyUpdateItem();
	}

	private class Item
	{
		public string name;
		public string iconName;
		public PrefabRootObject prefab;
	}
}
