/*
 * Runs the shipped content scripts on new Lua states in the game's start-up order and checks the
 * C# objects against the Lua tables. StartScripts builds such a state, and other test classes call
 * it as well. Every fact here first calls Frames.Reset. The facts cover a full boot and reset,
 * coroutine calls that wait on a C# enumerator, ticket clamping shared by SearchMapPlayerInfo and
 * the Lua player table, and a save, reset and load round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SLua;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The content scripts (TablePersistence, main, main_pack) run as m.cs runs them.</summary>
[Collection("Engine")]
public class LuaScriptTests
{
	/// <summary>
	/// A temp persistentDataPath, then m.InitializeLuaScriptAsync's steps on a new state: LuaSvr, the
	/// init chunk, main, main_pack, resetSaveData, the saves' load, LuaCtl.Initialize.
	/// </summary>
	internal static LuaState StartScripts()
	{
		// Each call makes a new temporary directory, so save files from one test never reach
		// another.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		AesCryptgraphy.password = "test";
		SaveDataCtl.InitializeSaveLoad();
		// Cleared here, then read again after the server's init to find the shipped content folder
		// beside it.
		Resources.rootPath = null;
		SearchMapPlayerInfo.instance = null;
		m.lua = new LuaSvr();
		m.lua.init(null, null);
		var state = m.lua.luaState;
		// The chunk name passed as the second argument is the one Lua shows in its error messages
		// and tracebacks.
		state.doString("require 'TablePersistence'\nimport \"UnityEngine\"", "init");
		string dir = Path.Combine(Path.GetDirectoryName(Resources.rootPath), "ResourcesAssetBundleData", "main");
		state.doString(File.ReadAllText(Path.Combine(dir, "main.txt")), "main.lua");
		state.doString(File.ReadAllText(Path.Combine(dir, "main_pack.txt")), "main_pack.lua");
		// Puts the save tables to their defaults before the save files are loaded over them. The
		// save test below relies on the same reset.
		state.getFunction("resetSaveData").call();
		// All three files (main, pcs, bgm) are loaded here; the save test reloads only the first
		// two.
		SaveDataCtl.LoadSaveData(new List<SaveDataCtl.SaveFile> { SaveDataCtl.mainSaveFile, SaveDataCtl.pcsSaveFile, SaveDataCtl.bgmSaveFile });
		LuaCtl.Initialize(state);
		return state;
	}

	/// <summary>
	/// A three-frame wait that Lua yields on; the caller resumes the coroutine only after the
	/// enumerator ends.
	/// </summary>
	static IEnumerator Frames3() { for(int i = 0; i < 3; i++) { yield return null; } }

	[Fact]
	public void BootThenResetRunsTheScriptsAndTheMessagesAnswer()
	{
		Frames.Reset();
		m.isLuaInitialized = false;
		SearchMapPlayerInfo.instance = null;
		var errors = new List<string>();
		// Every type other than Log is kept, which covers warnings, asserts, errors and
		// exceptions.
		Application.LogCallback onLog = (condition, stackTrace, type) => { if(type != LogType.Log) { errors.Add(condition); } };
		Application.logMessageReceived += onLog;
		try {
			Boot.Setup(Directory.CreateTempSubdirectory().FullName);
			// The boot counts as reached once a collected message mentions TakosanDemo, within 600
			// frames.
			Assert.True(Frames.RunUntil(() => errors.Exists(e => e.Contains("TakosanDemo")), 600));
			// Cleared so that only messages from the reset are checked for Lua tracebacks.
			errors.Clear();
			m.instance.Reset();
			Assert.True(Frames.RunUntil(() => m.isLuaInitialized, 600));
			// "stack traceback" is the text Lua's traceback adds to a runtime error.
			Assert.DoesNotContain(errors, e => e.Contains("stack traceback"));
			Assert.Equal("Retire", m.GetMessage("System", "GiveUpTitle"));
			Assert.Equal("Depths", (string)m.GetMessageTable("Name", "layer")[2]);
			Assert.Equal(10, SearchMapPlayerInfo.GetInstance().ticketMax.value);
		} finally {
			Application.logMessageReceived -= onLog;
		}
	}

	[Fact]
	public void CallAsCoroutineWaitsForTheLuaYieldAndHandsBackItsValue()
	{
		Frames.Reset();
		var state = StartScripts();
		// ev looks up the global Frames3 only when it runs, and the next line sets that global
		// before the event is called.
		state.doString("function waitAndAnswer(wait) Yield(wait) return 42 end\nevents = { n = 1, ev = function(self) Yield(Frames3) self.n = 2 end }");
		state["Frames3"] = Frames3();

		object result = null;
		bool done = false;
		// FromCoroutine hands the observer to CallAsCoroutineAsync, which sends it the Lua
		// function's return value and then completes.
		Observable.FromCoroutine<object>(o => LuaCtl.CallAsCoroutineAsync(o, state.getFunction("waitAndAnswer"), Frames3()))
			.Subscribe(r => result = r, () => done = true);
		// Two frames into a three-frame wait, the call must still be pending.
		Frames.Step(2);
		Assert.False(done);
		Assert.True(Frames.RunUntil(() => done, 20));
		Assert.Equal(42.0, result);

		done = false;
		LuaCtl.CallEventAsync("events", "ev").ToObservable().Subscribe(_ => {}, () => done = true);
		Assert.True(Frames.RunUntil(() => done, 20));
		// n changes from 1 to 2 only after the yield, so 2 shows that the event ran past its wait.
		Assert.Equal(2.0, state["events.n"]);
	}

	[Fact]
	public void AddTicketClampsToTicketMaxInThePlayerTable()
	{
		Frames.Reset();
		var state = StartScripts();
		var player = SearchMapPlayerInfo.GetInstance();

		// Asking for 100 lands on ticketMax, 10. AddTicket returns the new count and also writes
		// it into the Lua player table.
		Assert.Equal(10, player.AddTicket(100));
		Assert.Equal(10.0, state["player.ticket"]);
		// -100 stops at the floor of 0.
		Assert.Equal(0, player.AddTicket(-100));
		Assert.Equal(0.0, state["player.ticket"]);
		player.AddTicket(4);
		// 4 added, minus 3 consumed from Lua, leaves 1, read through the C# reactive value.
		state.getFunction("plConsumeTicket").call(3);
		Assert.Equal(1, player.ticket.value);
	}

	[Fact]
	public void SaveThenResetAndLoadBringsThePlayerTableBack()
	{
		Frames.Reset();
		var state = StartScripts();
		var player = SearchMapPlayerInfo.GetInstance();
		player.AddTicket(2);
		player.rank.value = 3;
		player.Purchase("sr_gear", "guard");
		state.getFunction("plPurchase").call("party1");
		// A Vector3 and a Color inside a saved table must come back as the same Unity types.
		state.doString("globalFlag.mark = { Vector3(1, 2, 3), Color(1, 0, 0, 1) }");

		SaveDataCtl.SaveSaveData(true);
		state.getFunction("resetSaveData").call();
		Assert.Equal(1, player.rank.value);
		Assert.False(player.IsPurchased("sr_gear", "guard"));

		// Only the main and pcs files are loaded back.
		SaveDataCtl.LoadSaveData(new List<SaveDataCtl.SaveFile> { SaveDataCtl.mainSaveFile, SaveDataCtl.pcsSaveFile });
		player.ForceUpdate();
		// 7 is the count held after the AddTicket(2) above, restored from the main file.
		Assert.Equal(7, player.ticket.value);
		Assert.Equal(3, player.rank.value);
		Assert.Equal(1, player.GetPurchasedCount("sr_gear", "guard"));
		Assert.True((bool)state.getFunction("plIsPurachased").call("party1"));
		Assert.Equal(-1, player.nodeNo);
		Assert.Equal(new Vector3(1, 2, 3), (Vector3)state.getTable("globalFlag.mark")[1]);
		Assert.Equal(Color.red, (Color)state.getTable("globalFlag.mark")[2]);
	}
}
