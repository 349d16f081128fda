/*
 * Registers C# types with Lua through SLua. BindCustom.GetBindList hands back the reg functions
 * for the bound types, and each reg builds that type's Lua table. Every wrapper in Lua_Area reads
 * its arguments from the Lua stack, calls the matching static Area method, pushes true and the
 * result, and returns 2, the number of pushed values; an exception goes to error instead. The enum
 * classes only name their integer values.
 */
using System;
using UnityEngine;
using SLua;

namespace SLua
{
  [LuaBinder(3)]
  public class BindCustom
  {
    /// <summary>
    /// Each entry takes the Lua state pointer and registers one type.
    /// </summary>
    public static Action<IntPtr>[] GetBindList()
    {
      Action<IntPtr>[] list = 
        {
        global::Lua_Area.reg,
        global::Lua_LuaBind.reg,
        global::Lua_BaseCampShop_ProductState.reg,
        global::Lua_BaseCampShop_ProductType.reg,
        global::Lua_DataSectionState.reg,
        global::Lua_SearchMapScenes_EventType.reg,
        global::Lua_SearchMapScenes_OpenLevel.reg,
        global::Lua_SearchMapInfo.reg,
        global::Lua_SearchMapInfo_SceneNode.reg,
        global::Lua_SearchMapInfo_SceneLink.reg,
        global::Lua_SearchMapScenes_ObjectState.reg,
        global::Lua_SoSearchMapSettings.reg,
        global::Lua_SoSearchMapSettings_TimeSettings.reg,
        global::Lua_RootObjectBase.reg,
        global::Lua_PrefabRootObject.reg,
        global::Lua_LuaAction.reg,
        global::Lua_LuaStringWriter.reg,
        global::Lua_System_Collections_Generic_List_1_int.reg,
        global::Lua_System_Collections_Generic_Dictionary_2_int_string.reg,
        global::Lua_System_String.reg
      };
      return list;
    }
  }
}

[UnityEngine.Scripting.Preserve]
public class Lua_Area : LuaObject
{
	/// <summary>
	/// Builds an Area with no arguments, reading nothing from the Lua stack, and returns the status
	/// flag plus the new object.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int constructor(IntPtr l)
	{
		try {
            
			Area o;
			o=new Area();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int GetId_s(IntPtr l)
	{
		try {
			// Overloads are chosen by argument count alone: one argument is read as an int array,
			// three as ints; example: GetId(1, 2, 3) from Lua takes the second branch.
			int argc = LuaDLL.lua_gettop(l);
			if(argc==1)
			{
				int[] a1;
				checkArray(l,1,out a1);
				var ret=Area.GetId(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3)
			{
				int d1,d2,d3;
				checkType(l,1,out d1);
				checkType(l,2,out d2);
				checkType(l,3,out d3);
				var ret=Area.GetId(d1,d2,d3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			// Any other count, such as two, returns false and a message as ordinary results.
			pushValue(l,false);
			LuaDLL.lua_pushstring(l,"No matched override function to call");
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int GetParameter_s(IntPtr l)
	{
		try {
			// Same count-based dispatch as GetId_s, with a string for the single-argument form.
			int argc = LuaDLL.lua_gettop(l);
			if(argc==1)
			{
				string a1;
				checkType(l,1,out a1);
				var ret=Area.GetParameter(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3)
			{
				int d1,d2,d3;
				checkType(l,1,out d1);
				checkType(l,2,out d2);
				checkType(l,3,out d3);
				var ret=Area.GetParameter(d1,d2,d3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			pushValue(l,false);
			LuaDLL.lua_pushstring(l,"No matched override function to call");
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int IdToArray_s(IntPtr l)
	{
		try {
            
			
			// Reads only the first argument as a string; the argument count is not checked.
			string a1;
			checkType(l,1,out a1);
			var ret=Area.IdToArray(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int IconToSpriteName_s(IntPtr l)
	{
		try {
            
			
			string a1;
			checkType(l,1,out a1);
			var ret=Area.IconToSpriteName(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[UnityEngine.Scripting.Preserve]
	static public void reg(IntPtr l)
	{
		// The four static wrappers go into the Area type table between getTypeTable and
		// createTypeMetatable, which then ties the table to the constructor and to typeof(Area).
		getTypeTable(l,"Area");
		addMember(l,GetId_s);
		addMember(l,GetParameter_s);
		addMember(l,IdToArray_s);
		addMember(l,IconToSpriteName_s);
		createTypeMetatable(l,constructor, typeof(Area));
	}
}

[UnityEngine.Scripting.Preserve]
public class Lua_BaseCampShop_ProductState : LuaObject
{
	static public void reg(IntPtr l)
	{
		getEnumTable(l,"BaseCampShop.ProductState");
		// Each addMember pairs an integer with the name Lua uses for it.
		addMember(l,0,"Disable");
		addMember(l,1,"Selling");
		addMember(l,2,"SoldOut");
		// Drops the enum table that getEnumTable left on the Lua stack, so the stack is balanced
		// for the next registration.
		LuaDLL.lua_pop(l, 1);
	}
}

[UnityEngine.Scripting.Preserve]
public class Lua_BaseCampShop_ProductType : LuaObject
{
	static public void reg(IntPtr l)
	{
		getEnumTable(l,"BaseCampShop.ProductType");
		addMember(l,0,"Extension");
		addMember(l,1,"Passive");
		LuaDLL.lua_pop(l, 1);
	}
}

[UnityEngine.Scripting.Preserve]
public class Lua_BattleCondition : LuaObject
{
	static public void reg(IntPtr l)
	{
		getEnumTable(l,"BattleCondition");
		addMember(l,0,"Normal");
		addMember(l,1,"Invisible");
		addMember(l,2,"Overheart");
		addMember(l,3,"Locked");
		addMember(l,4,"Confusion");
		LuaDLL.lua_pop(l, 1);
	}
}

[UnityEngine.Scripting.Preserve]
public class Lua_DataSectionState : LuaObject
{
	static public void reg(IntPtr l)
	{
		getEnumTable(l,"DataSectionState");
		addMember(l,0,"Locked");
		addMember(l,1,"Secret");
		addMember(l,2,"Ticket");
		addMember(l,3,"New");
		addMember(l,4,"Open");
		LuaDLL.lua_pop(l, 1);
	}
}
