/*
 * Starts map 1 of the search map through the same jump the area selection makes, on stub scenes
 * built here, and checks the first move by its arrow. RegisterMap registers each scene the map
 * opens and gives each a minimal node tree holding the components its view looks up by name.
 * StartMap boots to the start scene, registers these scenes, jumps with mapNo 1 and nodeNo -1, and
 * waits until the menu interface reaches State.None. StartMap calls RegisterMap only after the
 * boot, because the boot's own registrations include a plain test scene under the name SearchMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Xunit;
using SearchMapScenes;
using static BaseCampJobTests;
using static WindowJobTests;

/// <summary>Map 1 started as the area selection starts it, on the shipped content, and a move by its arrow.</summary>
[Collection("Engine")]
public class MapStartJobTests
{
	/// <summary>
	/// Polls done once a frame for at most the given number of frames, sleeping 1 ms each frame so
	/// loads running on other threads can move on. Frames.RunUntil reports whether done came true
	/// within the limit.
	/// </summary>
	static bool Run(Func<bool> done, int frames) { return Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return done(); }, frames); }

	/// <summary>The three gear slots ViewSrGearEquip reads.</summary>
	static void GearSlots(Component scene)
	{
		var node = Node(scene, "node_setgear");
		// Slots slot0 to slot2 each get a NodeRadio.
		for (int i = 0; i < 3; i++) { Node<PrefabRootObject>(node, "slot" + i).gameObject.AddComponent<NodeRadio>(); }
	}

	/// <summary>The map window's scroll view and content, and its column and row label templates, as ViewMapWindow looks them up.</summary>
	internal static void MapWindow(Component scene)
	{
		var scroll = Node<ScrollRect>(scene, "Scroll View");
		// The viewport sits under the scroll view and the content under the viewport, and both are
		// wired into the ScrollRect's fields.
		scroll.viewport = Node<RectTransform>(scroll, "Viewport");
		scroll.content = Node<RectTransform>(scroll.viewport, "Content");
		scroll.content.gameObject.AddComponent<LayoutElement>();
		// Each label template gets a child "no" that carries the Text.
		foreach (var name in new[] { "mapnoColumn", "mapnoRow" }) { Node<PrefabRootObject>(Node<RectTransform>(scene, name), "no").gameObject.AddComponent<Text>(); }
	}

	/// <summary>The map's scenes as SearchMap.PrepareAsync opens them; the data screen and the sub-menu stand ready unprepared.</summary>
	internal static void RegisterMap()
	{
		// Registrations shared with other test classes: the ADV, the name-input popup and the
		// tickets.
		LibraryJobTests.RegisterAdv();
		PopupJobTests.RegisterInputName();
		RegisterTicket();
		MapMenuJobTests.Register<NoData>("SearchMapData", s => { });
		MapMenuJobTests.Register<NoDataWindow>("SearchMapDataWindow", s => { });
		MapMenuJobTests.Register<NoSubMenu>("SearchMapSubMenu", s => Node(s, "dialog_retire"));
		MapMenuJobTests.Register<SearchMapMenuOverlap>("SearchMapMenuOverlap", s => Node<Button>(s, "footer_camera"));
		MapMenuJobTests.Register<SceneBase>("SearchMapLog", s => { });
		MapMenuJobTests.Register<WindowHelp>("WindowHelp", s => Window(s));
		MapMenuJobTests.Register<SearchMapItem>("SearchMapItem", s => { });
		MapMenuJobTests.Register<SearchMapGear>("SearchMapGear", gear =>
		{
			Window(gear);
			GearSlots(gear);
			Node<RectTransform>(gear, "ScrollViews");
			Texts(gear, "text_tabnameE text_tabnameJ text_Wgearnowen text_myticket");
			Nodes(gear, "button_movie backbutton", typeof(Button));
			// Each tab up to SearchMapGear.tabMax gets a toggle typeN and a row template "gear"
			// under ContentN, with its texts, description, button and icon.
			for (int i = 0; i < SearchMapGear.tabMax; i++)
			{
				Node<Toggle>(gear, "type" + i);
				var row = Node<PrefabRootObject>(Node(gear, "Content" + i), "gear");
				Texts(row, "text_gearname text_ticket Text");
				Node<Utage.UguiNovelText>(row, "text_gearex");
				Node<Button>(row, "gearbutton");
				Node<Image>(row, "icon_gear");
			}
		});
		MapMenuJobTests.Register<SearchMapMap>("SearchMapMap", map =>
		{
			Window(map);
			MapWindow(map);
			Node<Button>(map, "backbutton");
			// The exp window gets an empty panel list instead of none.
			Node<WindowExpSetting>(map, "window_addexp").PanelSetList = new List<WindowExpSetting.PanelStatus>();
			Texts(map, "text_areanum text_areaname");
			Node<Image>(map, "img_areaicon");
			Node(map, "PointDetail");
			MapScreenJobTests.MapView(map);
		});
		MapMenuJobTests.Register<SearchMapMenu>("SearchMapMenu", menu =>
		{
			Window(menu);
			MapWindow(menu);
			GearSlots(menu);
			var group = Node<ToggleGroup>(menu, "ToggleGroup");
			// All six footer toggles join the same ToggleGroup.
			foreach (var name in "footer_menubL footer_menus0 footer_menus2 footer_menus3 footer_menubC footer_menubR".Split(' ')) { Node<Toggle>(group, name).group = group; }
			// footer_menubR is the only footer toggle given an EventTrigger, and the test presses
			// the move toggle through its EventTrigger.
			group.transform.Find("footer_menubR").gameObject.AddComponent<EventTrigger>();
			Nodes(menu, "Item ButtonReceive Item_locked footer_menubL_locked footer_menus0_locked footer_menus2_locked footer_menus3_locked footer_menubC_locked footer_menubR_locked", typeof(Button));
			// The EventTrigger goes on DialogMove's parent, which is the Dialog node.
			Node(Node<NodeRadio>(menu, "Dialog"), "DialogMove").parent.gameObject.AddComponent<EventTrigger>();
			Node<EventTrigger>(menu, "ButtonBottom");
			Nodes(menu, "Actions footer_menubC_normal header_watch");
			Texts(menu, "footer_hptext_min footer_hptext_max text_itemex header_scantext_value header_msg_text header_tickettext_value footer_msg_text text_watch");
			Nodes(menu, "footer_hp_full img_itemicon footer_msgicon", typeof(Image));
			Nodes(menu, "header_bk footer_bk footer_antenna footer_bkcall panel_tips", typeof(Animator));
			foreach (var name in new[] { "text_hpdamage", "text_hprepair" }) { Node<PrefabRootObject>(menu, name).gameObject.AddComponent<TextFx.TextFxUGUI>(); }
			// Each of the four arrows gets an Animator, a button and the cost text the test reads.
			foreach (var name in new[] { "arrow_up", "arrow_left", "arrow_right", "arrow_down" })
			{
				var arrow = Node<PrefabRootObject>(menu, name);
				arrow.gameObject.AddComponent<Animator>();
				Node<Button>(arrow, "button");
				Node<Text>(arrow, "cost");
			}
		});
		MapMenuJobTests.Register<SearchMap>("SearchMap", map =>
		{
			Node(map, "scene");
			Node<RectTransform>(Node<EffectSearching>(map, "EffectSearching"), "effect").gameObject.AddComponent<Animator>();
		});
	}

	/// <summary>Boots to the start scene and jumps to SearchMap (mapNo 1) as the area selection does, until the search has begun.</summary>
	internal static SearchMap StartMap()
	{
		ScreenJobTests.BootToStartScene();
		RegisterMap();
		// The start scene is the TestScene the boot left open, and it becomes the jump's source.
		var start = main.sceneCtl.sceneList.Find(s => s is SceneCtlTests.TestScene);
		main.sceneCtl.Jump(start, "SearchMap", new Dictionary<string, object> { { "mapNo", 1 }, { "nodeNo", -1 } }, SceneCtl.Effect.WhiteOut).Subscribe();
		// Allows up to 3000 frames for the scene to exist, its menu interface to be set and that
		// menu to settle in State.None.
		Assert.True(Run(() => SearchMap.instance != null && SearchMap.instance.mInterface != null && SearchMap.instance.mInterface.state == SearchMapMenu.State.None, 3000));
		return SearchMap.instance;
	}

	[Fact]
	public void MapOneStartsAtItsStartNodeFromTheAreaSelectionsJumpAndItsArrowMovesToTheNextNode()
	{
		var map = StartMap();
		var menu = map.mInterface;
		// The map's screens are open, the ADV set up, the sheets loaded; the run starts at the map's start node, in its scene.
		Assert.True(map.mapScene != null && map.gearScene != null && map.itemScene != null && map.subMenuScene != null && map.logScene != null && map.menuOverlapScene != null);
		Assert.True(Adv.messageWindow != null && SearchMapScenes.Data.SearchMapData.instance != null && WindowHelp.instance != null && WindowInputName.instance != null);
		Assert.Contains("uimap_icon000", map.spriteUiMenu.spriteDict.Keys);
		// Checks mapNo 1, mapInfo.ss 0, map node 0 and player node 0 in one tuple comparison.
		Assert.Equal((1, 0, 0, 0), (map.mapNo, map.mapInfo.ss, map.nodeNo, map.playerInfo.nodeNo));
		Assert.Equal(new[] { "000", "001", "002" }, map.mapRootTransform.Cast<Transform>().Select(t => t.name));
		// Map 1's roots 000 to 002 all come from the same scene bundle.
		Assert.All(map.mapRootTransform.Cast<Transform>(), t => Assert.Equal("searchmap/prefabscene/001", t.GetComponent<RootObjectBase>().assetBundleName));
		Assert.True(map.GetCurrentSceneRoot().name == "000" && map.GetCurrentSceneRoot().gameObject.activeSelf);
		var text = menu.GetComponentDict<Text>();
		// The run starts with 100 energy and the watch reads Morning.
		Assert.Equal(("100", "Morning"), (text["footer_hptext_min"].text, text["text_watch"].text));

		// A tap on the move button shows the arrows of the ways on with their costs: right to 1, down to 2.
		var move = menu.toggleMove.GetComponent<EventTrigger>();
		// A press followed by a release through the EventTrigger stands for the tap.
		move.OnPointerDown(new PointerEventData(null));
		move.OnPointerUp(new PointerEventData(null));
		Func<string, Transform> arrow = name => menu.childDict["arrow_" + name];
		// The arrows appear over later frames, so the test waits for the right arrow before it
		// checks all four.
		Assert.True(Run(() => arrow("right").gameObject.activeSelf, 300));
		Assert.Equal(new[] { false, false, true, true }, new[] { "up", "left", "right", "down" }.Select(n => arrow(n).gameObject.activeSelf));
		// The right arrow costs 2, and the down arrow shows the range 1-3.
		Assert.Equal(("2", "1-3"), (arrow("right").GetComponentInChildren<Text>().text, arrow("down").GetComponentInChildren<Text>().text));

		// Tapping the right arrow moves the player to node 1: its scene shows and the move's energy is spent.
		arrow("right").GetComponentInChildren<Button>().onClick.Invoke();
		// The right arrow's cost of 2 takes the energy from 100 to 98.
		Assert.True(Run(() => map.nodeNo == 1 && menu.state == SearchMapMenu.State.None && text["footer_hptext_min"].text == "98", 1000));
		Assert.Equal(1, map.playerInfo.nodeNo);
		Assert.True(map.GetCurrentSceneRoot().name == "001" && map.GetCurrentSceneRoot().gameObject.activeSelf);
		// After the move, the old root 000 is hidden and the right arrow is gone.
		Assert.False(map.mapRootTransform.Find("000").gameObject.activeSelf || arrow("right").gameObject.activeSelf);

		// Lua's wait on a UI color animation lasts until it has played.
		LuaBind.SmUiPlayAnim("alert");
		Assert.True(menu.IsPlayingUiColorAnimation());
		// SmUiWaitAnim is a coroutine, and ResourceLoadTests.Run steps frames until it completes,
		// so the animation has played by then.
		ResourceLoadTests.Run(LuaBind.SmUiWaitAnim());
		Assert.False(menu.IsPlayingUiColorAnimation());
	}
}
