// Stand-in for SLua's LuaState: one Lua 5.4 state (KeraLua) with the standard libraries, the class
// machinery the wrappers fill, `import`, `require` through Resources, `Yield` and value crossing.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;
using KLua = KeraLua.Lua;

namespace SLua
{
	public class LuaState : IDisposable
	{
		// Each wrapper type gets a record { static = its type table, inst/get/set, sget/sset, parent }.
		// Instances are userdata holding an id into mObjects; their metatable looks members up the chain.
		const string Boot = @"
local C = ...
local S = { cache = setmetatable({}, { __mode = 'v' }) }
local classes = {}
local function check(ok, ...)
	if not ok then error((...), 2) end
	return ...
end
local function wrap(f)
	if f == nil then return nil end
	return function(...) return check(f(...)) end
end
local function walk(name)
	local t = _G
	for part in string.gmatch(name, '[^%.]+') do
		local n = rawget(t, part)
		if n == nil then n = {} rawset(t, part, n) end
		t = n
	end
	return t
end
S.walk = walk
function S.newclass(name, hidden)
	local c = { name = name, static = hidden and {} or walk(name), inst = {}, get = {}, set = {}, sget = {}, sset = {} }
	classes[name] = c
	return c
end
function S.method(c, name, f, static) rawset(static and c.static or c.inst, name, wrap(f)) end
function S.prop(c, name, g, s, inst)
	if inst then c.get[name], c.set[name] = wrap(g), wrap(s)
	else c.sget[name], c.sset[name] = wrap(g), wrap(s) end
end
function S.finish(c, ctor, parent)
	local name, create = c.name, wrap(ctor)
	c.parent = parent and classes[parent]
	c.mt = {
		__name = name, __gc = C.gc, __eq = C.eq, __tostring = C.tostring, __len = C.len,
		__index = function(o, k)
			local x = c
			repeat
				local g = x.get[k] if g then return g(o) end
				local m = x.inst[k] if m ~= nil then return m end
				x = x.parent
			until not x
			if type(k) == 'number' then return C.elem(o, k) end
		end,
		__newindex = function(o, k, v)
			local x = c
			repeat
				local s = x.set[k] if s then return s(o, v) end
				x = x.parent
			until not x
			error(name .. ' has no settable member ' .. tostring(k), 2)
		end,
	}
	setmetatable(c.static, {
		__index = function(t, k)
			local x = c
			repeat
				local g = x.sget[k] if g then return g(t) end
				if x ~= c then local m = rawget(x.static, k) if m ~= nil then return m end end
				x = x.parent
			until not x
		end,
		__newindex = function(t, k, v)
			local x = c
			repeat
				local s = x.sset[k] if s then return s(t, v) end
				x = x.parent
			until not x
			rawset(t, k, v)
		end,
		__call = function(t, ...)
			if not create then error(name .. ' has no constructor', 2) end
			return create(t, ...)
		end,
	})
	return c.mt
end
function S.get(t, path)
	t = t or _G
	for part in string.gmatch(path, '[^%.]+') do
		if type(t) ~= 'table' and type(t) ~= 'userdata' then return nil end
		t = t[part]
	end
	return t
end
function S.set(t, path, v)
	t = t or _G
	local last
	for part in string.gmatch(path, '[^%.]+') do
		if last then t = t[last] end
		last = part
	end
	t[last] = v
end
function S.index(t, k) return t[k] end
function S.newindex(t, k, v) t[k] = v end
function Yield(x)
	local co, main = coroutine.running()
	if main then error('Yield must run inside a coroutine', 2) end
	C.wait(co, x)
	return coroutine.yield()
end
function import(name)
	local t = rawget(_G, name)
	if type(t) ~= 'table' then error('no namespace ' .. tostring(name) .. ' is bound', 2) end
	for k, v in pairs(t) do
		if rawget(_G, k) == nil then rawset(_G, k, v) end
	end
end
table.insert(package.searchers, function(name)
	local text = C.resource(name)
	if not text then return '\n\tno resource ' .. name end
	return assert(load(text, '@' .. name))
end)
function print(...)
	local t = table.pack(...)
	for i = 1, t.n do t[i] = tostring(t[i]) end
	C.log(table.concat(t, '\t'))
end
-- As in the plug-in's Lua, a float seed (m.cs seeds with os.clock()) is cut to an integer; Lua 5.4 refuses it.
local randomseed = math.randomseed
function math.randomseed(x, ...)
	if math.type(x) == 'float' then x = math.floor(x) end
	return randomseed(x, ...)
end
return S
";
		static readonly Dictionary<IntPtr, KLua> sLuas = new Dictionary<IntPtr, KLua>();
		static readonly Dictionary<IntPtr, LuaState> sStates = new Dictionary<IntPtr, LuaState>();
		static readonly List<Delegate> sKeep = new List<Delegate>();
		internal static readonly KeraLua.LuaFunction traceback = Traceback;

		public KLua lua { get; private set; }
		public bool closed { get; private set; }
		int mHelpers;
		int mObjectMt;
		int mNextId;
		readonly Dictionary<int, object> mObjects = new Dictionary<int, object>();
		readonly Dictionary<object, int> mIds = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<Type, int> mRegistered = new Dictionary<Type, int>();
		readonly Dictionary<Type, int> mTypeMts = new Dictionary<Type, int>();
		internal readonly Dictionary<Type, string> typeNames = new Dictionary<Type, string>();
		internal string regName;
		internal Type regType;
		readonly ConcurrentQueue<int> mReleased = new ConcurrentQueue<int>();

		public LuaState()
		{
			lua = new KLua(true);
			lua.Encoding = System.Text.Encoding.UTF8;
			sLuas[lua.Handle] = lua;
			sStates[lua.Handle] = this;
			lua.NewTable();
			setFunction("gc", Gc);
			setFunction("eq", Eq);
			setFunction("tostring", ToStr);
			setFunction("len", Len);
			setFunction("elem", Elem);
			setFunction("wait", Wait);
			setFunction("resource", Resource);
			setFunction("log", Log);
			if(lua.LoadString(Boot, "slua") != LuaStatus.OK) { throw new Exception(lua.ToString(-1, false)); }
			lua.Insert(-2);
			lua.Call(1, 1);
			mHelpers = lua.Ref(LuaRegistry.Index);
			pushHelper("newclass");
			lua.PushString("System.Object");
			lua.PushBoolean(true);
			lua.Call(2, 1);
			pushHelper("finish");
			lua.Insert(-2);
			lua.Call(1, 1);
			mObjectMt = lua.Ref(LuaRegistry.Index);
		}

		/// <summary>A helper Lua calls; kept alive, and no exception may cross back into Lua.</summary>
		void setFunction(string name, KeraLua.LuaFunction f)
		{
			KeraLua.LuaFunction guarded = p => {
				try {
					return f(p);
				} catch(Exception e) {
					UnityEngine.Debug.LogError(e);
					return 0;
				}
			};
			sKeep.Add(guarded);
			lua.PushCFunction(guarded);
			lua.SetField(-2, name);
		}

		/// <summary>
		/// The KeraLua handle on a state or thread pointer a callback got. Only states are kept: a
		/// dead coroutine's pointer can come back as another state's thread.
		/// </summary>
		public static KLua L(IntPtr l)
		{
			KLua lua;
			if(!sLuas.TryGetValue(l, out lua)) {
				lua = KLua.FromIntPtr(l);
				lua.Encoding = System.Text.Encoding.UTF8;
			}
			return lua;
		}

		/// <summary>The LuaState a state or thread pointer belongs to.</summary>
		public static LuaState get(IntPtr l)
		{
			LuaState state;
			if(!sStates.TryGetValue(l, out state)) {
				state = sStates[L(l).MainThread.Handle];
			}
			return state;
		}

		/// <summary>Runs a chunk; a Lua error is logged, not thrown, and gives null.</summary>
		public object doString(string chunk, string chunkName = "chunk")
		{
			drain();
			int top = lua.GetTop();
			lua.PushCFunction(traceback);
			var status = lua.LoadString(chunk, chunkName);
			if(status == LuaStatus.OK) { status = lua.PCall(0, 1, top + 1); }
			object ret = null;
			if(status != LuaStatus.OK) {
				UnityEngine.Debug.LogError(lua.ToString(-1, false));
			} else {
				ret = toObject(-1);
			}
			lua.SetTop(top);
			return ret;
		}

		/// <summary>A global, or a field of nested tables by a dotted name ("a.b.c"); null if a step is missing.</summary>
		public object this[string path] {
			get { return callHelper("get", null, path); }
			set { callHelper("set", null, path, value); }
		}

		public LuaFunction getFunction(string path) { return this[path] as LuaFunction; }
		public LuaTable getTable(string path) { return this[path] as LuaTable; }

		/// <summary>Calls a helper of the boot chunk in protected mode (metamethods may raise); an error is logged and thrown.</summary>
		internal object callHelper(string name, params object[] args)
		{
			drain();
			int top = lua.GetTop();
			lua.PushCFunction(traceback);
			pushHelper(name);
			foreach(object a in args) { pushObject(a); }
			if(lua.PCall(args.Length, 1, top + 1) != LuaStatus.OK) {
				string msg = lua.ToString(-1, false);
				lua.SetTop(top);
				UnityEngine.Debug.LogError(msg);
				throw new Exception(msg);
			}
			object o = toObject(-1);
			lua.SetTop(top);
			return o;
		}

		internal void pushObject(object o) { pushObject(lua, o); }

		/// <summary>Pushes a C# value: numbers, strings and bools as Lua ones, LuaVar as its value, the rest as userdata.</summary>
		internal void pushObject(KLua l, object o)
		{
			switch(o) {
			case null: l.PushNil(); return;
			case bool b: l.PushBoolean(b); return;
			case string s: l.PushString(s); return;
			case int or long or short or byte or sbyte or uint or ushort or ulong: l.PushInteger(Convert.ToInt64(o)); return;
			case Enum: l.PushInteger(Convert.ToInt64(o)); return;
			case double or float or decimal: {
				// A whole number goes as a Lua integer, so Lua prints 3 and not 3.0 (the plug-in's Lua has one number type).
				double d = Convert.ToDouble(o);
				if(d == Math.Floor(d) && Math.Abs(d) < 9007199254740992.0) { l.PushInteger((long)d); } else { l.PushNumber(d); }
				return;
			}
			case LuaVar v: l.RawGetInteger(LuaRegistry.Index, v.reference); return;
			case LuaCSFunction f: pushFunction(l, f); return;
			case IntPtr p: l.PushLightUserData(p); return;
			case UnityEngine.Object uo when uo == null: l.PushNil(); return;
			}
			int id;
			bool byRef = !o.GetType().IsValueType;
			if(byRef && mIds.TryGetValue(o, out id)) {
				pushHelper(l, "cache");
				l.RawGetInteger(-1, id);
				l.Remove(-2);
				if(!l.IsNil(-1)) { return; }
				l.Pop(1);
			}
			id = ++mNextId;
			mObjects[id] = o;
			if(byRef) { mIds[o] = id; }
			Marshal.WriteInt32(l.NewUserData(4), id);
			l.RawGetInteger(LuaRegistry.Index, metatable(o.GetType()));
			l.SetMetaTable(-2);
			if(byRef) {
				pushHelper(l, "cache");
				l.PushCopy(-2);
				l.RawSetInteger(-2, id);
				l.Pop(1);
			}
		}

		internal void pushFunction(KLua l, LuaCSFunction f)
		{
			if(f == null) { l.PushNil(); return; }
			var kf = new KeraLua.LuaFunction(f);
			sKeep.Add(kf);
			l.PushCFunction(kf);
		}

		int metatable(Type type)
		{
			int mt;
			if(mTypeMts.TryGetValue(type, out mt)) { return mt; }
			for(Type t = type; t != null; t = t.BaseType) {
				if(mRegistered.TryGetValue(t, out mt)) { break; }
			}
			if(mt == 0) { mt = mObjectMt; }
			mTypeMts[type] = mt;
			return mt;
		}

		/// <summary>Makes instances of type push with the metatable on top of the main stack (popped).</summary>
		internal void setMetatable(Type type, string name)
		{
			int mt = lua.Ref(LuaRegistry.Index);
			if(type == null) { return; }
			typeNames[type] = name;
			mRegistered[type] = mt;
			mTypeMts.Clear();
		}

		internal void pushHelper(string name) { pushHelper(lua, name); }
		internal void pushHelper(KLua l, string name)
		{
			l.RawGetInteger(LuaRegistry.Index, mHelpers);
			l.GetField(-1, name);
			l.Remove(-2);
		}

		internal object toObject(int index) { return toObject(lua, index); }

		/// <summary>A Lua value as C#: nil null, numbers double, tables LuaTable, functions LuaFunction, userdata its object.</summary>
		internal object toObject(KLua l, int index)
		{
			switch(l.Type(index)) {
			case LuaType.Boolean: return l.ToBoolean(index);
			case LuaType.Number: return l.ToNumber(index);
			case LuaType.String: return l.ToString(index, false);
			case LuaType.Table:
				l.PushCopy(index);
				return new LuaTable(this, l.Ref(LuaRegistry.Index));
			case LuaType.Function:
				l.PushCopy(index);
				return new SLua.LuaFunction(this, l.Ref(LuaRegistry.Index));
			case LuaType.UserData: {
				object o;
				IntPtr p = l.ToUserData(index);
				return p != IntPtr.Zero && mObjects.TryGetValue(Marshal.ReadInt32(p), out o) ? o : null;
			}
			case LuaType.LightUserData: return l.ToUserData(index);
			default: return null;
			}
		}

		/// <summary>Puts a changed copy of a value type back in the userdata at index.</summary>
		internal void setBack(KLua l, int index, object o)
		{
			IntPtr p = l.ToUserData(index);
			if(p != IntPtr.Zero) { mObjects[Marshal.ReadInt32(p)] = o; }
		}

		/// <summary>Converts the value at index to type, as the wrappers' checkType does.</summary>
		internal object changeType(KLua l, int index, Type type)
		{
			if(type == typeof(bool)) { return l.ToBoolean(index); }
			object o = toObject(l, index);
			if(type == typeof(object)) { return o; }
			if(o == null) {
				if(type.IsValueType) { throw new ArgumentException("expect " + type.Name + ", got nil at " + index); }
				return null;
			}
			if(type.IsInstanceOfType(o)) { return o; }
			if(o is double d) {
				if(type.IsEnum) { return Enum.ToObject(type, (long)d); }
				if(type == typeof(float) || type == typeof(decimal)) { return Convert.ChangeType(d, type); }
				if(type.IsPrimitive) { return Convert.ChangeType(Math.Truncate(d), type); }
			}
			if(type == typeof(string) && o is double) { return l.ToString(index, false); }
			if(o is SLua.LuaFunction f && typeof(Delegate).IsAssignableFrom(type)) { return makeDelegate(f, type); }
			if(type.IsArray && o is LuaTable t) {
				var elem = type.GetElementType();
				int n = t.length();
				var array = Array.CreateInstance(elem, n);
				t.push();
				var main = lua;
				for(int i = 1; i <= n; i++) {
					main.RawGetInteger(-1, i);
					array.SetValue(changeType(main, -1, elem), i - 1);
					main.Pop(1);
				}
				main.Pop(1);
				t.Dispose();
				return array;
			}
			throw new ArgumentException("expect " + type.Name + ", got " + o.GetType().Name + " at " + index);
		}

		/// <summary>A delegate of type that calls the Lua function with its arguments.</summary>
		static Delegate makeDelegate(SLua.LuaFunction f, Type type)
		{
			var invoke = type.GetMethod("Invoke");
			var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			Expression body = Expression.Call(Expression.Constant(f), typeof(SLua.LuaFunction).GetMethod("call"),
				Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
			if(invoke.ReturnType != typeof(void)) {
				body = Expression.Convert(Expression.Call(typeof(LuaState).GetMethod("result", BindingFlags.NonPublic | BindingFlags.Static),
					body, Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
			}
			return Expression.Lambda(type, body, ps).Compile();
		}

		static object result(object o, Type type)
		{
			if(o == null || type.IsInstanceOfType(o)) { return o; }
			return type.IsEnum ? Enum.ToObject(type, Convert.ToInt64(o)) : Convert.ChangeType(o, type);
		}

		internal void release(int reference) { mReleased.Enqueue(reference); }

		void drain()
		{
			int r;
			while(mReleased.TryDequeue(out r)) { lua.Unref(LuaRegistry.Index, r); }
		}

		public void Dispose()
		{
			if(closed) { return; }
			closed = true;
			lua.Close();
			var stale = new List<IntPtr>();
			foreach(var pair in sStates) {
				if(pair.Value == this) { stale.Add(pair.Key); }
			}
			foreach(var pair in sLuas) {
				if(pair.Value.MainThread == lua) { stale.Add(pair.Key); }
			}
			foreach(var p in stale) {
				sStates.Remove(p);
				sLuas.Remove(p);
			}
		}

		static int Traceback(IntPtr p)
		{
			var l = L(p);
			l.Traceback(l, l.ToString(1, false) ?? "error", 1);
			return 1;
		}

		static int Gc(IntPtr p)
		{
			var l = L(p);
			var state = get(p);
			IntPtr u = l.ToUserData(1);
			if(u == IntPtr.Zero) { return 0; }
			int id = Marshal.ReadInt32(u), other;
			object o;
			if(state.mObjects.TryGetValue(id, out o)) {
				state.mObjects.Remove(id);
				if(!o.GetType().IsValueType && state.mIds.TryGetValue(o, out other) && other == id) { state.mIds.Remove(o); }
			}
			return 0;
		}

		static int Eq(IntPtr p)
		{
			var state = get(p);
			var l = L(p);
			l.PushBoolean(Equals(state.toObject(l, 1), state.toObject(l, 2)));
			return 1;
		}

		static int ToStr(IntPtr p)
		{
			var l = L(p);
			try {
				l.PushString(get(p).toObject(l, 1)?.ToString() ?? "null");
			} catch(Exception e) {
				l.PushString(e.Message);
			}
			return 1;
		}

		static int Len(IntPtr p)
		{
			var l = L(p);
			var c = get(p).toObject(l, 1) as ICollection;
			l.PushInteger(c == null ? 0 : c.Count);
			return 1;
		}

		/// <summary>Element k (from 1, as Lua counts) of an array or list; nil out of range.</summary>
		static int Elem(IntPtr p)
		{
			var l = L(p);
			var state = get(p);
			var list = state.toObject(l, 1) as IList;
			int k = (int)l.ToNumber(2);
			if(list == null || k < 1 || k > list.Count) {
				l.PushNil();
			} else {
				state.pushObject(l, list[k - 1]);
			}
			return 1;
		}

		/// <summary>Yield(x): the coroutine (1) waits for x (2) on the frames, then is resumed.</summary>
		static int Wait(IntPtr p)
		{
			var l = L(p);
			var state = get(p);
			IntPtr thread = l.ToThread(1).Handle;
			l.PushCopy(1);
			int threadRef = l.Ref(LuaRegistry.Index);
			object x = state.toObject(l, 2);
			try {
				LuaSvrGameObject.instance.StartCoroutine(state.WaitAndResume(thread, threadRef, x));
			} catch(Exception e) {
				UnityEngine.Debug.LogError(e);
			}
			return 0;
		}

		IEnumerator WaitAndResume(IntPtr thread, int threadRef, object x)
		{
			yield return x;
			if(closed) { yield break; }
			var co = L(thread);
			// x may end before the coroutine has yielded; resume only a suspended one.
			while(co.Status != LuaStatus.Yield) {
				yield return null;
				if(closed) { yield break; }
			}
			int n;
			var status = co.Resume(null, 0, out n);
			if(status == LuaStatus.OK || status == LuaStatus.Yield) {
				co.Pop(n);
			} else {
				lua.Traceback(co, co.ToString(-1, false), 0);
				UnityEngine.Debug.LogError(lua.ToString(-1, false));
				lua.Pop(1);
				co.SetTop(0);
			}
			lua.Unref(LuaRegistry.Index, threadRef);
		}

		static int Resource(IntPtr p)
		{
			var l = L(p);
			UnityEngine.TextAsset asset = null;
			try {
				asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(l.ToString(1, false));
			} catch(Exception e) {
				UnityEngine.Debug.LogError(e);
			}
			if(asset == null) { l.PushNil(); } else { l.PushString(asset.text); }
			return 1;
		}

		static int Log(IntPtr p)
		{
			UnityEngine.Debug.Log(L(p).ToString(1, false));
			return 0;
		}
	}
}
