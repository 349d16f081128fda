/*
 * Exposes Dictionary<int,string> to Lua under the type name
 * "System.Collections.Generic.Dictionary_int_string". constructor and TrimExcess choose a .NET
 * overload by counting stack values with lua_gettop and testing argument types with matchType.
 * When nothing fits, they push false plus a message instead of throwing. The remaining callbacks
 * forward straight to the dictionary, so .NET exceptions on duplicate or missing keys reach Lua
 * through error. Comparer, Count, Capacity, Keys and Values are read-only from Lua.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds Dictionary<int,string> for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_System_Collections_Generic_Dictionary_2_int_string : LuaObject {

	/// <summary>
	/// Position 1 holds the called type, so argc counts it: argc 1 means no arguments, 2 means one,
	/// and 3 means two. For example, a call with 16 gives argc 2 and an int at position 2, which
	/// selects the capacity branch.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>();
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(int))){
				int a1;
				checkType(l,2,out a1);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(System.Collections.Generic.IEqualityComparer<int>))){
				System.Collections.Generic.IEqualityComparer<int> a1;
				checkType(l,2,out a1);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(System.Collections.Generic.IDictionary<int,string>))){
				System.Collections.Generic.IDictionary<int,string> a1;
				checkType(l,2,out a1);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int,string>>))){
				System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int,string>> a1;
				checkType(l,2,out a1);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(int),typeof(System.Collections.Generic.IEqualityComparer<int>))){
				int a1;
				checkType(l,2,out a1);
				System.Collections.Generic.IEqualityComparer<int> a2;
				checkType(l,3,out a2);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1,a2);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(System.Collections.Generic.IDictionary<int,string>),typeof(System.Collections.Generic.IEqualityComparer<int>))){
				System.Collections.Generic.IDictionary<int,string> a1;
				checkType(l,2,out a1);
				System.Collections.Generic.IEqualityComparer<int> a2;
				checkType(l,3,out a2);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1,a2);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int,string>>),typeof(System.Collections.Generic.IEqualityComparer<int>))){
				System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int,string>> a1;
				checkType(l,2,out a1);
				System.Collections.Generic.IEqualityComparer<int> a2;
				checkType(l,3,out a2);
				System.Collections.Generic.Dictionary<int,string> o=new System.Collections.Generic.Dictionary<int,string>(a1,a2);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			// Reached when argc exceeds 3 or no branch's types fit. The first result is false
			// here, so Lua gets a failure with this message without any exception being thrown.
			pushValue(l,false);
			LuaDLL.lua_pushstring(l,"No matched override function to call");
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Add(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			string a2;
			checkType(l,3,out a2);
			// Add throws ArgumentException when the key already exists, and that exception reaches
			// Lua through error. TryAdd and setItem are the alternatives that do not throw.
			self.Add(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Clear(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			self.Clear();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ContainsKey(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			var ret=self.ContainsKey(a1);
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
	static public int ContainsValue(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			string a1;
			checkType(l,2,out a1);
			// ContainsValue scans every value using the default string equality, so its cost grows
			// with Count, unlike the hashed ContainsKey.
			var ret=self.ContainsValue(a1);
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
	static public int GetEnumerator(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			// The enumerator is pushed for Lua to step through. Changing the dictionary afterwards
			// makes its further MoveNext calls throw InvalidOperationException.
			var ret=self.GetEnumerator();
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
	static public int OnDeserialization(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			object a1;
			checkType(l,2,out a1);
			self.OnDeserialization(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Remove(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			// Remove returns false rather than throwing when the key is absent, and that flag is
			// the second result.
			var ret=self.Remove(a1);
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
	static public int TryGetValue(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			string a2;
			// a2 needs no checkType because it is only an out result. Three values go back: the
			// flag, whether the key was found, and the string, which is null when the key is
			// missing. For example, on a dictionary holding 1→"a", key 1 gives true, true, "a",
			// while key 2 gives true, false, null.
			var ret=self.TryGetValue(a1,out a2);
			pushValue(l,true);
			pushValue(l,ret);
			pushValue(l,a2);
			return 3;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int TryAdd(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			string a2;
			checkType(l,3,out a2);
			// TryAdd returns false and leaves the existing value unchanged when the key is already
			// present.
			var ret=self.TryAdd(a1,a2);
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
	static public int EnsureCapacity(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			// EnsureCapacity grows the storage to hold at least a1 entries and returns the
			// resulting capacity. A negative a1 throws.
			var ret=self.EnsureCapacity(a1);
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
	static public int TrimExcess(IntPtr l) {
		try {
			// argc includes the instance at position 1, so 1 selects TrimExcess() and 2 selects
			// TrimExcess(capacity). The second branch has no type test, so a non-number fails in
			// checkType instead of reaching the message below.
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
				self.TrimExcess();
				pushValue(l,true);
				return 1;
			}
			else if(argc==2){
				System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				// TrimExcess(a1) throws ArgumentOutOfRangeException when a1 is smaller than Count.
				self.TrimExcess(a1);
				pushValue(l,true);
				return 1;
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
	[Preserve]
	static public int get_Comparer(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Comparer);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_Count(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Count);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_Capacity(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Capacity);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_Keys(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			pushValue(l,true);
			// Keys is a live view, not a copy, so later Add or Remove calls show up through it.
			// The same holds for Values.
			pushValue(l,self.Keys);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_Values(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Values);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int getItem(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			// The indexer throws KeyNotFoundException for a missing key, so reading an absent key
			// goes to error. TryGetValue avoids that.
			var ret=self[a1];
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
	static public int setItem(IntPtr l) {
		try {
			System.Collections.Generic.Dictionary<int,string> self=(System.Collections.Generic.Dictionary<int,string>)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			string v;
			checkType(l,3,out v);
			// Unlike Add, assigning through the indexer overwrites an existing key instead of
			// throwing, and it adds the key when absent.
			self[a1]=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"System.Collections.Generic.Dictionary_int_string");
		addMember(l,Add);
		addMember(l,Clear);
		addMember(l,ContainsKey);
		addMember(l,ContainsValue);
		addMember(l,GetEnumerator);
		addMember(l,OnDeserialization);
		addMember(l,Remove);
		addMember(l,TryGetValue);
		addMember(l,TryAdd);
		addMember(l,EnsureCapacity);
		addMember(l,TrimExcess);
		// Passing null as the setter leaves these properties read-only from Lua.
		addMember(l,"Comparer",get_Comparer,null,true);
		addMember(l,"Count",get_Count,null,true);
		addMember(l,"Capacity",get_Capacity,null,true);
		addMember(l,"Keys",get_Keys,null,true);
		addMember(l,"Values",get_Values,null,true);
		// The indexer get and set callbacks are registered after the properties and before the
		// metatable is created around constructor.
		addMember(l,getItem);
		addMember(l,setItem);
		createTypeMetatable(l,constructor, typeof(System.Collections.Generic.Dictionary<int,string>));
	}
}
