/*
 * Exposes SearchMapInfo.SceneNode to Lua through SLua. reg builds the type table, attaches Reset
 * and the x, y, sn, l, d, sc, tags and positon accessors, and then creates the metatable with
 * constructor as the Lua-side new. Every callback follows one stack convention: index 1 holds the
 * node, and a setter reads its new value from index 2. A true is pushed first to mark success, and
 * the return value counts the pushed slots. Any exception is turned into a Lua error by
 * error(l,e). positon has no setter, so Lua can only read it.
 */
using System;
using SLua;
using UnityEngine.Scripting;


[Preserve]
public class Lua_SearchMapInfo_SceneNode : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			SearchMapInfo.SceneNode o=new SearchMapInfo.SceneNode();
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
	static public int Reset(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			var ret=self.Reset();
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
	static public int get_x(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.x);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_x(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkType(l,2,out self.x);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_y(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.y);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_y(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkType(l,2,out self.y);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_sn(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.sn);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_sn(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkType(l,2,out self.sn);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_l(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.l);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_l(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkArray(l,2,out self.l);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_d(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.d);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_d(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkType(l,2,out self.d);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_sc(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.sc);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_sc(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkType(l,2,out self.sc);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_tags(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.tags);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int set_tags(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			checkType(l,2,out self.tags);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallbackAttribute(typeof(SLua.LuaCSFunction))]
	[Preserve]
	static public int get_positon(IntPtr l) {
		try {
			SearchMapInfo.SceneNode self=(SearchMapInfo.SceneNode)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.positon);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		// getTypeTable pushes the table that the addMember calls fill, and createTypeMetatable
		// then turns it into the registered type, so every addMember must come between the two.
		getTypeTable(l,"SearchMapInfo.SceneNode");
		// Reset is registered under the callback's own method name, so Lua calls it as
		// node:Reset() with the node at index 1.
		addMember(l,Reset);
		// Each property pairs its getter with its setter, and the trailing true registers it as an
		// instance member, used on a node rather than on the type.
		addMember(l,"x",get_x,set_x,true);
		addMember(l,"y",get_y,set_y,true);
		addMember(l,"sn",get_sn,set_sn,true);
		addMember(l,"l",get_l,set_l,true);
		addMember(l,"d",get_d,set_d,true);
		addMember(l,"sc",get_sc,set_sc,true);
		addMember(l,"tags",get_tags,set_tags,true);
		addMember(l,"positon",get_positon,null,true);
		createTypeMetatable(l,constructor, typeof(SearchMapInfo.SceneNode));
	}
}
