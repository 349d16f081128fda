/*
 * Builds the base camp shop screen from product data that Lua scripts supply. PrepareAsync waits
 * for Lua, wires the effect-shop and back buttons, loads the menu sprites and calls
 * bcShop.setupParameter. It then stores a rebuild delegate in UpdateProductList: the delegate
 * reads bcShop.getProductList, turns each entry into a Product, sorts the list by id and fills
 * pooled rows. Tapping a row fills the shared detail window, and buying there calls
 * bcShop.buyProduct and rebuilds the list. OnEnable reruns the same delegate, and ClearNewProdcut
 * resets the "new" flags in Lua and in the cached list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SLua;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class BaseCampShop : SceneBase {
	/// <summary>
	/// Filled from the ui_menu1.png asset bundle in PrepareAsync, and looked up by each product's
	/// img name; Dispose releases it and sets it to null.
	/// </summary>
	public SpriteDictionary spriteUiMenu = new SpriteDictionary ();

	[CustomLuaClass()]
	public enum ProductState {
		Disable,
		Selling,
		SoldOut,
	}

	[CustomLuaClass()]
	public enum ProductType {
		Extension,
		Passive,
	}

	/// <summary>
	/// One row's data, copied from the Lua table on every rebuild; the detail window reads it
	/// through the click closures.
	/// </summary>
	public class Product {
		public string id;
		public string name;
		public string img;
		public bool isIconBlue;
		public string exp;
		public string addex;
		public int price;
		public int saleRate;
		public bool isSold;
		public int rank;
		public int count;
		public bool isNew;
		/// <summary>
		/// Overwritten from the Lua "icon_sz" value; rows and the detail icon use 138 * size / 70
		/// per side, so 70 gives 138 and 35 gives 69.
		/// </summary>
		public float spriteIconSize = 138.0f;
	}

	public SearchMap searchMap { get; protected set; }

	WindowSetting ws;

	/// <summary>
	/// Icon tints: colBlue when the product's icon_col is "blue", colWhite otherwise.
	/// </summary>
	Color colBlue=new Color(0.78431374f, 1f, 1f, 0.9019608f);
	Color colWhite= new Color(0.6039216f, 0.73333335f, 0.8235294f, 0.9019608f);

	/// <summary>
	/// Stays null until PrepareAsync assigns it, which is why OnEnable checks for null first.
	/// </summary>
	Action UpdateProductList;

	public override IEnumerator PrepareAsync() {
		// The Lua functions called below can only be used once Lua reports that it is initialized.
		while (!m.isLuaInitialized) {
			yield return null;
		}
		yield return WindowEffectShop.Initialize();
		WindowSetting.setButtonOnClick(
			GetComponentInChildren<RootObjectBase>("node_partyeffect").GetComponentInChildren<Button>("button_partyeffect"),
			WindowSetting.SePattern.Conf,
			() => WindowEffectShop.instance.Show(WindowEffectShop.ProductType.Party)
		);
		WindowSetting.setButtonOnClick(
			GetComponentInChildren<RootObjectBase>("node_toucheffect").GetComponentInChildren<Button>("button_toucheffect"),
			WindowSetting.SePattern.Conf,
			() => WindowEffectShop.instance.Show(WindowEffectShop.ProductType.Touch)
		);
		// Must finish before UpdateProductList runs, because icon sprites are looked up in this
		// dictionary.
		yield return spriteUiMenu.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu1.png");
		// Runs before the first bcShop.getProductList call in UpdateProductList.
		m.lua.luaState.getFunction("bcShop.setupParameter").call();
		this.searchMap = SearchMap.instance;
		SearchMapPlayerInfo playerInfo = SearchMapPlayerInfo.GetInstance();
		ws = childDict["window"].GetComponent<WindowSetting>();
		ws.setWindowSetting();
		WindowSetting.setButtonOnClick(
			GetComponentInChildren<Button>("backbutton"),
			WindowSetting.SePattern.Cancel,
			() => {
				var mainMenu = BaseCampMainMenu.instance;
				// With no main menu the back button does nothing; otherwise the shop hides, the
				// new flags clear so haveNewProduct turns false, and the menu shows.
				if (mainMenu != null) {
					gameObject.SetActive(false);
					ClearNewProdcut();
					mainMenu.Show();
				}
			}
		);
		// Keeps the header count and the detail window count in step with the ticket value; AddTo
		// ends the subscription with this gameObject.
		playerInfo.ticket.Subscribe (a => {
			var str = a.ToString();
			GetComponentInChildren<Text>("text_myticket").text = "x "+str;
			GetComponentInChildren<Text>("text_Wshopnownum").text = str;
		}).AddTo (gameObject);

		// Rows come from the existing children of Content_shop; each rebuild releases them all and
		// then takes one per product.
		var shopCache = new PrefabCache();
		shopCache.InitializeFromChildlens(childDict["Content_shop"], 0);
		// Detail window controls are looked up once here, and every row's click closure shares
		// them.
		Text textWindowShopName = GetComponentInChildren<Text>("text_Wshopname");
		Text textWindowShopEx = GetComponentInChildren<Text>("text_Wshopex");
		Text textWindowShopAdd = GetComponentInChildren<Text>("text_Wshopadd");
		Text textWindowShopClose = GetComponentInChildren<Text>("text_Wshopclose");
		Text textWindowShopPrice = GetComponentInChildren<Text>("text_Wshopprice");
		RectTransform nodeWindowShopPrice = GetComponentInChildren<RectTransform>("node_Wshopprice");
		Button buttonWindowShopBuy = GetComponentInChildren<Button>("button_Wshopbuy");
		Image imageWindowIcon = GetComponentInChildren<Image>("img_Wshopicon");
		UpdateProductList = () => {
			LuaTable productDict = (LuaTable)m.lua.luaState.getFunction("bcShop.getProductList").call();
			productList.Clear();
			foreach (LuaTable.TablePair pair in productDict) {
				var productId = (string)pair.key;
				var productValues = (LuaTable)pair.value;
				var product = new Product();
				var state = (ProductState)productValues.GetIntValue("state", -1);
				var pp=(LuaTable)productValues["pp"];
				product.id = productId;
				product.isNew = (Boolean)productValues["new"];
				product.name = (string)pp.GetArrayValue("name",1);
				product.img = (string)pp["icon"];
				product.exp = (string)pp["ex_s"];
				product.addex = (string)pp["ex_d"];
				product.saleRate = productValues.GetIntValue("saleRate", -1);
				product.price = productValues.GetIntValue("price", -1);
				product.rank = productValues.GetIntValue("rank", -1);
				product.isSold = state == ProductState.SoldOut;
				// Lua numbers arrive as boxed doubles, so they are unboxed as double before
				// conversion; a direct (float) unbox would throw InvalidCastException.
				product.spriteIconSize = (float)(double)pp["icon_sz"];
				product.isIconBlue = (string)pp["icon_col"] == "blue";
				productList.Add(product);
			}
			// Sorting by id keeps the row order fixed, because Lua table iteration order is not
			// defined.
			productList.Sort((a,b) => string.Compare(a.id,b.id));
			shopCache.ReleaseAll();
			foreach (var shop in productList) {
				var row = shopCache.Get();
				row.gameObject.SetActive (true);
				row.GetComponentInChildren<Text> ("text_shopname").text = shop.name;
				row.GetComponentInChildren<Text> ("text_shopex").text = shop.exp;
				row.GetComponentInChildren<Text> ("text_shopbutton").text = "x " + shop.price.ToString ();
				var isSold = shop.isSold;
				Sprite sprite;
				// A positive saleRate shows the panel with "n%OFF". The panel shows "SOLD OUT"
				// instead when the product is also sold out.
				var sale = shop.saleRate>0;
				// Example: saleRate 20 on an unsold product shows a red "20%OFF"; a sold-out
				// product shows "SOLD OUT" whatever its saleRate.
				var setPanel = isSold || sale;
				row.GetComponentInChildren<Image> ("img_getpanel").gameObject.SetActive (setPanel);
				row.GetComponentInChildren<NodeRadio> ("button_shop").Select (isSold ? "ShopButtonDetail" : "ShopButtonTicket");
				if (setPanel) {
					var statetext="";
					if (isSold) {
						statetext="SOLD OUT";
					} else if (sale) {
						statetext=string.Format("<color=#EE8282FF>{0}%OFF</color>",shop.saleRate);
					}
					row.GetComponentInChildren<Text> ("text_panel").text = statetext;
				}
				row.childDict ["new"].gameObject.SetActive (shop.isNew);
				var icon = row.GetComponentInChildren<Image> ("img_shopicon");
				if (spriteUiMenu.TryGetValue (shop.img, out sprite)) {
					row.GetComponentInChildren<Image> ("img_shopicon").sprite = sprite;
				}
				icon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (
					138.0f * shop.spriteIconSize / 70.0f,
					138.0f * shop.spriteIconSize / 70.0f
				);
				icon.color = shop.isIconBlue ? colBlue : colWhite;
				WindowSetting.setButtonOnClick (
					row.GetComponentInChildren<Button> ("button_shop"),
					WindowSetting.SePattern.Conf,
					() => {
						// Affordability is checked at tap time against the current tickets; an
						// unaffordable price is shown in red and the buy button is disabled.
						var isFit = (shop.price <= playerInfo.ticket);
						var price = isFit ? shop.price.ToString () : string.Format ("<color=#E78383>{0}</color>", shop.price);
						textWindowShopName.text = shop.name;
						textWindowShopEx.text = shop.exp;
						textWindowShopAdd.text = shop.addex;
						textWindowShopPrice.text = "x " + price;
						imageWindowIcon.sprite = sprite;
						imageWindowIcon.GetComponent<RectTransform> ().sizeDelta = new Vector2 (
							138.0f * shop.spriteIconSize / 70.0f,
							138.0f * shop.spriteIconSize / 70.0f
						);
						imageWindowIcon.color = shop.isIconBlue ? colBlue : colWhite;
						// For a sold product the buy button and price are hidden, and the close
						// label reads "OK".
						buttonWindowShopBuy.gameObject.SetActive (!isSold);
						buttonWindowShopBuy.interactable = isFit;
						nodeWindowShopPrice.gameObject.SetActive (!isSold);
						textWindowShopClose.text = isSold ? "OK" : "キャンセル";
						// Registered again on each detail open, so it acts on the product last
						// tapped; tickets are checked once more at purchase time.
						WindowSetting.setButtonOnClick (buttonWindowShopBuy, WindowSetting.SePattern.None, () => {
							if (shop.price <= playerInfo.ticket) {
								WindowSetting.PlaySe(WindowSetting.SePattern.Decide);
								// The purchase goes to Lua first, so the rebuild that follows
								// shows the new sold state before the window closes and the
								// analytics call runs.
								m.lua.luaState.getFunction("bcShop.buyProduct").call(shop.id);
								UpdateProductList();
								ws.selectWindowState ("Close", string.Empty, "閉じる", false);
								AnalyticsCtl.BuyBaseShopItem(shop.id);
							} else {
								WindowSetting.PlaySe(WindowSetting.SePattern.Conf);
							}
						});
						ws.selectWindowState ("Shop", isSold ? "Purchased" : "Buy Now!", "閉じる", false);
					}
				);
			}
		};
		UpdateProductList();
		yield break;
	}

	public override void Dispose() {
		if (spriteUiMenu != null) {
			spriteUiMenu.Dispose();
			spriteUiMenu = null;
		}
		base.Dispose();
	}

	/// <summary>
	/// Refreshes prices and states each time the shop is shown again, such as after the back button
	/// hid it; skipped before PrepareAsync.
	/// </summary>
	void OnEnable() {
		if (UpdateProductList == null) return;
		UpdateProductList();
	}

	List<Product> productList = new List<Product>();

	/// <summary>
	/// Reflects the list as last rebuilt or cleared, not a fresh Lua query.
	/// </summary>
	public bool haveNewProduct { get { return productList.Any(a => a.isNew); } }

	/// <summary>
	/// Clears the flags in Lua and in the cached list, so haveNewProduct turns false without a
	/// rebuild.
	/// </summary>
	public void ClearNewProdcut() {
		m.lua.luaState.getFunction("bcShop.clearNew").call();
		foreach (var product in productList) {
			product.isNew=false;
		}
	}
}
