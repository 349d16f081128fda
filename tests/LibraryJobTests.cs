using System;
using System.IO;
using System.Linq;
using SLua;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Xunit;

/// <summary>The base camp's music and echo libraries, run as the menu opens them.</summary>
[Collection("Engine")]
public class LibraryJobTests
{
	/// <summary>The scripts, then main's sound (bundles bgm/town and bgm/field), scenes and fade; "town" plays.</summary>
	static void Setup(string lua)
	{
		LuaScriptTests.StartScripts().doString(lua, "library");
		SoundTests.Setup();
		m.isLuaInitialized = true;
		TestRoot.StartScenes();
		TestRoot.StartScreen();
		BaseCampMainMenu.defaultBgm = "field";
		main.bgmCtl.Play("town");
	}

	static Transform Node(Component parent, string name)
	{
		var t = new GameObject(name).transform;
		t.SetParent(parent.transform, false);
		return t;
	}

	static T Node<T>(Component parent, string name) where T : Component { return Node(parent, name).gameObject.AddComponent<T>(); }

	/// <summary>Registers a library scene: "Content" holding one row template with the given children, and the header texts.</summary>
	static void Register<T>(string name, Action<Transform> row) where T : SceneBase
	{
		SceneManager.RegisterScene(name, () =>
		{
			var scene = new GameObject(name).transform;
			var content = Node<ToggleGroup>(scene, "Content");
			content.allowSwitchOff = true;
			var template = Node<PrefabRootObject>(content, "row");
			Node<Text>(template, "text_title");
			row(template.transform);
			Node<Text>(scene, "text_title");
			Node<Text>(scene, "text_detail");
			Node<Button>(scene, "button_back");
			scene.gameObject.AddComponent<T>();
		});
	}

	static T Open<T>(string name) where T : SceneBase
	{
		SceneBase scene = null;
		main.sceneCtl.Overlap(null, name).Subscribe(s => scene = s);
		Assert.True(Frames.RunUntil(() => scene != null, 100));
		return (T)scene;
	}

	static string[] Rows(SceneBase scene, string list = "Content", string label = "text_title") { return scene.childDict[list].Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.Find(label).GetComponent<Text>().text).ToArray(); }

	static string[] Playing() { return main.bgmCtl.GetPlayingHandles().Select(h => h.assetBundleName).ToArray(); }

	static bool Run(Func<bool> done) { return Frames.RunUntil(() => { ResourceCtl.instance.Update(); System.Threading.Thread.Sleep(1); return done(); }, 600); }

	[Fact]
	public void MusicLibraryLocksUnheardTracksAndFallsBackToTheDefaultWhenTheLastIsTurnedOff()
	{
		Setup(@"musicPlayer = { info = { { bgm = 'town', title = 'Town', detail = 'T', open = 1 }, { bgm = 'field', title = 'Field', detail = 'F', open = 0 },
			{ bgm = 'cave', title = 'Cave', detail = 'C', open = 0 } } }
			bgmFlag.open.field = true");
		Register<MusicPlayer>("MusicPlayer", row => { Node<Text>(row, "text_play"); Node<Toggle>(row, "button_play").group = row.parent.GetComponent<ToggleGroup>(); });
		var player = Open<MusicPlayer>("MusicPlayer");
		var text = player.GetComponentDict<Text>();
		var rows = player.childDict["Content"].Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
		Func<int, Toggle> toggle = i => rows[i].Find("button_play").GetComponent<Toggle>();
		Assert.Equal(new[] { "Town", "Field", "？？？？？" }, Rows(player));
		Assert.False(toggle(2).interactable);
		// The track already playing is shown and its row is on.
		Assert.Equal("Town", text["text_title"].text);
		Assert.Equal("T", text["text_detail"].text);
		Assert.True(toggle(0).isOn && toggle(0).interactable);

		toggle(1).isOn = true;
		Assert.Equal("Play", rows[1].Find("text_play").GetComponent<Text>().text);
		Assert.False(toggle(0).isOn);
		toggle(0).isOn = true;
		Assert.Equal("Stop", rows[0].Find("text_play").GetComponent<Text>().text);
		Assert.True(Run(() => Playing().SequenceEqual(new[] { "bgm/town" })));
		Assert.Equal("Town", text["text_title"].text);

		// Turning the last row off plays the default track, and its row goes on.
		toggle(0).isOn = false;
		Assert.True(toggle(1).isOn);
		Assert.Equal("Field", text["text_title"].text);
		Assert.True(Run(() => Playing().SequenceEqual(new[] { "bgm/field" })));
	}

	[Fact]
	public void EchoLibraryJudgesLocksAndPlaysAnEventBetweenFades()
	{
		Setup(@"echoPlayer = { info = { { id = 'ec001', title = 'One', detail = 'D1' }, { id = 'ec002', title = 'Two', open = 'after', param = { 'ec001', 3 } },
			{ id = 'ec003', title = 'Three', detail = 'D3', open = 'unknown' } }, judgeOpen = { after = function(id, n) return n > 5 end } }");
		Register<EchoPlayer>("EchoPlayer", row => { row.gameObject.AddComponent<Button>(); Node<Button>(row, "button_play"); });
		// The echo scene stands for the event: it returns after a second.
		SceneBase echo = null;
		SceneManager.RegisterScene("EchoScene", () =>
		{
			echo = new GameObject("EchoScene").AddComponent<SceneCtlTests.TestScene>();
			var back = Node<SceneChangeAction>(echo, "back");
			back.action = SceneChangeAction.Action.Return;
			back.timeOut = 1f;
		});
		var player = Open<EchoPlayer>("EchoPlayer");
		var text = player.GetComponentDict<Text>();
		Assert.Equal(new[] { "One", "？？？？？", "Three" }, Rows(player));
		var rows = player.childDict["Content"].Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
		Assert.False(rows[1].GetComponent<Button>().interactable || rows[1].Find("button_play").GetComponent<Button>().interactable);
		Assert.Equal("", text["text_title"].text);
		rows[0].GetComponent<Button>().onClick.Invoke();
		Assert.Equal("D1", text["text_detail"].text);

		rows[2].Find("button_play").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Three", text["text_title"].text);
		Assert.True(main.isLockEventSystem && main.IsFading());
		Assert.True(Run(() => echo != null));
		Assert.Equal("ec003", ((System.Collections.Generic.Dictionary<string, object>)echo.argument)["eventName"]);
		Assert.False(player.gameObject.activeSelf || main.isLockEventSystem);
		Assert.Equal(Color.black, main.fadePlaneCtl.fadePlaneOverlay.color);
		Assert.Empty(Playing());

		// Back from the event: the library shows again, fades in with input locked, and the default track plays.
		Assert.True(Run(() => player.gameObject.activeSelf));
		Assert.True(main.isLockEventSystem && main.IsFading());
		Assert.True(Run(() => !main.isLockEventSystem));
		Assert.Equal(0f, main.fadePlaneCtl.fadePlaneOverlay.color.a);
		Assert.True(Run(() => Playing().SequenceEqual(new[] { "bgm/field" })));
	}

	/// <summary>The message window up, as Adv.Initialize leaves it (its prefabs can't come from the stand-in bundles).</summary>
	class AdvUp : Adv
	{
		internal static void Open()
		{
			SceneManager.RegisterScene("SearchMapMessage", () =>
			{
				var t = new GameObject("SearchMapMessage").transform;
				foreach (var name in new[] { "MessageIcon", "TextGroup" }) { Node(t, name); }
				Node<Button>(t, "button_log");
				Node<Animator>(t, "MessageWindow");
				Node<Button>(t, "Button");
				var text = Node<Utage.UguiNovelText>(t, "Text").gameObject;
				text.AddComponent<Utage.UguiNovelTextGenerator>();
				text.AddComponent<Utage.UguiNovelTextEventTrigger>();
				var content = Node(Node<ScrollRect>(Node<Button>(t, "window_log"), "ScrollView"), "Content");
				Node<Text>(Node<PrefabRootObject>(content, "node_logname"), "text_logname");
				Node<Utage.UguiNovelText>(Node<PrefabRootObject>(content, "node_logmessage"), "text_logmessage").gameObject.AddComponent<Utage.UguiNovelTextEventTrigger>();
				Node<Text>(Node<PrefabRootObject>(content, "node_logchoice"), "text_logchoice");
				t.gameObject.AddComponent<SearchMapMessage>();
			});
			main.sceneCtl.Overlap(null, "SearchMapMessage").Subscribe(s => messageWindow = (SearchMapMessage)s);
			Assert.True(Frames.RunUntil(() => messageWindow != null, 100));
			messageWindow.gameObject.SetActive(false);
		}
	}

	static System.Collections.IEnumerator Wait() { for (int i = 0; i < 30; i++) { yield return null; } }

	/// <summary>Main's scenes, the message window and the scripts; the bundle "echo/event" holds ec001, whose start waits 30 frames.</summary>
	static LuaState StartEcho()
	{
		Frames.Reset();
		var root = TestRoot.Boot();
		TestRoot.StartScreen();
		root.mainSettings = ScriptableObject.CreateInstance<SoSystemSettings>();
		var content = Path.Combine(Application.persistentDataPath, "content");
		Directory.CreateDirectory(Path.Combine(content, "echo", "event"));
		File.WriteAllText(Path.Combine(content, "echo", "event", "ec001.txt"),
			"echoEvents = { main = { prepare = function(self) steps[#steps + 1] = 'prepare' end, start = function(self) Yield(wait) steps[#steps + 1] = 'start' end } }");
		var cdn = Path.Combine(content, "cdn", AppUtil.GetPlatformName());
		AssetBundleBuilder.Build(content, Path.GetDirectoryName(cdn), AppUtil.GetPlatformName());
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + cdn + "/").Initialize());
		var state = LuaScriptTests.StartScripts();
		state.doString(@"steps = {}
			local function step(name) return function(self) steps[#steps + 1] = name end end
			common = { echo = { start_effect = step('in'), end_effect = step('out') } }
			adv = { endEvent = step('end') }", "library");
		state["wait"] = Wait();
		m.isLuaInitialized = true;
		TestRoot.StartScenes();
		AdvUp.Open();
		SceneManager.RegisterScene("EchoScene", () => Node(new GameObject("EchoScene").AddComponent<EchoScene>(), "scene"));
		return state;
	}

	[Fact]
	public void EchoSceneRunsTheEventFromItsBundleBetweenTheEffectsThenReturns()
	{
		var state = StartEcho();
		bool done = false;
		EchoScene.CallEvent(null, "ec001").ToObservable().Subscribe(_ => { }, () => done = true);
		// The event's start waits 30 frames: the scene is up meanwhile.
		Assert.True(Run(() => EchoScene.instance != null && EchoScene.instance.currentSceneRoot != null));
		var echo = EchoScene.instance;
		Assert.Equal("scene/000", echo.currentSceneRoot.transform.parent.name + "/" + echo.currentSceneRoot.name);
		// Only one echo scene: a second one drops its own component.
		var second = new GameObject("second").AddComponent<EchoScene>();
		ResourceLoadTests.Run(second.PrepareAsync());
		Frames.Step();
		Assert.True(second == null);
		Assert.Same(echo, EchoScene.instance);
		Assert.True(Run(() => done));
		Assert.Equal(new object[] { "prepare", "in", "start", "out", "end" }, state.getTable("steps").Cast<LuaTable.TablePair>().Select(p => p.value));
		Frames.Step();
		Assert.True(echo == null && EchoScene.instance == null);
	}

	[Fact]
	public void EchoEventViewerListsTheWorkbooksAndPlaysOneAwayFromView()
	{
		var state = StartEcho();
		m.instance.mainCamera = new GameObject("Main Camera", typeof(Camera), typeof(Animator)).GetComponent<Camera>();
		m.instance.uiCamera = new GameObject("CameraUI", typeof(Camera), typeof(Animator)).GetComponent<Camera>();
		// The viewer reads the project folder, from the working folder.
		string dir = Directory.GetCurrentDirectory(), work = Directory.CreateTempSubdirectory().FullName, events = Path.Combine(work, "Assets", "ResourcesAssetBundleData", "Echo", "Event");
		Directory.CreateDirectory(events);
		foreach (var name in new[] { "ec001.xlsx", "~$ec001.xlsx", "ec000.xlsm", "notes.txt" }) { File.WriteAllText(Path.Combine(events, name), "-"); }
		SceneManager.RegisterScene("EchoEventViewer", () =>
		{
			var t = new GameObject("EchoEventViewer").transform;
			var row = Node<PrefabRootObject>(Node(t, "Content_eventList"), "row");
			Node<Text>(row, "text_id");
			Node<Button>(row, "button_ok");
			t.gameObject.AddComponent<EchoEventViewer>();
		});
		Directory.SetCurrentDirectory(work);
		try
		{
			var viewer = Open<EchoEventViewer>("EchoEventViewer");
			Assert.Equal(new[] { "ec000", "ec001" }, Rows(viewer, "Content_eventList", "text_id"));
			viewer.childDict["Content_eventList"].GetChild(1).Find("button_ok").GetComponent<Button>().onClick.Invoke();
			Assert.True(Run(() => EchoScene.instance != null));
			Assert.Equal(new Vector3(0, -20, 0), viewer.transform.localPosition);
			Assert.True(Run(() => viewer.transform.localPosition == Vector3.zero));
			Assert.True(EchoScene.instance == null && main.IsFading());
			Assert.Equal(5, state.getTable("steps").Cast<LuaTable.TablePair>().Count());
		}
		finally { Directory.SetCurrentDirectory(dir); Directory.Delete(work, true); }
	}
}
