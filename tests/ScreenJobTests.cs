/*
 * Exercises the boot object's screen-wide services (fades, cross-fade, busy marks, input locks,
 * the web view, inspector-set scene changes, the party effect and the map log) and the
 * cache-clearing reboot. BootToStartScene is the shared entry point: it resets the frames,
 * registers stub scenes for the drop demo, SearchMap and DialogCommon, runs Boot.Setup on a fresh
 * temp folder and steps until a start TestScene is open. Tests that need no full boot set main's
 * statics through Root.Boot or TestRoot.Boot instead. Each test steps Frames and asserts at chosen
 * frame counts, so those counts carry the timing being checked.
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

/// <summary>Screen-wide jobs: fades, busy marks and input locks, the web view, inspector scene changes, effects.</summary>
[Collection("Engine")]
public class ScreenJobTests
{
	/// <summary>Runs frames until done; loads read files on other threads, so each frame lets a millisecond pass.</summary>
	static bool Run(Func<bool> done, int frames) { return Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return done(); }, frames); }

	/// <summary>
	/// Reads a child of the boot object through its childDict by name.
	/// </summary>
	static GameObject Child(string name) { return m.instance.childDict[name].gameObject; }

	[Fact]
	public void FadesBusyMarksAndInputLocksRunOnTheBootObject()
	{
		BootToStartScene();
		var image = m.instance.GetComponentInChildren<Image>("ImageFade");
		main.WhiteOut(0.5f);
		// At 60 frames a second, 15 frames are 0.25 s, half of the 0.5 s white-out, so alpha sits
		// near 0.5.
		Frames.Step(15);
		Assert.True(main.IsFading() && image.color.a > 0.3f && image.color.a < 0.7f);
		Assert.True(Frames.RunUntil(() => !main.IsFading(), 30));
		// Once the fade ends, the plane is fully white.
		Assert.Equal(Color.white, image.color);
		main.FadeIn(0.5f);
		Assert.True(Frames.RunUntil(() => !main.IsFading(), 40));
		// A completed fade-in leaves the image disabled.
		Assert.False(image.enabled);
		// A colour set on the cleared plane shows; a fade started from a fade's callback keeps the plane busy.
		var plane = main.fadePlaneCtl.fadePlaneOverlay;
		plane.color = Color.black;
		// Setting a colour directly turns the image back on.
		Assert.True(image.enabled);
		// After 20 frames the first 0.25 s fade has passed and the second, started from its
		// callback, is running, so IsFading stays true across the hand-over.
		plane.Fade(Color.black, 0.25f, () => plane.Fade(Color.clear, 0.25f));
		Frames.Step(20);
		Assert.True(main.IsFading());
		Assert.True(Frames.RunUntil(() => !main.IsFading(), 20));
		Assert.False(image.enabled);

		// The cross-fade camera is on while the overlay blends in, and off again once it has blended out.
		main.crossFade.CrossInObservable(0.25f).Subscribe();
		Frames.Step(16);
		// After 16 frames, just past the 0.25 s cross-in, intensity has reached 1.
		Assert.True(Child("CrossFadeCamera").activeSelf && main.crossFade.intensity == 1f);
		main.crossFade.CrossOutObservable(0.25f).Subscribe();
		Frames.Step(16);
		// After the cross-out, both the camera and the overlay are off.
		Assert.False(Child("CrossFadeCamera").activeSelf || main.crossFade.screenOverlay.enabled);

		// The cameras' animations and LUTs, the split screen and the effect root are there for the screens.
		m.instance.CameraReset();
		m.instance.SetLutTexture("CrossFadeCamera", new Texture2D(1, 1));
		Assert.NotNull(main.instance.mainCamera.GetComponent<CameraFilterPack_Blend2Camera_SplitScreen>());
		Assert.NotNull(Child("EffectRoot"));

		// A busy mark lingers 0.8 s after its last holder lets go.
		var wait = Child("Wait");
		// The mark shows while it is held. After release it is still on at 40 frames and gone by
		// 50, which brackets 0.8 s (48 frames).
		using (main.nowBusy.Busy()) { Frames.Step(90); Assert.True(wait.activeSelf); }
		Frames.Step(40);
		Assert.True(wait.activeSelf);
		Frames.Step(10);
		Assert.False(wait.activeSelf);

		// Locks stack: an unlock above a lock lets input through until it is taken off.
		Assert.False(main.isLockEventSystem);
		// LockEventSystem returns an id, and PopLockEventSystem takes that id to remove the lock.
		int id = main.LockEventSystem();
		Assert.True(Child("EventLock").activeSelf);
		// The unlock handle lifts the lock only for the scope of its using block.
		using (main.UnlockEventSystemHandle()) { Assert.False(main.isLockEventSystem); }
		Assert.True(main.isLockEventSystem);
		main.PopLockEventSystem(id);
		// Popping the only lock brings the level back to 0.
		Assert.False(main.isLockEventSystem || main.lockEventSystemLevel > 0);
	}

	[Fact]
	public void WebPagesStayOpenWithInputLockedUntilClosedAndTheOfficialSiteGoesToTheBrowser()
	{
		BootToStartScene();
		bool closed = false;
		// OpenUrl is a coroutine, and its completion sets closed.
		m.instance.OpenUrl(m.urlNews).ToObservable().Subscribe(_ => { }, () => closed = true);
		var view = m.instance.GetComponentInChildren<WebView>("WebView");
		var web = view.GetComponent<WebViewObject>();
		var back = view.childDict["ImageBack"].gameObject;
		// As soon as the page opens, input is locked and the loading mark shows.
		Assert.True(main.isLockEventSystem && Child("NowLoading").activeSelf);
		Frames.Step(60);
		Assert.True(web.GetVisibility() && back.activeSelf && main.isLockEventSystem);
		// After 60 frames the page is open but still waiting, and the loading mark is no longer
		// busy.
		Assert.False(closed || main.nowLoading.isBusy);

		view.GetComponentInChildren<Button>("ButtonClose").onClick.Invoke();
		Assert.True(Frames.RunUntil(() => closed, 5));
		Assert.False(main.isLockEventSystem || back.activeSelf);
		// The close destroys the WebViewObject; Unity's overloaded == reports a destroyed object
		// as null.
		Assert.True(web == null);

		var output = Console.Out;
		var text = new StringWriter();
		// Console output is captured because the OpenURL line printed there is how the browser
		// call is seen, and it is restored before asserting.
		Console.SetOut(text);
		m.OpenOfficial().ToObservable().Subscribe();
		Frames.Step(2);
		Console.SetOut(output);
		Assert.Contains("OpenURL: " + m.urlOfficial, text.ToString());
	}

	/// <summary>Sets main's statics as main.Start does, on a root that never starts.</summary>
	internal class Root : m
	{
		/// <summary>
		/// The GameObject is deactivated before AddComponent, so Unity runs none of Root's Awake or
		/// Start. The fade image is returned so callers can read its alpha.
		/// </summary>
		public static Image Boot()
		{
			var go = new GameObject("m");
			go.SetActive(false);
			main.instance = go.AddComponent<Root>();
			sceneCtl = new SceneCtl();
			var image = new GameObject("ImageFade").AddComponent<Image>();
			fadePlaneCtl = new FadePlaneCtl(image);
			return image;
		}
	}

	[Fact]
	public void SceneChangeActionCallsOnClickWithAFadeAndReturnsItsResultOnTimeOut()
	{
		Frames.Reset();
		// A opens empty. B holds a Return action that closes B with the result "ok" once its 1 s
		// timeout passes.
		SceneManager.RegisterScene("A", () => new GameObject("A").AddComponent<SceneCtlTests.TestScene>());
		SceneManager.RegisterScene("B", () => {
			var b = new GameObject("B").AddComponent<SceneCtlTests.TestScene>();
			var back = new GameObject("back").AddComponent<SceneChangeAction>();
			back.transform.SetParent(b.transform, false);
			back.action = SceneChangeAction.Action.Return;
			back.result = "ok";
			back.timeOut = 1f;
		});
		var image = Root.Boot();
		SceneBase a = null;
		// A is jumped to with no parent scene.
		main.sceneCtl.Jump(null, "A").Subscribe(s => a = s);
		Assert.True(Frames.RunUntil(() => a != null, 20));

		// A Call action on a button under A, leading to B with a white-out.
		var action = new GameObject("next", typeof(Button)).AddComponent<SceneChangeAction>();
		action.transform.SetParent(a.transform, false);
		action.nextScene = "B";
		action.action = SceneChangeAction.Action.Call;
		action.effect = SceneChangeAction.Effect.WhiteOut;
		Frames.Step();
		action.GetComponent<Button>().onClick.Invoke();
		Frames.Step(30);
		// Thirty frames after the click, the white-out is partway.
		Assert.True(image.color.a > 0.3f && image.color.a < 0.7f);
		Assert.True(Frames.RunUntil(() => main.sceneCtl.sceneList.Count == 2, 60));
		var b = main.sceneCtl.sceneList[1];
		// Call stacks B over A, so the list holds two scenes and B's parent is A.
		Assert.Same(a, b.parentScene);
		// The fade clears once B is up.
		Assert.True(Frames.RunUntil(() => image.color.a == 0f, 60));

		Assert.True(Frames.RunUntil(() => main.sceneCtl.sceneList.Count == 1, 60));
		// B's timeout closes it and leaves "ok" as its result.
		Assert.Equal("ok", b.result);
	}

	[Fact]
	public void PartyEffectChoiceIsSavedAndItsPrefabComesFromItsOwnBundle()
	{
		Frames.Reset();
		var root = TestRoot.Boot();
		root.systemSaveData = new SystemSaveData();
		Resources.rootPath = null;
		var cdn = Path.Combine(Application.persistentDataPath, "cdn", AppUtil.GetPlatformName());
		// The shipped ResourcesAssetBundleData is built into a cdn folder under the data path. The
		// own-cache loader is then initialised over that folder, with nowLoading and nowBusy
		// sharing one BusyEffectCtl.
		AssetBundleBuilder.Build(Path.Combine(Path.GetDirectoryName(Resources.rootPath), "ResourcesAssetBundleData"), Path.GetDirectoryName(cdn), AppUtil.GetPlatformName());
		main.nowLoading = main.nowBusy = new BusyEffectCtl().Entry(new GameObject("Wait"));
		ResourceLoadTests.Run(new ResourceLoadWWWOwnCache("file://" + cdn + "/").Initialize());

		// With the preview off the shop only notes the choice; the search map then shows the saved one.
		var ctl = PartyEffectCtl.GetInstance();
		ctl.SetCurrent("effect/partyeffect/ep_onion000");
		// SetCurrent only records the path in the save data.
		Assert.Equal("effect/partyeffect/ep_onion000", root.systemSaveData.partyEffect);
		GameObject a = null, again = null, b = null;
		bool cleared = false;
		ResourceLoadTests.Run(ctl.GetEffect(ctl.GetSavedValue(), g => a = g));
		ResourceLoadTests.Run(ctl.GetEffect("effect/partyeffect/ep_onion000", g => again = g));
		Assert.True(a != null && a.name.StartsWith("ep_onion000"));
		// A second request for the same path returns the instance already shown.
		Assert.Same(a, again);

		ResourceLoadTests.Run(ctl.GetEffect("effect/partyeffect/ep_botkun000", g => b = g));
		Frames.Step();
		// Asking for another effect destroys the previous one by the next frame.
		Assert.True(a == null && b != null);
		AesCryptgraphy.password = "test";
		// A password is set before the save, and the choice survives a save and load round trip.
		root.SaveSystemSaveData();
		root.systemSaveData = null;
		root.LoadSystemSaveData();
		Assert.Equal("effect/partyeffect/ep_botkun000", ctl.GetSavedValue());
		// Closing the shop keeps only the current effect's bundle.
		ctl.UnloadUnusedAssets();
		// The result -1 shows the onion bundle is no longer loaded; the 0 at the end comes from
		// the bundle that is still held.
		Assert.Equal(-1, ResourceCtl.instance.UnloadAssetBundle("effect/partyeffect/ep_onion000"));

		// An empty path passes null to the callback, destroys the shown effect and empties the
		// saved choice.
		ResourceLoadTests.Run(ctl.GetEffect("", g => cleared = g == null));
		Frames.Step();
		Assert.True(cleared && b == null);
		Assert.Equal("", root.systemSaveData.partyEffect);
		Assert.Equal(0, ResourceCtl.instance.UnloadAssetBundle("effect/partyeffect/ep_botkun000"));
	}

	[Fact]
	public void MapLogTypesLinesFadesThemAfterThreeSecondsAndReusesTheOldest()
	{
		Frames.Reset();
		var go = new GameObject("log");
		// The object stays inactive while the template is built, so LogEntry's Awake waits until
		// original and its children exist.
		go.SetActive(false);
		var log = go.AddComponent<LogEntry>();
		// The line prefab set in the inspector.
		var template = log.original = new GameObject("line", typeof(PrefabRootObject));
		new GameObject("text", typeof(CanvasGroup), typeof(Utage.UguiNovelText)).transform.SetParent(template.transform, false);
		var panel = new GameObject("datapanel");
		panel.transform.SetParent(template.transform, false);
		new GameObject("img_categoryicon", typeof(Image)).transform.SetParent(panel.transform, false);
		new GameObject("text_dataname", typeof(Text)).transform.SetParent(panel.transform, false);
		go.SetActive(true);
		Frames.Step();
		// Finds a line by its text, including lines that are inactive.
		Func<string, Utage.UguiNovelText> line = t => go.GetComponentsInChildren<Utage.UguiNovelText>(true).First(x => x.text == t);

		log.text = "hello";
		Frames.Step(10);
		Assert.True(log.isBusy);
		// After 10 frames, 3 of the 5 letters are typed.
		Assert.Equal(3, line("hello").LengthOfView);
		Frames.Step(10);
		Assert.False(log.isBusy);
		// After 20 frames all 5 letters show and the log is no longer busy.
		Assert.Equal(5, line("hello").LengthOfView);
		Frames.Step(175);
		Assert.True(line("hello").gameObject.activeInHierarchy);
		Frames.Step(35);
		// The line still shows 195 frames after its text was set and is gone by 230, which
		// brackets the three seconds plus the fade.
		Assert.False(line("hello").gameObject.activeInHierarchy);

		// Four lines only: a fifth message takes the oldest, shows the one before in full, and goes to the top.
		foreach (var message in new[] { "1", "2", "3", "4" }) { log.text = message; }
		var oldest = line("1").transform.parent;
		Assert.False(oldest.Find("datapanel").gameObject.activeSelf);
		log.AddDataMessage("echo", "Name", "5");
		Assert.Same(oldest, line("5").transform.parent);
		Assert.Equal(-1, line("4").LengthOfView);
		// The reused holder moves above the others.
		Assert.True(oldest.GetSiblingIndex() < line("4").transform.parent.GetSiblingIndex());
		Assert.True(oldest.Find("datapanel").gameObject.activeSelf);
		Assert.Equal("Name", oldest.GetComponent<PrefabRootObject>().GetComponentInChildren<Text>("text_dataname").text);
	}

	/// <summary>
	/// Boots the Player's boot object past the first screens, on the shipped content: the drop demo,
	/// a start scene and a DialogCommon that answers "ok" after 2 s.
	/// </summary>
	internal static List<SceneBase> BootToStartScene()
	{
		Frames.Reset();
		// Statics left by an earlier boot are cleared, so each boot starts with Lua uninitialised
		// and no player info.
		m.isLuaInitialized = false;
		SearchMapPlayerInfo.instance = null;
		var dialogs = new List<SceneBase>();
		SceneManager.RegisterScene("TakosanDemo", () => {
			var demo = new GameObject("TakosanDemo").AddComponent<Demo.TakosanDemo>();
			new GameObject("TakosanCamera", typeof(Camera)).transform.SetParent(demo.transform, false);
			foreach (var name in new[] { "takosan", "objects", "GeneratePoint", "AccelerationTarget", "pivot_left", "pivot_right" })
			{
				new GameObject(name).transform.SetParent(demo.transform, false);
			}
			// The demo's piece sits under its objects node.
			new GameObject("takosan0", typeof(PrefabRootObject), typeof(Demo.Takosan)).transform.SetParent(demo.transform.Find("objects"), false);
		});
		SceneManager.RegisterScene("SearchMap", () => new GameObject("SearchMap").AddComponent<SceneCtlTests.TestScene>());
		SceneManager.RegisterScene("DialogCommon", () => {
			var dialog = new GameObject("DialogCommon").AddComponent<SceneCtlTests.TestScene>();
			var ok = new GameObject("ok").AddComponent<SceneChangeAction>();
			ok.transform.SetParent(dialog.transform, false);
			ok.action = SceneChangeAction.Action.Return;
			ok.result = "ok";
			ok.timeOut = 2f;
			// Each DialogCommon that opens is recorded, so callers can read the messages it was
			// given.
			dialogs.Add(dialog);
		});
		var dir = Directory.CreateTempSubdirectory().FullName;
		Boot.Setup(dir);
		Resources.rootPath = null;
		// Allows up to 1200 frames for the boot to reach a start TestScene.
		Assert.True(Run(() => main.sceneCtl != null && main.sceneCtl.sceneList.Exists(s => s is SceneCtlTests.TestScene), 1200));
		return dialogs;
	}

	[Fact]
	public void CacheClearingScreenRefillsTheCacheRebootsAndGoesBackToTheStartScene()
	{
		var dialogs = BootToStartScene();
		var start = main.sceneCtl.sceneList.Find(s => s is SceneCtlTests.TestScene);
		string cache = Path.Combine(Application.persistentDataPath, "Cache"), stray = Path.Combine(cache, "stray");
		// A stray file in the cache must be removed by the clean.
		File.WriteAllText(stray, "-");
		// The Lua player table is cleared so that the reboot setting it again can be seen.
		m.lua.luaState["player"] = null;
		SceneManager.RegisterScene("CleanCache", () => new GameObject("CleanCache").AddComponent<CleanCacheScene>());
		main.sceneCtl.Jump(start, "CleanCache").Subscribe();

		// The wait ends when only test scenes and the demo remain and the jumping scene has been
		// destroyed, which Unity's == shows as null.
		Assert.True(Run(() => main.sceneCtl.sceneList.Count > 0 && main.sceneCtl.sceneList.TrueForAll(s => s is SceneCtlTests.TestScene || s is Demo.TakosanDemo) && start == null, 2000));
		Assert.NotNull(m.lua.luaState.getTable("player"));
		Assert.False(File.Exists(stray));
		// Every bundle is downloaded again, the demo's too (loaded ones were skipped at the boot), but the map prefabs, that the rules leave to their first load.
		Assert.Equal(Boot.bundles.Count(b => !b.StartsWith("searchmap/prefab")), Directory.GetFiles(cache).Length);
		// Two dialogs open in order, and their messages are read from each one's argument
		// dictionary.
		Assert.Equal(new[] { "キャッシュをクリアしています", "終了しました。\nタイトルに戻ります" }, dialogs.Select(d => (string)((Dictionary<string, object>)d.argument)["message"]));
	}
}
