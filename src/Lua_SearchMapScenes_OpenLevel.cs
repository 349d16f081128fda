/*
 * Registers the four SearchMapScenes.OpenLevel values in a Lua table keyed by name, as ints, and
 * pops the table once it is filled.
 */
using System;
using SLua;
using UnityEngine.Scripting;

[Preserve]public class Lua_SearchMapScenes_OpenLevel : LuaObject {
	static public void reg(IntPtr l) {
		getEnumTable(l,"SearchMapScenes.OpenLevel");
		addMember(l,(int)SearchMapScenes.OpenLevel.Normal,"Normal");
		addMember(l,(int)SearchMapScenes.OpenLevel.NormalPoint,"NormalPoint");
		addMember(l,(int)SearchMapScenes.OpenLevel.AllPoint,"AllPoint");
		addMember(l,(int)SearchMapScenes.OpenLevel.All,"All");
		LuaDLL.lua_pop(l, 1);
	}
}
