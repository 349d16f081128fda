/*
 * Exposes SoSearchMapSettings.TimeSettings to Lua with a parameterless constructor and two
 * read-write instance fields, oneDay and lutTable. It follows the same flag-then-values result
 * pattern and registration order as the other bindings.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds SoSearchMapSettings.TimeSettings for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_SoSearchMapSettings_TimeSettings : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			SoSearchMapSettings.TimeSettings o=new SoSearchMapSettings.TimeSettings();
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
	static public int get_oneDay(IntPtr l) {
		try {
			SoSearchMapSettings.TimeSettings self=(SoSearchMapSettings.TimeSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.oneDay);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// The new value for oneDay is read from position 2 and written directly into the field. Only
	/// the flag is returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_oneDay(IntPtr l) {
		try {
			SoSearchMapSettings.TimeSettings self=(SoSearchMapSettings.TimeSettings)checkSelf(l);
			checkType(l,2,out self.oneDay);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_lutTable(IntPtr l) {
		try {
			SoSearchMapSettings.TimeSettings self=(SoSearchMapSettings.TimeSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.lutTable);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_lutTable(IntPtr l) {
		// lutTable is filled with checkArray rather than checkType, so the Lua value at position 2
		// is converted as an array and stored straight into the field. The getter pushes that same
		// field back.
		try {
			SoSearchMapSettings.TimeSettings self=(SoSearchMapSettings.TimeSettings)checkSelf(l);
			checkArray(l,2,out self.lutTable);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		// Both fields are registered with getter and setter before the metatable is created around
		// constructor.
		getTypeTable(l,"SoSearchMapSettings.TimeSettings");
		addMember(l,"oneDay",get_oneDay,set_oneDay,true);
		addMember(l,"lutTable",get_lutTable,set_lutTable,true);
		createTypeMetatable(l,constructor, typeof(SoSearchMapSettings.TimeSettings));
	}
}
