/*
 * SLua binding that lets Lua build a LuaAction around a Lua function and call its Invoke with one
 * value; reg registers Invoke and the constructor under the name LuaAction.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds LuaAction for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_LuaAction : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			System.Action<object> a1;
			checkDelegate(l,2,out a1);
			LuaAction o=new LuaAction(a1);
			// Flag first, then the new object, and the 2 returned counts both; the 1 that Invoke
			// returns counts the flag alone.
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
	static public int Invoke(IntPtr l) {
		try {
			LuaAction self=(LuaAction)checkSelf(l);
			object a1;
			checkType(l,2,out a1);
			self.Invoke(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"LuaAction");
		addMember(l,Invoke);
		createTypeMetatable(l,constructor, typeof(LuaAction));
	}
}
