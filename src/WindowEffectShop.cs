/*
 * Runs a shop window where the player buys party and touch effect packs with tickets, then picks
 * one effect from a bought pack or the default. Each effect type gets a ProductCtl, which holds
 * one Product per pack entry. Product toggles report the chosen prefab name to
 * ProductCtl.OnValueChanged. That calls the handler PrepareAsync installs, which marks system save
 * data dirty and applies the effect through PartyEffectCtl or TouchEffectCtl. Purchase state and
 * ticket prices come from Lua, so PrepareAsync waits for Lua before building anything. Show picks
 * and refreshes the visible page; Hide releases the preview, saves dirty system data and runs a
 * one-shot callback.
 */
#pragma warning disable 0168
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// エフェクトセレクトウィンドウ
/// </summary>
public class WindowEffectShop : SceneBase
{
	/// <summary>
	/// プロダクト定義
	/// </summary>
	private readonly Node2Product[] partyProductList = new Node2Product[] {

		new Node2Product
		{
			// nodeName finds a child RootObjectBase under the ProductCtl root. prefabNames[i] is
			// bound to toggle_effect(i+1) under that node. The entry's own position in this array
			// picks its Lua price row: index 0 reads row 1.
			nodeName = "node_package1",
			productId = "com.brimetro.ikaitanbouki.party1",
			prefabNames = new string[]{
																 "effect/partyeffect/ep_takodumedori000",
																 "effect/partyeffect/ep_botkun000",
																 "effect/partyeffect/ep_onion000"
																}
		},

	};

	/// <summary>
	/// Same layout as partyProductList, but prices are read from the touchEffect Lua table.
	/// </summary>
	private readonly Node2Product[] touchProductList = new Node2Product[] {

		new Node2Product
		{
			nodeName = "node_package1",
			productId = "com.brimetro.ikaitanbouki.touch1",
			prefabNames = new string[]{
																 "effect/toucheffect/et_takodumedori000",
																 "effect/toucheffect/et_botkun000",
																 "effect/toucheffect/et_onion000"
																}
		}

	};

	/// <summary>
	/// Show reads the title from here by type, so every ProductType shown must have an entry.
	/// </summary>
	private readonly Dictionary<ProductType, string> type2WindowTitleDict = new Dictionary<ProductType, string>()
	{
		{ProductType.Party, "Party Effect"},
		{ProductType.Touch, "Touch Effect"}
	};

	/// <summary>
	/// Filled in PrepareAsync and read by Show, so Show must run only after preparation has
	/// finished.
	/// </summary>
	private readonly Dictionary<ProductType, ProductCtl> type2ProductCtlDict = new Dictionary<ProductType, ProductCtl>();

	WindowSetting ws = null;
	NodeRadio nodeRadioProductType = null;

	/// <summary>
	/// Assigned in PrepareAsync. It sets the preview button label and starts or stops the party
	/// preview according to showPartyEffect.
	/// </summary>
	Action UpdateExampleButton = null;

	ProductCtl partyProductCtl = null;
	ProductCtl touchProductCtl = null;

	// エフェクトのサンプルを光らせるか
	bool showPartyEffect = false;

	// エフェクトのサンプルを置くObject
	ParticleSystem dummyParticle;

	// レイヤーを指定するさいのレンダラー
	Renderer dummyRenderer;

	// システムのセーブデータに変更が起きたか
	bool dirtySystemSaveData = false;

	/// <summary>
	/// Hide invokes this and then clears it, so each assignment fires at most once.
	/// </summary>
	public Action onHideOnce;

	public enum ProductType
	{
		Party,
		Touch
	}

	private class Node2Product
	{
		/// <summary>
		/// WindowEffectShopにおける、product.rootパス
		/// </summary>
		public string nodeName = null;

		/// <summary>
		/// 課金識別ID
		/// </summary>
		public string productId = null;

		/// <summary>
		/// Resourcesパスを含んだ、Prefabの名称リスト
		/// １エフェクトが購入されると、すべてのエフェクトが利用可能になる
		/// </summary>
		public string[] prefabNames = null;
	}

	/// <summary>
	/// Holds the current selection for one effect type, where null or empty means the default
	/// effect. It passes toggle picks to onValueChanged and repaints toggles and purchase state in
	/// Update.
	/// </summary>
	private class ProductCtl
	{
		public RootObjectBase root { get; protected set; }

		public ProductType productType { get; protected set; }

		public string current = null;

		private UnityEngine.UI.Toggle toggleDefault = null;

		private List<Product> productList = new List<Product>();

		internal Action<string> onValueChanged;

		/// <summary>
		/// Product i is created from node2ProductList[i], and that i later selects the Lua price
		/// row. The default toggle reports null, which ChangePartyEffect and TouchEffectCtl receive
		/// as the default.
		/// </summary>
		public ProductCtl(ProductType productType, RootObjectBase root, Node2Product[] node2ProductList)
		{
			this.root = root;
			this.productType = productType;

			// デフォルトエフェクト定義
			this.toggleDefault = root.GetComponentInChildren<Toggle>("toggle_default");

			WindowSetting.setToggleOnClick(this.toggleDefault, WindowSetting.SePattern.Conf,
				(onoff) =>
				{
					// Only the toggle being turned on reports. The toggle turning off at the same
					// moment does not send a second change.
					if (onoff) OnValueChanged(null);
				});

			// 課金品定義
			for (int i=0; i < node2ProductList.Length; i++)
			{
				var node2product = node2ProductList[i];
				this.productList.Add(new Product(this, i, node2product));
			}

			// チケット所持数
			var playerInfo = SearchMapPlayerInfo.GetInstance();
			// AddTo ties the ticket subscription to the root GameObject, so the text stops
			// updating once that object is destroyed.
			playerInfo.ticket.Subscribe(
				ticket =>
				{
					root.GetComponentInChildren<UnityEngine.UI.Text>("text_haveticket").text = "x " + ticket;
				})
			.AddTo(root.gameObject);
		}

		/// <summary>
		/// Also called from Product's toggles, which the nested class can reach despite private.
		/// current is stored before the handler runs, so the handler can read it back.
		/// </summary>
		private void OnValueChanged(string prefabName)
		{
			this.current = prefabName;
			this.onValueChanged?.Invoke(this.current);
		}

		/// <summary>
		/// The default toggle is on exactly when current is null or empty. Each Product then turns
		/// on its own toggle for current, if that pack is bought.
		/// </summary>
		public void Update()
		{
			this.toggleDefault.isOn = string.IsNullOrEmpty(current);

			foreach (var product in this.productList)
			{
				product.Update();
			}
		}

		/// <summary>
		/// カレントをデフォルトにする
		/// </summary>
		public void SetDefault()
		{
			this.current = null;
			Update();
		}

		/// <summary>
		/// カレントへの登録
		/// </summary>
		public void Set(string prefabName)
		{
			// Starts from the default so that an unbought prefab, or one belonging to the other
			// effect type, falls back to default. Set itself never calls onValueChanged.
			this.current = null;

			// 使用可能エフェクト限定
			// 違うアイテムのエフェクトかもしれないので。
			if (this.IsUsable(prefabName))
			{
				this.current = prefabName;
			}

			Update();
		}

		/// <summary>
		/// prefabのエフェクトは、購入済みか
		/// </summary>
		public bool IsUsable(string prefabName)
		{
			// True only if some bought pack lists this exact name. A null name, or a name from the
			// other effect type, gives false.
			return this.productList.Any(product => product.IsUsable(prefabName));
		}

		/// <summary>
		/// デフォルトでも、1つでも購入済みのエフェクトが存在していたら、
		/// エフェクトの試しは、true
		/// </summary>
		public bool IsContentSelectable()
		{
			// True when at least one pack is bought. ChangePartyEffect uses this to decide whether
			// the placeholder particle stays visible.
			return this.productList.Any(product => product.IsUsable());
		}

		/// <summary>
		/// index番目の商品購入に必要なチケット数を定義mから取得
		/// </summary>
		private int GetProductTicketCount(int index)
		{
			// Reads the row for this product from purchaseTable.partyEffect or
			// purchaseTable.touchEffect and returns its "ticket" field, with -1 passed as the
			// fallback.
			SLua.LuaTable tb = null;

			if (this.productType == ProductType.Party)
			{
				tb = m.lua.luaState.getTable("purchaseTable.partyEffect");
			}
			else
			{
				tb = m.lua.luaState.getTable("purchaseTable.touchEffect");
			}

			// Lua tables are 1-based, so product index 0 reads tb[1].
			var list_tb = (SLua.LuaTable)tb[index + 1];
			return list_tb.GetIntValue("ticket", -1);
		}

		/// <summary>
		/// 課金品
		/// </summary>
		private class Product
		{
			/// <summary>
			/// The pack node found by nodeName under the ProductCtl root. It holds the buy button,
			/// the purchase-state radio, the price text and the effect toggles.
			/// </summary>
			public RootObjectBase root = null;

			private NodeRadio nodeRadioPurchaseState = null;

			private Button mButtonBuy = null;

			private List<Toggle> toggleList = new List<Toggle>();

			public ProductCtl productCtl { get; protected set; }

			public Node2Product node2product { get; protected set; }

			public string productId { get { return this.node2product.productId; } }

			public int index { get; protected set; }

			/// <summary>
			/// The buy button starts PurchaseAsync as a coroutine. Toggles are then bound in the
			/// order of their number suffix.
			/// </summary>
			public Product(ProductCtl productCtl, int productIndex, Node2Product node2product)
			{
				this.productCtl = productCtl;
				this.index = productIndex;
				this.node2product = node2product;

				this.root = productCtl.root.GetComponentInChildren<RootObjectBase>(node2product.nodeName);
				this.nodeRadioPurchaseState = root.GetComponent<NodeRadio>();
				this.mButtonBuy = root.GetComponentInChildren<Button>("button_buyeffect");

				WindowSetting.setButtonOnClick(this.mButtonBuy, WindowSetting.SePattern.Decide,
					() =>
					{
						this.PurchaseAsync().ToObservable().StartAsCoroutine();
					});

				var dict = root.GetComponentDict<UnityEngine.UI.Toggle>();

				int eft_i = 1;
				Toggle toggle = null;

				// Scans toggle_effect1, toggle_effect2 and so on until a name is missing, so the
				// scene decides the count. With three toggles it binds 1, 2 and 3 and stops at
				// toggle_effect4.
				while (dict.TryGetValue(@"toggle_effect" + eft_i, out toggle))
				{
					this.EntryProduct(toggle, eft_i);
					eft_i++;
				}
			}

			/// <summary>
			/// 画面にあるトグルから、plIsPurachasedされたら、選択可能にする
			/// </summary>
			private void EntryProduct(Toggle toggle, int index)
			{
				this.toggleList.Add(toggle);

				// チェック状態のままだったら、チェック変更しない。
				WindowSetting.setToggleOnClick(toggle, WindowSetting.SePattern.Conf,
					(onoff) =>
					{
						// index is the 1-based toggle number, so toggle_effect1 selects
						// prefabNames[0].
						if (onoff) productCtl.OnValueChanged(this.node2product.prefabNames[index - 1]);
					});
			}

			/// <summary>
			/// A bought pack shows the "buyafter" state and marks its selected toggle. An unbought
			/// pack shows "buybefore" with its price and the buy button's enabled state.
			/// </summary>
			public void Update()
			{
				// 購入済み
				if (this.IsUsable())
				{
					this.nodeRadioPurchaseState.Select("buyafter");

					// toggleList[i] matches prefabNames[i] because of the numbering in the
					// constructor. If current is not in this pack, no toggle changes here.
					for (int i=0; i < this.node2product.prefabNames.Length; i++)
					{
						string prefabName = this.node2product.prefabNames[i];

						// チェック状態のエフェクトを変更
						if (prefabName == productCtl.current)
						{
							this.toggleList[i].isOn = true;
							break;
						}
					}
				}
				// 未購入
				else
				{
					this.nodeRadioPurchaseState.Select("buybefore");

					var needTicket = GetNeedTicket();
					var currentTicket = (int)SearchMapPlayerInfo.GetInstance().ticket;

					// Example: a price of 5 with 3 tickets gives false, so the button is disabled
					// and the price is wrapped in a rich-text color tag.
					var isPossibleBuy = (needTicket <= currentTicket);

					mButtonBuy.interactable = isPossibleBuy;

					string strNeed = needTicket.ToString();

					if (isPossibleBuy == false)
					{
						strNeed = "<color=#E78383>" + strNeed + "</color>";
					}

					root.GetComponentInChildren<UnityEngine.UI.Text>("text_ticket").text = "x " + strNeed;
				}
			}

			/// <summary>
			/// 必要なチケット数を取得
			/// </summary>
			private int GetNeedTicket()
			{
				return productCtl.GetProductTicketCount(this.index);
			}

			/// <summary>
			/// このエフェクトは、購入済みか
			/// </summary>
			public bool IsUsable()
			{
				// Purchase state lives in Lua and is queried by productId on every call; the
				// result is cast to bool.
				bool result = (bool)m.lua.luaState.getFunction("plIsPurachased").call(this.productId);
				return result;
			}

			/// <summary>
			/// prefabNameのエフェクトは、購入済みか
			/// </summary>
			public bool IsUsable(string prefabName)
			{
				// An unbought pack fails here before any name is compared.
				if (IsUsable() == false)
				{
					return false;
				}

				// 登録されているprefabか
				return this.node2product.prefabNames.Any(a => a == prefabName);
			}

			/// <summary>
			/// チケットを消費して、品を購入
			/// </summary>
			private IEnumerator PurchaseAsync()
			{
				// Takes the ticket price by adding it as a negative amount, then records the
				// purchase in Lua. It saves through SearchMap when a map instance exists,
				// otherwise through SaveDataCtl.
				var playerInfo = SearchMapPlayerInfo.GetInstance();

				playerInfo.AddTicket(-1 * GetNeedTicket());

				m.lua.luaState.getFunction("plPurchase").call(this.productId);

				// マップ画面から開いたのなら、マップの購入状態を保存
				if (SearchMap.instance != null)
				{
					yield return SearchMap.SaveSaveData(-1, true);
				}
				else
				{
					yield return SaveDataCtl.SaveSaveData(true);
				}

				// The whole ProductCtl is refreshed only after the save has finished, switching
				// this pack to the bought layout.
				productCtl.Update();
			}
		}
	}

	/// <summary>
	/// Set at the start of PrepareAsync; Initialize loads nothing while this is set.
	/// </summary>
	public static WindowEffectShop instance { get; protected set; }

	/// <summary>
	/// Loads the scene as an overlay at offset 11 and deactivates it at once, so it stays loaded
	/// but hidden until Show.
	/// </summary>
	public static IEnumerator Initialize()
	{
		if (instance != null)
		{
			yield break;
		}

		yield return main.sceneCtl.Overlap(null, "WindowEffectShop", null, null, new SceneCtl.SceneOffset(11))
		.StartAsCoroutine(
			scene =>
			{
				scene.gameObject.SetActive(false);
			});
	}

	/// <summary>
	/// 独自の準備
	/// </summary>
	public override IEnumerator PrepareAsync()
	{
		// Set before the Lua wait, so an Initialize call made during the wait returns early.
		instance = this;

		// The ProductCtl constructors and the Set calls below query Lua tables and functions, so
		// they must not run before Lua is ready.
		while (m.isLuaInitialized == false)
		{
			yield return null;
		}

		ws = this.GetComponentInChildren<WindowSetting>("window");
		nodeRadioProductType = this.GetComponentInChildren<NodeRadio>("node_window");

		var playerInfo = SearchMapPlayerInfo.GetInstance();

		WindowSetting.setButtonOnClick(
			this.GetComponentInChildren<Button>("button_Wclose"),
			WindowSetting.SePattern.Cancel,
			()=>{ Hide(); } );

		WindowSetting.setButtonOnClick(
			this.GetComponentInChildren<Button>("button_Wfooterclose"),
			WindowSetting.SePattern.Cancel,
			()=>{ Hide(); } );

		// パーティーエフェクト定義
		this.partyProductCtl = new ProductCtl(ProductType.Party, this.GetComponentInChildren<RootObjectBase>("window_effect_party"), partyProductList);

		// セレクトイベント
		this.partyProductCtl.onValueChanged =
			(prefabName) =>
			{
				// システムのセーブデータに変更が起きた
				this.dirtySystemSaveData = true;

				this.ChangePartyEffect(prefabName);
			};

		// The saved value passes through Set's purchase check, so a saved prefab from an unbought
		// pack shows as default.
		this.partyProductCtl.Set(PartyEffectCtl.GetInstance().GetSavedValue());

		this.type2ProductCtlDict[ProductType.Party] = this.partyProductCtl;

		// エフェクトサンプル
		this.dummyParticle = this.partyProductCtl.root.GetComponentInChildren<ParticleSystem>("effect");
		// Both come from the "effect" node. Its layer, sorting layer, local position and shape
		// scale are copied onto the loaded preview in ChangePartyEffect.
		this.dummyRenderer = this.partyProductCtl.root.GetComponentInChildren<Renderer>("effect");

		this.showPartyEffect = false;

		var buttonExample = this.partyProductCtl.root.GetComponentInChildren<UnityEngine.UI.Button>("exampleButton");
		var textExample = buttonExample.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();

		// 「サンプルボタン」の有効／無効、展開／非展開
		this.UpdateExampleButton = () =>
			{
				// When off, the current preview object is released and the placeholder hidden.
				// When on, the current selection is reloaded through ChangePartyEffect.
				if (this.showPartyEffect == false)
				{
					textExample.text = "お試しＯＮ";
					PartyEffectCtl.GetInstance().ReleaseCurrentGameObject();
					this.dummyParticle.gameObject.SetActive(false);
				}
				else
				{
					textExample.text = "お試しＯＦＦ";
					ChangePartyEffect(partyProductCtl.current);
				}
			};

		// 「サンプルボタン」クリック
		WindowSetting.setButtonOnClick(buttonExample, WindowSetting.SePattern.Conf,
			() =>
			{
				this.showPartyEffect = !this.showPartyEffect;
				UpdateExampleButton();
			});

		// タッチエフェクト定義
		this.touchProductCtl = new ProductCtl(ProductType.Touch, this.GetComponentInChildren<RootObjectBase>("window_effect_touch"), touchProductList);

		// セレクトイベント
		this.touchProductCtl.onValueChanged =
			(prefabName) =>
			{
				// 同じsubEffectだったらカット
				if (prefabName == TouchEffectCtl.GetInstance().currentAssetBundlePath)
				{
					return;
				}

				// システムのセーブデータに変更が起きた
				this.dirtySystemSaveData = true;

				// Change runs as a fire-and-forget coroutine, so this handler returns before the
				// new touch effect has loaded.
				TouchEffectCtl.GetInstance().Change(prefabName).ToObservable().StartAsCoroutine();
			};

		// Same purchase check as the party setup: an unbought or foreign saved value falls back to
		// default.
		this.touchProductCtl.Set(TouchEffectCtl.GetInstance().GetSavedValue());

		this.type2ProductCtlDict[ProductType.Touch] = this.touchProductCtl;
	}

	/// <summary>
	/// assetBundlePathのエフェクトを発動状態にする
	/// </summary>
	void ChangePartyEffect(string assetBundlePath)
	{
		// With the preview off, only the selection is recorded through SetCurrent and nothing is
		// loaded.
		var ctl = PartyEffectCtl.GetInstance();

		// 仮表示state見なので、空表示
		if (this.showPartyEffect == false)
		{
			ctl.SetCurrent(assetBundlePath);
			return;
		}

		// This lock is released only inside the GetEffect callback, at PopLockEventSystem.
		int lockId = main.LockEventSystem();

		// 実際のエフェクトの発動state
		ctl.GetEffect(assetBundlePath,
			(gameObject) =>
			{
				bool isEmpty = gameObject == null;

				// 仮表示をカット
				// 仮表示は、ロック解除までオン。
				bool active = isEmpty && this.partyProductCtl.IsContentSelectable() == false;
				this.dummyParticle.gameObject.SetActive(active);

				if (isEmpty == false)
				{
					// SetParent with worldPositionStays false, then the placeholder's local
					// position is copied, so the effect sits exactly where the placeholder was.
					gameObject.transform.SetParent(this.dummyParticle.transform.parent, false);
					gameObject.transform.localPosition = this.dummyParticle.transform.localPosition;

					var particle = gameObject.GetComponent<ParticleSystem>();
					particle.gameObject.layer = this.dummyParticle.gameObject.layer;

					var shape = particle.shape;
					shape.scale = this.dummyParticle.shape.scale;

					var renderer = gameObject.GetComponent<Renderer>();
					renderer.sortingLayerID = this.dummyRenderer.sortingLayerID;

					// 次のフレームを待たないと反映されない
					Observable.NextFrame()
					.Subscribe(
						_ =>
						{
							// Unity's null check here covers the renderer being destroyed before
							// the next frame arrives.
							if (renderer != null)
							{
								renderer.sortingLayerID = this.dummyRenderer.sortingLayerID;
							}
						});
				}

				main.PopLockEventSystem(lockId);
			})
		.ToObservable().StartAsCoroutine();
	}

	/// <summary>
	/// プロダクトShop表示
	/// </summary>
	public void Show(ProductType type)
	{
		// Activates the window, sets the title, shows the page whose node name matches the
		// controller root, and refreshes it. Only the party page has the preview button.
		this.gameObject.SetActive(true);
		this.GetComponentInChildren<Text>("text_Wtitle").text = this.type2WindowTitleDict[type];

		var ctl = this.type2ProductCtlDict[type];
		this.nodeRadioProductType.Select(ctl.root.name);

		ctl.Update();

		if (type == ProductType.Party)
		{
			this.UpdateExampleButton();
		}
	}

	/// <summary>
	/// The preview object is released only if the party page is showing. Dirty system data is saved
	/// once and the flag cleared, and the preview switch and placeholder are reset.
	/// </summary>
	public override bool Hide()
	{
		// ウィンドウ上のパーティーエフェクト一覧
		if (this.nodeRadioProductType.current.name == this.partyProductCtl.root.name)
		{
			PartyEffectCtl.GetInstance().ReleaseCurrentGameObject();
		}

		PartyEffectCtl.GetInstance().UnloadUnusedAssets();
		TouchEffectCtl.GetInstance().UnloadUnusedAssets();

		// システム情報の保存
		if (this.dirtySystemSaveData)
		{
			m.instance.SaveSystemSaveData();
			this.dirtySystemSaveData = false;
		}

		this.showPartyEffect = false;
		this.dummyParticle.gameObject.SetActive(false);

		// メニューウィンドウ内
		this.onHideOnce?.Invoke();
		this.onHideOnce = null;

		return base.Hide();
	}

	/// <summary>
	/// パーティーエフェクトは使用可能か
	/// </summary>
	public bool IsUsablePartyEffect(string prefabName)
	{
		// True only for a prefab listed in a bought party pack.
		return this.partyProductCtl.IsUsable(prefabName);
	}

	/// <summary>
	/// ドロップエフェクトは使用可能か
	/// </summary>
	public bool IsUsableTouchEffect(string prefabName)
	{
		return this.touchProductCtl.IsUsable(prefabName);
	}
}
