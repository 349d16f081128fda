/*
 * Builds the map's menu screens from bare GameObjects and runs their jobs against the shipped Lua
 * scripts. It covers energy spending and game over through a minimal HUD, the item list over its
 * limit, and the sub-menu's options and help toggles. Register puts a scene builder into
 * SceneManager, so a scene is made with just the children its code looks up. Other test classes
 * reuse Register. TestMenu supplies the energy bar and the two popups that SearchMapMenu's energy
 * code uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Xunit;
using W = WindowJobTests;

/// <summary>The map's menu jobs: energy and retiring, the sub-menu, the item list.</summary>
[Collection("Engine")]
public class MapMenuJobTests
{
	/// <summary>A scene of the given type, its children built before it wakes.</summary>
	internal static void Register<T>(string scene, Action<T> build) where T : SceneBase
	{
		// The builder runs each time the scene is created. The object stays inactive while the
		// children are added, so the scene's Awake runs on SetActive(true) and finds them.
		SceneManager.RegisterScene(scene, () =>
		{
			var go = new GameObject(scene);
			go.SetActive(false);
			build(go.AddComponent<T>());
			go.SetActive(true);
		});
	}

	/// <summary>
	/// names is split on single spaces, with one Button node made per name.
	/// </summary>
	static void Buttons(Component parent, string names) { foreach (var name in names.Split(' ')) { W.Node<Button>(parent, name); } }

	/// <summary>The map HUD's energy bar and its damage and repair popups (one of each).</summary>
	class TestMenu : SearchMapMenu
	{
		internal static TestMenu Make()
		{
			var go = new GameObject("SearchMapMenu");
			go.SetActive(false);
			var menu = go.AddComponent<TestMenu>();
			// Two PrefabRootObject nodes, damage first and repair second, each given a TextFxUGUI
			// that shows the number.
			var popups = new[] { "damage", "repair" }.Select(n => W.Node<PrefabRootObject>(menu, n).gameObject).ToArray();
			foreach (var popup in popups) { popup.AddComponent<TextFx.TextFxUGUI>(); }
			menu.playerEnergyPopup = new PopupNumber();
			menu.playerEnergyPopup.Initialize(popups[0], popups[1], 1);
			menu.playerEnergy = new TweenFloat();
			return menu;
		}
	}

	[Fact]
	public void EnergyIsSpentWithinItsRangeAfterThePopupAndTheBarAGutsGearLeavesOneAndAGameOverSavesAndGoesToBaseCamp()
	{
		Frames.Reset();
		ScreenJobTests.Root.Boot();
		var lua = LuaScriptTests.StartScripts();
		var go = new GameObject("SearchMap");
		go.SetActive(false);
		var map = go.AddComponent<SearchMap>();
		map.mapNo = 1;
		SearchMap.instance = map;
		var player = map.playerInfo = SearchMapPlayerInfo.GetInstance();
		map.SetNodeNo(2);
		var menu = map.mInterface = TestMenu.Make();
		player.energy.value = 3;
		// The bar starts at the same 3 as the energy, so its tween runs from there.
		menu.playerEnergy.Value = 3;
		Register<SceneCtlTests.TestScene>("BaseCampMainMenu", s => { });

		bool done = false;
		// Spending 5 out of 3 drops energy to 0 at once, but the popup shows -5, the amount asked.
		// The job completes only after the popup and the bar's tween.
		map.ConsumeEnergy(5).ToObservable().Subscribe(_ => { }, () => done = true);
		Assert.Equal(0, player.energy.value);
		// After 15 frames the damage popup is up and the bar is still moving, so the job has not
		// completed.
		Frames.Step(15);
		// Texts of the popups that are active right now; inactive ones are skipped.
		Func<string[]> shown = () => menu.GetComponentsInChildren<TextFx.TextFxUGUI>(true).Where(t => t.gameObject.activeSelf).Select(t => t.text).ToArray();
		Assert.Equal(new[] { "-5" }, shown());
		Assert.True(menu.playerEnergy.isTweening && !done);
		Assert.True(Frames.RunUntil(() => done, 60));
		Assert.Equal(0f, menu.playerEnergy.Value);
		done = false;
		// Spending 0 completes at once and queues no popup.
		map.ConsumeEnergy(0).ToObservable().Subscribe(_ => { }, () => done = true);
		Assert.True(done && menu.playerEnergyPopup.entryCount == 0);
		// Adding max + 5 stops at the maximum, while the popup shows the whole amount added.
		ResourceLoadTests.Run(map.AddEnergy(player.energyMax.value + 5));
		Assert.Equal(player.energyMax.value, player.energy.value);
		Assert.Contains((player.energyMax.value + 5).ToString(), shown());
		// At no energy, a guts gear in use is used up to leave 1.
		lua.getFunction("plEquipSrGear").call("guard");
		done = false;
		// A full bar spent from the maximum reaches 0. The equipped guard gear is then used up,
		// leaving 1, and removed from player.sr_gear_list. The bar follows to 1.
		map.ConsumeEnergy(player.energyMax.value).ToObservable().Subscribe(_ => { }, () => done = true);
		Assert.True(Frames.RunUntil(() => done, 150));
		Assert.Equal((1, 1f), (player.energy.value, menu.playerEnergy.Value));
		Assert.Null(lua["player.sr_gear_list.guard"]);

		ResourceLoadTests.Run(map.ApplyGameOver());
		// Game over goes to the registered BaseCampMainMenu, leaving one scene in the list.
		Assert.True(Frames.RunUntil(() => main.sceneCtl.sceneList.Count == 1, 100));
		// The run has ended in the main file; the map's own file holds its flags.
		string Saved(string file) => AesCryptgraphy.DecryptString(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "savedata", file)));
		// The main file keeps nodeNo -1 as the ended run, and the map's m001 file keeps its
		// counters such as playTime.
		Assert.Contains("[\"nodeNo\"]=-1", Saved("savedata"));
		Assert.Contains("playTime", Saved("savedata.m001"));
	}

	[Fact]
	public void OverTheLimitTheItemListOnlyClosesOnceAnItemIsTrashed()
	{
		SoundTests.Setup();
		ScreenJobTests.Root.Boot();
		Resources.rootPath = null;
		var cdn = Path.Combine(Application.persistentDataPath, "cdn");
		// Bundles are built and served as MapJobTests.Load does, before the scripts start.
		AssetBundleBuilder.Build(Path.Combine(Path.GetDirectoryName(Resources.rootPath), "ResourcesAssetBundleData"), cdn, AppUtil.GetPlatformName());
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + Path.Combine(cdn, AppUtil.GetPlatformName()) + "/").Initialize());
		var lua = LuaScriptTests.StartScripts();
		// StartScripts does not set this flag, so it is set here.
		m.isLuaInitialized = true;
		// No running map, so the item screen opens outside a run.
		SearchMap.instance = null;
		Register<SceneCtlTests.TestScene>("DialogCommon", s =>
		{
			var ok = W.Node<SceneChangeAction>(s, "ok");
			// The dialog's ok is a Return with result "ok" and a 0.1 timeout.
			ok.action = SceneChangeAction.Action.Return;
			ok.result = "ok";
			ok.timeOut = 0.1f;
		});
		Register<SearchMapItem>("SearchMapItem", s =>
		{
			// Rows come from the row template under grid_root, and each row's Toggle joins the
			// grid's group.
			var grid = W.Node<ToggleGroup>(W.Node<SearchMapItemList>(s, "list"), "grid_root");
			var row = W.Node<PrefabRootObject>(grid, "row");
			row.gameObject.AddComponent<Toggle>().group = grid;
			W.Node<Text>(row, "text_name");
			W.Node<Image>(row, "img_icon");
			Buttons(row, "button_trash");
			Buttons(s, "button_Wfooterclose button_Wclose");
			W.Node<Text>(s, "text_itemcount");
			W.Node(s, "infomation");
		});
		SceneBase scene = null;
		main.sceneCtl.Overlap(null, "SearchMapItem").Subscribe(x => scene = x);
		// ResourceCtl is pumped by hand on each frame, with a short sleep so that asynchronous
		// loads can move on.
		Assert.True(Frames.RunUntil(() => { ResourceCtl.instance.Update(); System.Threading.Thread.Sleep(1); return scene != null; }, 500));

		// Without the data screen the list fills with debug items: 9 against a limit of 6, so the window can't be closed.
		var rows = scene.GetComponentsInChildren<PrefabRootObject>().Where(r => r.gameObject.activeSelf).ToList();
		Assert.Equal(9, rows.Count);
		// The count over the limit is shown in orange against the limit of 6.
		Assert.Equal("<color=orange>9</color>/6", scene.GetComponentInChildren<Text>("text_itemcount").text);
		// While over the limit, infomation is shown and the top close button is hidden.
		Assert.True(scene.childDict["infomation"].gameObject.activeSelf);
		Assert.False(scene.childDict["button_Wclose"].gameObject.activeSelf);
		// The important first item has no trash button; the second's first tap only selects it, the next asks.
		Assert.False(rows[0].childDict["button_trash"].gameObject.activeSelf);
		// The first tap on the second row only selects it, which sets localFlag.item.
		W.Click(rows[1], "button_trash");
		Assert.Equal("岩", lua.doString("return localFlag.item.name"));
		Frames.Step(10);
		// No dialog has opened, so the item screen is still the only scene.
		Assert.Single(main.sceneCtl.sceneList);
		// The second tap asks. The dialog answers ok, the item goes, and the screen closes with 8
		// items left.
		W.Click(rows[1], "button_trash");
		Assert.True(Frames.RunUntil(() => !scene.gameObject.activeSelf, 100));
		Assert.Equal(8.0, lua.doString("return #localFlag.itemList"));
		Assert.NotEqual("岩", lua.doString("return localFlag.itemList[2].name"));
	}

	[Fact]
	public void SubMenuSavesTheOptionSlidersWhenTheOptionPageClosesAndTogglesTheHelps()
	{
		var root = SoundTests.Setup();
		TestRoot.StartScenes();
		// The message table comes from freshly started scripts, so texts such as the credits title
		// resolve.
		root.messageTable = new LuaMessageTable(LuaScriptTests.StartScripts().getTable("messageTable"));
		root.mainSettings = ScriptableObject.CreateInstance<SoSystemSettings>();
		root.systemSaveData = new SystemSaveData();
		m.isLuaInitialized = true;
		// No running map means base camp, where the retire dialog stays hidden.
		SearchMap.instance = null;
		TwitterCtl.Initialize();
		FacebookCtl.Initialize();
		Register<SceneCtlTests.TestScene>("WindowEffectShop", s => { });
		Register<SearchMapSubMenu>("SearchMapSubMenu", s =>
		{
			var window = W.Node<WindowSetting>(s, "window");
			var header = W.Node<Text>(window, "header");
			// W.Set fills the window's private fields as name and value pairs, and the header Text
			// stands in for each text and object field.
			W.Set(window, "mNodeWindow", W.Node<NodeRadio>(window, "node"), "mObjHeader", header.gameObject, "mObjFooter", header.gameObject, "mTextTitleWindow", header, "mTextCloseWindow", header);
			window.ButtonList = new List<WindowSetting.ButtonStatus>();
			var detail = W.Node<NodeRadio>(s, "detail");
			detail.gameObject.AddComponent<Animator>();
			W.Node<Animator>(detail, "menu");
			var option = W.Node<Animator>(detail, "option");
			// Each slider runs from 0 to 4, the range of the values set below.
			foreach (var slider in new[] { "SliderBgm", "SliderSe", "SliderMessage", "SliderMessageSe" }) { W.Node<Slider>(option, slider).maxValue = 4; }
			Buttons(W.Node(s, "ContentMenu"), "button_option");
			Buttons(s, "backbutton header_menu button_retire button_hp button_suzuri button_twitter button_facebook button_question button_contact button_news button_history"
				+ " button_agreement button_policy button_commercial button_licence button_credit button_partyeffect button_toucheffect"
				+ " button_twitterAuthorize button_twitterDeauthorize button_facebookAuthorize button_facebookDeauthorize button_doBackup");
			foreach (var help in new[] { "easy", "base", "home", "area" }) { W.Node(s, "node_help" + help); W.Node<Text>(W.Node<Button>(s, "button_help" + help), "text_help" + help); }
			W.Node<Text>(s, "text_credit");
			W.Node(s, "dialog_restore");
			W.Node(s, "dialog_retire");
		});
		SearchMapSubMenu menu = null;
		// InitializeAsync hands the scene to the callback. It is still inactive three frames later
		// until it is activated by hand.
		ResourceLoadTests.Run(SearchMapSubMenu.InitializeAsync(s => menu = s));
		Frames.Step(3);
		Assert.False(menu.gameObject.activeSelf);
		menu.gameObject.SetActive(true);
		// At base camp there is no map to retire from.
		Assert.False(menu.childDict["dialog_retire"].gameObject.activeSelf);

		W.Click(menu, "button_option");
		Assert.Equal("option", menu.GetComponentInChildren<NodeRadio>("detail").selectedChildName);
		menu.GetComponentInChildren<Slider>("SliderBgm").value = 0.5f;
		menu.GetComponentInChildren<Slider>("SliderMessage").value = 3.7f;
		// 0.5 on the BGM slider reads back from the mixer as -20 dB, and 3.7 on the message slider
		// sets the global speed rate to 0.2.
		Assert.Equal(-20f, main.audioMixerCtl.audioMixerDict["GameAudioMixer"].GetFloat("BgmVolume", out var db) ? db : 0f, 3);
		Assert.Equal(0.2f, Message.globalSpeedRate);
		// Back from a page goes to the menu, hiding the options, which saves them once.
		W.Click(menu, "backbutton");
		root.systemSaveData = null;
		root.LoadSystemSaveData();
		Assert.Equal((0.5f, 3), (root.systemSaveData.volume.bgm, root.systemSaveData.messageSpeed));

		// The first click folds the easy help: the arrow becomes ▶ and its node hides. The second
		// click unfolds it with ▼.
		W.Click(menu, "button_helpeasy");
		Assert.Equal("▶", menu.GetComponentInChildren<Text>("text_helpeasy").text);
		Assert.False(menu.childDict["node_helpeasy"].gameObject.activeSelf);
		W.Click(menu, "button_helpeasy");
		Assert.Equal("▼", menu.GetComponentInChildren<Text>("text_helpeasy").text);
		// The credit button fills text_credit from the message table.
		W.Click(menu, "button_credit");
		Assert.Equal("Credits", menu.GetComponentInChildren<Text>("text_credit").text);
	}
}
