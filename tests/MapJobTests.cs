/*
 * Loads map 1 from the shipped content the way the game does, then drives it through its own Lua.
 * The facts cover set-up and saving, link movability, route costs, the energy level, events and
 * the time of day. Load builds the asset bundles into a cdn folder under the test's persistent
 * path and serves them through a file URL. It then runs the static set-up and reloads the inactive
 * SearchMap's script. Every fact starts from Load. sCamera keeps the camera effect whose LUT the
 * reload sets.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Xunit;
using Dir = SearchMap.Direction;

/// <summary>Map 1 from the shipped content, run by the map's and main's own Lua on an inactive SearchMap.</summary>
[Collection("Engine")]
public class MapJobTests
{
	/// <summary>
	/// Static so the time-of-day fact can read the LUT that Load's reload put on it.
	/// </summary>
	static AmplifyColorEffect sCamera;

	/// <summary>
	/// Main's scripts, the bundles of src/ResourcesAssetBundleData, SearchMap's statics (the settings),
	/// then SearchMap.ReloadScriptAsync on map 1: its data and script, smSetup and the LUT.
	/// </summary>
	internal static SearchMap Load()
	{
		Frames.Reset();
		LuaScriptTests.StartScripts();
		var root = TestRoot.Boot();
		sCamera = new GameObject("Main Camera").AddComponent<AmplifyColorEffect>();
		sCamera.transform.SetParent(root.transform);
		var cdn = Path.Combine(Application.persistentDataPath, "cdn");
		AssetBundleBuilder.Build(Path.Combine(Path.GetDirectoryName(Resources.rootPath), "ResourcesAssetBundleData"), cdn, AppUtil.GetPlatformName());
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + Path.Combine(cdn, AppUtil.GetPlatformName()) + "/").Initialize());
		ResourceLoadTests.Run(SearchMap.StaticInitialize());

		var go = new GameObject("SearchMap");
		// Inactive, so Unity holds back the component's Awake until activation and mapNo and
		// playerInfo can be set first.
		go.SetActive(false);
		var map = go.AddComponent<SearchMap>();
		map.mapNo = 1;
		map.playerInfo = SearchMapPlayerInfo.GetInstance();
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		return map;
	}

	[Fact]
	public void SetUpStartsARunInTheMapsAreaAndTheMapFileKeepsWhatItsRunsShare()
	{
		var map = Load();
		var lua = m.lua.luaState;
		// sn by node index: nodes 0 and 3 have 0, nodes 1 and 2 have 1, and node 4 has 2. Node 4
		// is the portal.
		Assert.Equal(new[] { 0, 1, 1, 0, 2 }, map.mapInfo.nodes.Select(n => n.sn));
		Assert.True(map.mapInfo.IsPortal(map.mapInfo.nodes[4]));
		Assert.Equal("1-1-1", lua["globalMapFlag.areaId"]);
		Assert.Equal(0.0, lua.getFunction("getLocalCounter").call("moveStep"));

		// Saved and loaded back: the run and the nodes visited; a new run keeps only the nodes.
		lua.doString("smSceneInit(-1, 0) smSceneInit(0, 2) smApplyPlayTime(12.5)");
		ResourceLoadTests.Run(SearchMap.SaveSaveData(1));
		lua.getFunction("resetSaveData").call();
		SearchMap.LoadSaveData(1);
		Assert.Equal(12.5, lua.getFunction("getLocalCounter").call("playTime"));
		// The entry 0-2 is the route from 0 to 2, recorded by smSceneInit(0, 2).
		Assert.Equal(true, lua["localFlag.movedRoute.0-2"]);
		// A reload starts a new run: the run's localFlag routes go, while globalMapFlag's visited
		// nodes stay.
		ResourceLoadTests.Run(map.ReloadScriptAsync());
		Assert.Null(lua["localFlag.movedRoute.0-2"]);
		Assert.Equal(true, lua.doString("return globalMapFlag.movedNode[2]"));
	}

	[Fact]
	public void LinksAreMovableAsTheirConditionsAndRemovingANodeCutsItsLinks()
	{
		var map = Load();
		var info = map.mapInfo;
		// Going from 0 to 2 is Down, and 0 has no Up link.
		Assert.Equal(Dir.Down, map.GetMoveDirection(0, 2));
		Assert.False(info.IsMovable(0, Dir.Up));
		// 3 to 4 opens with the hatch.
		Assert.Equal(Dir.Max, map.GetMoveDirection(3, 4));
		m.lua.luaState.doString("localFlag.hatchOpened = true");
		Assert.True(info.IsMovable(3, Dir.Right));

		// Indices above 1 drop by one. Old node 3, now index 2, gets -1 where its link to 1 was
		// and points to old nodes 2 and 4 as 1 and 3. Node 0's Right link, which led to node 1,
		// becomes -1.
		info.RemoveSceneNodeAt(1);
		Assert.Equal(-1, info.nodes[0].l[(int)Dir.Right].n);
		Assert.Equal(new[] { -1, 1, 3 }, info.nodes[2].l.Take(3).Select(l => l.n));
	}

	[Fact]
	public void MovedRoutesAreFreeBothWaysUnlessTheyAlwaysConsume()
	{
		var map = Load();
		var lua = m.lua.luaState;
		Assert.Equal(2, map.GetMoveCost(0, Dir.Right));
		// Either 1 or 2 is accepted for the cost down from 0.
		Assert.Contains(map.GetMoveCost(0, Dir.Down), new[] { 1, 2 });

		// Entering 1 from 0, 3 from 1, 4 from 3.
		lua.doString("smSceneInit(0, 1) smSceneInit(1, 3) smSceneInit(3, 4)");
		// Each route entered is now free in both directions.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { map.GetMoveCost(0, Dir.Right), map.GetMoveCost(1, Dir.Left), map.GetMoveCost(3, Dir.Right) });
		// Moving from 4 back to 3 still costs 2 until the route's always-consume flag is cleared.
		Assert.Equal(2, map.GetMoveCost(4, Dir.Left));
		lua.doString("globalMapFlag.alwaysConsumeRoute['4-3'] = false");
		Assert.Equal(0, map.GetMoveCost(4, Dir.Left));
		// moveStep counts the three moves made by smSceneInit.
		Assert.Equal(3.0, lua.getFunction("getLocalCounter").call("moveStep"));
	}

	[Fact]
	public void EnergyGaugeLevelFromLuaFollowsTheUiColorTable()
	{
		SearchMap.instance = Load();
		var player = SearchMap.instance.playerInfo;
		var level = m.lua.luaState.getFunction("LuaBind.SmPlayerGetEnergyLevel");
		// The Select is lazy. Each energy value is set just before its level call, while
		// Assert.Equal enumerates, so 0, 15 and 100 give levels 0, 1 and 2.
		var levels = new[] { 0, 15, 100 }.Select(e => { player.energy.value = e; return (double)level.call(); });
		Assert.Equal(new[] { 0.0, 1.0, 2.0 }, levels);
	}

	[Fact]
	public void NodeAndObjectEventsRunTheMapsHandlersWithTheInputLocked()
	{
		var map = Load();
		var lua = m.lua.luaState;
		new GameObject("scene").transform.SetParent(map.transform);
		new GameObject("000").AddComponent<RootObjectBase>().transform.SetParent(map.transform.Find("scene"));
		Adv.instance = new SearchMapAdvCharactor(map.transform);
		bool done = false;

		// The wreck's action opens the hatch, and the way on.
		map.SetNodeNo(3);
		// At node 3, the wreck's open action sets the hatch flag, so the Right link from 3 becomes
		// movable.
		map.CallObjectEvent("wreck", "open").Subscribe(_ => { }, () => done = true);
		Assert.True(Frames.RunUntil(() => done, 20));
		Assert.True(map.IsMovable(3, Dir.Right));

		// The end's start event sends the run to its result; a node event with no handler just ends.
		map.SetNodeNo(4);
		// At node 4, start has a handler that picks the next scene, and gameover has none and
		// completes at once.
		foreach (var ev in new[] { "start", "gameover" })
		{
			done = false;
			map.CallCurrentNodeEvent(ev).ToObservable().Subscribe(_ => { }, () => done = true);
			Assert.True(Frames.RunUntil(() => done, 20));
		}
		Assert.Equal("SearchMapResult", lua["scenario.nextSceneName"]);
		// Once both events end, the map is no longer busy and the input lock is back to level 0.
		Assert.False(map.isEventBusy);
		Assert.Equal(0, main.lockEventSystemLevel);
	}

	[Fact]
	public void TheRunStartsInTheMorningsLutAndEachMoveTurnsTheWatchAnHour()
	{
		var map = SearchMap.instance = Load();
		var lua = m.lua.luaState;
		// Load's reload has already put the morning LUT on the camera effect.
		Assert.Equal("lut_morning", sCamera.LutTexture.name);

		// An inactive menu holding header_watch and text_watch; sendTime writes the period's name
		// into text_watch.
		var go = new GameObject("SearchMapMenu");
		go.SetActive(false);
		map.mInterface = go.AddComponent<SearchMapMenu>();
		new GameObject("header_watch").transform.SetParent(go.transform);
		var label = new GameObject("text_watch").AddComponent<Text>();
		label.transform.SetParent(go.transform);
		lua.getFunction("scenario.sendTime").call();
		Assert.Equal((2.0, "Morning"), ((double)lua.getFunction("SMTM_GETTIME").call(), label.text));
		// Past the end of the day the hours start again.
		lua.getFunction("SMTM_REST").call(16);
		Assert.Equal((6.0, "Day"), ((double)lua.getFunction("SMTM_GETTIME").call(), label.text));
	}
}
