/*
 * Binds SoSearchMapSettings for Lua through SLua, registering GetUiColorLevel and eight instance
 * properties, then building the metatable with UnityEngine.ScriptableObject as the parent type.
 * Callbacks share the convention of the other bindings: self sits at index 1 and arguments start
 * at index 2. A leading true marks success, the return value counts the pushed slots, and
 * exceptions are passed to error(l,e). Lua can create settings objects through constructor, read
 * them through the getters and replace them field by field through the setters.
 */
using System;
using SLua;
using UnityEngine.Scripting;


[Preserve]
public class Lua_SoSearchMapSettings : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		// The new object is pushed after the success flag, so the Lua caller receives it as the
		// single result.
		try {
			SoSearchMapSettings o=new SoSearchMapSettings();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int GetUiColorLevel(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			System.Single a1;
			checkType(l,2,out a1);
			var ret=self.GetUiColorLevel(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_time(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.time);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_time(IntPtr l) {
		// time, selectObjectSettings, battle and se go through a local before assignment; the
		// array fields below are read straight into the field.
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			SoSearchMapSettings.TimeSettings v;
			checkType(l,2,out v);
			// TimeSettings is a class, so self.time then refers to the very object Lua passed.
			self.time=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_selectObjectSettings(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			// Pushes the current selectObjectSettings object after the success flag, and the
			// return of 2 counts both slots.
			pushValue(l,true);
			pushValue(l,self.selectObjectSettings);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_selectObjectSettings(IntPtr l) {
		try {
			// selectObjectSettings follows the local-then-assign pattern of set_time, so the field
			// changes only if checkType completes.
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			SoSearchMapSettings.SelectObjectSettings v;
			checkType(l,2,out v);
			self.selectObjectSettings=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_antennaDitances(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.antennaDitances);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_antennaDitances(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			// checkArray writes into the field itself, so the whole array is replaced rather than
			// edited element by element, as with the other three array fields.
			checkArray(l,2,out self.antennaDitances);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_enemyAntennaDitances(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.enemyAntennaDitances);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_enemyAntennaDitances(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			checkArray(l,2,out self.enemyAntennaDitances);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_energyGageColorTable(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.energyGageColorTable);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_energyGageColorTable(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			checkArray(l,2,out self.energyGageColorTable);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_uiColorTable(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.uiColorTable);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_uiColorTable(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			checkArray(l,2,out self.uiColorTable);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_battle(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.battle);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_battle(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			// Battle is read into a local and assigned only after checkType returns, so a failed
			// read leaves self.battle unchanged.
			SoSearchMapSettings.Battle v;
			checkType(l,2,out v);
			self.battle=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_se(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.se);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_se(IntPtr l) {
		try {
			SoSearchMapSettings self=(SoSearchMapSettings)checkSelf(l);
			// Same pattern as battle: self.se changes only once a Se value has been read.
			SoSearchMapSettings.Se v;
			checkType(l,2,out v);
			self.se=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		// Members are added between getTypeTable and createTypeMetatable, and the GetUiColorLevel
		// entry takes its Lua name from the callback's method name.
		getTypeTable(l,"SoSearchMapSettings");
		addMember(l,GetUiColorLevel);
		// Every property registered here has both a getter and a setter, and the trailing true
		// marks it as an instance member.
		addMember(l,"time",get_time,set_time,true);
		addMember(l,"selectObjectSettings",get_selectObjectSettings,set_selectObjectSettings,true);
		addMember(l,"antennaDitances",get_antennaDitances,set_antennaDitances,true);
		addMember(l,"enemyAntennaDitances",get_enemyAntennaDitances,set_enemyAntennaDitances,true);
		addMember(l,"energyGageColorTable",get_energyGageColorTable,set_energyGageColorTable,true);
		addMember(l,"uiColorTable",get_uiColorTable,set_uiColorTable,true);
		addMember(l,"battle",get_battle,set_battle,true);
		addMember(l,"se",get_se,set_se,true);
		// Passing typeof(UnityEngine.ScriptableObject) as the parent lets lookups that miss here
		// fall through to that type's bindings, provided that type is registered too.
		createTypeMetatable(l,constructor, typeof(SoSearchMapSettings),typeof(UnityEngine.ScriptableObject));
	}
}
