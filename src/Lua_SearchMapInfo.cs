/*
 * Exposes SearchMapInfo to Lua through static callbacks that SLua invokes with the Lua state
 * pointer l. reg opens the type table named "SearchMapInfo", registers five methods and five
 * read-write instance fields, then builds the metatable with constructor as the Lua-side
 * constructor. Each callback gets the target instance from checkSelf and reads its arguments from
 * stack position 2 onward. It then calls straight into SearchMapInfo and returns the number of
 * values it pushed. Any exception goes to error, whose return value becomes the result count
 * instead.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds SearchMapInfo for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_SearchMapInfo : LuaObject {

	/// <summary>
	/// Builds a fresh SearchMapInfo with its parameterless constructor and reads no Lua arguments.
	/// The return of 2 counts the success flag plus the new object.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			SearchMapInfo o=new SearchMapInfo();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// The node index comes from position 2, because position 1 holds the instance.
	/// RemoveSceneNodeAt returns nothing, so only the success flag is pushed and the count is 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int RemoveSceneNodeAt(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			self.RemoveSceneNodeAt(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetNodeSceneNo(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			var ret=self.GetNodeSceneNo(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// checkEnum converts the Lua value at position 2 into a SearchMap.RootType before the lookup.
	/// The scene number is pushed after the flag.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetRootSceneNo(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			SearchMap.RootType a1;
			checkEnum(l,2,out a1);
			var ret=self.GetRootSceneNo(a1);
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
	static public int IsMovable(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			// The argument order matters here: the node index is read from position 2 and the
			// direction enum from position 3.
			SearchMap.Direction a2;
			checkEnum(l,3,out a2);
			var ret=self.IsMovable(a1,a2);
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
	static public int IsPortal(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			// Unlike the index-based calls, IsPortal takes a SceneNode object from position 2
			// rather than a number.
			SearchMapInfo.SceneNode a1;
			checkType(l,2,out a1);
			var ret=self.IsPortal(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Field getters push the flag and the current field value, so Lua receives two results.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_ss(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.ss);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_ss(IntPtr l) {
		try {
			// checkType writes the Lua value at position 2 straight into self.ss through the out
			// parameter, so no separate assignment is needed. Only the flag is returned.
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			checkType(l,2,out self.ss);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_mse(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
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
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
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
	static public int get_scenes(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.scenes);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_scenes(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			checkType(l,2,out self.scenes);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_nodes(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.nodes);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_nodes(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			checkType(l,2,out self.nodes);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_defaultScenes(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.defaultScenes);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_defaultScenes(IntPtr l) {
		try {
			SearchMapInfo self=(SearchMapInfo)checkSelf(l);
			checkType(l,2,out self.defaultScenes);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		// Every addMember call must sit between getTypeTable and createTypeMetatable, which
		// completes the type and attaches constructor.
		getTypeTable(l,"SearchMapInfo");
		addMember(l,RemoveSceneNodeAt);
		addMember(l,GetNodeSceneNo);
		addMember(l,GetRootSceneNo);
		addMember(l,IsMovable);
		addMember(l,IsPortal);
		// The trailing true registers each getter/setter pair as an instance member, so Lua reads
		// and writes it on objects rather than on the type table.
		addMember(l,"ss",get_ss,set_ss,true);
		addMember(l,"mse",get_mse,set_mse,true);
		addMember(l,"scenes",get_scenes,set_scenes,true);
		addMember(l,"nodes",get_nodes,set_nodes,true);
		addMember(l,"defaultScenes",get_defaultScenes,set_defaultScenes,true);
		createTypeMetatable(l,constructor, typeof(SearchMapInfo));
	}
}
