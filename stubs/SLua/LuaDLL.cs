// Stand-in for SLua's LuaDLL, the raw Lua C API (here over KeraLua's Lua 5.4).
using System;

namespace SLua
{
	public static class LuaDLL
	{
		/// <summary>
		/// Calls go through LuaState.L's KeraLua wrapper; SLua's LuaDLL imports native functions
		/// directly.
		/// </summary>
		public static int lua_gettop(IntPtr l) { return LuaState.L(l).GetTop(); }
		public static void lua_settop(IntPtr l, int top) { LuaState.L(l).SetTop(top); }
		public static void lua_pop(IntPtr l, int n) { LuaState.L(l).Pop(n); }
		public static void lua_pushnil(IntPtr l) { LuaState.L(l).PushNil(); }
		public static void lua_pushboolean(IntPtr l, bool b) { LuaState.L(l).PushBoolean(b); }
		public static void lua_pushnumber(IntPtr l, double n) { LuaState.L(l).PushNumber(n); }
		public static void lua_pushinteger(IntPtr l, long n) { LuaState.L(l).PushInteger(n); }
		public static void lua_pushstring(IntPtr l, string s) { LuaState.L(l).PushString(s); }
		public static bool lua_isnil(IntPtr l, int index) { return LuaState.L(l).IsNil(index); }
	}
}
