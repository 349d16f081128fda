using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Xunit;
using Dir = SearchMap.Direction;

/// <summary>A SearchMap that never starts; the test hands it the settings StaticInitialize would load.</summary>
class TestMap : SearchMap
{
	internal static void Use(SoSearchMapSettings s) { settings = s; }
}

/// <summary>The map's rules, LUT, HUD gauge level and scenario events on an inactive SearchMap, with the map's Lua in its data.</summary>
[Collection("Engine")]
public class MapJobTests
{
	// The map's own Lua (SoSearchMapData.scripts), run on each load.
	const string MapLua = @"
moved = { ['0-1'] = true, ['1-0'] = true, ['1-3'] = true }
function smIsMovable(n, nx, dir, j) lastDir = dir return j ~= 'locked' end
function smIsMovedTo(n, nx) return moved[string.format('%d-%d', n, nx)] == true end
function plGetMoveEffector() return { en_rate = 1.5 } end
function getRouteConsumeFlag(n, nx) return string.format('r%d%d', n, nx) end
globalMapFlag = { alwaysConsumeRoute = { r01 = true, r13 = false } }
scenario = scenario or { busyEventCount = 0, init = { time_zone = { { e = 5, n = 'dawn' }, { e = 12, n = 'dusk' } } } }
hour = hour or 7
function SMTM_GETTIME() return hour end
function smSetup() setups = (setups or 0) + 1 end
function callScenarioEvent(done, node, ev, p) sent = string.format('%d %s %s', node, ev, tostring(p)) scenario.busyEventCount = 1 pending = done end
function callObjectEvent(done, node, obj, ev) sent = string.format('%d %s %s', node, obj, ev) done:Invoke(nil) end
adv = { endEvent = function() closed = (closed or 0) + 1 end }";

	// Nodes at (0,0) (1,0) (0,1) (4,1): 0 right to 1 (cost 5) and down to 2 (2-4); 1 down to 3 (locked, always consumes); 3 up to 1 (always consumes).
	const string Nodes = @"[
{""x"":0,""y"":0,""sn"":-1,""l"":[{""n"":-1},{""n"":-1},{""n"":1,""mc"":""5""},{""n"":2,""mc"":""2-4""}]},
{""x"":1,""y"":0,""sn"":3,""l"":[{""n"":-1},{""n"":0,""mc"":""3""},{""n"":-1},{""n"":3,""mc"":""7"",""j"":""locked"",""ac"":true}]},
{""x"":0,""y"":1,""sn"":-1,""l"":[{""n"":0},{""n"":-1},{""n"":-1},{""n"":-1}]},
{""x"":4,""y"":1,""sn"":1,""l"":[{""n"":1,""ac"":true},{""n"":-1},{""n"":-1},{""n"":-1}]}]";

	static AmplifyColorEffect sCamera;

	/// <summary>
	/// Main's statics and scripts, bundle "searchmap/data/mapevent/sm001" (the map above; root type 右下
	/// has scene 4, the others none) and "luttexture", then SearchMap.ReloadScriptAsync on map 1.
	/// </summary>
	static SearchMap Load(SoSearchMapSettings settings = null)
	{
		Frames.Reset();
		LuaScriptTests.StartScripts();
		var root = TestRoot.Boot();
		sCamera = new GameObject("Main Camera").AddComponent<AmplifyColorEffect>();
		sCamera.transform.SetParent(root.transform);
		var content = Path.Combine(Application.persistentDataPath, "content");
		var data = Path.Combine(content, "searchmap", "data", "mapevent", "sm001");
		Directory.CreateDirectory(data);
		Directory.CreateDirectory(Path.Combine(content, "luttexture"));
		foreach (var lut in new[] { "dawn", "dusk", "night" }) { File.WriteAllText(Path.Combine(content, "luttexture", lut + ".png"), "-"); }
		var roots = string.Join(",", Enumerable.Range(0, 15).Select(i => i == 2 ? "{\"n\":[4]}" : "{\"n\":[]}"));
		File.WriteAllText(Path.Combine(data, "sm001.json"), "{\"mapInfo\":{\"scenes\":[{},{},{},{\"tags\":\"cave,portal\"},{}],\"nodes\":" + Nodes + ",\"defaultScenes\":[" + roots
			+ "]},\"scripts\":[{\"name\":\"sm001\",\"text\":" + System.Text.Json.JsonSerializer.Serialize(MapLua) + "}]}");
		var cdn = Path.Combine(content, "cdn");
		AssetBundleBuilder.Build(content, cdn, AppUtil.GetPlatformName());
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + Path.Combine(cdn, AppUtil.GetPlatformName()) + "/").Initialize());

		var go = new GameObject("SearchMap");
		go.SetActive(false);
		var map = go.AddComponent<TestMap>();
		map.mapNo = 1;
		TestMap.Use(settings ?? ScriptableObject.CreateInstance<SoSearchMapSettings>());
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		return map;
	}

	[Fact]
	public void LoadedMapPicksScenesByLinksAndMoveRulesAskLua()
	{
		var map = Load();
		var info = map.mapInfo;
		var lua = m.lua.luaState;
		Assert.Equal(new[] { 4, 3, -1, 1 }, info.nodes.Select(n => n.sn));
		Assert.Equal(1.0, lua["setups"]);

		// Movable: a link whose condition Lua accepts; Lua gets the direction one higher.
		Assert.True(info.IsMovable(0, Dir.Down));
		Assert.Equal(4.0, lua["lastDir"]);
		Assert.False(info.IsMovable(1, Dir.Down));
		Assert.False(info.IsMovable(2, Dir.Left));
		Assert.Equal(Dir.Down, map.GetMoveDirection(0, 2));
		Assert.Equal(Dir.Max, map.GetMoveDirection(1, 3));

		// Cost: an always-consume flag charges a travelled route, a travelled one is free, a range is random, all × en_rate.
		Assert.Equal(7, map.GetMoveCost(0, Dir.Right));
		Assert.Equal(0, map.GetMoveCost(1, Dir.Left));
		Assert.Contains(map.GetMoveCost(0, Dir.Down), new[] { 3, 4 });
		// A flag entry overrides the link's ac; without one, ac holds.
		Assert.False(map.IsAlwaysConsumeMoveEnergy(1, Dir.Down));
		Assert.True(map.IsAlwaysConsumeMoveEnergy(3, Dir.Up));

		// Removing node 1 cuts the links to it and shifts the later ones down.
		info.RemoveSceneNodeAt(1);
		Assert.Equal(new[] { -1, 1 }, new[] { info.nodes[0].l[2].n, info.nodes[0].l[3].n });
		Assert.Equal(new[] { 0, -1 }, new[] { info.nodes[1].l[0].n, info.nodes[2].l[0].n });
	}

	[Fact]
	public void LutFollowsTheTimeZonesTheOverrideAndTheSettingsTable()
	{
		var settings = ScriptableObject.CreateInstance<SoSearchMapSettings>();
		settings.time.lutTable = new[] { 5, 9, 12 }.Select(e => new SoSearchMapSettings.TimeLut { endTime = e, lutTexture = new Texture2D(1, 1) { name = "s" + e } }).ToArray();
		var map = Load(settings);
		var lua = m.lua.luaState;
		Assert.Equal("dusk", sCamera.LutTexture.name);

		lua.doString("localFlag.lutTextureName = 'night'");
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		Assert.Equal("night", sCamera.LutTexture.name);

		// Without Lua zones the settings' table is used; a time past its last zone keeps the LUT.
		lua.doString("localFlag.lutTextureName = nil scenario.init.time_zone = nil hour = 9");
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		Assert.Equal("s9", sCamera.LutTexture.name);
		lua.doString("hour = 13");
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		Assert.Equal("s9", sCamera.LutTexture.name);
	}

	[Fact]
	public void EnergyGaugeLevelFromLuaFollowsTheUiColorTable()
	{
		SearchMap.instance = Load();
		var player = SearchMap.instance.playerInfo = SearchMapPlayerInfo.GetInstance();
		var level = m.lua.luaState.getFunction("LuaBind.SmPlayerGetEnergyLevel");
		var levels = new[] { 0, 15, 100 }.Select(e => { player.energy.value = e; return (double)level.call(); });
		Assert.Equal(new[] { 0.0, 1.0, 2.0 }, levels);
	}

	[Fact]
	public void ScenarioEventHoldsTheLockUntilLuaCallsBack()
	{
		var map = Load();
		var sceneRoot = new GameObject("000").AddComponent<RootObjectBase>();
		new GameObject("scene").transform.SetParent(map.transform);
		sceneRoot.transform.SetParent(map.transform.Find("scene"));
		Adv.instance = new SearchMapAdvCharactor(map.transform);
		var lua = m.lua.luaState;

		bool done = false;
		map.CallCurrentNodeEvent("map", 2).ToObservable().Subscribe(_ => { }, () => done = true);
		Frames.Step(3);
		Assert.Equal("0 map 2", lua["sent"]);
		Assert.Same(sceneRoot.transform, Adv.instance.rootTransform);
		Assert.True(map.isEventBusy && !done);
		Assert.Equal(1, main.lockEventSystemLevel);

		lua.doString("scenario.busyEventCount = 0 pending:Invoke(nil)");
		Assert.True(Frames.RunUntil(() => done, 20));
		Assert.Equal(0, main.lockEventSystemLevel);
		Assert.Equal(1.0, lua["closed"]);

		done = false;
		map.CallObjectEvent("rock", "search").Subscribe(_ => { }, () => done = true);
		Assert.True(Frames.RunUntil(() => done, 20));
		Assert.Equal("0 rock search", lua["sent"]);
	}

	[Fact]
	public void MapViewShowsVisitedPointsAndRoutesByTheOpenLevel()
	{
		var map = Load();
		var lua = m.lua.luaState;
		lua.doString(@"playInfoCtl = { getMapClearCount = function() return 0 end }
globalMapFlag.targetNode = 3
charCtl = { getMapMarks = function() return {} end }
function smObjGetSearchedNodeRate() return 0.5 end
function SMNODE_GETTAGS() return nil end
function smIsMovedNodeGlobal(n) return n <= 1 end");
		// The map screen's children that ViewMap looks up, and the sprites of ui_menu0.
		var scene = new GameObject("SearchMapMap").AddComponent<SceneBase>();
		GameObject Part(string name, Transform parent, params System.Type[] types) { var go = new GameObject(name, types); go.transform.SetParent(parent); return go; }
		var content = Part("content_offset", scene.transform, typeof(RectTransform)).transform;
		Part("panel_select", content, typeof(RectTransform));
		var point = Part("toggle_mapicon", content, typeof(PrefabRootObject), typeof(Image), typeof(Toggle)).transform;
		Part("rate_mapicon", point, typeof(Image));
		Part("img_mapevent", point, typeof(Image));
		Part("img_route", content, typeof(PrefabRootObject), typeof(Image));
		Part("col", Part("lineColumn", content).transform, typeof(PrefabRootObject), typeof(LayoutElement));
		Part("row", Part("lineRow", content).transform, typeof(PrefabRootObject), typeof(LayoutElement));
		var sprites = new SpriteDictionary();
		foreach (var name in new[] { "icon", "route", "event" }.SelectMany(k => Enumerable.Range(0, 8).Select(i => "uimap_" + k + i.ToString("D3")))) {
			sprites.spriteDict[name] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			sprites.spriteDict[name].name = name;
		}
		// Active points as "x,y:sprite", or active routes' sprites.
		string Shown(bool points) => string.Join(" ", content.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<Image>() != null && (t.GetComponent<Toggle>() != null) == points)
			.Select(t => (points ? t.localPosition.x + "," + t.localPosition.y + ":" : "") + t.GetComponent<Image>().sprite.name));

		var view = new SearchMapScenes.ViewMap();
		view.Initialize(scene, sprites);
		view.Setup(map.mapInfo);
		// x 0-4 and y 0-1 with a two-cell margin, at least 6: cell (0,0) is at (200,-200).
		Assert.Equal(new Vector2(9, 6), view.mapSize);
		// Visited: start and portal; unvisited: hidden, or unknown for the target node. Routes: travelled, unknown from a visited node, closed.
		Assert.Equal("200,-200:uimap_icon003 300,-200:uimap_icon002 600,-300:uimap_icon000", Shown(true));
		Assert.Equal("uimap_route000 uimap_route001 uimap_route002", Shown(false));

		// A cleared map opens the normal points.
		lua.doString("playInfoCtl.getMapClearCount = function() return 1 end");
		view.ResetOpenLevel();
		view.UpdateMap();
		Assert.Contains("200,-300:uimap_icon000", Shown(true));
	}
}
