/*
 * Boots the Player or a bare LuaSvr as each test needs, then drives purchases, movie tickets,
 * snapshot sharing, analytics, table dumps, hex cells, animator callbacks and small utilities
 * through their public or private members. Tests share static engine state (Frames, m.instance,
 * main, SearchMapPlayerInfo), so each starts with Frames.Reset or Booted before touching it. Field
 * reads private state by reflection, and Console captures what a call writes to standard output,
 * restoring the old writer even when the action throws.
 */
#define ENABLE_ANALYTICS
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs of plain logic: purchases, movie tickets, share, analytics, logging, hex cells, utilities.</summary>
[Collection("Engine")]
public class LogicJobTests
{
	/// <summary>The Player's boot, run until Lua and the settings are up.</summary>
	static void Booted()
	{
		// Clears the flags that the waits below look for, so a previous test's boot cannot satisfy
		// them.
		Frames.Reset();
		m.isLuaInitialized = false;
		SearchMapPlayerInfo.instance = null;
		bool stopped = false;
		// The |= keeps stopped true once any log message has contained the text, whatever is
		// logged after it.
		Application.LogCallback onLog = (condition, stackTrace, type) => stopped |= condition.Contains("TakosanDemo");
		Application.logMessageReceived += onLog;
		try {
			// The boot stops at the missing TakosanDemo; a reset runs the rest, as in LuaScriptTests.
			Boot.Setup(Directory.CreateTempSubdirectory().FullName);
			// The finally unhooks the handler even when this wait fails, so later tests' logs
			// never reach it.
			Assert.True(Frames.RunUntil(() => stopped, 600));
		} finally {
			Application.logMessageReceived -= onLog;
		}
		// The Reset runs the rest of the boot; the wait then allows up to 600 frames for Lua to
		// come up.
		m.instance.Reset();
		Assert.True(Frames.RunUntil(() => m.isLuaInitialized, 600));
	}

	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	static string Console(Action act)
	{
		var old = System.Console.Out;
		var writer = new StringWriter();
		System.Console.SetOut(writer);
		try { act(); } finally { System.Console.SetOut(old); }
		return writer.ToString();
	}

	[Fact]
	public void AreaPermitsTakeTheirPurchaseStateFromTheLuaFlags()
	{
		Booted();
		// With nothing to restore, the enumerator ends on its first MoveNext.
		Assert.False(RestrationPurchaseInfomationForAndroid.Restration().MoveNext());
		var go = new GameObject("AreaSelect");
		go.SetActive(false);
		var select = go.AddComponent<BaseCampAreaSelect>();
		// The private setup is re-invoked on each call to states, so the list is rebuilt from the
		// current Lua flags after plPurchase.
		var setup = typeof(BaseCampAreaSelect).GetMethod("SetupPurchaseInfos", BindingFlags.Instance | BindingFlags.NonPublic);
		Func<string> states = () => {
			setup.Invoke(select, null);
			// Each permit reads as "id:isPurchased/buyable", joined by spaces; only the first
			// three are checked.
			return string.Join(" ", ((IEnumerable)Field(select, "purchaseInfos")).Cast<object>()
				.Select(p => Field(p, "id") + ":" + Field(p, "isPurchased") + "/" + Field(p, "buyable")));
		};
		// 1-1 is free, so owned; 1-2 is the first unbought one, so the only buyable one.
		Assert.StartsWith("1-1:True/False 1-2:False/True 1-3:False/False", states());
		// For level 1 and index 2 the id ends in ".1_2_2"; that id is then handed to plPurchase.
		var iapId = select.GetType().GetNestedType("PurchaseInfo", BindingFlags.NonPublic).GetMethod("GetIapId", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { 1, 2 });
		Assert.EndsWith(".1_2_2", (string)iapId);
		var released = m.lua.luaState.getFunction("bcIsAreaReleased");
		Assert.False((bool)released.call("1-2-1"));
		m.lua.luaState.getFunction("plPurchase").call(iapId);
		// After the purchase 1-2 is owned, and the buyable mark moves on to 1-3 as the next
		// unbought one.
		Assert.StartsWith("1-1:True/False 1-2:True/False 1-3:False/True", states());
		// The bought permit releases its level's areas.
		Assert.True((bool)released.call("1-2-1"));
	}

	static GameObject Child(GameObject parent, string name, Type type = null)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (type != null) { go.AddComponent(type); }
		return go;
	}

	[Fact]
	public void AMovieGivesTicketsAtOnceAndTheGetWindowHandsThemBack()
	{
		Booted();
		// Both ends of a range come up.
		Assert.Equal(new[] { 3, 4 }, Enumerable.Range(0, 64).Select(_ => m.instance.GetTicketByWatchMovie(3, 4)).Distinct().OrderBy(n => n));
		var go = new GameObject("WindowTicket");
		// Built inactive; the test expects ShowMovie to activate it and the get button to
		// deactivate it.
		go.SetActive(false);
		var node = Child(go, "node_window", typeof(NodeRadio));
		Child(node, "window_ticketuse");
		var get = Child(node, "window_ticketget");
		foreach (var name in new[] { "button_Wclose", "button_Wbk", "button_Wget" }) { Child(go, name, typeof(Button)); }
		foreach (var name in new[] { "text_Wtitle", "text_Wgetnum", "text_Wgetnownum" }) { Child(go, name, typeof(Text)); }
		var window = go.AddComponent<WindowTicket>();
		var prepare = window.PrepareAsync();
		// Drains the preparation enumerator synchronously instead of running it over frames.
		while (prepare.MoveNext()) { }

		var player = SearchMapPlayerInfo.GetInstance();
		// The count after ShowMovie is read as the reward alone, which needs this to leave the
		// ticket count at zero.
		player.AddTicket(-100);
		int got = -1;
		// got stays -1 until button_Wget is pressed, proving the tickets are granted before the
		// callback runs.
		window.ShowMovie(-1, -1, n => got = n);
		// The settings' range is 1 to 3.
		int reward = player.ticket.value;
		Assert.InRange(reward, 1, 3);
		Assert.True(go.activeSelf && get.activeSelf);
		Assert.Equal("Ticket Get!", window.mTextTitle.text);
		Assert.Equal(reward.ToString(), window.GetComponentInChildren<Text>("text_Wgetnum").text);
		Assert.Equal(-1, got);
		window.GetComponentInChildren<Button>("button_Wget").onClick.Invoke();
		Assert.Equal(reward, got);
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void ASnapshotIsWrittenAndSharedWhileInputIsLocked()
	{
		Booted();
		// Gives m its private particle-touch reference from the scene child, which the snapshot
		// path needs.
		typeof(m).GetField("mParticleTouch", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m.instance, m.instance.GetComponentInChildren<ParticleTouch>("ParticleTouch"));
		string image = Path.Combine(Application.persistentDataPath, "image.png");
		// A stale file lets the test see it deleted when the snapshot starts.
		File.WriteAllText(image, "old");
		// The lock is counted, so the capture is judged finished once the level drops back to this
		// value, within 60 frames.
		int level = main.lockEventSystemLevel;
		string output = Console(() => {
			Share.Snapshot();
			// The old image goes; the capture lands at the frame's end, under the lock.
			Assert.True(main.isLockEventSystem && !File.Exists(image));
			Assert.True(Frames.RunUntil(() => main.lockEventSystemLevel == level, 60));
		});
		// The first four bytes are the PNG signature, so a real capture replaced the stale text.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(image).Take(4));
		Assert.Contains("[Share] text: Exploring the depths, one area at a time., image: " + image, output);
		Assert.False(main.isLockEventSystem);
	}

	[Fact]
	public void AnalyticsEventsReachCustomEvent()
	{
		Frames.Reset();
		var svr = new LuaSvr();
		svr.init(null, null);
		var output = Console(() => {
			AnalyticsCtl.MapStart("1-1");
			// The bool flags come out as sub=101, one digit per flag in order.
			AnalyticsCtl.MapClear("1-1", 2, 0.5, 1, 0, 0.25, 0.25, 0.25, new[] { true, false, true }, 12.5, 7);
			AnalyticsCtl.MapMove("1-1", 2, 5, 4, 30, true);
			AnalyticsCtl.EnterBaseShop();
			AnalyticsCtl.BuyBaseShopItem("gear");
			AnalyticsCtl.Entry("lua", (LuaTable)svr.luaState.doString("return { n = 3 }"));
		});
		// Splits on newlines and trims carriage returns so the comparison holds on either line
		// ending.
		var lines = output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
		Assert.Equal(new[] {
			"Analytics.CustomEvent map.start {id=1-1}",
			"Analytics.CustomEvent map.clear {id=1-1, mapClearCount=2, dataRate=0.5, pointRate=1, searchedRate=0, sub=101, searchedAllRate=0.5, searchedAllDiff=0.25, time=12.5, moveStep=7}",
			"Analytics.CustomEvent map.move {id=1-1, mapClearCount=2, node=5, prevNode=4, prevSearchedRate=30, newRoute=True}",
			"Analytics.CustomEvent base.shop {}",
			"Analytics.CustomEvent base.shop.buy {id=gear}",
			"Analytics.CustomEvent lua {n=3}" }, lines);
		// A table with numeric keys can't be sent.
		Assert.Throws<InvalidCastException>(() => AnalyticsCtl.Entry("array", (LuaTable)svr.luaState.doString("return { 1 }")));
	}

	[Fact]
	public void DumpLogsTheTableIndentedByDepth()
	{
		Frames.Reset();
		var svr = new LuaSvr();
		svr.init(null, null);
		var logs = new List<string>();
		Application.LogCallback onLog = (condition, stackTrace, type) => logs.Add(condition);
		Application.logMessageReceived += onLog;
		try {
			((LuaTable)svr.luaState.doString("return { a = { b = 2 } }")).Dump("t");
			((LuaTable)null).Dump("none");
		} finally {
			Application.logMessageReceived -= onLog;
		}
		// The table is logged as one message with nested keys indented two spaces per depth; a
		// null table logs "name is null" instead.
		Assert.Equal(new[] { "t:\na\n  b:2\n", "none is null" }, logs.Select(l => l.Replace("\r", "")));
		// The call stack strings include the running test method's name.
		Assert.Contains(nameof(DumpLogsTheTableIndentedByDepth), main.GetCallStackStrings());
	}

	[Fact]
	public void HexCellsAreHandedOutInOrderAndByDirectionPriority()
	{
		var view = new SearchMapThinkFullView();
		// The first sixteen free cells run down column 0 to row 2, then pair -1 and 1 per row,
		// with column 0 taking rows 3, 4 and 5 in between.
		var cells = Enumerable.Range(0, 16).Select(_ => view.GetEmptyPosition().positionCode).ToArray();
		Assert.Equal(new[] { "0,0", "0,1", "0,2", "-1,0", "1,0", "-1,1", "1,1", "-1,2", "1,2", "0,3", "-1,3", "1,3", "0,4", "-1,4", "1,4", "0,5" }, cells);

		var section = new SearchMapThinkSection();
		var origin = new HexPosition(0, 0);
		HexPosition.Direction direction;
		// An empty section gives back the origin itself with Direction.Max; each entered cell
		// pushes the answer to the next free neighbour (Down, then LeftDown).
		Assert.Equal("0,0", section.GetNextPosition(origin, out direction).positionCode);
		Assert.Equal(HexPosition.Direction.Max, direction);
		section.EntryPosition(origin);
		Assert.Equal("0,1", section.GetNextPosition(origin, out direction).positionCode);
		Assert.Equal(HexPosition.Direction.Down, direction);
		section.EntryPosition(new HexPosition(0, 1));
		Assert.Equal("-1,0", section.GetNextPosition(origin, out direction).positionCode);
		Assert.Equal(HexPosition.Direction.LeftDown, direction);
		// Entering a cell already in the section throws.
		Assert.Throws<Exception>(() => section.EntryPosition(new HexPosition(0, 1)));
	}

	[Fact]
	public void AnAnimatorPlayedAgainRunsTheOldCallbackAtOnceAndTheNewOneWhenItEnds()
	{
		Frames.Reset();
		var animator = new GameObject("anim").AddComponent<Animator>();
		var ctl = new AnimCtl();
		var seen = new List<string>();
		// Playing the same animator again runs the pending "first" callback at once, before
		// "second" is seen.
		ctl.Play(animator, "in", () => seen.Add("first"));
		ctl.Play(animator, "out", () => seen.Add("second"));
		Frames.Step(70);
		ctl.Update();
		Assert.Equal(new[] { "first", "second" }, seen);
		// A callback that plays the animator again has the new play tracked, and its own callback run when it ends.
		ctl.Play(animator, "in", () => { seen.Add("in"); if (seen.Count == 3) ctl.Play(animator, "out", () => seen.Add("out")); });
		Frames.Step(70);
		ctl.Update();
		// The end of "in" starts "out", so the animator is still tracked as playing until the next
		// update.
		Assert.True(ctl.IsPlaying(animator));
		Frames.Step(70);
		ctl.Update();
		Assert.Equal(new[] { "first", "second", "in", "out" }, seen);
	}

	[Fact]
	public void UtilitiesKeepOrderAndFindByNameAndTag()
	{
		var seen = new List<string>();
		new[] { "a", "b" }.ForEach((s, i) => seen.Add(s + i));
		Assert.Equal(new[] { "a0", "b1" }, seen);
		Assert.Equal(1, new[] { 3, 5, 5 }.FindIndex(x => x == 5));
		Assert.Equal(-1, new int[0].FindIndex(x => x == 5));
		// A tag with no value maps to "true"; a repeated key throws ArgumentException.
		Assert.Equal(new Dictionary<string, string> { { "kind", "gun" }, { "rare", "true" } }, "kind=gun,rare".TagToDictionary());
		Assert.Throws<ArgumentException>(() => "a,a".TagToDictionary());
		var values = new Dictionary<string, object> { { "n", 2.0 } };
		// A stored double 2.0 reads as the int 2; a missing key gives -1.
		Assert.Equal(2, values.GetIntValue("n"));
		Assert.Equal(-1, values.GetIntValue("none"));

		var ordered = new OrderedDictionary<string, int>();
		// Re-assigning "b" changes its value but keeps its first position.
		ordered["b"] = 2; ordered["a"] = 1; ordered["c"] = 3; ordered["b"] = 4;
		Assert.Equal("b", ordered.GetKeyValuePair(0).Key);
		Assert.True(ordered.Remove("a"));
		Assert.Equal("c", ordered.GetKeyValuePair(1).Key);
		// Sorting by the negated value orders b (4) before c (3).
		ordered.Sort(p => -p.Value);
		Assert.Equal(new[] { "b", "c" }, new[] { ordered.GetKeyValuePair(0).Key, ordered.GetKeyValuePair(1).Key });

		Frames.Reset();
		var root = new GameObject("root");
		var inner = Child(root, "inner", typeof(Text));
		Child(Child(root, "nested", typeof(PrefabRootObject)), "hidden");
		Child(inner, "leaf");
		var dict = root.transform.GetChildDict();
		// The dictionary holds the root itself and plain descendants, but stops at the
		// PrefabRootObject, so "hidden" is absent.
		Assert.Equal(new[] { "inner", "leaf", "nested", "root" }, dict.Keys.OrderBy(k => k, StringComparer.Ordinal));
		Assert.Same(inner.GetComponent<Text>(), dict["leaf"].GetComponentInParentWithoutSelf<Text>());
		// The WithoutSelf lookup skips the object's own Text, and no ancestor has one.
		Assert.Null(inner.transform.GetComponentInParentWithoutSelf<Text>());
		// A hidden parent's component is found only when inactive ones are included.
		inner.SetActive(false);
		Assert.Null(dict["leaf"].GetComponentInParent<Text>(false));
		Assert.Same(inner.GetComponent<Text>(), dict["leaf"].GetComponentInParent<Text>(true));
		root.transform.DestroyAllChildImmediate();
		// Children are gone at once, without waiting for the frame's end.
		Assert.Equal(0, root.transform.childCount);
	}
}
