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
	/// <summary>Main's loader over the project's own bundles, its mixer, sound and settings, then the scripts, scenes and fade.</summary>
	static LuaState Setup()
	{
		Frames.Reset();
		var root = TestRoot.Boot();
		TestRoot.StartScreen();
		root.mainSettings = ScriptableObject.CreateInstance<SoSystemSettings>();
		root.systemSaveData = new SystemSaveData();
		Resources.rootPath = null;
		var cdn = Path.Combine(Application.persistentDataPath, "cdn", AppUtil.GetPlatformName());
		AssetBundleBuilder.Build(Path.Combine(Path.GetDirectoryName(Resources.rootPath), "ResourcesAssetBundleData"), Path.GetDirectoryName(cdn), AppUtil.GetPlatformName());
		main.nowLoading = new BusyEffectCtl().Entry(new GameObject("NowLoading"));
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + cdn + "/").Initialize());
		ResourceLoadTests.Run(main.audioMixerCtl.EntryAssetBundleAudioMixer("Main"));
		ResourceLoadTests.Run(SoundCtl.Initialize());
		TestRoot.StartSound();
		var state = LuaScriptTests.StartScripts();
		m.isLuaInitialized = true;
		TestRoot.StartScenes();
		return state;
	}

	static Transform Node(Component parent, string name)
	{
		var t = new GameObject(name).transform;
		t.SetParent(parent.transform, false);
		return t;
	}

	static T Node<T>(Component parent, string name) where T : Component { return Node(parent, name).gameObject.AddComponent<T>(); }

	/// <summary>Registers a library scene: "Content" holding one row template with the given children, and the header texts.</summary>
	internal static void Register<T>(string name, Action<Transform> row) where T : SceneBase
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

	/// <summary>Runs frames with main's per-frame updates (the TestRoot stays asleep).</summary>
	static bool Run(Func<bool> done) { return Frames.RunUntil(() => { ResourceCtl.instance.Update(); main.animCtl.Update(); System.Threading.Thread.Sleep(1); return done(); }, 600); }

	/// <summary>Runs, sending each message on once it is typed out.</summary>
	static bool RunEcho(Func<bool> done) { return Run(() => { if (Adv.messageWindow != null && Adv.messageWindow.message.state == Message.State.End) { Adv.messageWindow.sendMessageButton.onClick.Invoke(); } return done(); }); }

	[Fact]
	public void MusicLibraryLocksUnheardTracksAndFallsBackToTheDefaultWhenTheLastIsTurnedOff()
	{
		var play = Setup().getFunction("BGM_PLAY");
		play.call("m05_acple_TheEdge");
		Register<MusicPlayer>("MusicPlayer", row => { Node<Text>(row, "text_play"); Node<Toggle>(row, "button_play").group = row.parent.GetComponent<ToggleGroup>(); });
		var player = Open<MusicPlayer>("MusicPlayer");
		var text = player.GetComponentDict<Text>();
		Func<int, Transform> row = i => player.childDict["Content"].Cast<Transform>().Where(t => t.gameObject.activeSelf).ElementAt(i);
		Func<int, Toggle> toggle = i => row(i).Find("button_play").GetComponent<Toggle>();
		Assert.Equal(new[] { "The Edge", "？？？？？" }, Rows(player));
		Assert.False(toggle(1).interactable);
		// The track already playing is shown and its row is on.
		Assert.Equal("The Edge", text["text_title"].text);
		Assert.Equal("The base camp.", text["text_detail"].text);
		Assert.True(toggle(0).isOn && toggle(0).interactable);

		// A track played once (as a map plays it) is open the next time the library shows.
		play.call("m01_shallows");
		player.Hide();
		player.Show();
		Assert.Equal(new[] { "The Edge", "Shallows" }, Rows(player));
		Assert.Equal("Shallows", text["text_title"].text);
		Assert.True(toggle(1).isOn && !toggle(0).isOn);
		Assert.Equal("Stop", row(1).Find("text_play").GetComponent<Text>().text);
		Assert.True(Run(() => Playing().SequenceEqual(new[] { "bgm/m01_shallows" })));

		// Turning the last row off plays the default track, and its row goes on.
		toggle(1).isOn = false;
		Assert.True(toggle(0).isOn);
		Assert.Equal("Play", row(0).Find("text_play").GetComponent<Text>().text);
		Assert.Equal("The Edge", text["text_title"].text);
		Assert.True(Run(() => Playing().SequenceEqual(new[] { "bgm/m05_acple_TheEdge" })));
	}

	[Fact]
	public void EchoLibraryJudgesLocksAndPlaysAnEventBetweenFades()
	{
		var state = Setup();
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
		Assert.Equal(new[] { "First Echo", "？？？？？" }, Rows(player));
		Func<int, Transform> row = i => player.childDict["Content"].Cast<Transform>().Where(t => t.gameObject.activeSelf).ElementAt(i);
		Assert.False(row(1).GetComponent<Button>().interactable || row(1).Find("button_play").GetComponent<Button>().interactable);
		Assert.Equal("", text["text_title"].text);
		row(0).GetComponent<Button>().onClick.Invoke();
		Assert.Equal("A voice from the shallows.", text["text_detail"].text);

		// The second echo's judge opens it once its area is cleared.
		state.doString("globalFlag.area['1-1-1'] = { clearCnt = 1 }");
		player.Show();
		Assert.Equal(new[] { "First Echo", "Second Echo" }, Rows(player));
		row(1).Find("button_play").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("Second Echo", text["text_title"].text);
		Assert.True(main.isLockEventSystem && main.IsFading());
		Assert.True(Run(() => echo != null));
		Assert.Equal("ec002", ((System.Collections.Generic.Dictionary<string, object>)echo.argument)["eventName"]);
		Assert.False(player.gameObject.activeSelf || main.isLockEventSystem);
		Assert.Equal(Color.black, main.fadePlaneCtl.fadePlaneOverlay.color);
		Assert.Empty(Playing());

		// Back from the event: the library shows again, fades in with input locked, and the default track plays.
		Assert.True(Run(() => player.gameObject.activeSelf));
		Assert.True(main.isLockEventSystem && main.IsFading());
		Assert.True(Run(() => !main.isLockEventSystem));
		Assert.Equal(0f, main.fadePlaneCtl.fadePlaneOverlay.color.a);
		Assert.True(Run(() => Playing().SequenceEqual(new[] { "bgm/m05_acple_TheEdge" })));
	}

	/// <summary>The ADV's scenes with what they look up: the message window with its log, and the choices with a row.</summary>
	internal static void RegisterAdv()
	{
		SceneManager.RegisterScene("SearchMapMessage", () =>
		{
			var t = new GameObject("SearchMapMessage").transform;
			foreach (var name in new[] { "MessageIcon", "TextGroup" }) { Node(t, name); }
			Node<Button>(t, "button_log");
			Node<RectTransform>(t, "MessageWindow").gameObject.AddComponent<Animator>();
			Node<RectTransform>(t, "TextPosition");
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
		SceneManager.RegisterScene("SearchMapSelect", () =>
		{
			var t = new GameObject("SearchMapSelect").transform;
			var row = Node<PrefabRootObject>(Node(t, "Actions"), "row");
			row.gameObject.AddComponent<Button>();
			Node<Text>(row, "TextAnswer");
			Node<Text>(row, "TextTicketNum");
			Node(row, "ImageTicket");
			Node(row, "node_arrow");
			t.gameObject.AddComponent<SceneSearchMapSelect>();
		});
	}

	/// <summary>The set-up above, the ADV's scenes and the echo scene.</summary>
	static LuaState StartEcho()
	{
		var state = Setup();
		RegisterAdv();
		SceneManager.RegisterScene("EchoScene", () => Node(new GameObject("EchoScene").AddComponent<EchoScene>(), "scene"));
		return state;
	}

	[Fact]
	public void EchoSceneRunsTheEventFromItsBundleBetweenTheEffectsThenReturns()
	{
		var state = StartEcho();
		bool done = false;
		LuaBind.EchoCallEvent("ec001").ToObservable().Subscribe(_ => { }, () => done = true);
		// The echo scene sets the ADV up; the event, from the bundle echo/event, fades in and waits on its message: the scene is up meanwhile.
		Assert.True(Run(() => Adv.messageWindow != null && Adv.messageWindow.message.state == Message.State.End));
		var echo = EchoScene.instance;
		Assert.Equal("scene/000", echo.currentSceneRoot.transform.parent.name + "/" + echo.currentSceneRoot.name);
		Assert.Equal("If you find this, keep going down.", Adv.messageWindow.childDict["Text"].GetComponent<Utage.UguiNovelText>().text);
		Assert.Equal(0f, main.fadePlaneCtl.fadePlaneOverlay.color.a);
		// The navigator shows on the right of the stage, from the char bundle.
		ResourceLoadTests.Run(LuaBind.AdvShowCharacter("navi", "", "右"));
		var navi = Adv.instance.rootTransform.Find("cha_navi000(Clone)");
		Assert.True(navi.gameObject.activeInHierarchy && navi.GetComponent<PrefabRootObject>() != null);
		Assert.Equal(new Vector3(240, 0, 0), navi.localPosition);
		// Only one echo scene: a second one drops its own component.
		var second = new GameObject("second").AddComponent<EchoScene>();
		ResourceLoadTests.Run(second.PrepareAsync());
		Frames.Step();
		Assert.True(second == null);
		Assert.Same(echo, EchoScene.instance);
		// A highlighted toggle destroyed unpressed still gives the other controls back.
		var log = Adv.messageWindow.GetComponentInChildren<Button>("button_log");
		Adv.HighLightToggle(Node<Toggle>(echo, "toggle"));
		Assert.False(log.interactable);
		UnityEngine.Object.Destroy(echo.transform.Find("toggle").gameObject);
		Frames.Step();
		Adv.RemoveHighLightAll();
		Assert.True(log.interactable);
		state["globalFlag.ui.hilight"] = "button_play";

		// Sent through, it fades out to black and the event's close clears the highlight flag.
		Assert.True(RunEcho(() => done));
		Assert.Equal(Color.black, main.fadePlaneCtl.fadePlaneOverlay.color);
		Assert.Null(state["globalFlag.ui.hilight"]);
		Frames.Step();
		Assert.True(echo == null && EchoScene.instance == null);
	}

	[Fact]
	public void AdvCharactersShownTogetherMovedOntoAnotherAndShownAgainAfterTheCloseStayUnderTheirRoot()
	{
		Setup();
		Adv.isInitializedLua = false;
		var stage = new GameObject("stage").transform;
		var adv = Adv.instance = new SearchMapAdvCharactor(stage);
		LuaBind.AdvDefCharacter("guide", "", "cha_navi001");
		// Shown as a batch beside one already on the stage, the newcomer enters too.
		ResourceLoadTests.Run(LuaBind.AdvShowCharacter("navi", "", "左"));
		ResourceLoadTests.Run(LuaBind.AdvShowCharacters(new[] { "guide", "navi" }, null, new[] { "右", "" }));
		Assert.Equal(new[] { "cha_navi000(Clone)", "cha_navi001(Clone)" }, stage.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
		// Moved onto the other's place, the navigator sends the other out.
		ResourceLoadTests.Run(LuaBind.AdvMoveCharacter("navi", "右"));
		Frames.Step();
		Assert.Equal(new[] { "cha_navi000(Clone)" }, stage.Cast<Transform>().Select(t => t.name));
		// After the close the next character comes under the same root.
		ResourceLoadTests.Run(adv.Close());
		ResourceLoadTests.Run(LuaBind.AdvShowCharacter("navi", "", "左"));
		Assert.Equal(new[] { "cha_navi000(Clone)" }, stage.Cast<Transform>().Select(t => t.name));
	}

	[Fact]
	public void EchoEventViewerListsTheWorkbooksAndPlaysOneAwayFromView()
	{
		StartEcho();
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
			Assert.True(RunEcho(() => viewer.transform.localPosition == Vector3.zero));
			Assert.True(EchoScene.instance == null && main.IsFading());
		}
		finally { Directory.SetCurrentDirectory(dir); Directory.Delete(work, true); }
	}
}
