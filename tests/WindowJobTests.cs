/*
 * Builds screens, windows and tweened objects by hand as GameObject trees and drives them through
 * clicks, sends and frame steps, checking texts, panels, results and the SEs asked for. Setup
 * boots a root with scenes and sound but no SE bank, so each Play logs a "not found" line that the
 * static constructor's log hook turns into an entry of sSounds. Node, Set and Click are the shared
 * builders: Node adds named children, Set writes private inspector fields by reflection, and Click
 * invokes a named button. The tween and text tests skip Setup and only reset the frame clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Xunit;
using Sp = WindowSetting.SePattern;

/// <summary>Dialogs, windows, the backlog and the message text, run as the screens run them.</summary>
[Collection("Engine")]
public class WindowJobTests
{
	/// <summary>The SEs asked for: no bank is loaded, so each Play logs "not found name".</summary>
	internal static readonly List<string> sSounds = new List<string>();
	static WindowJobTests()
	{
		// The static constructor runs once, before the type's first use, so the hook is added only
		// once. "not found " is 10 characters, so a line "not found se/system/decide" adds
		// "se/system/decide".
		Application.logMessageReceived += (text, stack, type) => { if (text.StartsWith("not found ")) { sSounds.Add(text.Substring(10)); } };
	}

	internal static m Setup()
	{
		Frames.Reset();
		var root = TestRoot.Boot();
		TestRoot.StartScenes();
		// Sound settings with no voice groups, so SeCtl can be built without loading any asset.
		SoundCtl.sSoundSettings = ScriptableObject.CreateInstance<SoSoundSettings>();
		SoundCtl.sSoundSettings.voiceGroups = new SoSoundSettings.VoiceGroup[0];
		TestRoot.StartSound();
		// Turned on so that the window buttons request their SEs and the tests can check them.
		WindowSetting.isPlaySe = true;
		// Cleared here because the list is static and the hook keeps adding to it across tests.
		sSounds.Clear();
		return root;
	}

	internal static Transform Node(Component parent, string name)
	{
		var t = new GameObject(name).transform;
		// false keeps the local position, rotation and scale as given instead of preserving the
		// world placement.
		t.SetParent(parent.transform, false);
		return t;
	}

	internal static T Node<T>(Component parent, string name) where T : Component { return Node(parent, name).gameObject.AddComponent<T>(); }

	/// <summary>Sets inspector fields, given as name, value...; a string names a value of an enum field.</summary>
	internal static void Set(object target, params object[] pairs)
	{
		// Names and values alternate. For example, Set(tween, "easetype", "Linear") parses
		// "Linear" into the enum type of that field.
		for (int i = 0; i < pairs.Length; i += 2)
		{
			// Only non-public instance fields are found; a name that matches none gives null, and
			// the next line then throws.
			var info = target.GetType().GetField((string)pairs[i], System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			info.SetValue(target, info.FieldType.IsEnum ? Enum.Parse(info.FieldType, (string)pairs[i + 1]) : pairs[i + 1]);
		}
	}

	/// <summary>
	/// Invokes onClick directly, with no pointer event.
	/// </summary>
	internal static void Click(RootObjectBase root, string name) { root.GetComponentInChildren<Button>(name).onClick.Invoke(); }

	[Fact]
	public void DialogCommonShowsItsArgumentsAndReturnsTheButtonsResultWithItsSe()
	{
		Setup();
		SceneManager.RegisterScene("DialogCommon", () =>
		{
			var t = new GameObject("DialogCommon").AddComponent<DialogCommon>().transform;
			// The title text sits two levels under Header, so the test reads its grandparent to
			// see whether the header is shown.
			Node<Text>(Node(Node(t, "Header"), "Frame"), "TextTitle");
			Node<Text>(t, "TextMessage");
			var buttons = Node(t, "Buttons");
			foreach (var name in new[] { "Ok", "Cancel", "Close" })
			{
				// Close goes on the dialog root, and Ok and Cancel go under Buttons. Each button
				// returns its lowercased name through SceneChangeAction.
				var button = Node<Button>(name == "Close" ? t : buttons, "Button" + name);
				Node<Text>(button, "Text" + name);
				var action = button.gameObject.AddComponent<SceneChangeAction>();
				action.action = SceneChangeAction.Action.Return;
				action.result = name.ToLower();
			}
		});
		// An empty title and cancel, a message and close_enable; the null round below checks the
		// defaults instead.
		var args = new Dictionary<string, object> { { "title", "" }, { "message", "Sure?" }, { "cancel", "" }, { "close_enable", true } };
		// Two rounds. With args, Close returns "close" and the cancel SE plays; with no args, Ok
		// returns "ok" and the decide SE plays.
		foreach (var (arg, button, result, se) in new (Dictionary<string, object>, string, string, string)[] { (args, "ButtonClose", "close", "se/system/cancel"), (null, "ButtonOk", "ok", "se/system/decide") })
		{
			object returned = null;
			bool done = false;
			main.sceneCtl.Dialog("DialogCommon", arg, r => returned = r).ToObservable().Subscribe(_ => { }, () => done = true);
			Assert.True(Frames.RunUntil(() => main.sceneCtl.sceneList.Count == 1, 100));
			// Two more frames pass before the texts are read.
			Frames.Step(2);
			var dialog = main.sceneCtl.sceneList[0];
			var text = dialog.GetComponentDict<Text>();
			// An empty title hides the header and an empty cancel hides its button; with no
			// arguments both are shown.
			Assert.Equal(arg == null, text["TextTitle"].transform.parent.parent.gameObject.activeSelf);
			Assert.Equal(arg == null, text["TextCancel"].transform.parent.gameObject.activeSelf);
			Assert.Equal(arg == null ? "Message" : "Sure?", text["TextMessage"].text);
			Assert.Equal(arg != null, dialog.GetComponentInChildren<Button>("ButtonClose").interactable);
			Click(dialog, button);
			Assert.True(Frames.RunUntil(() => done, 100));
			Assert.Equal(result, returned);
			Assert.Equal(new[] { se }, sSounds);
			sSounds.Clear();
		}
	}

	/// <summary>The ticket window: its panels, texts and buttons.</summary>
	internal static void RegisterTicket()
	{
		SceneManager.RegisterScene("WindowTicket", () =>
		{
			var w = new GameObject("WindowTicket").AddComponent<WindowTicket>();
			var radio = Node<NodeRadio>(w, "node_window");
			// The radio's children are named window_ticket plus the panel name, matching the
			// selectedChildName values checked below.
			foreach (var name in new[] { "use", "ng", "get", "ok" }) { Node(radio, "window_ticket" + name); }
			foreach (var name in "Wtitle Wuseexp Wusebuttonexp Wusenownum Wuserequirenum wngexp Wngrequirenum Wngnownum Wgetnum Wgetnownum Wokexp".Split(' ')) { Node<Text>(w, "text_" + name); }
			foreach (var name in "close bk use useclose ngclose get".Split(' ')) { Node<Button>(w, "button_W" + name); }
		});
	}

	[Fact]
	public void WindowTicketSpendsThroughLuaOrSaysNotEnough()
	{
		var root = Setup();
		root.messageTable = new LuaMessageTable(LuaScriptTests.StartScripts().getTable("messageTable"));
		RegisterTicket();
		ResourceLoadTests.Run(WindowTicket.InitializeAsync());
		var window = WindowTicket.instance;
		var player = SearchMapPlayerInfo.GetInstance();
		// Sets the count to 4 whatever it was; from 1, for example, it adds 3.
		player.AddTicket(4 - player.ticket.value);
		var results = new List<WindowTicket.Result>();
		var text = window.GetComponentDict<Text>();

		// 4 tickets cover the 3 needed, so the use panel opens. The use button spends them, which
		// leaves 1, reports Consume and hides the window.
		window.Consume(new WindowTicket.Parameter { needTicket = 3 }, results.Add);
		Assert.Equal("window_ticketuse", window.mNodeRadio.selectedChildName);
		Assert.Equal("4", text["text_Wusenownum"].text);
		Click(window, "button_Wuse");
		Assert.Equal(1, player.ticket.value);
		Assert.Equal(new[] { WindowTicket.Result.Consume }, results);
		Assert.False(window.gameObject.activeSelf);

		// With 1 of the 3 needed, the not-enough panel opens with the current count in red, and
		// the back button reports Cancel.
		window.Consume(new WindowTicket.Parameter { needTicket = 3 }, results.Add);
		Assert.Equal("window_ticketng", window.mNodeRadio.selectedChildName);
		Assert.Equal("Not enough tickets.", text["text_wngexp"].text);
		Assert.Equal("<color=red>1</color>", text["text_Wngnownum"].text);
		Click(window, "button_Wbk");
		Assert.Equal(new[] { WindowTicket.Result.Consume, WindowTicket.Result.Cancel }, results);
		Assert.Equal(new[] { "se/system/decide", "se/system/cancel" }, sSounds);
	}

	[Fact]
	public void WindowSettingSwitchesPanelsClosesOnceAndRebindsWithTheSe()
	{
		Setup();
		var window = new GameObject("window").AddComponent<WindowSetting>();
		var radio = Node<NodeRadio>(window, "node");
		Node(radio, "window_help");
		Node(radio, "window_map");
		var header = Node<Text>(window, "header");
		var footer = Node<Text>(window, "footer");
		// The window's panel, header and footer references are private fields, so Set fills them.
		Set(window, "mNodeWindow", radio, "mObjHeader", header.gameObject, "mObjFooter", footer.gameObject, "mTextTitleWindow", header, "mTextCloseWindow", footer);
		var bar = new GameObject("bar");
		var help = Node<Button>(bar.transform, "button_help");
		var map = Node<Button>(bar.transform, "button_map");
		// Help shows a header and a footer with an empty close text. Map has a blank title and no
		// footer, and its panel shows neither.
		window.ButtonList = new List<WindowSetting.ButtonStatus> {
			new WindowSetting.ButtonStatus { button = help, nodeName = "Help", title = "How to", closeText = "", se = Sp.Decide, isOnFooter = true },
			new WindowSetting.ButtonStatus { button = map, nodeName = "Map", title = " ", se = Sp.Invalid },
		};
		window.setWindowSetting();

		help.onClick.Invoke();
		Assert.Equal("window_help", radio.current.name);
		Assert.True(header.gameObject.activeSelf && footer.gameObject.activeSelf);
		Assert.Equal("How to", header.text);
		// With closeText empty, the footer shows this text.
		Assert.Equal("閉じる", footer.text);
		// PushButton takes the button's GameObject name and switches the panel the same way the
		// click above did.
		window.PushButton("button_map");
		Assert.Equal("window_map", radio.current.name);
		Assert.False(header.gameObject.activeSelf || footer.gameObject.activeSelf);

		int closed = 0;
		// onCloseOnce fires on the first Close only; the second Close adds nothing.
		window.onCloseOnce = () => closed++;
		window.Close();
		window.Close();
		Assert.Equal(1, closed);
		Assert.False(window.gameObject.activeSelf);

		int clicks = 0;
		// After the rebinding, one click runs the new action once, and Sp.None requests no SE.
		WindowSetting.setButtonOnClick(help, Sp.None, () => clicks++);
		help.onClick.Invoke();
		Assert.Equal(1, clicks);
		bool? on = null;
		var toggle = Node<Toggle>(bar.transform, "toggle");
		WindowSetting.setToggleOnClick(toggle, Sp.Cancel, isOn => on = isOn);
		// Setting isOn raises onValueChanged, which passes the new state to the callback and
		// requests the cancel SE.
		toggle.isOn = true;
		Assert.True(on);
		// In order: the help click, the switch to map, then the toggle.
		Assert.Equal(new[] { "se/system/decide", "se/system/UI_SCI-FI_Confirm_Dry_stereo", "se/system/cancel" }, sSounds);
	}

	[Fact]
	public void BackLogKeepsTheLastThirtyEntriesInOrder()
	{
		Setup();
		// The scene holds the log button and the hidden log window; the window's scroll content
		// holds one template row each for a name, a message and a choice.
		var scene = new GameObject("SearchMapMessage").AddComponent<SceneBase>();
		Node<Button>(scene, "button_log");
		var log = Node<Button>(scene, "window_log");
		log.gameObject.SetActive(false);
		var content = Node(Node<ScrollRect>(log, "ScrollView"), "Content");
		Node<Text>(Node<PrefabRootObject>(content, "node_logname"), "text_logname");
		Node<Utage.UguiNovelText>(Node<PrefabRootObject>(content, "node_logmessage"), "text_logmessage").gameObject.AddComponent<Utage.UguiNovelTextEventTrigger>();
		Node<Text>(Node<PrefabRootObject>(content, "node_logchoice"), "text_logchoice");
		var backLog = new BackLog();
		backLog.Initialize(scene);

		// \p splits the message into pages, each its own row: Ann, a0, a1.
		backLog.EntryAdvMessage("Ann", "a0\n\\pa1\n");
		backLog.EntryChoice("c");
		for (int i = 0; i < 27; i++) { backLog.EntryMessage("m" + i); }
		// The LINQ query is deferred, so each Assert runs it again and reads the rows shown at
		// that moment.
		var shown = content.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetChild(0).GetComponent<Text>().text);
		// These 4 rows plus 27 messages make 31 rows.
		Assert.Equal(new[] { "Ann", "a0", "a1", "≫ c" }.Concat(Enumerable.Range(0, 27).Select(i => "m" + i)), shown);
		backLog.EntryMessage("m27");
		// The 28th message drops both Ann and a0, the name and the first line entered with it,
		// which leaves 30 rows.
		Assert.Equal(new[] { "a1", "≫ c" }.Concat(Enumerable.Range(0, 28).Select(i => "m" + i)), shown);

		Click(scene, "button_log");
		Assert.True(log.gameObject.activeSelf);
		// Opening the log requests this SE once.
		Assert.Equal(new[] { "se/system/UI_SCI-FI_Confirm_Dry_stereo" }, sSounds);
	}

	[Fact]
	public void MessageTypesEachPageThenWaitsOnTheLast()
	{
		Frames.Reset();
		// A rate of 1 with skip off, so each page types out over several frames rather than all at
		// once.
		Message.globalSpeedRate = 1f;
		Message.skip = false;
		var go = new GameObject("Text");
		go.SetActive(false);
		var text = go.AddComponent<Utage.UguiNovelText>();
		go.AddComponent<Utage.UguiNovelTextGenerator>();
		var message = go.AddComponent<Message>();
		message.messageIcon = new GameObject("MessageIcon");
		go.SetActive(true);
		// \p splits the text into the pages "ab" and "cd", and only the first page is set at once.
		message.text = "ab\\pcd";
		Assert.Equal("ab", text.text);
		// A send once a page is whole, before the next one loads, still leads to the next.
		Assert.True(Frames.RunUntil(() => text.LengthOfView == 2, 30));
		message.SendAction();
		Assert.True(Frames.RunUntil(() => text.text == "cd", 30));
		// On the last page the message stops at End and shows the icon instead of moving on.
		Assert.True(Frames.RunUntil(() => message.state == Message.State.End, 30));
		Assert.Equal(2, text.LengthOfView);
		Assert.True(message.messageIcon.activeSelf);
		// A send at End moves to GoNext and stops playing.
		message.SendAction();
		Assert.Equal(Message.State.GoNext, message.state);
		Assert.False(message.isPlaying);

		// A send while typing shows the page whole at once.
		message.text = "xyz";
		message.SendAction();
		Assert.Equal(3, text.LengthOfView);
		Assert.Equal(Message.State.End, message.state);
	}

	[Fact]
	public void AdvStagePositionsAndCharactersComeFromTheLuaAtTheFirstCharacterShown()
	{
		Frames.Reset();
		var lua = LuaScriptTests.StartScripts();
		// Cleared so that the stage and character definitions are read again from this Lua state
		// at the next character shown.
		Adv.isInitializedLua = false;
		Adv.instance = new SearchMapAdvCharactor();
		// A character the Lua doesn't define shows no one, once the definitions are read.
		ResourceLoadTests.Run(LuaBind.AdvShowCharacter("nobody", "", "左"));
		Assert.True(Adv.isInitializedLua);
		// characterPositionDict is private and static, so it is read by reflection.
		var positions = (Dictionary<string, Vector3>)typeof(SearchMapAdvCharactor).GetField("characterPositionDict", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.Equal(new Vector3(-240, 0, 0), positions["左"]);
		// The navigator's prefab follows the judges: the later one once the rank reaches 3.
		Assert.Equal("cha_navi000", SearchMapAdvCharactor.GetCharacterFileName("navi", "smile"));
		// Writes into the Lua table that the scripts read.
		lua["player.rank"] = 3;
		Assert.Equal("cha_navi001", SearchMapAdvCharactor.GetCharacterFileName("navi", "smile"));
	}

	[Fact]
	public void TweenSetAddedAgainReplacesItsTweenAndTweenFloatFollowsItsGroupSpeed()
	{
		Frames.Reset();
		var go = new GameObject("panel");
		go.SetActive(false);
		var tween = go.AddComponent<TweenSet>();
		// With eventState Add, enabling starts nothing and only AddTween does, as the 40 idle
		// frames show.
		Set(tween, "eventState", "Add", "target", "Move", "toVector", new Vector3(10, 0, 0), "duration", 0.5f, "looptime", 1, "easetype", "Linear");
		go.SetActive(true);
		Frames.Step(40);
		Assert.Equal(Vector3.zero, go.transform.localPosition);
		// A frame is 1/60 s, so the 0.5 s move spans 30 frames; after 15 frames it is near 5.
		tween.AddTween();
		Frames.Step(15);
		tween.AddTween();
		Frames.Step(5);
		// The first tween is gone: only the second one is left to complete, from where the first stopped.
		Assert.Equal(1, DG.Tweening.DOTween.Kill(tween, true));
		// The second move adds 10 to about 5, so completing it gives 15.
		Assert.Equal(15f, go.transform.localPosition.x, 3);
		// Objects that share a name keep their own tweens: enabling the second leaves the first running.
		var clones = new[] { new GameObject("clone"), new GameObject("clone") };
		foreach (var clone in clones)
		{
			clone.SetActive(false);
			Set(clone.AddComponent<TweenSet>(), "eventState", "OnEnable", "target", "Move", "toVector", new Vector3(10, 0, 0), "duration", 1f, "looptime", 1, "easetype", "Linear");
		}
		clones[0].SetActive(true);
		Frames.Step(30);
		clones[1].SetActive(true);
		Frames.Step(30);
		// One second is 60 frames. The first clone ran all 60 and reached 10; the second ran 30
		// and is halfway, at 5.
		Assert.Equal(10f, clones[0].transform.localPosition.x, 3);
		Assert.Equal(5f, clones[1].transform.localPosition.x, 3);
		// A yoyo rotation left at no loop count turns once.
		var swing = new GameObject("swing");
		swing.SetActive(false);
		var rotation = swing.AddComponent<TweenSet>();
		Set(rotation, "eventState", "OnEnable", "target", "Rotation", "toVector", new Vector3(0, 0, 30), "duration", 0.5f, "looptype", "Yoyo", "easetype", "Linear");
		swing.SetActive(true);
		// The 40 frames outlast the 30-frame rotation, and no tween is left afterwards.
		Frames.Step(40);
		Assert.False(DG.Tweening.DOTween.IsTweening(rotation));
		Assert.Equal(30f, swing.transform.localEulerAngles.z, 3);

		var value = new TweenFloat(new TweenGroup());
		value.speed = 2;
		var seen = new List<float>();
		bool done = false;
		value.ToObservable(1, 1).Subscribe(seen.Add, () => done = true);
		// Speed 2 halves the one-second tween to 30 frames: not done by 25, but done within the
		// next 10.
		Assert.False(Frames.RunUntil(() => done, 25));
		Assert.True(Frames.RunUntil(() => done, 10));
		Assert.Equal(1f, value.Value);
		// The emitted values only ever rise.
		Assert.Equal(seen.OrderBy(v => v), seen);
		done = false;
		value.ToObservable(0.25f, 0).Subscribe(_ => { }, () => done = true);
		// A zero duration completes within two frames.
		Assert.True(Frames.RunUntil(() => done, 2));
		value.To(0, 1);
		Frames.Step(5);
		// Setting Value stops the running tween, so the value stays at 0.5.
		value.Value = 0.5f;
		Frames.Step(40);
		Assert.Equal(0.5f, value.Value);
		Assert.False(value.isTweening);

		// A wait in a group counts down by each frame's time at the group's speed, which follows its parent's: a second at speed 2 takes 30 frames.
		done = false;
		var parent = new TweenGroup();
		var group = new TweenGroup(parent);
		Assert.Equal(1f, group.speed.Value);
		parent.localSpeed.Value = 2;
		group.Wait(1).Subscribe(_ => { }, () => done = true);
		Assert.False(Frames.RunUntil(() => done, 25));
		Assert.True(Frames.RunUntil(() => done, 10));
	}

	[Fact]
	public void TweenPlayEnabledAgainRestartsItsTextTweenInsteadOfAddingOne()
	{
		Frames.Reset();
		var go = new GameObject("text");
		go.SetActive(false);
		var text = go.AddComponent<Text>();
		// A looptime of -1 with Yoyo runs without end, so the tween would still be alive across
		// the re-enable.
		Set(go.AddComponent<TweenPlay>(), "target", "TextColor", "toVector", new Vector3(1, 0, 0), "duration", 0.5f, "looptime", -1, "looptype", "Yoyo");
		go.SetActive(true);
		Frames.Step(5);
		go.SetActive(false);
		go.SetActive(true);
		Frames.Step(5);
		// Kill returns the number of tweens it killed. One means the re-enable restarted the tween
		// rather than adding a second.
		Assert.Equal(1, DG.Tweening.DOTween.Kill(text));
	}

	[Fact]
	public void TweenPlayListStartsItsStagesOnlyWhileEnabled()
	{
		Frames.Reset();
		var go = new GameObject("list");
		go.SetActive(false);
		var list = go.AddComponent<TweenPlayList>();
		var move = new TweenPlayList.TweenStatus { target = TweenPlayList.TargetType.Move, toVector = new Vector3(10, 0, 0), duration = 0.1f, looptime = 1 };
		// Stage one is empty and hands over after 0.5 s (30 frames); stage two moves by 10 in 0.1
		// s (6 frames).
		list.TweenSetList = new[] {
			new TweenPlayList.TweenSet { TweenStatus = new List<TweenPlayList.TweenStatus>(), ChangeTime = 0.5f },
			new TweenPlayList.TweenSet { TweenStatus = new List<TweenPlayList.TweenStatus> { move } } };
		go.SetActive(true);
		Frames.Step(10);
		// A stage due while the object is off does not start; enabled again, the stages run once from the start.
		go.SetActive(false);
		// The 40 frames with the object off pass the 30-frame change time, yet nothing moves.
		Frames.Step(40);
		Assert.Equal(0f, go.transform.localPosition.x);
		go.SetActive(true);
		// 45 frames cover the 30 of stage one and the 6 of the move.
		Frames.Step(45);
		Assert.Equal(10f, go.transform.localPosition.x, 3);
	}

	[Fact]
	public void PageScrollRectSnapsAFlickToTheNextPageAndThePageMarkerFollows()
	{
		Frames.Reset();
		var go = new GameObject("scroll");
		go.SetActive(false);
		var scroll = go.AddComponent<PageScrollRect>();
		var content = Node<RectTransform>(scroll, "Content");
		var grid = content.gameObject.AddComponent<GridLayoutGroup>();
		// The content is 960 wide; the marker below shows three dots, and the page step is 320, a
		// third of that width.
		grid.spacing = new Vector2(220, 0);
		content.sizeDelta = new Vector2(960, 100);
		scroll.content = content;
		go.SetActive(true);
		var marker = new GameObject("marker").AddComponent<ToggleGroup>().gameObject.AddComponent<PageMarker>();
		marker.pageScrollRect = scroll;
		var dot = Node<Toggle>(marker, "dot");
		dot.group = marker.GetComponent<ToggleGroup>();
		dot.image = dot.gameObject.AddComponent<Image>();
		var swap = dot.gameObject.AddComponent<ToggleSwapImage>();
		swap.onSprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
		Frames.Step(2);
		// Skips the first child, which is the dot made above.
		var dots = marker.transform.Cast<Transform>().Skip(1).Select(t => t.GetComponent<Toggle>()).ToList();
		Assert.Equal(3, dots.Count);
		Assert.True(dots[0].isOn);
		Assert.Same(swap.onSprite, dots[0].image.sprite);

		// A short leftward drag of -8 counts as a flick to the next page: the second dot turns on,
		// and the first one loses its on sprite.
		scroll.OnEndDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(-8, 0) });
		Assert.True(dots[1].isOn && !dots[0].isOn);
		Assert.Null(dots[0].image.sprite);
		Frames.Step(30);
		// Thirty frames bring the content one page left, to -320.
		Assert.Equal(-320f, content.anchoredPosition.x, 3);

		// Widening the content to 1300 leaves four active children under the marker.
		content.sizeDelta = new Vector2(1300, 100);
		Frames.Step(2);
		Assert.Equal(4, marker.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
	}
}
