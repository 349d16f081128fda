using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Xunit;
using static WindowJobTests;

/// <summary>The base-camp screens: the main menu, the area selection and the ticket shop.</summary>
[Collection("Engine")]
public class BaseCampJobTests
{
	/// <summary>The effect shop (a job of its own) stands ready without its window.</summary>
	class NoEffectShop : WindowEffectShop
	{
		public override IEnumerator PrepareAsync() { instance = this; yield break; }
	}

	/// <summary>A "window" with its panels "window_&lt;name&gt;", header and footer wired as in the inspector.</summary>
	static WindowSetting Window(Component parent, params string[] panels)
	{
		var window = Node<WindowSetting>(parent, "window");
		var radio = Node<NodeRadio>(window, "node_windows");
		foreach (var name in panels) { Node(radio, "window_" + name); }
		var header = Node<Text>(window, "header");
		var footer = Node<Text>(window, "footer");
		Set(window, "mNodeWindow", radio, "mObjHeader", header.gameObject, "mObjFooter", footer.gameObject, "mTextTitleWindow", header, "mTextCloseWindow", footer);
		window.ButtonList = new List<WindowSetting.ButtonStatus>();
		return window;
	}

	static void Texts(Component parent, string names) { foreach (var name in names.Split(' ')) { Node<Text>(parent, name); } }

	/// <summary>A screen's root, built inactive: it wakes with its children, as a loaded scene does.</summary>
	static T Screen<T>() where T : SceneBase
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static SceneBase Open(string scene, object argument = null)
	{
		SceneBase opened = null;
		main.sceneCtl.Overlap(null, scene, argument).Subscribe(s => opened = s);
		var logs = new List<string>();
		Application.LogCallback onLog = (c, st, t) => logs.Add(t + ": " + c + st);
		Application.logMessageReceived += onLog;
		bool ok = Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return opened != null; }, 300);
		Application.logMessageReceived -= onLog;
		Assert.True(ok, string.Join("\n", logs));
		return opened;
	}

	[Fact]
	public void ShopListsProductsAndABuySpendsTicketsAndRefreshesTheList()
	{
		ScreenJobTests.BootToStartScene("SearchMap/Common/ui_menu1.png");
		m.lua.luaState.doString(@"bcShop = { products = {
			a = { state = 1, new = true, saleRate = 20, price = 3, pp = { name = { 'Scope' }, icon = 'ui_menu1', ex_s = 'Sees far.', ex_d = 'More.', icon_sz = 35, icon_col = 'blue' } },
			b = { state = 2, new = false, saleRate = 0, price = 1, pp = { name = { 'Lamp' }, icon = 'none', ex_s = 'Lights.', ex_d = '', icon_sz = 70, icon_col = 'white' } } } }
			function bcShop.setupParameter() end
			function bcShop.getProductList() return bcShop.products end
			function bcShop.buyProduct(id) plConsumeTicket(bcShop.products[id].price) bcShop.products[id].state = 2 end
			function bcShop.clearNew() for _, p in pairs(bcShop.products) do p.new = false end end");
		SceneManager.RegisterScene("WindowEffectShop", () => new GameObject("WindowEffectShop").AddComponent<NoEffectShop>());
		SceneManager.RegisterScene("BaseCampShop", () =>
		{
			var shop = Screen<BaseCampShop>();
			foreach (var name in new[] { "party", "touch" }) { Node<Button>(Node<PrefabRootObject>(shop, "node_" + name + "effect"), "button_" + name + "effect"); }
			Window(shop, "shop");
			Node<Button>(shop, "backbutton");
			Texts(shop, "text_myticket text_Wshopnownum text_Wshopname text_Wshopex text_Wshopadd text_Wshopclose text_Wshopprice");
			Node<RectTransform>(shop, "node_Wshopprice");
			Node<Button>(shop, "button_Wshopbuy");
			Node<Image>(shop, "img_Wshopicon");
			var row = Node<PrefabRootObject>(Node(shop, "Content_shop"), "row");
			Texts(row, "text_shopname text_shopex text_shopbutton text_panel");
			Node<Image>(row, "img_getpanel");
			Node<Image>(row, "img_shopicon");
			Node(row, "new");
			var button = Node<NodeRadio>(row, "button_shop");
			button.gameObject.AddComponent<Button>();
			Node(button, "ShopButtonDetail");
			Node(button, "ShopButtonTicket");
			shop.gameObject.SetActive(true);
		});
		var player = SearchMapPlayerInfo.GetInstance();
		var scene = (BaseCampShop)Open("BaseCampShop");
		Assert.NotNull(WindowEffectShop.instance);
		var text = scene.GetComponentDict<Text>();
		Func<string, PrefabRootObject> row = name => scene.childDict["Content_shop"].Cast<Transform>().Select(t => t.GetComponent<PrefabRootObject>())
			.Single(r => r.gameObject.activeSelf && r.GetComponentInChildren<Text>("text_shopname").text == name);
		Func<string, string> state = name => row(name).GetComponentInChildren<NodeRadio>("button_shop").selectedChildName + " " + row(name).GetComponentInChildren<Text>("text_panel").text;
		Assert.Equal("x 5", text["text_myticket"].text);
		Assert.Equal("ShopButtonTicket <color=#EE8282FF>20%OFF</color>", state("Scope"));
		Assert.Equal("ShopButtonDetail SOLD OUT", state("Lamp"));
		Assert.Equal("x 3", row("Scope").GetComponentInChildren<Text>("text_shopbutton").text);
		Assert.Equal(new Vector2(69, 69), row("Scope").GetComponentInChildren<RectTransform>("img_shopicon").sizeDelta);
		Assert.True(scene.haveNewProduct && row("Scope").childDict["new"].gameObject.activeSelf);

		// The detail window offers the buy; the buy spends the tickets in Lua and the row turns sold out.
		Click(row("Scope"), "button_shop");
		var window = scene.childDict["window"].gameObject;
		Assert.True(window.activeSelf && scene.childDict["window_shop"].gameObject.activeSelf);
		Assert.Equal("x 3", text["text_Wshopprice"].text);
		Assert.Equal("キャンセル", text["text_Wshopclose"].text);
		Assert.True(scene.GetComponentInChildren<Button>("button_Wshopbuy").interactable);
		Click(scene, "button_Wshopbuy");
		Assert.Equal(2, player.ticket.value);
		Assert.Equal("x 2", text["text_myticket"].text);
		Assert.False(window.activeSelf);
		Assert.Equal("ShopButtonDetail SOLD OUT", state("Scope"));
		Assert.Equal(2, scene.childDict["Content_shop"].Cast<Transform>().Count(t => t.gameObject.activeSelf));

		// A sold-out product's detail has no buy; clearing the new marks clears them in Lua too.
		Click(row("Lamp"), "button_shop");
		Assert.False(scene.GetComponentInChildren<Button>("button_Wshopbuy").gameObject.activeSelf);
		Assert.Equal("OK", text["text_Wshopclose"].text);
		scene.ClearNewProdcut();
		Assert.False(scene.haveNewProduct);
		Assert.Equal(false, m.lua.luaState["bcShop.products.a.new"]);
	}
}
