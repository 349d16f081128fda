// Stand-in for the SLua wrappers of UnityEngine.Vector3 and UnityEngine.Color: Lua builds them as
// Vector3(x, y, z) and Color(r, g, b[, a]) (the form LuaBind.LuaPersistence writes) and reads their fields.
using System;
using SLua;
using UnityEngine;

public class Lua_UnityEngine_Vector3 : LuaObject
{
	static public int constructor(IntPtr l)
	{
		try {
			// Any argument count is taken here, and missing parts stay 0 (alpha 1 in Color's
			// constructor below); SLua's generated constructors accept only the counts of their
			// overloads and raise an error for any other.
			float x = 0, y = 0, z = 0;
			int argc = LuaDLL.lua_gettop(l);
			if(argc > 1) { checkType(l, 2, out x); }
			if(argc > 2) { checkType(l, 3, out y); }
			if(argc > 3) { checkType(l, 4, out z); }
			pushValue(l, true);
			pushValue(l, new Vector3(x, y, z));
			return 2;
		}
		catch(Exception e) {
			return error(l, e);
		}
	}
	static int get(IntPtr l, Func<Vector3, float> field)
	{
		try {
			pushValue(l, true);
			pushValue(l, field(checkSelf<Vector3>(l)));
			return 2;
		}
		catch(Exception e) {
			return error(l, e);
		}
	}
	static int set(IntPtr l, Func<Vector3, float, Vector3> field)
	{
		try {
			float v;
			checkType(l, 2, out v);
			setBack(l, field(checkSelf<Vector3>(l), v));
			pushValue(l, true);
			return 1;
		}
		catch(Exception e) {
			return error(l, e);
		}
	}
	static public void reg(IntPtr l)
	{
		getTypeTable(l, "UnityEngine.Vector3");
		addMember(l, "x", s => get(s, v => v.x), s => set(s, (v, f) => { v.x = f; return v; }), true);
		addMember(l, "y", s => get(s, v => v.y), s => set(s, (v, f) => { v.y = f; return v; }), true);
		addMember(l, "z", s => get(s, v => v.z), s => set(s, (v, f) => { v.z = f; return v; }), true);
		createTypeMetatable(l, constructor, typeof(Vector3));
	}
}

public class Lua_UnityEngine_Color : LuaObject
{
	static public int constructor(IntPtr l)
	{
		try {
			float r = 0, g = 0, b = 0, a = 1;
			int argc = LuaDLL.lua_gettop(l);
			if(argc > 1) { checkType(l, 2, out r); }
			if(argc > 2) { checkType(l, 3, out g); }
			if(argc > 3) { checkType(l, 4, out b); }
			if(argc > 4) { checkType(l, 5, out a); }
			pushValue(l, true);
			pushValue(l, new Color(r, g, b, a));
			return 2;
		}
		catch(Exception e) {
			return error(l, e);
		}
	}
	static int get(IntPtr l, Func<Color, float> field)
	{
		try {
			pushValue(l, true);
			pushValue(l, field(checkSelf<Color>(l)));
			return 2;
		}
		catch(Exception e) {
			return error(l, e);
		}
	}
	static int set(IntPtr l, Func<Color, float, Color> field)
	{
		try {
			float v;
			checkType(l, 2, out v);
			setBack(l, field(checkSelf<Color>(l), v));
			pushValue(l, true);
			return 1;
		}
		catch(Exception e) {
			return error(l, e);
		}
	}
	static public void reg(IntPtr l)
	{
		getTypeTable(l, "UnityEngine.Color");
		addMember(l, "r", s => get(s, c => c.r), s => set(s, (c, f) => { c.r = f; return c; }), true);
		addMember(l, "g", s => get(s, c => c.g), s => set(s, (c, f) => { c.g = f; return c; }), true);
		addMember(l, "b", s => get(s, c => c.b), s => set(s, (c, f) => { c.b = f; return c; }), true);
		addMember(l, "a", s => get(s, c => c.a), s => set(s, (c, f) => { c.a = f; return c; }), true);
		createTypeMetatable(l, constructor, typeof(Color));
	}
}
