/*
 * Tests map-screen pop-ups and the loading drop demo. It builds their objects by hand with
 * WindowJobTests' Node and Set helpers, often inside scene factories passed to
 * SceneManager.RegisterScene, and then steps the frame loop. Played sounds gather in sSounds and
 * are compared after each interaction. The lock level of main's event system is checked to rise
 * while a window waits and to fall once it closes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Xunit;
using static WindowJobTests;
using Sp = WindowSetting.SePattern;

/// <summary>Pop-ups of the map screens (explanation, help, name input, website) and the loading-screen drop demo.</summary>
[Collection("Engine")]
public class PopupJobTests
{
	/// <summary>
	/// This is the path expected in sSounds for the Sp.Conf pattern.
	/// </summary>
	const string Conf = "se/system/UI_SCI-FI_Confirm_Dry_stereo";

	[Fact]
	public void ExpPanelShowsAtEachTargetsCornerWhileHeldAndHidesOnRelease()
	{
		Setup();
		var canvas = new GameObject("canvas").AddComponent<RectTransform>();
		var panel = Node<RectTransform>(canvas, "window_addexp");
		var exp = panel.gameObject.AddComponent<WindowExpSetting>();
		var text = Node<Text>(panel, "text");
		Set(exp, "mExpText", text);
		// The panel starts hidden, so seeing it active after a press proves the press showed it.
		panel.gameObject.SetActive(false);
		// Each target is a 200 by 80 child of the canvas, at the given anchored position and with
		// its own EventTrigger.
		Func<string, Vector2, EventTrigger> target = (name, at) => {
			var r = Node<RectTransform>(canvas, name);
			r.sizeDelta = new Vector2(200, 80);
			r.anchoredPosition = at;
			return r.gameObject.AddComponent<EventTrigger>();
		};
		// With the default centre pivot, a's top-right corner is (100+100, 50+40) = (200, 90), and
		// 30 higher gives (200, 120) with pivot (0, 0). b's bottom-left corner is (-200, -40),
		// which gives (-200, -10) with pivot (1, 1).
		var a = target("a", new Vector2(100, 50));
		var b = target("b", new Vector2(-100, 0));
		exp.PanelSetList = new System.Collections.Generic.List<WindowExpSetting.PanelStatus> {
			new WindowExpSetting.PanelStatus { setRect = (RectTransform)a.transform, exp = "A", se = Sp.Conf, setRectAnchor = WindowExpSetting.PivotPresets.TopRight, panelShowPivot = WindowExpSetting.PivotPresets.BottomLeft },
			new WindowExpSetting.PanelStatus { setRect = (RectTransform)b.transform, exp = "B", se = Sp.Conf, setRectAnchor = WindowExpSetting.PivotPresets.BottomLeft, panelShowPivot = WindowExpSetting.PivotPresets.TopRight },
		};
		// This runs after PanelSetList is filled, since the presses below rely on the entries it
		// reads.
		exp.setWindowExpSetting();

		// A held target puts the panel's pivot on its corner, 30 higher.
		foreach (var (trigger, corner, pivot, shown) in new[] { (a, new Vector3(200, 120), Vector2.zero, "A"), (b, new Vector3(-200, -10), new Vector2(1, 1), "B") })
		{
			trigger.OnPointerDown(new PointerEventData(null));
			Assert.True(panel.gameObject.activeSelf);
			Assert.Equal(corner, panel.localPosition);
			Assert.Equal(pivot, panel.pivot);
			Assert.Equal(shown, text.text);
			trigger.OnPointerUp(new PointerEventData(null));
			Assert.False(panel.gameObject.activeSelf);
		}
		// Each press plays one Confirm sound and a release plays none.
		Assert.Equal(new[] { Conf, Conf }, sSounds);
	}

	[Fact]
	public void HelpWindowLoadsOnceClosedAndLuaWaitsOnAPageUntilItCloses()
	{
		Setup();
		// The factory builds a help scene whose window holds a radio with a "window_map" page and
		// one footer button, "button_map".
		SceneManager.RegisterScene("WindowHelp", () => {
			var help = new GameObject("WindowHelp").AddComponent<WindowHelp>();
			var window = Node<WindowSetting>(help, "window");
			var radio = Node<NodeRadio>(window, "node");
			Node(radio, "window_map");
			Set(window, "mNodeWindow", radio, "mObjHeader", Node(window, "header").gameObject, "mObjFooter", Node(window, "footer").gameObject,
				"mTextTitleWindow", Node<Text>(window, "title"), "mTextCloseWindow", Node<Text>(window, "close"));
			window.ButtonList = new System.Collections.Generic.List<WindowSetting.ButtonStatus> {
				new WindowSetting.ButtonStatus { button = Node<Button>(help, "button_map"), nodeName = "Map", title = "Map", se = Sp.Decide, isOnFooter = true } };
		});
		// Two screens asking in the same frame still leave one window, known as the instance once the first is done.
		bool loaded = false;
		WindowHelp.InitializeAsync(null).ToObservable().Subscribe(_ => { }, () => loaded = WindowHelp.instance != null);
		WindowHelp.InitializeAsync(null).ToObservable().Subscribe();
		Frames.Step(30);
		var help = WindowHelp.instance;
		Assert.True(loaded);
		// Both requests together added a single scene.
		Assert.Equal(new[] { help }, main.sceneCtl.sceneList);
		// A request after the load completes without adding a second scene.
		ResourceLoadTests.Run(WindowHelp.InitializeAsync(null));
		Frames.Step(10);
		Assert.Single(main.sceneCtl.sceneList);
		var window = help.GetComponentInChildren<WindowSetting>(true);
		Assert.False(window.gameObject.activeSelf);

		// This raises the lock level to 1, so the 2 seen later shows that the open window adds one
		// level of its own and Close removes it.
		main.LockEventSystem();
		bool done = false;
		LuaBind.WinOpen("WindowHelp", "button_map").ToObservable().Subscribe(_ => { }, () => done = true);
		Frames.Step(5);
		Assert.True(window.gameObject.activeSelf && window.GetComponentInChildren<NodeRadio>().current.name == "window_map");
		Assert.False(done);
		Assert.Equal(2, main.lockEventSystemLevel);
		window.Close();
		Assert.True(Frames.RunUntil(() => done, 5));
		Assert.Equal(1, main.lockEventSystemLevel);
		// The Sp.Decide button played its sound once.
		Assert.Equal(new[] { "se/system/decide" }, sSounds);

		help.Dispose();
		// Dispose clears the static instance so a later test can load the window again.
		Assert.Null(WindowHelp.instance);
	}

	/// <summary>The name input window: its panel with the field, the decide button and the texts.</summary>
	internal static void RegisterInputName()
	{
		// Other tests call this too. It builds the input field, the decide button and the title
		// and message texts that the window looks up by name.
		SceneManager.RegisterScene("WindowInputName", () => {
			var w = new GameObject("WindowInputName").AddComponent<WindowInputName>();
			var root = Node<PrefabRootObject>(w, "window_inputname");
			Node<InputField>(root, "InputField");
			Node<Button>(root, "button_Wfooterclose");
			Node<Text>(root, "text_title");
			Node<Text>(root, "text_message");
		});
	}

	[Fact]
	public void NameInputTakesOneToSixCharactersAndHandsTheNameToLua()
	{
		Setup();
		var lua = LuaScriptTests.StartScripts();
		// Before the window exists, asking for input breaks out of Lua on the first step.
		Assert.Throws<LuaBind.BreakLuaException>(() => LuaBind.SmInput("", "", "", null).MoveNext());
		RegisterInputName();
		ResourceLoadTests.Run(WindowInputName.Initialize());
		var window = WindowInputName.instance;
		Assert.False(window.gameObject.activeSelf);

		// The rename slot's Lua asks for the name, the current one filled in.
		lua["player.name"] = "Bob";
		bool done = false;
		// This runs the Lua function that opens the name input and sets done when the call ends.
		LuaCtl.CallAsCoroutineAsync("SM_INPUTNAME").ToObservable().Subscribe(_ => { }, () => done = true);
		Frames.Step(3);
		var input = window.inputName;
		Assert.True(window.gameObject.activeSelf && input.root.gameObject.activeSelf);
		Assert.Equal("Your new name (up to 6 letters)", input.root.GetComponentInChildren<Text>("text_message").text);
		Assert.Equal("Bob", input.name);
		// The decide button is enabled only for 1 to 6 characters. For example, "abcdefg" has 7
		// and fails, and "" fails.
		foreach (var (name, valid) in new[] { ("abcdefg", false), ("abcdef", true), ("", false), ("Ann", true) })
		{
			input.inputName.text = name;
			Assert.Equal(valid, input.buttonDecide.interactable);
		}
		// The last text set was "Ann", so that is the name handed back to Lua.
		input.buttonDecide.onClick.Invoke();
		Assert.True(Frames.RunUntil(() => done, 5));
		Assert.Equal("Ann", lua["player.name"]);
		Assert.False(window.gameObject.activeSelf);
		// Closing the window released every lock it took.
		Assert.Equal(0, main.lockEventSystemLevel);
		Assert.Equal(new[] { "se/system/decide" }, sSounds);

		// A second input checks the name again.
		LuaCtl.CallAsCoroutineAsync("SM_INPUTNAME").ToObservable().Subscribe();
		Frames.Step(3);
		// The empty name and the 8-character name are both refused again on a second opening.
		foreach (var name in new[] { "", "abcdefgh" })
		{
			input.inputName.text = name;
			Assert.False(input.buttonDecide.interactable);
		}
	}

	[Fact]
	public void WebsiteWindowOpensTheLinksInTheBrowserAndCloseWhitesOutToTheTitle()
	{
		ScreenJobTests.BootToStartScene();
		SceneManager.RegisterScene("WindowWebsite", () => {
			var w = new GameObject("WindowWebsite").AddComponent<WindowWebsite>();
			foreach (var name in new[] { "button_Wwaitofficial", "button_Wwaittwitter", "button_Wfooterclose" }) { Node<Button>(w, name); }
		});
		SceneManager.RegisterScene("Title", () => new GameObject("Title").AddComponent<SceneCtlTests.TestScene>());
		// The start scene is the test scene that BootToStartScene left in the scene list.
		var start = main.sceneCtl.sceneList.Find(s => s is SceneCtlTests.TestScene);
		SceneBase website = null;
		main.sceneCtl.Overlap(start, "WindowWebsite").Subscribe(s => website = s);
		Assert.True(Frames.RunUntil(() => website != null, 60));

		// The link opens are seen through their "OpenURL: " lines on the console, so output is
		// captured and restored afterwards.
		var output = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		Click(website, "button_Wwaitofficial");
		Click(website, "button_Wwaittwitter");
		Frames.Step(2);
		Console.SetOut(output);
		// Only the OpenURL lines are kept, and they are trimmed so a trailing '\r' doesn't break
		// the comparison.
		Assert.Equal(new[] { "OpenURL: " + m.urlOfficial, "OpenURL: " + m.urlTwitter }, log.ToString().Split('\n').Where(l => l.StartsWith("OpenURL")).Select(l => l.TrimEnd()));

		Click(website, "button_Wfooterclose");
		Frames.Step(15);
		// Fifteen frames after close, the fade image is already partly opaque.
		Assert.True(m.instance.GetComponentInChildren<Image>("ImageFade").color.a > 0f);
		Assert.True(Frames.RunUntil(() => website == null && main.sceneCtl.sceneList.Exists(s => s.name == "Title"), 120));
	}

	[Fact]
	public void DropDemoFillsTheContainerOpensTheBottomWhenFullAndSleepsOnceEmpty()
	{
		ScreenJobTests.BootToStartScene();
		var demo = Demo.TakosanDemo.instance;
		var pivot = demo.childDict["pivot_left"];
		// This moves every active drop 13 units below the acceleration target and gives two frames
		// for them to count as fallen out.
		Action dropAll = () => {
			foreach (var t in demo.GetComponentsInChildren<Demo.Takosan>().Where(t => t.gameObject.activeSelf)) { t.transform.position = demo.accelerationTarget.position + Vector3.down * 13; }
			Frames.Step(2);
		};
		// The boot ends with the bottom open and no more drops.
		Assert.True(demo.isBottomOpen && demo.generateState == Demo.TakosanDemo.GenerateState.Sleep);
		Frames.Step(180);
		// An open bottom shows as the left pivot turned to -90 degrees.
		Assert.Equal(-90f, Mathf.DeltaAngle(0, pivot.localEulerAngles.z), 2);
		dropAll();

		// A map load starts it again: one drop at once, then one each interval, tilted as the device leans.
		demo.dummyAcceleration = new Vector3(1, -1, 0);
		demo.BeginGenerate();
		Frames.Step(100);
		Assert.True(demo.gameObject.activeSelf && !demo.isBottomOpen);
		Assert.Equal(0f, pivot.localEulerAngles.z, 2);
		Assert.Equal(2, demo.takosanCache.usingCount);
		Assert.Equal(-45f, Mathf.DeltaAngle(0, demo.accelerationTarget.localEulerAngles.z), 2);

		// When full it opens the bottom; emptied, it closes it and drops again.
		demo.generateInterval = 0.01f;
		Assert.True(Frames.RunUntil(() => demo.isBottomOpen, 200));
		Assert.Equal(demo.generateMax, demo.takosanCache.usingCount);
		Frames.Step(10);
		// While the bottom is open, no new drop is made.
		Assert.Equal(demo.generateMax, demo.takosanCache.usingCount);
		dropAll();
		Frames.Step(5);
		Assert.False(demo.isBottomOpen);
		Assert.True(demo.takosanCache.usingCount > 0);

		// At the end of a load it stops dropping; once the last one has fallen out, the demo turns off.
		demo.ReleaseAll();
		Frames.Step(2); // a drop already asked for still comes
		int left = demo.takosanCache.usingCount;
		Frames.Step(30);
		Assert.True(demo.isBottomOpen && demo.gameObject.activeSelf);
		// After ReleaseAll, no new drop comes in 30 frames, even with the bottom open.
		Assert.Equal(left, demo.takosanCache.usingCount);
		dropAll();
		Assert.Equal(0, demo.takosanCache.usingCount);
		// When the last drop has fallen out, the demo object turns itself off.
		Assert.False(demo.gameObject.activeSelf);

		// The follow camera moves only when its target passes the x limits.
		var camera = Camera.main.transform;
		// The camera is expected to follow the target only on x, and only past a limit on each
		// side.
		var follow = new GameObject("follow").AddComponent<Demo.RunRunCamera>();
		follow.target = new GameObject("target").transform;
		follow.limitRight = 2;
		follow.target.position = camera.position + new Vector3(-1, 5, 0);
		Frames.Step(2);
		var from = camera.position;
		// With the target 4 to the left, the camera moves 1 left and leaves the target 3 to its
		// left. Y doesn't follow.
		follow.target.position = from + new Vector3(-4, 5, 0);
		Frames.Step();
		Assert.Equal(from + new Vector3(-1, 0, 0), camera.position);
		// With the target at +6, the camera moves to +4 and leaves the target 2 to its right,
		// which is limitRight.
		follow.target.position = from + new Vector3(6, 5, 0);
		Frames.Step();
		Assert.Equal(from + new Vector3(4, 0, 0), camera.position);
	}
}
