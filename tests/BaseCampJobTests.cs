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

/// <summary>The base-camp area selection and ticket shop.</summary>
[Collection("Engine")]
public class BaseCampJobTests
{
	/// <summary>The effect shop (a job of its own) stands ready without its window.</summary>
	internal class NoEffectShop : WindowEffectShop
	{
		/// <summary>
		/// Setting instance before the immediate yield break lets the shop test check that opening
		/// the shop also prepared its effect shop.
		/// </summary>
		public override IEnumerator PrepareAsync() { instance = this; yield break; }
	}

	/// <summary>The data screens and the sub-menu (jobs of their own) stand ready unprepared.</summary>
	internal class NoData : SearchMapScenes.Data.SearchMapData { public override IEnumerator PrepareAsync() { yield break; } }
	/// <summary>
	/// As with NoData, the empty PrepareAsync ends preparation at once, so these screens build
	/// nothing of their own.
	/// </summary>
	internal class NoDataWindow : SearchMapScenes.Data.SearchMapDataWindow { public override IEnumerator PrepareAsync() { yield break; } }
	internal class NoSubMenu : SearchMapSubMenu { public override IEnumerator PrepareAsync() { yield break; } }

	/// <summary>A "window" with its panels "window_&lt;name&gt;", header and footer wired as in the inspector.</summary>
	internal static void Window(Component parent, params string[] panels)
	{
		// The order matters: the radio must be under the window before the panels are added to it,
		// because each panel is named "window_" plus one of the given names.
		var window = Node<WindowSetting>(parent, "window");
		var radio = Node<NodeRadio>(window, "node_windows");
		foreach (var name in panels) { Node(radio, "window_" + name); }
		var header = Node<Text>(window, "header");
		var footer = Node<Text>(window, "footer");
		// The arguments alternate a private field name with the object it gets, wiring the header
		// and footer both as objects and as their Text components.
		Set(window, "mNodeWindow", radio, "mObjHeader", header.gameObject, "mObjFooter", footer.gameObject, "mTextTitleWindow", header, "mTextCloseWindow", footer);
		// An empty button list is set explicitly so that a window never starts without one.
		window.ButtonList = new List<WindowSetting.ButtonStatus>();
	}

	/// <summary>
	/// Names are split on single spaces, so a name cannot contain a space; with no type given, the
	/// children are plain nodes.
	/// </summary>
	internal static void Nodes(Component parent, string names, Type type = null)
	{
		foreach (var name in names.Split(' ')) { var node = Node(parent, name); if (type != null) { node.gameObject.AddComponent(type); } }
	}

	internal static void Texts(Component parent, string names) { Nodes(parent, names, typeof(Text)); }

	/// <summary>
	/// The children are joined with spaces and split again by Nodes, so here too each child name
	/// must be free of spaces.
	/// </summary>
	static void Radio(Component parent, string name, params string[] children) { Nodes(Node<NodeRadio>(parent, name), string.Join(" ", children)); }

	/// <summary>A screen's root, built inactive: it wakes with its children, as a loaded scene does.</summary>
	static T Screen<T>() where T : SceneBase
	{
		// The root starts inactive so that everything a factory adds is already in place when the
		// factory's final SetActive(true) wakes it; each factory below ends with that call.
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static SceneBase Open(string scene, object argument = null)
	{
		SceneBase opened = null;
		// The scene controller reports the opened scene through a subscription; the test only
		// keeps the value it reports.
		main.sceneCtl.Overlap(null, scene, argument).Subscribe(s => opened = s);
		// Sleep lets real time pass between checks; the bounded wait makes the test fail instead
		// of hanging if the scene never opens.
		Assert.True(Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return opened != null; }, 300));
		return opened;
	}

	/// <summary>The shop screen, as its scene holds it: the effect shops' buttons, the detail window and a row template.</summary>
	internal static void RegisterShop()
	{
		// The effect shop is opened along with the shop, so its scene is registered as
		// NoEffectShop, which prepares without a window.
		SceneManager.RegisterScene("WindowEffectShop", () => new GameObject("WindowEffectShop").AddComponent<NoEffectShop>());
		SceneManager.RegisterScene("BaseCampShop", () =>
		{
			var shop = Screen<BaseCampShop>();
			// This builds node_partyeffect with button_partyeffect and node_toucheffect with
			// button_toucheffect.
			foreach (var name in new[] { "party", "touch" }) { Node<Button>(Node<PrefabRootObject>(shop, "node_" + name + "effect"), "button_" + name + "effect"); }
			Window(shop, "shop");
			Nodes(shop, "bg");
			Node<Button>(shop, "backbutton");
			Texts(shop, "text_myticket text_Wshopnownum text_Wshopname text_Wshopex text_Wshopadd text_Wshopclose text_Wshopprice");
			Node<RectTransform>(shop, "node_Wshopprice");
			Node<Button>(shop, "button_Wshopbuy");
			Node<Image>(shop, "img_Wshopicon");
			// Rows are built from this template; the finders below count only active children, so
			// the template itself is left out.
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
	}

	[Fact]
	public void ShopListsProductsAndABuySpendsTicketsAndRefreshesTheList()
	{
		// Engine state is static, so each test boots afresh before registering its screens.
		ScreenJobTests.BootToStartScene();
		RegisterShop();
		var player = SearchMapPlayerInfo.GetInstance();
		var scene = (BaseCampShop)Open("BaseCampShop");
		Assert.NotNull(WindowEffectShop.instance);
		var text = scene.GetComponentDict<Text>();
		// Single throws if no active row, or more than one, carries the name, so a failing lookup
		// shows up at once.
		Func<string, PrefabRootObject> row = name => scene.childDict["Content_shop"].Cast<Transform>().Select(t => t.GetComponent<PrefabRootObject>())
			.Single(r => r.gameObject.activeSelf && r.GetComponentInChildren<Text>("text_shopname").text == name);
		// The state is the selected child of the row's button radio, followed by the row's panel
		// text, for example "ShopButtonDetail SOLD OUT".
		Func<string, string> state = name => row(name).GetComponentInChildren<NodeRadio>("button_shop").selectedChildName + " " + row(name).GetComponentInChildren<Text>("text_panel").text;
		// The row's button opens the details; buy is pressed only if it is active and
		// interactable, so a false result means the details offered no purchase.
		Func<string, bool> buy = name => { Click(row(name), "button_shop"); var b = scene.GetComponentInChildren<Button>("button_Wshopbuy"); if (b.gameObject.activeSelf && b.interactable) { Click(scene, "button_Wshopbuy"); return true; } return false; };
		// The player starts with 5 tickets; four products are listed, and Name Change shows a 50%
		// discount with a price of x 1.
		Assert.Equal("x 5", text["text_myticket"].text);
		Assert.Equal(4, scene.childDict["Content_shop"].Cast<Transform>().Count(t => t.gameObject.activeSelf));
		Assert.Equal("ShopButtonTicket <color=#EE8282FF>50%OFF</color>", state("Name Change"));
		Assert.Equal("x 1", row("Name Change").GetComponentInChildren<Text>("text_shopbutton").text);
		Assert.True(scene.haveNewProduct && row("Music Player").childDict["new"].gameObject.activeSelf);

		// The detail window offers the buy; a passive product can be bought again, and the ticket case holds more.
		Click(row("Ticket Case"), "button_shop");
		Assert.True(scene.childDict["window"].gameObject.activeSelf && scene.childDict["window_shop"].gameObject.activeSelf);
		// The ticket case costs 2, so buying it takes the tickets from 5 to 3 and raises the
		// maximum to 15.
		Assert.Equal("x 2", text["text_Wshopprice"].text);
		Assert.Equal("キャンセル", text["text_Wshopclose"].text);
		Assert.True(buy("Ticket Case"));
		Assert.Equal((3, 15), (player.ticket.value, player.ticketMax.value));
		Assert.Equal("x 3", text["text_myticket"].text);
		// A purchase closes the details window, and the row of a product that can be bought again
		// keeps its ticket button.
		Assert.False(scene.childDict["window"].gameObject.activeSelf);
		Assert.Equal("ShopButtonTicket", row("Ticket Case").GetComponentInChildren<NodeRadio>("button_shop").selectedChildName);

		// An extension is bought once; then its detail has no buy, and one that costs more than is left can't be pressed.
		Assert.True(buy("Music Player"));
		// The music player takes the remaining 3 tickets, leaving 0; with nothing left, the echo
		// player's buy cannot be pressed.
		Assert.Equal(0, player.ticket.value);
		Assert.Equal("ShopButtonDetail SOLD OUT", state("Music Player"));
		Assert.False(buy("Music Player"));
		Assert.Equal("OK", text["text_Wshopclose"].text);
		Assert.False(buy("Echo Player"));
		// The keys are sorted because the order in which the Lua table is read back carries no
		// meaning here.
		Assert.Equal(new[] { "music_player", "ticket_case" }, ((SLua.LuaTable)m.lua.luaState["player.purchased.product"]).Select(p => (string)p.key).OrderBy(k => k));

		// Leaving the shop clears the new marks, in Lua too.
		scene.ClearNewProdcut();
		Assert.False(scene.haveNewProduct);
		Assert.Equal(true, m.lua.luaState["globalFlag.bc.shopSeen.music_player"]);
	}

	/// <summary>The area selection screen: three layers of three levels, the area detail window and an area button template.</summary>
	internal static void RegisterAreaSelect()
	{
		SceneManager.RegisterScene("BaseCampAreaSelect", () =>
		{
			var select = Screen<BaseCampAreaSelect>();
			Window(select, "areaselect", "waitarea");
			Nodes(select, "bg");
			var row = Node<PrefabRootObject>(Node(select, "Content"), "row");
			row.gameObject.AddComponent<Button>();
			row.gameObject.AddComponent<Image>();
			Nodes(row, "Accessible Inaccessible text_new img_datacomplete img_pointcomplete img_scancomplete img_subtargetcomplete img_clearpanel img_completepanel");
			Texts(row, "text_arearank text_Aareaname text_totalfix text_Iareanum text_Iareaname");
			Nodes(row, "img_Aareaicon rate_datanow rate_pointnow rate_scannow", typeof(Image));
			for (int i = 1; i <= 3; i++)
			{
				Radio(row, "sub" + i, "img_subA", "img_subN");
				Radio(select, "Wsub" + i, "img_subA", "img_subN");
				Radio(select, "node_level" + i, "level_locked", "level_new", "level_empty");
				var layer = Node<ToggleGroup>(select, "layer" + i);
				layer.gameObject.AddComponent<Animator>();
				var set = Node<CanvasGroup>(layer, "layerset");
				set.gameObject.AddComponent<Button>();
				Node(Node(set, "img_namebk"), "text_new");
				Node(layer, "layerset_locked");
				for (int level = 1; level <= 3; level++) { Node<Toggle>(set, "layerbutton" + level).group = layer; }
			}
			Texts(select, "text_layer1 text_layer2 text_layer3 text_userrank text_layernameall text_levelnum1 text_levelnum2 text_levelnum3 text_level1 text_level2 text_level3 text_layernamearea text_Wareanum text_Wtotalfix");
			Node<Utage.UguiNovelText>(select, "text_Wareaname");
			Nodes(select, "img_Wareaicon rate_Wdatanow rate_Wpointnow rate_Wscannow", typeof(Image));
			Nodes(select, "closebutton img_Wdatacomplete img_Wpointcomplete img_Wscancomplete img_Wsubtargetcomplete img_Wclearpanel img_Wcompletepanel");
			Nodes(select, "backbutton button_submitarea button_Wwaitofficial button_Wwaittwitter button_buyclass1 button_buyclass2 button_buyclass3 button_buyarea", typeof(Button));
			Node<RectTransform>(select, "panel_levelselect");
			Node<Animator>(select, "node");
			Node<CanvasGroup>(select, "area");
			Node<CanvasGroup>(select, "layer");
			select.gameObject.SetActive(true);
		});
	}

	[Fact]
	public void AreaSelectionGoesLayerLevelAreaFromTheLuaStatesAndStartsTheChosenMap()
	{
		ScreenJobTests.BootToStartScene();
		// The save holds the first area cleared, with two of its missions.
		m.lua.luaState.doString("globalFlag.area['1-1-1'] = { dataRate = 1, nodeRate = 0.5, scanRate = 1, point = 1234, clearCnt = 1, subMission = { true, true } }");
		RegisterAreaSelect();
		var menuObject = new GameObject("BaseCampMainMenu");
		menuObject.SetActive(false);
		var menu = menuObject.AddComponent<BaseCampMainMenu>();
		// The inactive menu is passed as the scene's argument; the last check expects it to be
		// destroyed together with this screen.
		var scene = Open("BaseCampAreaSelect", menu);
		var text = scene.GetComponentDict<Text>();
		Assert.Equal("User Level\n<size=28>1</size>", text["text_userrank"].text);
		Assert.Equal("<color=#C8FFFFFF>CLEAR</color> 1  \t<color=#F1C232>COMPLETE</color> 0", text["text_layer1"].text);

		// The layer, then the level: the next area is open and new, the next level waits for it to be cleared.
		scene.childDict["layer1"].Find("layerset").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Shallows", text["text_layernameall"].text);
		Assert.Equal(new[] { "level_new", "level_locked", "level_locked" }, new[] { 1, 2, 3 }.Select(l => scene.GetComponentInChildren<NodeRadio>("node_level" + l).selectedChildName));
		// Setting isOn runs the toggle's listeners and turns off the other toggles in layer1's
		// group.
		scene.childDict["layer1"].Find("layerset/layerbutton1").GetComponent<Toggle>().isOn = true;
		Assert.Equal("Shallows  Level 1", text["text_layernamearea"].text);
		// Area buttons are copies of the row template named "areabutton" plus their number within
		// the level.
		Func<int, PrefabRootObject> area = n => scene.childDict["Content"].Cast<Transform>().Single(t => t.name == "areabutton" + n).GetComponent<PrefabRootObject>();
		Assert.Equal("AREA 1 Cove", area(1).GetComponentInChildren<Text>("text_Aareaname").text);
		Assert.True(area(1).childDict["img_clearpanel"].gameObject.activeSelf && !area(1).childDict["text_new"].gameObject.activeSelf);
		// The two completed missions in subMission light sub1 and sub2; sub3 stays at img_subN.
		Assert.Equal(new[] { "img_subA", "img_subA", "img_subN" }, new[] { 1, 2, 3 }.Select(i => area(1).GetComponentInChildren<NodeRadio>("sub" + i).selectedChildName));
		// A dataRate of 1 lights the data mark, while the point mark stays off in this save.
		Assert.True(area(1).childDict["img_datacomplete"].gameObject.activeSelf && !area(1).childDict["img_pointcomplete"].gameObject.activeSelf);
		Assert.True(area(2).GetComponent<Button>().interactable && area(2).childDict["text_new"].gameObject.activeSelf);
		// The third waits for the second to be cleared.
		Assert.False(area(3).GetComponent<Button>().interactable);
		Assert.True(area(3).childDict["Inaccessible"].gameObject.activeSelf);

		// The area's details, then the start: the map Lua names is loaded, the camp is left and the menu goes with this screen.
		Click(area(1), "areabutton1");
		Assert.True(scene.childDict["window_areaselect"].gameObject.activeSelf);
		// The saved point total of 1234 is shown with a thousands separator, as 1,234.
		Assert.Equal("1,234", text["text_Wtotalfix"].text);
		// Clicking area 2 after area 1 makes 1-1-2 the selection that the submit button starts.
		Click(area(2), "areabutton2");
		MapStartJobTests.RegisterMap();
		Click(scene, "button_submitarea");
		Assert.Equal(1, SearchMapPlayerInfo.GetInstance().mapNo);
		Assert.Equal("1-1-2", m.lua.luaState["globalFlag.selectedArea"]);
		// Once 1-1-2 has been selected, the Lua check no longer reports it as new.
		Assert.Equal(false, m.lua.luaState.getFunction("bcIsAreaNew").call("1-1-2"));
		// Map 1 starts, its run in area 1-1-2.
		Assert.True(Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return SearchMap.instance?.areaId != null; }, 3000));
		Assert.Equal((1, "1-1-2"), (SearchMap.instance.mapNo, SearchMap.instance.areaId));
		// Destroyed Unity objects compare equal to null, so this shows that both the screen and
		// the menu were destroyed.
		Assert.True(scene == null && menu == null);
	}

	[Fact]
	public void ALevelWithItsThreeAreasClearedOffersTheNextLevelsPermit()
	{
		ScreenJobTests.BootToStartScene();
		// All three areas of layer 1, level 1 are marked cleared once, with no rates, points or
		// missions.
		foreach (var id in new[] { "1-1-1", "1-1-2", "1-1-3" }) { m.lua.luaState.doString("globalFlag.area['" + id + "'] = { dataRate = 0, nodeRate = 0, scanRate = 0, point = 0, clearCnt = 1, subMission = {} }"); }
		RegisterAreaSelect();
		var menu = new GameObject("BaseCampMainMenu");
		menu.SetActive(false);
		var scene = Open("BaseCampAreaSelect", menu.AddComponent<BaseCampMainMenu>());
		scene.childDict["layer1"].Find("layerset").GetComponent<Button>().onClick.Invoke();
		// Level 2 is not bought, so it offers its permit; level 3 waits for level 2.
		Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(l => scene.childDict["button_buyclass" + l].gameObject.activeSelf));
	}

	[Fact]
	public void MainMenuFirstEntryRunsTheLuaStartFillsTheSlotsAndTheSlotsOpenTheirScreens()
	{
		ScreenJobTests.BootToStartScene();
		foreach (var camera in new[] { m.instance.mainCamera, m.instance.uiCamera }) { camera.gameObject.AddComponent<Animator>(); }
		LibraryJobTests.RegisterAdv();
		SceneManager.RegisterScene("SearchMapData", () => new GameObject("SearchMapData").AddComponent<NoData>());
		SceneManager.RegisterScene("SearchMapDataWindow", () => new GameObject("SearchMapDataWindow").AddComponent<NoDataWindow>());
		SceneManager.RegisterScene("SearchMapSubMenu", () => { var sub = Screen<NoSubMenu>(); Node(sub, "dialog_retire"); sub.gameObject.SetActive(true); });
		RegisterShop();
		RegisterAreaSelect();
		PopupJobTests.RegisterInputName();
		// Each registration gets the row content its list needs: a play text and toggle for music,
		// and a row button with a play button for echoes.
		LibraryJobTests.Register<MusicPlayer>("MusicPlayer", row => { Node<Text>(row, "text_play"); Node<Toggle>(row, "button_play"); });
		LibraryJobTests.Register<EchoPlayer>("EchoPlayer", row => { row.gameObject.AddComponent<Button>(); Node<Button>(row, "button_play"); });
		SceneManager.RegisterScene("BaseCampMainMenu", () =>
		{
			var menu = Screen<BaseCampMainMenu>();
			Window(menu);
			Nodes(menu, "text_goshop shop_new offset");
			Node<RectTransform>(menu, "Console");
			Nodes(menu, "button_shop button_info button_areaselect button_data button_menu button_optional button_chara button_Wbuynow", typeof(Button));
			Texts(menu, "text_level text_enmin text_enmax text_ticketmin text_ticketmax text_scanrate text_optional text_charaballoon text_WbuynownameJ text_WbuynownameE text_Wbuynowex");
			Nodes(menu, "rate_fxp img_optional img_Wbuynowicon img_bkareabuy", typeof(Image));
			for (int i = 1; i <= 3; i++)
			{
				Nodes(menu, "img_fixrate" + i + " img_areabuy" + i + "-1 img_areabuy" + i + "-2 img_areabuy" + i + "-3", typeof(Image));
				Texts(menu, "text_fixrate" + i);
			}
			Node<Button>(menu, "button_charaballoon").gameObject.AddComponent<TweenSet>();
			var slot = Node<PrefabRootObject>(Node(menu, "OpMain"), "slot");
			slot.gameObject.AddComponent<Button>();
			slot.gameObject.AddComponent<Image>();
			Texts(slot, "text_nameJ text_nameE");
			Nodes(slot, "img_circle img_icon", typeof(Image));
			var passive = Node<PrefabRootObject>(Node(menu, "OpContent"), "passive");
			passive.gameObject.AddComponent<Button>();
			Texts(passive, "text_nameE text_buynum");
			Node<Image>(passive, "img_icon");
			menu.gameObject.SetActive(true);
		});
		var lua = m.lua.luaState;
		// The energy is set before the menu opens, so the first refresh shows 60 out of 100.
		lua["player.energy"] = 60;
		var scene = (BaseCampMainMenu)Open("BaseCampMainMenu");
		// The first entry's start events run, then the camp's scene is kept for a resume.
		Assert.True(Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return "main".Equals(lua["globalFlag.bc.scene"]); }, 600));
		var text = scene.GetComponentDict<Text>();
		Assert.Equal(("1", "5", "60", "100"), (text["text_level"].text, text["text_ticketmin"].text, text["text_enmin"].text, text["text_enmax"].text));
		Assert.Equal("New area open: 1-1-1", text["text_charaballoon"].text);
		Assert.True(scene.childDict["button_charaballoon"].gameObject.activeSelf && scene.childDict["shop_new"].gameObject.activeSelf);
		Assert.Equal(true, lua["bgmFlag.open.m05_acple_TheEdge"]);
		// The first entry unlocks the track in bgmFlag and also starts it playing from its asset
		// bundle.
		Assert.Contains(main.bgmCtl.GetPlayingHandles(), h => h.assetBundleName == "bgm/m05_acple_TheEdge");

		// Four slots: the three extensions offered, none bought, and an empty one; the passive shows its name.
		Func<PrefabRootObject[]> slots = () => scene.childDict["OpMain"].Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<PrefabRootObject>()).ToArray();
		// Only the first three slots hold the offered extensions; the fourth is empty and, as the
		// next check shows, cannot be pressed.
		Assert.Equal(new[] { "Music Player", "Echo Player", "Name Change" }, slots().Take(3).Select(o => o.GetComponentInChildren<Text>("text_nameJ").text));
		Assert.Equal(new[] { true, true, true, false }, slots().Select(o => o.GetComponent<Button>().interactable));
		var passives = scene.childDict["OpContent"].Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
		Assert.Equal("Ticket\nCase", passives.Single().Find("text_nameE").GetComponent<Text>().text);

		// The navigator answers a tap.
		Click(scene, "button_chara");
		// No Sleep is needed here because the balloon's reply comes from frames alone.
		Assert.True(Frames.RunUntil(() => text["text_charaballoon"].text == "Rank 1, 5 tickets. Ready?", 30));

		// The console slides out and back from its own place, wherever the screen stands.
		scene.transform.position = new Vector3(375, 667, 0);
		Click(scene, "button_optional");
		Assert.Equal("Home\nConsole", text["text_optional"].text);
		// The console slides to a local x of -750.
		Assert.True(Frames.RunUntil(() => scene.childDict["Console"].localPosition.x == -750, 30));
		Click(scene, "button_optional");
		Assert.Equal("Optional\nConsole", text["text_optional"].text);

		// Bought, the slots open their screens: the name change asks Lua for the name, the music player shows.
		lua.getFunction("plPurchase").call("change_name");
		lua.getFunction("plPurchase").call("music_player");
		scene.UpdateExtensions();
		// Slot 2 is Name Change, which opens the name input; slot 0 is the music player, which
		// shows its screen and hides the menu.
		slots()[2].GetComponent<Button>().onClick.Invoke();
		Assert.True(Frames.RunUntil(() => WindowInputName.instance.gameObject.activeSelf, 30));
		slots()[0].GetComponent<Button>().onClick.Invoke();
		Assert.True(scene.musicPlayerScene.gameObject.activeSelf && !scene.isShow);
	}
}
