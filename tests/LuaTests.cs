/*
 * Runs a Lua server against a temporary resource root that holds a one-line TablePersistence
 * script. It then checks calls in both directions: a Unity constructor, an enum value and
 * message-table lookups read from C#. It also checks a Lua coroutine that yields a C# enumerator
 * and answers through a LuaAction three frames later.
 */
using System;
using System.Collections;
using System.IO;
using SLua;
using UnityEngine;
using Xunit;

namespace LuaTests
{
	[Collection("Engine")]
	public class LuaTests
	{
		static IEnumerator Frames3() { for(int i = 0; i < 3; i++) { yield return null; } }

		[Fact]
		public void ChunkCallsBackIntoCSharpAndWaitsOnFrames()
		{
			Frames.Reset();
			string dir = Directory.CreateTempSubdirectory().FullName;
			// require 'TablePersistence' loads this file from rootPath and sets persisted to 7,
			// which waitAndCount adds to its argument.
			File.WriteAllText(Path.Combine(dir, "TablePersistence.lua"), "persisted = 7");
			Resources.rootPath = dir;
			var svr = new LuaSvr();
			bool complete = false;
			svr.init(null, () => complete = true);
			var lua = svr.luaState;
			// The completion callback given to init has already run by the time init returns.
			Assert.True(complete);
			Assert.Null(lua.doString(@"
require 'TablePersistence'
import 'UnityEngine'
assert(UnityEngine.GameObject)
pos = Vector3(1, 2, 3)
enemy = SearchMapScenes.EventType.Enemy
messageTable = { System = { GiveUp = 'Give up?' }, old = { point = 5 } }
function callAsCoroutine(f, done, ...)
	local co = coroutine.create(function(...) done:Invoke(f(...)) end)
	assert(coroutine.resume(co, ...))
end
function waitAndCount(wait, n)
	Yield(wait)
	return n + persisted
end", "test"));
			Assert.Equal(new Vector3(1, 2, 3), (Vector3)lua["pos"]);
			// Enum values cross into Lua as numbers, so the expected value is the int cast to
			// double.
			Assert.Equal((double)(int)SearchMapScenes.EventType.Enemy, lua["enemy"]);
			Assert.Equal("Give up?", new LuaMessageTable(lua.getTable("messageTable")).GetMessage("System", "GiveUp"));
			Assert.Equal(5, lua.getTable("messageTable").GetIntValue("old.point"));

			object result = null;
			// 35 + persisted 7 gives 42. coroutine.resume returns at the Yield, so no result has
			// been delivered when call returns.
			lua.getFunction("callAsCoroutine").call(lua.getFunction("waitAndCount"), new LuaAction(r => result = r), Frames3(), 35);
			Assert.Null(result);
			Assert.True(Frames.RunUntil(() => result != null, 10));
			Assert.Equal(42.0, result);
		}
	}
}
