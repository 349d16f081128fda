// Stand-in for SLua's LuaObject: the helpers the generated Lua_* wrappers call to register a type
// and to move values. A wrapper function returns (true, results...) or (false, message) through error().
using System;
using KeraLua;

namespace SLua
{
	public class LuaObject
	{
		public static void pushValue(IntPtr l, object o) { LuaState.get(l).pushObject(LuaState.L(l), o); }
		public static void pushEnum(IntPtr l, int e) { LuaState.L(l).PushInteger(e); }

		/// <summary>Reports a failure to Lua: false and the message, which the caller raises as a Lua error.</summary>
		public static int error(IntPtr l, Exception e)
		{
			while(e is System.Reflection.TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
			return error(l, e.GetType().Name + ": " + e.Message);
		}
		public static int error(IntPtr l, string err)
		{
			var lua = LuaState.L(l);
			lua.PushBoolean(false);
			lua.PushString(err);
			return 2;
		}

		public static object checkSelf(IntPtr l)
		{
			object o = LuaState.get(l).toObject(LuaState.L(l), 1);
			if(o == null) { throw new ArgumentException("expect self, got nil (call with ':')"); }
			return o;
		}
		public static T checkSelf<T>(IntPtr l) { return (T)checkSelf(l); }

		/// <summary>Stores a changed value type back into self (stack slot 1).</summary>
		public static void setBack(IntPtr l, object o) { LuaState.get(l).setBack(LuaState.L(l), 1, o); }

		public static bool checkType<T>(IntPtr l, int p, out T v)
		{
			v = (T)LuaState.get(l).changeType(LuaState.L(l), p, typeof(T));
			return true;
		}
		public static bool checkEnum<T>(IntPtr l, int p, out T v) where T : struct { return checkType(l, p, out v); }
		/// <summary>A Lua function as a delegate of type T.</summary>
		public static bool checkDelegate<T>(IntPtr l, int p, out T v) { return checkType(l, p, out v); }
		public static bool checkArray<T>(IntPtr l, int p, out T[] v) { return checkType(l, p, out v); }

		/// <summary>Whether the arguments from..total fit the types t, for a wrapper choosing among overloads of one arity.</summary>
		public static bool matchType(IntPtr l, int total, int from, params Type[] t)
		{
			if(total - from + 1 > t.Length) { return false; }
			var lua = LuaState.L(l);
			for(int p = from; p <= total; p++) {
				Type type = t[p - from];
				if(type == typeof(object)) { continue; }
				bool ok;
				switch(lua.Type(p)) {
				case LuaType.Nil: ok = !type.IsValueType || Nullable.GetUnderlyingType(type) != null; break;
				case LuaType.Boolean: ok = type == typeof(bool); break;
				case LuaType.Number: ok = type.IsEnum || type == typeof(decimal) || (type.IsPrimitive && type != typeof(bool) && type != typeof(char)); break;
				case LuaType.String: ok = type == typeof(string); break;
				case LuaType.Table: ok = type.IsArray || type == typeof(LuaTable); break;
				case LuaType.Function: ok = type == typeof(SLua.LuaFunction) || typeof(Delegate).IsAssignableFrom(type); break;
				case LuaType.UserData: ok = type.IsInstanceOfType(LuaState.get(l).toObject(lua, p)); break;
				default: ok = false; break;
				}
				if(!ok) { return false; }
			}
			return true;
		}

		/// <summary>Starts the type table registered at the dotted name; addMember fills it, createTypeMetatable ends it.</summary>
		public static void getTypeTable(IntPtr l, string name)
		{
			var state = LuaState.get(l);
			state.regName = name;
			state.pushHelper("newclass");
			state.lua.PushString(name);
			state.lua.Call(1, 1);
		}

		/// <summary>Pushes the table at the dotted name (made if missing) for addMember(l, value, name).</summary>
		public static void getEnumTable(IntPtr l, string name)
		{
			var state = LuaState.get(l);
			state.pushHelper("walk");
			state.lua.PushString(name);
			state.lua.Call(1, 1);
		}

		/// <summary>A method; a name ending in "_s" is static and loses the suffix.</summary>
		public static void addMember(IntPtr l, LuaCSFunction f)
		{
			string name = f.Method.Name;
			bool instance = !name.EndsWith("_s");
			addMember(l, f, instance);
		}
		public static void addMember(IntPtr l, LuaCSFunction f, bool instance)
		{
			string name = f.Method.Name;
			if(name.EndsWith("_s")) { name = name.Substring(0, name.Length - 2); }
			var state = LuaState.get(l);
			state.pushHelper("method");
			state.lua.PushCopy(-2);
			state.lua.PushString(name);
			state.pushFunction(state.lua, f);
			state.lua.PushBoolean(!instance);
			state.lua.Call(4, 0);
		}

		/// <summary>A property as a getter and a setter (either may be null).</summary>
		public static void addMember(IntPtr l, string name, LuaCSFunction get, LuaCSFunction set, bool instance)
		{
			var state = LuaState.get(l);
			state.pushHelper("prop");
			state.lua.PushCopy(-2);
			state.lua.PushString(name);
			state.pushFunction(state.lua, get);
			state.pushFunction(state.lua, set);
			state.lua.PushBoolean(instance);
			state.lua.Call(5, 0);
		}

		/// <summary>An enum value into the table getEnumTable pushed.</summary>
		public static void addMember(IntPtr l, int v, string name)
		{
			var lua = LuaState.L(l);
			lua.PushInteger(v);
			lua.SetField(-2, name);
		}

		public static void createTypeMetatable(IntPtr l, Type self) { createTypeMetatable(l, null, self, (Type)null); }
		public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self) { createTypeMetatable(l, con, self, (Type)null); }
		public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self, Type parent)
		{
			string parentName = null;
			if(parent != null) { LuaState.get(l).typeNames.TryGetValue(parent, out parentName); }
			createTypeMetatable(l, con, self, parentName);
		}

		/// <summary>Ends the type table getTypeTable started: parent by its Lua name, con called as T(...).</summary>
		internal static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self, string parentName)
		{
			var state = LuaState.get(l);
			var lua = state.lua;
			state.pushHelper("finish");
			lua.Insert(-2);
			state.pushFunction(lua, con);
			if(parentName == null) { lua.PushNil(); } else { lua.PushString(parentName); }
			lua.Call(3, 1);
			state.setMetatable(self, state.regName);
		}

		/// <summary>
		/// Binds an engine type by its Lua name ("UnityEngine.Camera") with its parent's, for the engine
		/// wrappers: an enum the stand-in holds gets its values, a class its instances' metatable;
		/// a type the stand-in doesn't hold gets the name alone.
		/// </summary>
		protected static void bind(IntPtr l, string name, string parentName)
		{
			Type type = findType(name);
			if(type != null && type.IsEnum) {
				getEnumTable(l, name);
				foreach(string n in Enum.GetNames(type)) { addMember(l, Convert.ToInt32(Enum.Parse(type, n)), n); }
				LuaDLL.lua_pop(l, 1);
				return;
			}
			getTypeTable(l, name);
			createTypeMetatable(l, null, type, parentName);
		}

		/// <summary>The stand-in's type for a Lua name, trying nested-type names from the right.</summary>
		protected static Type findType(string name)
		{
			var asm = typeof(LuaObject).Assembly;
			Type type = asm.GetType(name);
			for(int i = name.LastIndexOf('.'); type == null && i > 0; i = name.LastIndexOf('.', i - 1)) {
				name = name.Substring(0, i) + "+" + name.Substring(i + 1);
				type = asm.GetType(name);
			}
			return type;
		}
	}
}
