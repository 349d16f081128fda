/*
 * Bridges Lua calls to RootObjectBase's methods, its fields and two class-level callbacks, so
 * scripts can set up, parent, name, recolor, fade, layer and dispose these objects. Instance
 * callbacks take the object from the Lua stack first, convert the remaining slots to C# values,
 * call the member and return how many values they pushed. Any exception is caught and passed to
 * error, whose return value becomes the callback's result. reg ties the callbacks to their Lua
 * names and must run before scripts use the type.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds RootObjectBase for Lua; every callback pushes true first, then its results.
/// A returned IEnumerator reaches Lua as it is, for Yield(...) to wait on.
/// </summary>
[Preserve]
public class Lua_RootObjectBase : LuaObject {

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int constructor(IntPtr l) {
		// Reads no arguments, so anything Lua passes to the constructor is left unused; the new
		// object goes out as the second result.
		try {
			RootObjectBase o=new RootObjectBase();
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Dispose(IntPtr l) {
		try {
			// checkSelf takes the instance from slot 1, so Lua must call with a colon or pass the
			// object first; every argument is therefore shifted up by one slot.
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			self.Dispose();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int RelateToAssetBundle(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			string a1;
			// The two strings come from slots 2 and 3 in that order, so obj:RelateToAssetBundle(x,
			// y) passes x as a1 and y as a2.
			checkType(l,2,out a1);
			string a2;
			checkType(l,3,out a2);
			self.RelateToAssetBundle(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Setup(IntPtr l) {
		try {
			// argc counts every value on the stack, including the instance, so the optional flag
			// in slot 4 exists only when argc is at least 4.
			int argc=LuaDLL.lua_gettop(l);
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			string a1;
			checkType(l,2,out a1);
			UnityEngine.Transform a2;
			checkType(l,3,out a2);
			// When Lua omits the flag, Setup receives false: obj:Setup(s, t) gives argc 3, so a3
			// keeps this default.
			bool a3=false;
			if(argc>=4) checkType(l,4,out a3);
			self.Setup(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SetParent_s(IntPtr l) {
		try {
			// This static binding has no instance, so the two transforms sit in slots 1 and 2 and
			// argc equals the argument count itself.
			int argc=LuaDLL.lua_gettop(l);
			UnityEngine.Transform a1;
			checkType(l,1,out a1);
			UnityEngine.Transform a2;
			checkType(l,2,out a2);
			// Unlike Setup, the omitted flag here defaults to true: a call with just two
			// transforms gives argc 2, so a3 stays true.
			bool a3=true;
			if(argc>=3) checkType(l,3,out a3);
			RootObjectBase.SetParent(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SetParent(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			UnityEngine.Transform a1;
			checkType(l,2,out a1);
			// The instance form has no default: the flag in slot 3 is always read, whereas the
			// static form in SetParent_s falls back to true.
			bool a2;
			checkType(l,3,out a2);
			self.SetParent(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SetName(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			string a1;
			checkType(l,2,out a1);
			self.SetName(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ApplySceneOffset(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			SceneCtl.SceneOffset a1;
			checkType(l,2,out a1);
			self.ApplySceneOffset(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int UpdateSortingLayer(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			self.UpdateSortingLayer();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SetSortingLayerName(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			string a1;
			checkType(l,2,out a1);
			self.SetSortingLayerName(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SetMaterialAlpha(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			float a1;
			checkType(l,2,out a1);
			self.SetMaterialAlpha(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SetMaterialColor(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			UnityEngine.Color a1;
			checkType(l,2,out a1);
			self.SetMaterialColor(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GetMulColor(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			var ret=self.GetMulColor();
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
	static public int ColorAsync(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			UnityEngine.Color a1;
			checkType(l,2,out a1);
			float a2;
			checkType(l,3,out a2);
			var ret=self.ColorAsync(a1,a2);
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
	static public int DOAlpha(IntPtr l) {
		try {
			// Same counting as Setup: slot 4 holds the optional callback only when argc reaches 4.
			int argc=LuaDLL.lua_gettop(l);
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			float a1;
			checkType(l,2,out a1);
			float a2;
			checkType(l,3,out a2);
			// checkDelegate turns the Lua value in slot 4 into a System.Action; with argc 3, as in
			// obj:DOAlpha(x, y), a3 stays null and DOAlpha receives null.
			System.Action a3=null;
			if(argc>=4) checkDelegate(l,4,out a3);
			var ret=self.DOAlpha(a1,a2,a3);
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
	static public int DOColor(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			UnityEngine.Color a1;
			checkType(l,2,out a1);
			float a2;
			checkType(l,3,out a2);
			// Unlike DOAlpha, this takes no callback, and anything past slot 3 is not read.
			var ret=self.DOColor(a1,a2);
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
	static public int SetLayer(IntPtr l) {
		try {
			// The overload is chosen at run time. Only calls with exactly the instance plus one
			// argument are considered. The string test runs before the int test, so a value
			// accepted by both goes to the string overload.
			int argc=LuaDLL.lua_gettop(l);
			if(argc==2&&matchType(l,argc,2,typeof(string))){
				RootObjectBase self=(RootObjectBase)checkSelf(l);
				string a1;
				checkType(l,2,out a1);
				self.SetLayer(a1);
				pushValue(l,true);
				return 1;
			}
			else if(argc==2&&matchType(l,argc,2,typeof(int))){
				RootObjectBase self=(RootObjectBase)checkSelf(l);
				int a1;
				checkType(l,2,out a1);
				self.SetLayer(a1);
				pushValue(l,true);
				return 1;
			}
			// Reached when argc is not 2 or slot 2 matches neither type. Instead of throwing, it
			// returns false and a message as two results; for example, obj:SetLayer() gives argc 1
			// and lands here.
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
	static public int IsPlaying(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			var ret=self.IsPlaying();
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
	static public int DestroyWhenAnimationEnds(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			self.DestroyWhenAnimationEnds();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int DestroyIsAnimationEnd(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			var ret=self.DestroyIsAnimationEnd();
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
	static public int ReleaseAssetBundle(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			self.ReleaseAssetBundle();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_onDispose(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.onDispose);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_onDispose(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			// checkDelegate writes straight into the onDispose field through the out parameter,
			// replacing whatever delegate was stored there rather than adding to it.
			checkDelegate(l,2,out self.onDispose);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_parentRootObject(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.parentRootObject);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_parentRootObject(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			// The converted value from slot 2 is written directly into the field through the out
			// parameter, with no local copy in between.
			checkType(l,2,out self.parentRootObject);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_assetBundleName(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.assetBundleName);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_assetBundleName(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			// Same direct write as parentRootObject: the Lua value in slot 2 must convert to the
			// field's string type.
			checkType(l,2,out self.assetBundleName);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_assetName(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.assetName);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_assetName(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			checkType(l,2,out self.assetName);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_spriteSortingLayer(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.spriteSortingLayer);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_spriteSortingLayer(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			checkType(l,2,out self.spriteSortingLayer);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_sortingGroup(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.sortingGroup);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_sortingGroup(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			checkType(l,2,out self.sortingGroup);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_onUpdateSortingLayer(IntPtr l) {
		try {
			// Reads a class-level member, so no instance is checked and slot 1 is not used.
			pushValue(l,true);
			pushValue(l,RootObjectBase.onUpdateSortingLayer);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_onUpdateSortingLayer(IntPtr l) {
		try {
			// Assigns the class-level delegate from slot 2, so the new value replaces the old one
			// for every RootObjectBase at once.
			checkDelegate(l,2,out RootObjectBase.onUpdateSortingLayer);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_onSetSortingLayerName(IntPtr l) {
		try {
			pushValue(l,true);
			pushValue(l,RootObjectBase.onSetSortingLayerName);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_onSetSortingLayerName(IntPtr l) {
		try {
			// Same class-level replacement as onUpdateSortingLayer, shared by all instances.
			checkDelegate(l,2,out RootObjectBase.onSetSortingLayerName);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_childDict(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.childDict);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_sceneOffset(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.sceneOffset);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_rendererOrderInLayer(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.rendererOrderInLayer);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_rendererOrderInLayer(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			// The value is read into a local before it is assigned, so if conversion fails the
			// catch runs and rendererOrderInLayer keeps its earlier value.
			int v;
			checkType(l,2,out v);
			self.rendererOrderInLayer=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_materialColor(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.materialColor);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_materialColor(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			// Same local-then-assign order as rendererOrderInLayer, so a failed conversion leaves
			// materialColor unchanged.
			UnityEngine.Color v;
			checkType(l,2,out v);
			self.materialColor=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int get_materialAlpha(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			pushValue(l,true);
			pushValue(l,self.materialAlpha);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int set_materialAlpha(IntPtr l) {
		try {
			RootObjectBase self=(RootObjectBase)checkSelf(l);
			float v;
			checkType(l,2,out v);
			self.materialAlpha=v;
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[Preserve]
	static public void reg(IntPtr l) {
		// getTypeTable opens the table that the following addMember calls fill, and
		// createTypeMetatable finishes the type at the end, so these calls depend on this order.
		getTypeTable(l,"RootObjectBase");
		addMember(l,Dispose);
		addMember(l,RelateToAssetBundle);
		addMember(l,Setup);
		addMember(l,SetParent_s);
		addMember(l,SetParent);
		addMember(l,SetName);
		addMember(l,ApplySceneOffset);
		addMember(l,UpdateSortingLayer);
		addMember(l,SetSortingLayerName);
		addMember(l,SetMaterialAlpha);
		addMember(l,SetMaterialColor);
		addMember(l,GetMulColor);
		addMember(l,ColorAsync);
		addMember(l,DOAlpha);
		addMember(l,DOColor);
		addMember(l,SetLayer);
		addMember(l,IsPlaying);
		addMember(l,DestroyWhenAnimationEnds);
		addMember(l,DestroyIsAnimationEnd);
		addMember(l,ReleaseAssetBundle);
		// Each property entry pairs a getter with a setter. The last argument is true for instance
		// members and false only for the two class-level callbacks, onUpdateSortingLayer and
		// onSetSortingLayerName.
		addMember(l,"onDispose",get_onDispose,set_onDispose,true);
		addMember(l,"parentRootObject",get_parentRootObject,set_parentRootObject,true);
		addMember(l,"assetBundleName",get_assetBundleName,set_assetBundleName,true);
		addMember(l,"assetName",get_assetName,set_assetName,true);
		addMember(l,"spriteSortingLayer",get_spriteSortingLayer,set_spriteSortingLayer,true);
		addMember(l,"sortingGroup",get_sortingGroup,set_sortingGroup,true);
		addMember(l,"onUpdateSortingLayer",get_onUpdateSortingLayer,set_onUpdateSortingLayer,false);
		addMember(l,"onSetSortingLayerName",get_onSetSortingLayerName,set_onSetSortingLayerName,false);
		// A null setter makes childDict readable but not assignable from Lua; sceneOffset is
		// registered the same way.
		addMember(l,"childDict",get_childDict,null,true);
		addMember(l,"sceneOffset",get_sceneOffset,null,true);
		addMember(l,"rendererOrderInLayer",get_rendererOrderInLayer,set_rendererOrderInLayer,true);
		addMember(l,"materialColor",get_materialColor,set_materialColor,true);
		addMember(l,"materialAlpha",get_materialAlpha,set_materialAlpha,true);
		// UnityEngine.MonoBehaviour is passed as the base type of this binding, after the
		// constructor and the bound type.
		createTypeMetatable(l,constructor, typeof(RootObjectBase),typeof(UnityEngine.MonoBehaviour));
	}
}
