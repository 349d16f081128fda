using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SLua;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Xunit;
using SearchMapScenes;
using SearchMapScenes.Data;
using W = WindowJobTests;
using B = BaseCampJobTests;

/// <summary>The map's screens on map 1 and the game's own Lua: scanning and the HUD, the map view, the database, gear, the result, the event viewer.</summary>
[Collection("Engine")]
public class MapScreenJobTests
{
	/// <summary>Map 1 loaded as MapJobTests loads it, made the running map with a bare HUD, and its set-up's last step (smObjResume) run.</summary>
	static SearchMap Start()
	{
		var map = SearchMap.instance = MapJobTests.Load();
		W.Set(map.mInterface = new GameObject("SearchMapMenu").AddComponent<SearchMapMenu>(), "mSearchMap", map);
		ResourceLoadTests.Run(LuaCtl.CallAsCoroutineAsync("smObjResume"));
		return map;
	}

	[Fact]
	public void AScanMarksTheObjectSearchedRegistersItsEntryAndSetsTheHudAndANewRunSeesItUnsearched()
	{
		var map = Start();
		var lua = m.lua.luaState;
		var menu = map.mInterface;
		map.SetNodeNo(0);
		// The start holds the rock alone.
		Assert.True(menu.IsSearchable("rock") && !menu.IsSearchable("kelp"));
		Assert.Equal(ObjectState.Unknown, SearchMapMenu.GetObjectState("rock"));
		Assert.Equal(1f, menu.GetObjectSearchTime("rock"));
		Assert.Equal(new[] { "rock" }, menu.GetObjectDatas("rock"));

		ResourceLoadTests.Run(LuaCtl.CallAsCoroutineAsync("smObjSearchAfter", "rock"));
		Assert.True(SearchMapMenu.IsSearched("rock"));
		Assert.Equal(ObjectState.Searched, SearchMapMenu.GetObjectState("rock"));
		Assert.Equal(1.0, lua["globalFlag.data.rock.open"]);
		// The HUD: one of the map's six objects scanned, and the map script's tips.
		Assert.Equal(1 / 6f, menu.searchedObjectRateInMap.Value);
		W.Set(menu, "<textTips>k__BackingField", W.Node<Text>(menu, "header_msg_text"));
		lua.doString("localFlag.tips = 'The camp lies east.'");
		menu.SetTipsMessage();
		Assert.Equal("The camp lies east.", menu.textTips.text);

		// A new run: scanned before, not yet in this one.
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		Assert.Equal(ObjectState.UnSearched, SearchMapMenu.GetObjectState("rock"));
		Assert.False(SearchMapMenu.IsSearched("rock"));
	}

	/// <summary>The map view's children that ViewMap looks up, under its content, which is returned.</summary>
	internal static Transform MapView(Component scene)
	{
		GameObject Part(string name, Transform parent, params System.Type[] types) { var go = new GameObject(name, types); go.transform.SetParent(parent); return go; }
		var content = Part("content_offset", scene.transform, typeof(RectTransform)).transform;
		Part("panel_select", content, typeof(RectTransform));
		var point = Part("toggle_mapicon", content, typeof(PrefabRootObject), typeof(Image), typeof(Toggle)).transform;
		Part("rate_mapicon", point, typeof(Image));
		Part("img_mapevent", point, typeof(Image));
		Part("img_route", content, typeof(PrefabRootObject), typeof(Image));
		Part("col", Part("lineColumn", content).transform, typeof(PrefabRootObject), typeof(LayoutElement));
		Part("row", Part("lineRow", content).transform, typeof(PrefabRootObject), typeof(LayoutElement));
		return content;
	}

	[Fact]
	public void MapViewShowsVisitedPointsTheCampAndRoutesByTheOpenLevel()
	{
		var map = Start();
		// Visited: 0 (the start) and 1; the start event marks 4 as the target.
		m.lua.luaState.doString("smSceneInit(-1, 0) smSceneInit(0, 1) scenario.n000:start()");
		// The map screen's children that ViewMap looks up, and the sprites of ui_menu0.
		var scene = new GameObject("SearchMapMap").AddComponent<SceneBase>();
		var content = MapView(scene);
		var sprites = new SpriteDictionary();
		ResourceLoadTests.Run(sprites.LoadAssetBundleSubAssetsAsync("SearchMap/Common", "ui_menu0.png"));
		// Active points as "x,y:sprite", or active routes' sprites.
		string Shown(bool points) => string.Join(" ", content.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<Image>() != null && (t.GetComponent<Toggle>() != null) == points)
			.Select(t => (points ? t.localPosition.x + "," + t.localPosition.y + ":" : "") + t.GetComponent<Image>().sprite.name));

		var view = new ViewMap();
		view.Initialize(scene, sprites);
		view.Setup(map.mapInfo);
		// x 0-2 and y 0-1 with a two-cell margin, at least 6: cell (0,0) is at (200,-200).
		Assert.Equal(new Vector2(7, 6), view.mapSize);
		// Visited: the start and a rest point; unvisited: hidden, or unknown for the camp (its node's tag) and the target. Routes: travelled, unknown from a visited node.
		Assert.Equal("200,-200:uimap_icon003 300,-200:uimap_icon001 300,-300:uimap_icon000 400,-300:uimap_icon000", Shown(true));
		Assert.Equal("uimap_route000 uimap_route001 uimap_route001", Shown(false));

		// A cleared area opens the normal points; the routes stay those of the visited points.
		ResourceLoadTests.Run(LuaCtl.CallAsCoroutineAsync("smResultToBase"));
		view.ResetOpenLevel();
		view.UpdateMap();
		Assert.Contains("200,-300:uimap_icon000", Shown(true));
		Assert.Equal("uimap_route000 uimap_route001 uimap_route001", Shown(false));
	}

	[Fact]
	public void AnEntryRegisteredListsUnderItsCategoryWithItsSectionsAndReadingItClearsTheNew()
	{
		Start();
		TestRoot.StartScenes();
		m.isLuaInitialized = true;
		SearchMapData.EntryData("rock");
		SearchMapData.EntryData("wreck");
		Assert.Null(SearchMapData.EntryData("nothing"));
		// The database's scenes with what its set-up and hot topic list look up: a list row and a category button template.
		W.RegisterTicket();
		MapMenuJobTests.Register<B.NoDataWindow>("SearchMapDataWindow", s => { });
		MapMenuJobTests.Register<SearchMapData>("SearchMapData", d =>
		{
			W.Node<WindowSetting>(d, "window").ButtonList = new List<WindowSetting.ButtonStatus>();
			W.Node<WindowExpSetting>(d, "window_addexp").PanelSetList = new List<WindowExpSetting.PanelStatus>();
			var list = W.Node(W.Node<RectTransform>(d, "node").gameObject.AddComponent<NodeRadio>(), "list");
			var views = W.Node<RectTransform>(list, "node_scrollviews").gameObject.AddComponent<NodeRadio>();
			var row = W.Node<PrefabRootObject>(W.Node(W.Node<ScrollRect>(views, "scrollview_list"), "content_list"), "row");
			row.gameObject.AddComponent<Button>();
			B.Texts(row, "text_listno text_listname text_listnew");
			B.Nodes(row, "img_listimg 0", typeof(Image));
			var category = W.Node<PrefabRootObject>(W.Node(d, "Grid"), "category");
			category.gameObject.AddComponent<Button>();
			W.Node<Image>(category, "Image");
			W.Node<Text>(category, "Text");
			B.Nodes(d, "SelectTab content_data");
			B.Texts(d, "text_tab text_tabselected text_sorttype");
			B.Nodes(d, "button_sort backbutton closebutton header_data button_hottopic", typeof(Button));
			B.Nodes(d, "toggle_hottopic toggle_category toggle_tag toggle_Wsortasc toggle_Wsortdesc toggle_Wsortnum toggle_Wsortabc toggle_Wsortnew", typeof(Toggle));
			W.Node<Utage.UguiNovelText>(d, "text_tags").gameObject.AddComponent<Utage.UguiNovelTextEventTrigger>();
		});

		// Opened as the map and the base camp open it.
		ResourceLoadTests.Run(SearchMapData.InitializeAsync());
		var data = SearchMapData.instance;
		Assert.True(data != null && data.dataWindowScene != null);
		Assert.True(data.TryGetDataElement("rock", out var rock));
		Assert.True(data.TryGetDataElement("wreck", out var wreck));
		Assert.False(data.TryGetDataElement("shell", out _));
		Assert.Equal(("nature", "N-001", 1, "relic", 2), (rock.category.name, rock.serialCode, rock.openIndex, wreck.category.name, wreck.openIndex));
		// The hot topics, newest first, show their thumbnails from ui_data0; the category grid its icons from ui_menu0.
		string Sprites(string parent, string image) => string.Join(" ", data.childDict[parent].Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<PrefabRootObject>().GetComponentInChildren<Image>(image).sprite.name));
		Assert.Equal("d000_BTN-010 d000_EVR-003", Sprites("content_list", "img_listimg"));
		Assert.Equal("data_category0 data_category1", Sprites("Grid", "Image"));
		// A section that costs tickets waits for them; read, the new one is open.
		Assert.Equal(new[] { DataSectionState.New, DataSectionState.Ticket }, rock.sectionStates);
		rock.ClearNew();
		Assert.Equal(new[] { DataSectionState.Open, DataSectionState.Ticket }, rock.sectionStates);
	}

	[Fact]
	public void AGearInUseCantBeSetAgainAndTheChartOpensTheMapView()
	{
		var map = Start();
		var usable = m.lua.luaState.getFunction("isSrGearUsable");
		var gearScene = new GameObject("SearchMapGear").AddComponent<SearchMapGear>();
		W.Set(gearScene, "<searchMap>k__BackingField", map);
		map.mapScene = new GameObject("SearchMapMap").AddComponent<SearchMapMap>();
		W.Set(map.mapScene, "<viewMap>k__BackingField", new ViewMap());

		Assert.Null(usable.call("chart"));
		ResourceLoadTests.Run(map.playerInfo.EquipSrGear("chart"));
		Assert.NotNull(usable.call("chart"));
		gearScene.ApplyGearAbility();
		Assert.Equal(OpenLevel.AllPoint, map.mapScene.openLevel);
		Assert.True(map.mapScene.isShowCampAllways && !map.mapScene.isShowEnemyAllways);
	}

	[Fact]
	public void AClearsResultCountsTheAreaGivesItsBonusAndIsKeptForTheNextClear()
	{
		var map = Start();
		var lua = m.lua.luaState;
		// 0, 1, 3 (the camp) and 4 (the end) visited; the rock scanned.
		lua.doString("smSceneInit(-1, 0) smSceneInit(0, 1) smSceneInit(1, 3) smSceneInit(3, 4)");
		map.SetNodeNo(0);
		ResourceLoadTests.Run(LuaCtl.CallAsCoroutineAsync("smObjSearchAfter", "rock"));

		var result = (LuaTable)lua.getFunction("smSetupResult").call();
		Assert.Equal(("1-1-1", "Cove", "cove"), ((string)result["areaId"], (string)result["areaName"], (string)result["areaIcon"]));
		// 1 of 6 entries, 4 of 5 nodes, 1 of 6 objects, 100 points each.
		Assert.Equal(new[] { 0, 1, 6, 4, 5, 1, 6, 600, 1700, 1 }, new[] { "old.point", "new.dataCnt", "new.dataMax", "new.nodeCnt", "new.nodeMax", "new.scanCnt", "new.scanMax", "new.point", "new.pointMax", "new.clearCnt" }
			.Select(k => result.GetIntValue(k)));
		// The end reached and the camp found; five scans not yet.
		Assert.Equal(new object[] { true, false, true }, ((LuaTable)result["new.subMission"]).Select(p => p.value));
		lua.getFunction("smGetResultBonus").call(result);
		Assert.Equal(new[] { "Map cleared 1", "New entries 1", "Sub-missions 4" }, ((LuaTable)result["bonus"]).Select(p => (LuaTable)p.value)
			.Select(b => b["name"] + " " + b.GetIntValue("t") * (b["c"] == null ? 1 : b.GetIntValue("c"))));

		// Back at base the area keeps the clear: the next result starts from it.
		ResourceLoadTests.Run(LuaCtl.CallAsCoroutineAsync("smResultToBase"));
		Assert.Equal(1.0, lua.getFunction("getMapClearCount").call("1-1-1"));
		Assert.Equal(0.8, lua["globalFlag.area.1-1-1.nodeRate"]);
		result = (LuaTable)lua.getFunction("smSetupResult").call();
		Assert.Equal(new[] { 600, 2 }, new[] { "old.point", "new.clearCnt" }.Select(k => result.GetIntValue(k)));
		Assert.Equal(new object[] { true, false, true }, ((LuaTable)result["old.subMission"]).Select(p => p.value));
	}

	/// <summary>The ticket and help windows (jobs of their own) stand ready unprepared.</summary>
	class NoTicket : WindowTicket { public override IEnumerator PrepareAsync() { yield break; } }
	class NoHelp : WindowHelp { public override IEnumerator PrepareAsync() { yield break; } }

	[Fact]
	public void TheResultScreenOfAClearNamesTheAreaOfTheRun()
	{
		var map = Start();
		TestRoot.StartScenes();
		TestRoot.StartScreen();
		ResourceLoadTests.Run(SoundCtl.Initialize());
		TestRoot.StartSound();
		m.isLuaInitialized = true;
		// A run of area 1-1-1 that reached the end.
		m.lua.luaState.doString("smSceneInit(-1, 0) smSceneInit(0, 1) smSceneInit(1, 3) smSceneInit(3, 4)");
		map.SetNodeNo(4);
		SceneManager.RegisterScene("WindowTicket", () => new GameObject("WindowTicket").AddComponent<NoTicket>());
		SceneManager.RegisterScene("WindowHelp", () => new GameObject("WindowHelp").AddComponent<NoHelp>());
		LibraryJobTests.RegisterAdv();
		// The result's children that it and its map view (ViewMap, ViewMapWindow: ReadyAsync sets it up in the same frame) look up.
		MapMenuJobTests.Register<SearchMapResult>("SearchMapResult", r => {
			B.Window(r, "specialbonus");
			W.Node<WindowExpSetting>(r, "window_addexp").PanelSetList = new List<WindowExpSetting.PanelStatus>();
			B.Texts(r, "text_areanum text_areaname text_restfxp");
			B.Nodes(r, "img_areaicon rate_dataold rate_pointold rate_scanold rate_datanow rate_pointnow rate_scannow rate_fxp", typeof(Image));
			B.Nodes(r, "text_totalfix text_ranknum text_rankname", typeof(TextFx.TextFxUGUI));
			B.Nodes(r, "img_datacomplete img_pointcomplete img_scancomplete img_subtargetcomplete", typeof(CanvasGroup));
			for (int i = 1; i <= 3; i++) { B.Nodes(W.Node(r, "sub" + i), "img_subA img_subN"); }
			B.Nodes(r, "closebutton_report closebutton_result", typeof(Button));
			B.Texts(W.Node<PrefabRootObject>(W.Node(r, "Content_bonus"), "bonus"), "text_ticketex text_ticketnum");
			B.Texts(r, "text_totalticketnum");
			W.Node(r, "node_levelup");
			MapView(r);
			MapStartJobTests.MapWindow(r);
		});

		// As the run's end opens it: once prepared, the result names the area and shows its icon from the shipped sheet.
		ResourceLoadTests.Run(map.GoResult());
		Text Named(string name) => SearchMapResult.instance?.GetComponentInChildren<Text>(name);
		Assert.True(Frames.RunUntil(() => { ResourceCtl.instance.Update(); System.Threading.Thread.Sleep(1); return !string.IsNullOrEmpty(Named("text_areanum")?.text); }, 600));
		Assert.Equal(("AREA 1", "Cove"), (Named("text_areanum").text, Named("text_areaname").text));
		Assert.Equal("layer_areaicon_cove", SearchMapResult.instance.GetComponentInChildren<Image>("img_areaicon").sprite.name);
		// The report's close shows the bonus and grants it once, however often it is clicked.
		map.playerInfo.ticket.value = 0;
		W.Click(SearchMapResult.instance, "closebutton_report");
		W.Click(SearchMapResult.instance, "closebutton_report");
		Assert.Equal(Named("text_totalticketnum").text, map.playerInfo.ticket.ToString());
	}

	[Fact]
	public void AViewerEventRunsWithTheFlagsAndEntriesPutBackAfterIt()
	{
		var map = MapStartJobTests.StartMap();
		var lua = m.lua.luaState;
		// The viewer's children that it and a row's set-up look up, the row template in the list under the viewport.
		MapMenuJobTests.Register<SearchMapEventViewer>("SearchMapEventViewer", v => {
			var row = W.Node<PrefabRootObject>(W.Node(W.Node<ToggleGroup>(v, "Viewport_eventList"), "Content_eventList"), "row");
			row.gameObject.AddComponent<Toggle>();
			B.Texts(row, "text_id text_title");
			W.Node<Button>(row, "button_ok");
			B.Nodes(v, "btn_close btn_reload btn_move", typeof(Button));
			B.Nodes(v, "toggle_saveFlags toggle_clearEntryEvent toggle_alwaysReloadScript", typeof(Toggle));
			B.Texts(v, "text_detail text_nodeno");
			W.Node<InputField>(v, "input_nodeno");
		});
		SearchMapEventViewer viewer = null;
		main.sceneCtl.Overlap(map, "SearchMapEventViewer").Subscribe(s => viewer = (SearchMapEventViewer)s);
		Assert.True(Frames.RunUntil(() => viewer != null, 100));

		// Opened, it lists map 1's viewer entries by title, and the node the player is at.
		viewer.Open();
		PrefabRootObject[] Rows() => viewer.childDict["Content_eventList"].Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<PrefabRootObject>()).ToArray();
		Assert.Equal(new[] { "n003.wreck.open", "n004.start" }, Rows().Select(r => r.GetComponentInChildren<Text>("text_id").text));
		Assert.Equal(new[] { "Open the hatch", "Reach the end" }, Rows().Select(r => r.GetComponentInChildren<Text>("text_title").text));
		Assert.Equal("0", viewer.GetComponentInChildren<InputField>("input_nodeno").text);

		// Chosen, the hatch shows its detail; run, it warps to node 3, clears the entries for the event, then puts the flags and entries back and reopens.
		SearchMapData.EntryData("rock");
		Rows()[0].GetComponent<Toggle>().isOn = true;
		Assert.Equal("The wreck's action opens the way to the end.", viewer.GetComponentInChildren<Text>("text_detail").text);
		bool cleared = false;
		bool Ran() => Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); cleared |= lua["globalFlag.data.rock"] == null; return viewer.gameObject.activeSelf; }, 3000);
		W.Click(Rows()[0], "button_ok");
		Assert.True(Ran() && cleared);
		Assert.Equal(3, map.nodeNo);
		Assert.False(map.mapInfo.IsMovable(3, SearchMap.Direction.Right));
		Assert.NotNull(lua["globalFlag.data.rock"]);

		// With the flags not saved and the entries kept, the same run leaves the hatch open.
		viewer.GetComponentInChildren<Toggle>("toggle_saveFlags").isOn = true;
		viewer.GetComponentInChildren<Toggle>("toggle_clearEntryEvent").isOn = false;
		W.Click(Rows()[0], "button_ok");
		Assert.True(Ran());
		Assert.True(map.mapInfo.IsMovable(3, SearchMap.Direction.Right));
		Assert.NotNull(lua["globalFlag.data.rock"]);
	}
}
