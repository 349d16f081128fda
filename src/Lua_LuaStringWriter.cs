/*
 * Exposes LuaStringWriter to Lua as a constructible type with two methods, write and ToString. reg
 * must run against a Lua state before scripts can call them, and each callback returns the count
 * of values it left on the stack.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds LuaStringWriter for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_LuaStringWriter : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			LuaStringWriter o=new LuaStringWriter();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int write(IntPtr l) {
		try {
			LuaStringWriter self=(LuaStringWriter)checkSelf(l);
			string a1;
			// Slot 1 holds the instance from a colon call, so the text argument is read from slot
			// 2.
			checkType(l,2,out a1);
			self.write(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ToString(IntPtr l) {
		try {
			LuaStringWriter self=(LuaStringWriter)checkSelf(l);
			var ret=self.ToString();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"LuaStringWriter");
		addMember(l,write);
		addMember(l,ToString);
		createTypeMetatable(l,constructor, typeof(LuaStringWriter));
	}
}
