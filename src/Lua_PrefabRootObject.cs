using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds PrefabRootObject; its members come from RootObjectBase for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_PrefabRootObject : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			PrefabRootObject o=new PrefabRootObject();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"PrefabRootObject");
		createTypeMetatable(l,constructor, typeof(PrefabRootObject),typeof(RootObjectBase));
	}
}
