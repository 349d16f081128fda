/*
 * Starts a new Lua server and requires its init to log no errors. It then runs one chunk through
 * LuaBind's helpers and reads the resulting globals from C#. The persisted text is parsed back by
 * Lua's own load, so the writer's quoting and number format must be what Lua reads, under the
 * German culture too. Last, an alpha animation on a bare GameObject is driven to its end.
 */
using System.Collections.Generic;
using SLua;
using UnityEngine;
using Xunit;

namespace LuaTests
{
	[Collection("Engine")]
	public class LuaBindTests
	{
		[Fact]
		public void ChunkCallsLuaBindAndCSharpReadsTheResults()
		{
			Frames.Reset();
			var errors = new List<string>();
			// Only Error-level messages count, and the handler is removed right after init, so
			// later logging cannot fail the empty check.
			Application.LogCallback log = (message, stack, type) => { if(type == LogType.Error) { errors.Add(message); } };
			Application.logMessageReceived += log;
			var svr = new LuaSvr();
			svr.init(null, null);
			Application.logMessageReceived -= log;
			Assert.Empty(errors);
			var lua = svr.luaState;
			Assert.Null(lua.doString(@"
bits = LuaBind.bit32bor(5, LuaBind.bit32lshift(1, 3))
color = LuaBind.HexColor2Color('FF800080')
writer = LuaStringWriter()
LuaBind.LuaPersistence(writer, { t = { 'a""b' } })
text = writer:ToString()
back = load(text)().t[1]", "test"));
			// bor(5, lshift(1, 3)) is 5 | 8 = 13, and a Lua number reaches C# as a double.
			Assert.Equal(13.0, lua["bits"]);
			var color = (Color)lua["color"];
			Assert.Equal(1f, color.r);
			// Each hex pair is one channel in r, g, b, a order, so 80 is 128 and gives 128/255,
			// compared to 4 decimal places.
			Assert.Equal(128 / 255f, color.g, 4);
			Assert.Equal(0f, color.b);
			Assert.Equal(128 / 255f, color.a, 4);
			// The writer adds a header comment line, writes every key in bracket form and escapes
			// the inner quote as a backslash and a quote.
			Assert.Equal("-- Persistent Data\nreturn {[\"t\"]={[1]=\"a\\\"b\"}}", ((LuaStringWriter)lua["writer"]).ToString());
			Assert.Equal(lua["text"], ((LuaStringWriter)lua["writer"]).ToString());
			Assert.Equal("a\"b", lua["back"]);
			// Where the device's language writes decimal commas, numbers are still written as Lua reads them.
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			// Under de-DE, a culture-following format would write 1,5, which load would not read
			// as 1.5. The finally puts the culture back for the other tests in the collection.
			try { Assert.Equal(1.5, lua.doString("local w = LuaStringWriter() LuaBind.LuaPersistence(w, { x = 1.5 }) return load(w:ToString())().x")); }
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

			// An alpha animation on an object with nothing to fade still ends and runs its action.
			bool faded = false;
			ResourceLoadTests.Run(LuaBind.AlphaAnime(new GameObject("plain"), 0f, 0.5f, () => faded = true));
			Assert.True(faded);
		}
	}
}
