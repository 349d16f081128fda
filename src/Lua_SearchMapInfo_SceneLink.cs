/*
 * Exposes SearchMapInfo.SceneLink to Lua. reg registers Reset and six read-write instance fields
 * (n, ic, mc, j, mse, ac) under the type name "SearchMapInfo.SceneLink" and installs constructor.
 * Getters push the success flag and the field value. Setters write the Lua value at position 2
 * directly into the field and push only the flag. Reset hands its return value back as a second
 * result.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds SearchMapInfo.SceneLink for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_SearchMapInfo_SceneLink : LuaObject {

	/// <summary>
	/// Creates a SceneLink with its parameterless constructor and reads no arguments beyond the
	/// called type. It returns the flag and the new object.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			SearchMapInfo.SceneLink o=new SearchMapInfo.SceneLink();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Reset takes nothing but the instance, and its return value is pushed after the flag, giving
	/// two results.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Reset(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			var ret=self.Reset();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_n(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.n);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// checkType fills self.n in place through the out parameter. The count of 1 means Lua sees
	/// only the success flag.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_n(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			checkType(l,2,out self.n);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_ic(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.ic);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_ic(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			checkType(l,2,out self.ic);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_mc(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.mc);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_mc(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			checkType(l,2,out self.mc);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_j(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.j);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_j(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			checkType(l,2,out self.j);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// This mse callback is separate from the one in the SearchMapInfo binding. Each class's reg
	/// registers its own, so the two reach different fields.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_mse(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.mse);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_mse(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			checkType(l,2,out self.mse);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_ac(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.ac);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_ac(IntPtr l) {
		try {
			SearchMapInfo.SceneLink self=(SearchMapInfo.SceneLink)checkSelf(l);
			checkType(l,2,out self.ac);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		// The type name string is what Lua code uses to find this binding. Members are added
		// before createTypeMetatable closes the registration.
		getTypeTable(l,"SearchMapInfo.SceneLink");
		addMember(l,Reset);
		addMember(l,"n",get_n,set_n,true);
		addMember(l,"ic",get_ic,set_ic,true);
		addMember(l,"mc",get_mc,set_mc,true);
		// All six fields pass true, so each one is an instance member with both a getter and a
		// setter.
		addMember(l,"j",get_j,set_j,true);
		addMember(l,"mse",get_mse,set_mse,true);
		addMember(l,"ac",get_ac,set_ac,true);
		createTypeMetatable(l,constructor, typeof(SearchMapInfo.SceneLink));
	}
}
