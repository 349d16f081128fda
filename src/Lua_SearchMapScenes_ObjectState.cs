/*
 * Mirrors SearchMapScenes.ObjectState into a Lua table, storing each value cast to int under its
 * name, then pops that table off the stack.
 */
using System;
using SLua;
using UnityEngine.Scripting;

[Preserve]public class Lua_SearchMapScenes_ObjectState : LuaObject {
	static public void reg(IntPtr l) {
		getEnumTable(l,"SearchMapScenes.ObjectState");
		addMember(l,(int)SearchMapScenes.ObjectState.None,"None");
		addMember(l,(int)SearchMapScenes.ObjectState.Unknown,"Unknown");
		addMember(l,(int)SearchMapScenes.ObjectState.UnSearched,"UnSearched");
		addMember(l,(int)SearchMapScenes.ObjectState.Searched,"Searched");
		LuaDLL.lua_pop(l, 1);
	}
}
