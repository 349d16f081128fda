/*
 * Publishes the SearchMapScenes.EventType values to Lua as a table of names mapped to their int
 * values, filled between getEnumTable and the final pop.
 */
using System;
using SLua;
using UnityEngine.Scripting;

[Preserve]public class Lua_SearchMapScenes_EventType : LuaObject {
	static public void reg(IntPtr l) {
		getEnumTable(l,"SearchMapScenes.EventType");
		addMember(l,(int)SearchMapScenes.EventType.PlayerPosition,"PlayerPosition");
		addMember(l,(int)SearchMapScenes.EventType.Talker,"Talker");
		addMember(l,(int)SearchMapScenes.EventType.Animal,"Animal");
		addMember(l,(int)SearchMapScenes.EventType.Enemy,"Enemy");
		addMember(l,(int)SearchMapScenes.EventType.Event,"Event");
		addMember(l,(int)SearchMapScenes.EventType.Insect,"Insect");
		addMember(l,(int)SearchMapScenes.EventType.Treasure,"Treasure");
		addMember(l,(int)SearchMapScenes.EventType.Camp,"Camp");
		addMember(l,(int)SearchMapScenes.EventType.Submission,"Submission");
		addMember(l,(int)SearchMapScenes.EventType.None,"None");
		// Pops the enum table that getEnumTable pushed, so reg leaves no extra slot on the Lua
		// stack.
		LuaDLL.lua_pop(l, 1);
	}
}
