// Stand-in for SLua's LuaVar, LuaTable and LuaFunction: C# handles on Lua values, held in the registry.
using System;
using System.Collections;
using System.Collections.Generic;
using KeraLua;

namespace SLua
{
	/// <summary>A Lua value kept alive for C# by a registry reference; Dispose lets it go.</summary>
	public class LuaVar : IDisposable
	{
		public LuaState state { get; protected set; }
		protected int mRef;
		internal int reference { get { return mRef; } }

		protected LuaVar(LuaState state, int reference) { this.state = state; mRef = reference; }

		/// <summary>Pushes the value onto the main stack.</summary>
		public void push() { state.lua.RawGetInteger(LuaRegistry.Index, mRef); }

		public void Dispose()
		{
			if(mRef > 0 && !state.closed) { state.lua.Unref(LuaRegistry.Index, mRef); }
			mRef = 0;
			GC.SuppressFinalize(this);
		}

		// The collector may run on another thread: the reference is freed later on the main one.
		~LuaVar() { if(mRef > 0) { state.release(mRef); } }

		/// <summary>Two handles are equal when they hold the same Lua value.</summary>
		public static bool operator ==(LuaVar a, LuaVar b)
		{
			if(ReferenceEquals(a, b)) { return true; }
			if(ReferenceEquals(a, null) || ReferenceEquals(b, null)) { return false; }
			var lua = a.state.lua;
			a.push();
			b.push();
			bool eq = lua.RawEqual(-1, -2);
			lua.Pop(2);
			return eq;
		}
		public static bool operator !=(LuaVar a, LuaVar b) { return !(a == b); }
		public override bool Equals(object o) { return o is LuaVar v && this == v; }
		public override int GetHashCode() { return mRef; }
	}

	public class LuaTable : LuaVar, IEnumerable<LuaTable.TablePair>
	{
		public struct TablePair
		{
			public object key;
			public object value;
		}

		public LuaTable(LuaState state) : base(state, 0)
		{
			state.lua.NewTable();
			mRef = state.lua.Ref(LuaRegistry.Index);
		}
		public LuaTable(LuaState state, int reference) : base(state, reference) { }

		/// <summary>A dotted name walks nested tables ("old.point"); a missing step gives null.</summary>
		public object this[string key] {
			get { return state.callHelper("get", this, key); }
			set { state.callHelper("set", this, key, value); }
		}

		public object this[int index] {
			get { return state.callHelper("index", this, index); }
			set { state.callHelper("newindex", this, index, value); }
		}

		/// <summary>The field under key as it is, dots and all (the indexer walks a dotted name).</summary>
		public object getValueDirect(object key) { return state.callHelper("index", this, key); }

		/// <summary>The length of the array part (the border #t finds).</summary>
		public int length()
		{
			push();
			int n = (int)state.lua.RawLen(-1);
			state.lua.Pop(1);
			return n;
		}

		public IEnumerator<TablePair> GetEnumerator()
		{
			var pairs = new List<TablePair>();
			var lua = state.lua;
			push();
			lua.PushNil();
			while(lua.Next(-2)) {
				pairs.Add(new TablePair { key = state.toObject(-2), value = state.toObject(-1) });
				lua.Pop(1);
			}
			lua.Pop(1);
			return pairs.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class LuaFunction : LuaVar
	{
		public LuaFunction(LuaState state, int reference) : base(state, reference) { }

		/// <summary>
		/// Calls the function; gives its one result (numbers as double, tables as LuaTable), null for
		/// none, object[] for several. A Lua error is logged and thrown.
		/// </summary>
		public object call(params object[] args)
		{
			var lua = state.lua;
			int top = lua.GetTop();
			lua.PushCFunction(LuaState.traceback);
			push();
			if(args != null) {
				foreach(object a in args) { state.pushObject(a); }
			}
			var status = lua.PCall(args == null ? 0 : args.Length, -1, top + 1);
			if(status != LuaStatus.OK) {
				string msg = lua.ToString(-1, false);
				lua.SetTop(top);
				UnityEngine.Debug.LogError(msg);
				throw new Exception(msg);
			}
			int n = lua.GetTop() - top - 1;
			object ret = null;
			if(n == 1) {
				ret = state.toObject(-1);
			} else if(n > 1) {
				var all = new object[n];
				for(int i = 0; i < n; i++) { all[i] = state.toObject(top + 2 + i); }
				ret = all;
			}
			lua.SetTop(top);
			return ret;
		}
	}
}
