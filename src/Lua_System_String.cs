/*
 * Exposes System.String to Lua scripts. Instance callbacks read the receiver with checkSelf and
 * their arguments from stack slot 2 onward. Callbacks that never call checkSelf (the _s ones and
 * get_Empty) read from slot 1, so for them argc equals the argument count. Overloaded methods
 * dispatch on lua_gettop and then on matchType, trying branches in written order so the first
 * matching signature wins, and return false plus a message when nothing fits. Because .NET strings
 * are immutable, transforming callbacks push the returned string and leave the receiver as it was.
 * reg publishes everything under System.String.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds System.String for Lua; every callback pushes true first, then its results.
/// </summary>
[Preserve]
public class Lua_System_String : LuaObject {

	/// <summary>
	/// Slot 1 is counted by lua_gettop but not read, so argc 2, 3 and 4 mean one, two and three
	/// arguments, and only the count is checked. The forms are (char[]), then (char, repeat count),
	/// where 'a' and 3 give "aaa", then (char[], start index, length), where start 1 and length 2
	/// over ['x','y','z'] give "yz". No arguments reaches the false-flag return.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				char[] a1;
				checkArray(l,2,out a1);
				string o=new string(a1);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==3){
				char a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				string o=new string(a1,a2);
				pushValue(l,true);
				pushValue(l,o);
				return 2;
			}
			else if(argc==4){
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				string o=new string(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,o);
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
	/// <summary>
	/// Pushes the pooled instance equal to the argument, adding the argument to the pool first if
	/// no equal string is there; a null argument makes string.Intern throw ArgumentNullException.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Intern_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=string.Intern(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Pushes the pooled reference when one exists and null otherwise, without adding anything to
	/// the pool; a null argument throws ArgumentNullException.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IsInterned_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=string.IsInterned(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Pushes a negative, zero or positive value, and null sorts before any string; argc 2 uses
	/// current-culture rules. With three arguments the bool ignoreCase form is tested before the
	/// StringComparison form. With four, the (CultureInfo, CompareOptions) form is tested before
	/// the (bool, CultureInfo) form. argc 5 has no type test and reads (strA, indexA, strB, indexB,
	/// length): ("hello", 1, "yellow", 1, 4) compares "ello" with "ello" and gives 0.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Compare_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				var ret=string.Compare(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(string),typeof(string),typeof(bool))){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				bool a3;
				checkType(l,3,out a3);
				var ret=string.Compare(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(string),typeof(string),typeof(System.StringComparison))){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				System.StringComparison a3;
				checkEnum(l,3,out a3);
				var ret=string.Compare(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,1,typeof(string),typeof(string),typeof(System.Globalization.CultureInfo),typeof(System.Globalization.CompareOptions))){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				System.Globalization.CultureInfo a3;
				checkType(l,3,out a3);
				System.Globalization.CompareOptions a4;
				checkEnum(l,4,out a4);
				var ret=string.Compare(a1,a2,a3,a4);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,1,typeof(string),typeof(string),typeof(bool),typeof(System.Globalization.CultureInfo))){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				bool a3;
				checkType(l,3,out a3);
				System.Globalization.CultureInfo a4;
				checkType(l,4,out a4);
				var ret=string.Compare(a1,a2,a3,a4);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==5){
				string a1;
				checkType(l,1,out a1);
				int a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				int a5;
				checkType(l,5,out a5);
				var ret=string.Compare(a1,a2,a3,a4,a5);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==6&&matchType(l,argc,1,typeof(string),typeof(int),typeof(string),typeof(int),typeof(int),typeof(bool))){
				string a1;
				checkType(l,1,out a1);
				int a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				int a5;
				checkType(l,5,out a5);
				bool a6;
				checkType(l,6,out a6);
				var ret=string.Compare(a1,a2,a3,a4,a5,a6);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==6&&matchType(l,argc,1,typeof(string),typeof(int),typeof(string),typeof(int),typeof(int),typeof(System.StringComparison))){
				string a1;
				checkType(l,1,out a1);
				int a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				int a5;
				checkType(l,5,out a5);
				System.StringComparison a6;
				checkEnum(l,6,out a6);
				var ret=string.Compare(a1,a2,a3,a4,a5,a6);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==7&&matchType(l,argc,1,typeof(string),typeof(int),typeof(string),typeof(int),typeof(int),typeof(bool),typeof(System.Globalization.CultureInfo))){
				string a1;
				checkType(l,1,out a1);
				int a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				int a5;
				checkType(l,5,out a5);
				bool a6;
				checkType(l,6,out a6);
				System.Globalization.CultureInfo a7;
				checkType(l,7,out a7);
				var ret=string.Compare(a1,a2,a3,a4,a5,a6,a7);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==7&&matchType(l,argc,1,typeof(string),typeof(int),typeof(string),typeof(int),typeof(int),typeof(System.Globalization.CultureInfo),typeof(System.Globalization.CompareOptions))){
				string a1;
				checkType(l,1,out a1);
				int a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				int a5;
				checkType(l,5,out a5);
				System.Globalization.CultureInfo a6;
				checkType(l,6,out a6);
				System.Globalization.CompareOptions a7;
				checkEnum(l,7,out a7);
				var ret=string.Compare(a1,a2,a3,a4,a5,a6,a7);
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
	/// <summary>
	/// Compares raw UTF-16 code unit values with no culture rules, so ("B", "a") gives a negative
	/// result because 'B' is 66 and 'a' is 97. argc 5 reads (strA, indexA, strB, indexB, length).
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int CompareOrdinal_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				var ret=string.CompareOrdinal(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==5){
				string a1;
				checkType(l,1,out a1);
				int a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				int a5;
				checkType(l,5,out a5);
				var ret=string.CompareOrdinal(a1,a2,a3,a4,a5);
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
	/// <summary>
	/// The string test comes before the object test, so a string argument uses the typed overload.
	/// The object overload throws ArgumentException for a non-string, and both give a positive
	/// value for null.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int CompareTo(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.CompareTo(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(object))){
				string self=(string)checkSelf(l);
				object a1;
				checkType(l,2,out a1);
				var ret=self.CompareTo(a1);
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
	/// <summary>
	/// The single-string form is culture-sensitive, while the char form checks only the last UTF-16
	/// unit. argc 3 takes a StringComparison such as Ordinal, and argc 4 takes (ignoreCase,
	/// culture). A zero-length suffix always gives true.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int EndsWith(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.EndsWith(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.EndsWith(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.EndsWith(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				bool a2;
				checkType(l,3,out a2);
				System.Globalization.CultureInfo a3;
				checkType(l,4,out a3);
				var ret=self.EndsWith(a1,a2,a3);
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
	/// <summary>
	/// The string-typed form compares ordinally and is tested first; the object form gives false
	/// for anything that is not a string. argc 3 applies a StringComparison, so OrdinalIgnoreCase
	/// makes "ABC" equal "abc".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Equals(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.Equals(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(object))){
				string self=(string)checkSelf(l);
				object a1;
				checkType(l,2,out a1);
				var ret=self.Equals(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.Equals(a1,a2);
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
	/// <summary>
	/// Reads both operands from slots 1 and 2 with no receiver, so either may be null: two nulls
	/// give true and exactly one null gives false.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Equals_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				var ret=string.Equals(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				System.StringComparison a3;
				checkEnum(l,3,out a3);
				var ret=string.Equals(a1,a2,a3);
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
	/// <summary>
	/// argc 2 hashes under a StringComparison, so strings that compare equal that way share a hash;
	/// OrdinalIgnoreCase gives "ABC" and "abc" the same value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetHashCode(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.GetHashCode();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				System.StringComparison a1;
				checkEnum(l,2,out a1);
				var ret=self.GetHashCode(a1);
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
	/// <summary>
	/// Same layout as EndsWith: a culture-sensitive string form, a char form that checks the first
	/// unit, then the StringComparison and (ignoreCase, culture) forms.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int StartsWith(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.StartsWith(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.StartsWith(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.StartsWith(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				bool a2;
				checkType(l,3,out a2);
				System.Globalization.CultureInfo a3;
				checkType(l,4,out a3);
				var ret=self.StartsWith(a1,a2,a3);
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
	/// <summary>
	/// For a string, Clone returns the same instance rather than a copy.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Clone(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			var ret=self.Clone();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Reads (source index, destination char[], destination index, count) with no count check;
	/// source index 1 and count 2 from "abcd" copy 'b' and 'c'. A range past the end of either side
	/// throws ArgumentOutOfRangeException.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int CopyTo(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			char[] a2;
			checkArray(l,3,out a2);
			int a3;
			checkType(l,4,out a3);
			int a4;
			checkType(l,5,out a4);
			self.CopyTo(a1,a2,a3,a4);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// argc 3 is (start index, length): "hello" with 1 and 3 gives ['e','l','l'].
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ToCharArray(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.ToCharArray();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.ToCharArray(a1,a2);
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
	/// <summary>
	/// True for null or a zero-length string; a string of spaces gives false, which is where it
	/// differs from IsNullOrWhiteSpace_s.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IsNullOrEmpty_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=string.IsNullOrEmpty(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Also true when every character is white space, so a string of only spaces and tabs gives
	/// true.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IsNullOrWhiteSpace_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=string.IsNullOrWhiteSpace(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Both forms push the receiver's own value; string ignores the format provider.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ToString(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.ToString();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				System.IFormatProvider a1;
				checkType(l,2,out a1);
				var ret=self.ToString(a1);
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
	/// <summary>
	/// The CharEnumerator yields UTF-16 code units one at a time, so a character outside the Basic
	/// Multilingual Plane comes out as two surrogate halves; EnumerateRunes yields whole scalar
	/// values instead.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetEnumerator(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			var ret=self.GetEnumerator();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Yields one Rune per Unicode scalar value, joining surrogate pairs; an unpaired surrogate
	/// comes out as U+FFFD.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int EnumerateRunes(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			var ret=self.EnumerateRunes();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// For a string receiver the result is TypeCode.String.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetTypeCode(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			var ret=self.GetTypeCode();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// argc 1 checks Unicode normalization form C; argc 2 takes the NormalizationForm read by
	/// checkEnum.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IsNormalized(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.IsNormalized();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				System.Text.NormalizationForm a1;
				checkEnum(l,2,out a1);
				var ret=self.IsNormalized(a1);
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
	/// <summary>
	/// Returns form C by default or the given form. Under form C, "e" followed by a combining acute
	/// accent becomes one precomposed character, shortening Length from 2 to 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Normalize(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.Normalize();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				System.Text.NormalizationForm a1;
				checkEnum(l,2,out a1);
				var ret=self.Normalize(a1);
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
	/// <summary>
	/// Single-argument branches test object[], IEnumerable&lt;string&gt;, string[] and finally
	/// object, so the broad object form is reached only after the collection types fail. Two and
	/// three arguments prefer the all-string forms, and null operands count as zero-length. argc 4
	/// has no type test and reads four strings: "a","b","c","d" give "abcd".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Concat_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1&&matchType(l,argc,1,typeof(object[]))){
				object[] a1;
				checkArray(l,1,out a1);
				var ret=string.Concat(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==1&&matchType(l,argc,1,typeof(System.Collections.Generic.IEnumerable<string>))){
				System.Collections.Generic.IEnumerable<string> a1;
				checkType(l,1,out a1);
				var ret=string.Concat(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==1&&matchType(l,argc,1,typeof(string[]))){
				string[] a1;
				checkArray(l,1,out a1);
				var ret=string.Concat(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==1&&matchType(l,argc,1,typeof(object))){
				object a1;
				checkType(l,1,out a1);
				var ret=string.Concat(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(string),typeof(string))){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				var ret=string.Concat(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(object),typeof(object))){
				object a1;
				checkType(l,1,out a1);
				object a2;
				checkType(l,2,out a2);
				var ret=string.Concat(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(string),typeof(string),typeof(string))){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				var ret=string.Concat(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(object),typeof(object),typeof(object))){
				object a1;
				checkType(l,1,out a1);
				object a2;
				checkType(l,2,out a2);
				object a3;
				checkType(l,3,out a3);
				var ret=string.Concat(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4){
				string a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				string a3;
				checkType(l,3,out a3);
				string a4;
				checkType(l,4,out a4);
				var ret=string.Concat(a1,a2,a3,a4);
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
	/// <summary>
	/// The object[] test for argc 2 precedes the single-object test, so an array fills {0}, {1} and
	/// so on from its elements instead of becoming {0} itself. For argc 3 the three IFormatProvider
	/// forms come before (format, arg0, arg1), so ("{0}-{1}", "a", "b") lands in that last form and
	/// gives "a-b". A placeholder index beyond the supplied arguments throws FormatException. argc
	/// 5 is (provider, format, three arguments).
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Format_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,1,typeof(string),typeof(object[]))){
				string a1;
				checkType(l,1,out a1);
				object[] a2;
				checkArray(l,2,out a2);
				var ret=string.Format(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(string),typeof(object))){
				string a1;
				checkType(l,1,out a1);
				object a2;
				checkType(l,2,out a2);
				var ret=string.Format(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(System.IFormatProvider),typeof(string),typeof(object[]))){
				System.IFormatProvider a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				object[] a3;
				checkArray(l,3,out a3);
				var ret=string.Format(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(System.IFormatProvider),typeof(System.Text.CompositeFormat),typeof(object[]))){
				System.IFormatProvider a1;
				checkType(l,1,out a1);
				System.Text.CompositeFormat a2;
				checkType(l,2,out a2);
				object[] a3;
				checkArray(l,3,out a3);
				var ret=string.Format(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(System.IFormatProvider),typeof(string),typeof(object))){
				System.IFormatProvider a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				object a3;
				checkType(l,3,out a3);
				var ret=string.Format(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,1,typeof(string),typeof(object),typeof(object))){
				string a1;
				checkType(l,1,out a1);
				object a2;
				checkType(l,2,out a2);
				object a3;
				checkType(l,3,out a3);
				var ret=string.Format(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,1,typeof(System.IFormatProvider),typeof(string),typeof(object),typeof(object))){
				System.IFormatProvider a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				object a3;
				checkType(l,3,out a3);
				object a4;
				checkType(l,4,out a4);
				var ret=string.Format(a1,a2,a3,a4);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,1,typeof(string),typeof(object),typeof(object),typeof(object))){
				string a1;
				checkType(l,1,out a1);
				object a2;
				checkType(l,2,out a2);
				object a3;
				checkType(l,3,out a3);
				object a4;
				checkType(l,4,out a4);
				var ret=string.Format(a1,a2,a3,a4);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==5){
				System.IFormatProvider a1;
				checkType(l,1,out a1);
				string a2;
				checkType(l,2,out a2);
				object a3;
				checkType(l,3,out a3);
				object a4;
				checkType(l,4,out a4);
				object a5;
				checkType(l,5,out a5);
				var ret=string.Format(a1,a2,a3,a4,a5);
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
	/// <summary>
	/// (start index, value): "abc" with 1 and "X" gives "aXbc". An index equal to Length appends,
	/// an index past Length throws, and a null value throws ArgumentNullException.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Insert(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			string a2;
			checkType(l,3,out a2);
			var ret=self.Insert(a1,a2);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// The separator may be a char or a string and the values string[], IEnumerable&lt;string&gt;
	/// or object[], with the (char, string[]) test first. argc 4 adds (start index, count) over the
	/// array: ",", ["a","b","c"], 1, 2 give "b,c". Null elements join as zero-length text.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Join_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,1,typeof(char),typeof(string[]))){
				char a1;
				checkType(l,1,out a1);
				string[] a2;
				checkArray(l,2,out a2);
				var ret=string.Join(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(string),typeof(string[]))){
				string a1;
				checkType(l,1,out a1);
				string[] a2;
				checkArray(l,2,out a2);
				var ret=string.Join(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(string),typeof(System.Collections.Generic.IEnumerable<string>))){
				string a1;
				checkType(l,1,out a1);
				System.Collections.Generic.IEnumerable<string> a2;
				checkType(l,2,out a2);
				var ret=string.Join(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(char),typeof(object[]))){
				char a1;
				checkType(l,1,out a1);
				object[] a2;
				checkArray(l,2,out a2);
				var ret=string.Join(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,1,typeof(string),typeof(object[]))){
				string a1;
				checkType(l,1,out a1);
				object[] a2;
				checkArray(l,2,out a2);
				var ret=string.Join(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,1,typeof(char),typeof(string[]),typeof(int),typeof(int))){
				char a1;
				checkType(l,1,out a1);
				string[] a2;
				checkArray(l,2,out a2);
				int a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				var ret=string.Join(a1,a2,a3,a4);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,1,typeof(string),typeof(string[]),typeof(int),typeof(int))){
				string a1;
				checkType(l,1,out a1);
				string[] a2;
				checkArray(l,2,out a2);
				int a3;
				checkType(l,3,out a3);
				int a4;
				checkType(l,4,out a4);
				var ret=string.Join(a1,a2,a3,a4);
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
	/// <summary>
	/// Pads on the left to the total width, with spaces or with the char from slot 3: "7" with 3
	/// and '0' gives "007". A width not above Length returns the text unchanged, and a negative
	/// width throws.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int PadLeft(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				var ret=self.PadLeft(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				char a2;
				checkType(l,3,out a2);
				var ret=self.PadLeft(a1,a2);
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
	/// <summary>
	/// Mirrors PadLeft on the right side: "7" with 3 and '.' gives "7..".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int PadRight(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				var ret=self.PadRight(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				char a2;
				checkType(l,3,out a2);
				var ret=self.PadRight(a1,a2);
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
	/// <summary>
	/// argc 2 drops everything from the start index to the end, and argc 3 drops count characters:
	/// "hello" with 1 and 3 gives "ho".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Remove(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				var ret=self.Remove(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.Remove(a1,a2);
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
	/// <summary>
	/// With two arguments the char-pair test runs before the string-pair test. String forms replace
	/// every occurrence and throw for a null or zero-length old value, and a null replacement
	/// deletes matches: "banana" with "an" and null gives "ba". argc 4 adds a StringComparison, and
	/// argc 5 adds (ignoreCase, culture).
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Replace(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==3&&matchType(l,argc,2,typeof(char),typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				char a2;
				checkType(l,3,out a2);
				var ret=self.Replace(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string),typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				string a2;
				checkType(l,3,out a2);
				var ret=self.Replace(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				string a2;
				checkType(l,3,out a2);
				System.StringComparison a3;
				checkEnum(l,4,out a3);
				var ret=self.Replace(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==5){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				string a2;
				checkType(l,3,out a2);
				bool a3;
				checkType(l,4,out a3);
				System.Globalization.CultureInfo a4;
				checkType(l,5,out a4);
				var ret=self.Replace(a1,a2,a3,a4);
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
	/// <summary>
	/// Rewrites each CR, LF, CRLF and other Unicode newline sequence, to Environment.NewLine with
	/// no argument or to the given string with one.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ReplaceLineEndings(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.ReplaceLineEndings();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.ReplaceLineEndings(a1);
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
	/// <summary>
	/// Ten branches chosen by count and matchType in written order; with one argument char[] is
	/// tried before char and then string. Branches that accept a range of counts take an optional
	/// trailing StringSplitOptions, and when it is absent the options variable keeps None. A count
	/// argument caps the number of pieces, and the last piece keeps the rest: "a,b,c" split on ','
	/// with count 2 gives ["a","b,c"].
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Split(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(char[]))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				var ret=self.Split(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc>=2&&argc<=3&&matchType(l,argc,2,typeof(char),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				System.StringSplitOptions a2=System.StringSplitOptions.None;
				if(argc>=3) checkEnum(l,3,out a2);
				var ret=self.Split(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc>=2&&argc<=3&&matchType(l,argc,2,typeof(string),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringSplitOptions a2=System.StringSplitOptions.None;
				if(argc>=3) checkEnum(l,3,out a2);
				var ret=self.Split(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(char[]),typeof(int))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.Split(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(char[]),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				System.StringSplitOptions a2;
				checkEnum(l,3,out a2);
				var ret=self.Split(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string[]),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				string[] a1;
				checkArray(l,2,out a1);
				System.StringSplitOptions a2;
				checkEnum(l,3,out a2);
				var ret=self.Split(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc>=3&&argc<=4&&matchType(l,argc,2,typeof(char),typeof(int),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				System.StringSplitOptions a3=System.StringSplitOptions.None;
				if(argc>=4) checkEnum(l,4,out a3);
				var ret=self.Split(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc>=3&&argc<=4&&matchType(l,argc,2,typeof(string),typeof(int),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				System.StringSplitOptions a3=System.StringSplitOptions.None;
				if(argc>=4) checkEnum(l,4,out a3);
				var ret=self.Split(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(char[]),typeof(int),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				System.StringSplitOptions a3;
				checkEnum(l,4,out a3);
				var ret=self.Split(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(string[]),typeof(int),typeof(System.StringSplitOptions))){
				string self=(string)checkSelf(l);
				string[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				System.StringSplitOptions a3;
				checkEnum(l,4,out a3);
				var ret=self.Split(a1,a2,a3);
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
	/// <summary>
	/// Zero-based: argc 2 takes from the start index to the end, and argc 3 takes length
	/// characters, so "hello" with 1 and 3 gives "ell". A start equal to Length gives zero-length
	/// text; past it throws.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Substring(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				var ret=self.Substring(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.Substring(a1,a2);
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
	/// <summary>
	/// argc 1 follows the current culture, so results can vary between machines; under Turkish
	/// rules "I" lowercases to dotless ı. argc 2 takes an explicit CultureInfo.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ToLower(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.ToLower();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				System.Globalization.CultureInfo a1;
				checkType(l,2,out a1);
				var ret=self.ToLower(a1);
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
	/// <summary>
	/// Invariant-culture casing, so the result does not depend on the machine's culture.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ToLowerInvariant(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			var ret=self.ToLowerInvariant();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Same split as ToLower: argc 1 follows the current culture, and argc 2 uses the CultureInfo
	/// given.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ToUpper(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.ToUpper();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2){
				string self=(string)checkSelf(l);
				System.Globalization.CultureInfo a1;
				checkType(l,2,out a1);
				var ret=self.ToUpper(a1);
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
	[Preserve]
	static public int ToUpperInvariant(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			var ret=self.ToUpperInvariant();
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// No argument trims white space from both ends, and a char trims only that character: "xxhixx"
	/// with 'x' gives "hi". The char test precedes char[], and an empty char[] trims white space
	/// like the no-argument form.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Trim(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.Trim();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.Trim(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char[]))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				var ret=self.Trim(a1);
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
	/// <summary>
	/// Same branches as Trim, applied at the start only: "xxhixx" with 'x' gives "hixx".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int TrimStart(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.TrimStart();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.TrimStart(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char[]))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				var ret=self.TrimStart(a1);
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
	/// <summary>
	/// Same branches as Trim, applied at the end only: "xxhixx" with 'x' gives "xxhi".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int TrimEnd(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==1){
				string self=(string)checkSelf(l);
				var ret=self.TrimEnd();
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.TrimEnd(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char[]))){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				var ret=self.TrimEnd(a1);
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
	/// <summary>
	/// The single string and char forms compare ordinally, and three-argument forms take a
	/// StringComparison, with the string test first. A null substring throws ArgumentNullException;
	/// a zero-length one gives true.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Contains(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.Contains(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.Contains(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.Contains(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(char),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.Contains(a1,a2);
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
	/// <summary>
	/// Pushes a zero-based position or -1. The char form is ordinal, but the single-string form
	/// uses current-culture rules, so the two can disagree; passing StringComparison.Ordinal at
	/// argc 3 gives exact matching. For each value type the start-index form is tested before the
	/// StringComparison form. argc 5 is (value, start, count, comparison). "banana" with 'a' from
	/// start 2 gives 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IndexOf(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.IndexOf(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.IndexOf(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(char),typeof(int))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.IndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(char),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.IndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string),typeof(int))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.IndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.IndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(char),typeof(int),typeof(int))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				var ret=self.IndexOf(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(string),typeof(int),typeof(int))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				var ret=self.IndexOf(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(string),typeof(int),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				System.StringComparison a3;
				checkEnum(l,4,out a3);
				var ret=self.IndexOf(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==5){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				System.StringComparison a4;
				checkEnum(l,5,out a4);
				var ret=self.IndexOf(a1,a2,a3,a4);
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
	/// <summary>
	/// Pushes the first position holding any char from the array, or -1; argc 3 adds a start index
	/// and argc 4 a count. "hello" with ['l','o'] gives 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IndexOfAny(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				var ret=self.IndexOfAny(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.IndexOfAny(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				var ret=self.IndexOfAny(a1,a2,a3);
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
	/// <summary>
	/// Searches backward, and a start index marks where that search begins, not where it ends:
	/// "banana" with 'a' from start 4 gives 3. The other forms mirror IndexOf, with char tests
	/// first.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int LastIndexOf(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(char))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				var ret=self.LastIndexOf(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(string))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				var ret=self.LastIndexOf(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(char),typeof(int))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.LastIndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string),typeof(int))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.LastIndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3&&matchType(l,argc,2,typeof(string),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				System.StringComparison a2;
				checkEnum(l,3,out a2);
				var ret=self.LastIndexOf(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(char),typeof(int),typeof(int))){
				string self=(string)checkSelf(l);
				char a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				var ret=self.LastIndexOf(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(string),typeof(int),typeof(int))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				var ret=self.LastIndexOf(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4&&matchType(l,argc,2,typeof(string),typeof(int),typeof(System.StringComparison))){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				System.StringComparison a3;
				checkEnum(l,4,out a3);
				var ret=self.LastIndexOf(a1,a2,a3);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==5){
				string self=(string)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				System.StringComparison a4;
				checkEnum(l,5,out a4);
				var ret=self.LastIndexOf(a1,a2,a3,a4);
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
	/// <summary>
	/// Backward counterpart of IndexOfAny: "hello" with ['l','o'] gives 4, and with start 3 the
	/// search from index 3 gives 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int LastIndexOfAny(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				var ret=self.LastIndexOfAny(a1);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==3){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				var ret=self.LastIndexOfAny(a1,a2);
				pushValue(l,true);
				pushValue(l,ret);
				return 2;
			}
			else if(argc==4){
				string self=(string)checkSelf(l);
				char[] a1;
				checkArray(l,2,out a1);
				int a2;
				checkType(l,3,out a2);
				int a3;
				checkType(l,4,out a3);
				var ret=self.LastIndexOfAny(a1,a2,a3);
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
	/// <summary>
	/// Reads nothing from the stack; it backs the static Empty property and pushes string.Empty.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_Empty(IntPtr l) {
		try {
			pushValue(l,true);
			pushValue(l,string.Empty);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Pushes the UTF-16 code unit at a zero-based index; a negative index, or one at or past
	/// Length, throws IndexOutOfRangeException. No setItem is registered for strings.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int getItem(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			int a1;
			checkType(l,2,out a1);
			var ret=self[a1];
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane adds 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_Length(IntPtr l) {
		try {
			string self=(string)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.Length);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// getTypeTable runs first and createTypeMetatable last, with the constructor and
	/// typeof(string). The properties' last argument is false for Empty, the only static property
	/// here, and true for Length. Both are passed null for their setter.
	/// </summary>
	[Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"System.String");
		addMember(l,Intern_s);
		addMember(l,IsInterned_s);
		addMember(l,Compare_s);
		addMember(l,CompareOrdinal_s);
		addMember(l,CompareTo);
		addMember(l,EndsWith);
		addMember(l,Equals);
		addMember(l,Equals_s);
		addMember(l,GetHashCode);
		addMember(l,StartsWith);
		addMember(l,Clone);
		addMember(l,CopyTo);
		addMember(l,ToCharArray);
		addMember(l,IsNullOrEmpty_s);
		addMember(l,IsNullOrWhiteSpace_s);
		addMember(l,ToString);
		addMember(l,GetEnumerator);
		addMember(l,EnumerateRunes);
		addMember(l,GetTypeCode);
		addMember(l,IsNormalized);
		addMember(l,Normalize);
		addMember(l,Concat_s);
		addMember(l,Format_s);
		addMember(l,Insert);
		addMember(l,Join_s);
		addMember(l,PadLeft);
		addMember(l,PadRight);
		addMember(l,Remove);
		addMember(l,Replace);
		addMember(l,ReplaceLineEndings);
		addMember(l,Split);
		addMember(l,Substring);
		addMember(l,ToLower);
		addMember(l,ToLowerInvariant);
		addMember(l,ToUpper);
		addMember(l,ToUpperInvariant);
		addMember(l,Trim);
		addMember(l,TrimStart);
		addMember(l,TrimEnd);
		addMember(l,Contains);
		addMember(l,IndexOf);
		addMember(l,IndexOfAny);
		addMember(l,LastIndexOf);
		addMember(l,LastIndexOfAny);
		addMember(l,"Empty",get_Empty,null,false);
		addMember(l,getItem);
		addMember(l,"Length",get_Length,null,true);
		createTypeMetatable(l,constructor, typeof(string));
	}
}
