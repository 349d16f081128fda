/*
 * Exposes the static functions of LuaBind to Lua through SLua. Each wrapper reads its arguments
 * from the Lua stack by position, starting at slot 1, and calls the LuaBind function of the same
 * name. It then pushes a success flag, followed by the result if there is one. The int it returns
 * is how many values it pushed, so 1 means the flag only and 2 means the flag plus one result.
 * Trailing optional parameters are read only when lua_gettop shows that many arguments; otherwise
 * a fixed default stands. reg has to run on the Lua state before scripts call LuaBind, because it
 * builds the table they call into.
 */
using System;
using SLua;
using UnityEngine.Scripting;


/// <summary>
/// Binds LuaBind (Lua calls its static functions as LuaBind.Name(...)) for Lua; every callback pushes true first, then its results.
/// A returned IEnumerator reaches Lua as it is, for Yield(...) to wait on.
/// </summary>
[Preserve]
public class Lua_LuaBind : LuaObject {

	/// <summary>
	/// MonoPInvokeCallback lets ahead-of-time builds hand this static method to Lua's native code
	/// as a function pointer, and Preserve keeps Unity's code stripping from removing it even
	/// though no C# code calls it. Every wrapper below carries both, and a new wrapper needs them
	/// too, or it can be lost or fail to bind on builds that strip or precompile managed code.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int IsOpenAllGear_s(IntPtr l) {
		// The whole body sits inside try, so that a failed argument check or an exception thrown
		// by LuaBind goes to error in the catch below instead of propagating out of a method that
		// Lua's native code called. Each wrapper keeps this shape.
		try {
			// No argument is read, so anything Lua passes is ignored rather than rejected; this
			// holds for every wrapper below that calls LuaBind with no arguments.
			var ret=LuaBind.IsOpenAllGear();
			pushValue(l,true);
			pushValue(l,ret);
			// Lua takes the top n values a C function pushed, with n its return value, so 2 hands
			// back the flag and ret; returning 1 here would give Lua ret alone, without the flag.
			return 2;
		}
		catch(Exception e) {
			// The value error returns becomes this callback's result count, so on failure error
			// decides what Lua receives, not this wrapper.
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdBannerOn_s(IntPtr l) {
		try {
			LuaBind.AdBannerOn();
			pushValue(l,true);
			// 1 counts only the flag. Wrappers of void functions return 1 and those of functions
			// with a result return 2, so when a LuaBind signature gains or loses a return value,
			// the pushes and this count must change together.
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdBannerOff_s(IntPtr l) {
		try {
			LuaBind.AdBannerOff();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdMovie_s(IntPtr l) {
		try {
			// Arguments are read by position from slot 1 upward, since these are static functions
			// with no self on the stack. a1, a2 and a3 reach LuaBind.AdMovie in that order, so
			// reordering its parameters means changing the slot numbers here.
			int a1;
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			SLua.LuaFunction a3;
			// Slot 3 stays an SLua.LuaFunction, a handle on the Lua function, instead of becoming
			// a C# delegate through checkDelegate as AlphaAnime's optional slot 4 does. Dialog,
			// SmEntryCustomObject, TicketConsume, SmInput, SmSelect, AdvDefCharacter and
			// EchoEntryObject take their functions the same way.
			checkType(l,3,out a3);
			var ret=LuaBind.AdMovie(a1,a2,a3);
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
	static public int FadeIn_s(IntPtr l) {
		try {
			double a1;
			// The single number is read as double, as in BlackOut and WhiteOut below, while
			// BgmFade, SeFadeOut and the Go tweens read float. The C# type chosen here only
			// decides how the Lua number is converted before LuaBind sees it.
			checkType(l,1,out a1);
			LuaBind.FadeIn(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BlackOut_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			LuaBind.BlackOut(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int WhiteOut_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			LuaBind.WhiteOut(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int WaitFade_s(IntPtr l) {
		try {
			// Reads nothing and pushes the result of LuaBind.WaitFade after the flag, like every
			// other wrapper that returns a value.
			var ret=LuaBind.WaitFade();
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
	static public int BgmPlay_s(IntPtr l) {
		try {
			string a1;
			// Both strings are read without an argc check, so this wrapper supplies no default for
			// either. Unlike BgmFade's third slot, an omitted second string is not replaced with a
			// default here.
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			LuaBind.BgmPlay(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BgmFadeOutAsync_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// Two strings by position and a pushed result. a1 and a2 reach LuaBind.BgmFadeOutAsync
			// in the order Lua passed them, so a caller that swaps them swaps them in C# as well.
			var ret=LuaBind.BgmFadeOutAsync(a1,a2);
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
	static public int BgmWaitStart_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.BgmWaitStart(a1);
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
	static public int BgmFade_s(IntPtr l) {
		try {
			// lua_gettop returns how many values are on the stack, which for this call is the
			// number of arguments. It is taken first so that the optional slot 3 is read only when
			// a third argument was passed. An explicit nil still counts toward argc.
			int argc=LuaDLL.lua_gettop(l);
			float a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			// a3 stays null unless argc is at least 3. BgmFade(0.5, 1) gives argc 2 and calls
			// LuaBind.BgmFade(0.5, 1, null); adding a third string gives argc 3 and passes that
			// string instead.
			string a3=null;
			if(argc>=3) checkType(l,3,out a3);
			LuaBind.BgmFade(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BgmLoopOff_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// The string in slot 1 is read unconditionally, so this wrapper, unlike BgmFade, has
			// no null default for it.
			LuaBind.BgmLoopOff(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SeEntryBankAsync_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// SeEntryBankAsync returns a value to Lua, while SeReleaseBank below takes the same
			// single string and pushes only the flag.
			var ret=LuaBind.SeEntryBankAsync(a1);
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
	static public int SeReleaseBank_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SeReleaseBank(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SePlay_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// Two strings in slots 1 and 2, both read unconditionally; the call is void, so only
			// the flag is pushed.
			LuaBind.SePlay(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SeFadeOut_s(IntPtr l) {
		try {
			float a1;
			// The float is read from slot 1 and the string from slot 2, so a Lua call must give
			// the number first. SePlay above reads two strings instead.
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			LuaBind.SeFadeOut(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int Dialog_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			string a4;
			checkType(l,4,out a4);
			SLua.LuaFunction a5;
			checkType(l,5,out a5);
			// Four strings, then a LuaFunction in slot 5, all read unconditionally; the result of
			// LuaBind.Dialog goes back after the flag. None of the five has a default at this
			// layer.
			var ret=LuaBind.Dialog(a1,a2,a3,a4,a5);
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
	static public int CameraAnimationPlay_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// CameraAnimationPlay and CameraUiAnimationPlay take one string and push nothing,
			// while their Wait counterparts read nothing and push a result.
			LuaBind.CameraAnimationPlay(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int CameraAnimationWait_s(IntPtr l) {
		try {
			var ret=LuaBind.CameraAnimationWait();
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
	static public int CameraSetLutTexture_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// Takes the same single string as CameraAnimationPlay, but pushes the value
			// LuaBind.CameraSetLutTexture returns.
			var ret=LuaBind.CameraSetLutTexture(a1);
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
	static public int CameraUiAnimationPlay_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.CameraUiAnimationPlay(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int CameraUiAnimationWait_s(IntPtr l) {
		try {
			var ret=LuaBind.CameraUiAnimationWait();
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
	static public int ColorSet_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			// Unity types such as GameObject and Color are read through the same checkType
			// overloads as numbers and strings, with SLua converting the Lua value in that slot
			// into the C# type.
			checkType(l,1,out a1);
			UnityEngine.Color a2;
			checkType(l,2,out a2);
			LuaBind.ColorSet(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int ColorAnime_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			UnityEngine.Color a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			// Reads the same first two slots as ColorSet plus a float in slot 3, and pushes a
			// result, where ColorSet pushes none.
			var ret=LuaBind.ColorAnime(a1,a2,a3);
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
	static public int ColorAnimeComplete_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			LuaBind.ColorAnimeComplete(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AlphaAnime_s(IntPtr l) {
		try {
			// Three required arguments and an optional fourth: with argc 3, a4 stays null; with
			// argc 4, checkDelegate reads slot 4.
			int argc=LuaDLL.lua_gettop(l);
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			System.Action a4=null;
			// checkDelegate turns the Lua function into a System.Action that C# code can store and
			// invoke, unlike the LuaFunction parameters elsewhere in this class, which stay
			// handles on Lua functions.
			if(argc>=4) checkDelegate(l,4,out a4);
			var ret=LuaBind.AlphaAnime(a1,a2,a3,a4);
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
	static public int AlphaAnimeComplete_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			// ColorAnimeComplete and AlphaAnimeComplete each take only the GameObject and push
			// only the flag.
			LuaBind.AlphaAnimeComplete(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoFadeOut_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			LuaBind.GoFadeOut(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoFadeIn_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			// Pushes the result of LuaBind.GoFadeIn, while GoFadeOut above reads the same
			// GameObject and float and pushes only the flag.
			var ret=LuaBind.GoFadeIn(a1,a2);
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
	static public int GoAnimationPlay_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			// A GameObject and two strings, all read unconditionally. GoAnimationPlayChild below
			// reads the same three slots and differs only in the LuaBind function it calls.
			LuaBind.GoAnimationPlay(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoAnimationPlayChild_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			LuaBind.GoAnimationPlayChild(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoAnimationSpeed_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			double a2;
			checkType(l,2,out a2);
			// The number in slot 2 is read as double, not float, and the value
			// LuaBind.GoAnimationSpeed returns is pushed back.
			var ret=LuaBind.GoAnimationSpeed(a1,a2);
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
	static public int GoAnimationWait_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			// Takes only the GameObject and returns a value, as GoParticleWait does further down.
			var ret=LuaBind.GoAnimationWait(a1);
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
	static public int GoEndDestroy_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			// Only the GameObject is read and only the flag is pushed.
			LuaBind.GoEndDestroy(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoLocalMove_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			DG.Tweening.Ease a4;
			// The Ease in slot 4 is read with checkEnum rather than checkType and has no default
			// here. GoLocalMove, GoScale and GoRotate all read it unconditionally, while
			// GoLocalJump, GoPunchScale, GoShakeScale and GoShakeRotate make it optional with
			// Ease.OutQuad.
			checkEnum(l,4,out a4);
			var ret=LuaBind.GoLocalMove(a1,a2,a3,a4);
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
	static public int GoLocalJump_s(IntPtr l) {
		try {
			// Five required arguments in slots 1 to 5, then two optional ones, read only when argc
			// reaches 6 and 7.
			int argc=LuaDLL.lua_gettop(l);
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			int a4;
			checkType(l,4,out a4);
			float a5;
			checkType(l,5,out a5);
			// Defaults when omitted: a6 is 1 and a7 is Ease.OutQuad. GoLocalJump(go, v, 2, 3, 0.5)
			// has argc 5 and passes (go, v, 2, 3, 0.5, 1, OutQuad); a sixth argument of 4 gives
			// argc 6 and passes 4 for a6, while a7 stays OutQuad.
			int a6=1;
			if(argc>=6) checkType(l,6,out a6);
			DG.Tweening.Ease a7=DG.Tweening.Ease.OutQuad;
			// Slot 7 can only be reached with slot 6 present, since argc counts positions; to pass
			// an Ease, a Lua caller has to write out slot 6 as well, for example as 1.
			if(argc>=7) checkEnum(l,7,out a7);
			var ret=LuaBind.GoLocalJump(a1,a2,a3,a4,a5,a6,a7);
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
	static public int GoScale_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			DG.Tweening.Ease a4;
			checkEnum(l,4,out a4);
			var ret=LuaBind.GoScale(a1,a2,a3,a4);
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
	static public int GoPunchScale_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			// Three required arguments, then a4 defaulting to 1 and a5 to Ease.OutQuad. argc 3
			// passes (…, 1, OutQuad), argc 4 replaces only a4, and argc 5 replaces both.
			int a4=1;
			if(argc>=4) checkType(l,4,out a4);
			DG.Tweening.Ease a5=DG.Tweening.Ease.OutQuad;
			if(argc>=5) checkEnum(l,5,out a5);
			var ret=LuaBind.GoPunchScale(a1,a2,a3,a4,a5);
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
	static public int GoShakeScale_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			int a4;
			checkType(l,4,out a4);
			float a5;
			checkType(l,5,out a5);
			bool a6;
			// Six required slots, the sixth a bool, then optional slots 7 and 8 with the same
			// defaults as GoPunchScale and GoLocalJump. argc 6 passes 1 and OutQuad, argc 7 reads
			// slot 7 and keeps OutQuad, and argc 8 reads both.
			checkType(l,6,out a6);
			int a7=1;
			if(argc>=7) checkType(l,7,out a7);
			DG.Tweening.Ease a8=DG.Tweening.Ease.OutQuad;
			if(argc>=8) checkEnum(l,8,out a8);
			var ret=LuaBind.GoShakeScale(a1,a2,a3,a4,a5,a6,a7,a8);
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
	static public int GoRotate_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			DG.Tweening.Ease a4;
			checkEnum(l,4,out a4);
			var ret=LuaBind.GoRotate(a1,a2,a3,a4);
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
	static public int GoShakeRotate_s(IntPtr l) {
		try {
			// Reads exactly the slot layout of GoShakeScale, including the defaults 1 and
			// Ease.OutQuad. The two wrappers share no code, so a change to one layout has to be
			// repeated by hand in the other if they are to stay alike.
			int argc=LuaDLL.lua_gettop(l);
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			int a4;
			checkType(l,4,out a4);
			float a5;
			checkType(l,5,out a5);
			bool a6;
			checkType(l,6,out a6);
			int a7=1;
			if(argc>=7) checkType(l,7,out a7);
			DG.Tweening.Ease a8=DG.Tweening.Ease.OutQuad;
			if(argc>=8) checkEnum(l,8,out a8);
			var ret=LuaBind.GoShakeRotate(a1,a2,a3,a4,a5,a6,a7,a8);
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
	static public int TweenLoops_s(IntPtr l) {
		try {
			object a1;
			// Slot 1 is read as object, so this wrapper imposes no type on it; LuaBind.TweenLoops
			// receives whatever value SLua produces for that slot.
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			DG.Tweening.LoopType a3;
			// LoopType, like Ease, is read with checkEnum and is required here.
			checkEnum(l,3,out a3);
			var ret=LuaBind.TweenLoops(a1,a2,a3);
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
	static public int TweenRelative_s(IntPtr l) {
		try {
			object a1;
			checkType(l,1,out a1);
			// Reads the same untyped slot 1 as TweenLoops, and pushes the result of
			// LuaBind.TweenRelative after the flag.
			var ret=LuaBind.TweenRelative(a1);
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
	static public int GoTweenPlay_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			// GoTweenPlay, GoTweenPause and GoTweenRestart each read only the GameObject and push
			// only the flag. Their Child forms below add a string in slot 2 and also push nothing.
			LuaBind.GoTweenPlay(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoTweenPause_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			LuaBind.GoTweenPause(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoTweenRestart_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			LuaBind.GoTweenRestart(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoTweenPlayChild_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			LuaBind.GoTweenPlayChild(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoTweenPauseChild_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			LuaBind.GoTweenPauseChild(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoTweenRestartChild_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			LuaBind.GoTweenRestartChild(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoParticlePlay_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// A GameObject and a string, with a void call; GoParticleWait below takes only the
			// GameObject and returns a value.
			LuaBind.GoParticlePlay(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int GoParticleWait_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			var ret=LuaBind.GoParticleWait(a1);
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
	static public int GoEnableChild_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			bool a3;
			checkType(l,3,out a3);
			// Slot 3 is a bool read without an argc check, so this wrapper gives it no default,
			// unlike SmEnableCustomObject's optional bool.
			LuaBind.GoEnableChild(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int WinOpen_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// Two strings, both read unconditionally, and a result pushed back.
			var ret=LuaBind.WinOpen(a1,a2);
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
	static public int WinSelect_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			string a4;
			checkType(l,4,out a4);
			bool a5;
			checkType(l,5,out a5);
			// Four strings and a bool in slots 1 to 5, all read unconditionally; the result of
			// LuaBind.WinSelect goes back after the flag.
			var ret=LuaBind.WinSelect(a1,a2,a3,a4,a5);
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
	static public int BcLockButton_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			bool a2;
			checkType(l,2,out a2);
			// A string and a bool, with a void call. BcHighLightButton below takes only a string
			// and BcRemoveHighLight takes nothing, and neither pushes a result.
			LuaBind.BcLockButton(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BcHighLightButton_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.BcHighLightButton(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BcRemoveHighLight_s(IntPtr l) {
		try {
			LuaBind.BcRemoveHighLight();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BcAdvCharShow_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			// Slot 4 is optional, with a default of 1f. BcAdvCharShow(a, b, c) passes 1 for a4 and
			// BcAdvCharShow(a, b, c, 0.5) passes 0.5; AdvShowCharacter uses the same slot and
			// default.
			float a4=1f;
			if(argc>=4) checkType(l,4,out a4);
			var ret=LuaBind.BcAdvCharShow(a1,a2,a3,a4);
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
	static public int BcAdvCharCustomize_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			UnityEngine.Vector3 a3;
			checkType(l,3,out a3);
			// Two Vector3 values from slots 2 and 3, converted by checkType, after the string in
			// slot 1; AdvCharacterCustomize reads the same three slots.
			LuaBind.BcAdvCharCustomize(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BcAdvMessClose_s(IntPtr l) {
		try {
			// Reads nothing and pushes only the flag; BcAdvMessage below takes one string and also
			// pushes nothing.
			LuaBind.BcAdvMessClose();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BcAdvMessage_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.BcAdvMessage(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BcGetTime_s(IntPtr l) {
		try {
			var ret=LuaBind.BcGetTime();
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
	static public int BcIsOpenNotReleaseExtention_s(IntPtr l) {
		try {
			// Reads nothing and returns a value, as BcGetTime above does.
			var ret=LuaBind.BcIsOpenNotReleaseExtention();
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
	static public int SmSave_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			// The int in slot 1 goes to LuaBind.SmSave, and its result is pushed back.
			var ret=LuaBind.SmSave(a1);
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
	static public int LuaPersistence_s(IntPtr l) {
		try {
			LuaStringWriter a1;
			checkType(l,1,out a1);
			SLua.LuaTable a2;
			checkType(l,2,out a2);
			// A LuaStringWriter from slot 1 and a LuaTable from slot 2 are passed on in that
			// order. Nothing but the flag is pushed, so this call gives Lua no result of its own.
			LuaBind.LuaPersistence(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmIsDisableEvent_s(IntPtr l) {
		try {
			// SmIsDisableEvent, SmGetMapInfo and SmGetMapNo read nothing and each push one result.
			var ret=LuaBind.SmIsDisableEvent();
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
	static public int SmGetMapInfo_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetMapInfo();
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
	static public int SmGetMapNo_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetMapNo();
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
	static public int SmSetNodeNo_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			// SmSetNodeNo takes an int and pushes nothing; SmGetNodeNo below reads nothing and
			// pushes the result.
			LuaBind.SmSetNodeNo(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmGetNodeNo_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetNodeNo();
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
	static public int SmGetNodeNoByType_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// The string in slot 1 is the only argument, and the result is pushed back.
			var ret=LuaBind.SmGetNodeNoByType(a1);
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
	static public int SmGetDirectionNodeNo_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmGetDirectionNodeNo(a1);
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
	static public int SmGetNodeDirectionNodeNo_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			// Two ints from slots 1 and 2, where SmGetDirectionNodeNo above reads a single int.
			var ret=LuaBind.SmGetNodeDirectionNodeNo(a1,a2);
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
	static public int SmGetNodeNoString_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmGetNodeNoString(a1);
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
	static public int SmGetSceneNo_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetSceneNo();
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
	static public int SmGetNodeNoFromPosition_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			double a2;
			checkType(l,2,out a2);
			// Both numbers are read as double, and SmGetPositionFromNodeNo below also reads its
			// single argument as double. SmSetNodeNo, SmGetMoveCost, SmIsMovable and the other
			// node calls here read ints.
			var ret=LuaBind.SmGetNodeNoFromPosition(a1,a2);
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
	static public int SmGetPositionFromNodeNo_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmGetPositionFromNodeNo(a1);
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
	static public int SmGetMovableNodeList_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetMovableNodeList();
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
	static public int SmGetMoveCost_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			// One int in, one result out.
			var ret=LuaBind.SmGetMoveCost(a1);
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
	static public int SmGetSceneObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmGetSceneObject(a1);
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
	static public int SmGetSceneObjectChild_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// SmGetSceneObject takes one string; this child form takes two and, like it, pushes
			// the result. SmGetCustomObject and SmGetCustomObjectChild below follow the same
			// pattern.
			var ret=LuaBind.SmGetSceneObjectChild(a1,a2);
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
	static public int SmEntryCustomObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			SLua.LuaFunction a4;
			checkType(l,4,out a4);
			// Three strings and a LuaFunction in slot 4, all read unconditionally; EchoEntryObject
			// reads the same four slots in the same order.
			var ret=LuaBind.SmEntryCustomObject(a1,a2,a3,a4);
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
	static public int SmDeleteCustomObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SmDeleteCustomObject(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmGetCustomObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmGetCustomObject(a1);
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
	static public int SmGetCustomObjectChild_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			var ret=LuaBind.SmGetCustomObjectChild(a1,a2);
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
	static public int SmGetSearchingGameObject_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetSearchingGameObject();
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
	static public int SmSetSearchingGameObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// SmGetSearchingGameObject above reads nothing and returns a value, while this setter
			// and SmSetSearchedObject below take one string and return nothing.
			LuaBind.SmSetSearchingGameObject(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmSetSearchedObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SmSetSearchedObject(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmEnableCustomObject_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			string a1;
			checkType(l,1,out a1);
			// Slot 2 defaults to true. SmEnableCustomObject(x) passes (x, true), and false reaches
			// LuaBind only when a second argument is given; SmEnableCustomObjectCollider below
			// reads its bool unconditionally instead.
			bool a2=true;
			if(argc>=2) checkType(l,2,out a2);
			var ret=LuaBind.SmEnableCustomObject(a1,a2);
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
	static public int SmEnableCustomObjectCollider_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			bool a2;
			checkType(l,2,out a2);
			var ret=LuaBind.SmEnableCustomObjectCollider(a1,a2);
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
	static public int SmOpenSearchObjectDataWindow_s(IntPtr l) {
		try {
			SLua.LuaTable a1;
			checkType(l,1,out a1);
			bool a2;
			checkType(l,2,out a2);
			// The LuaTable in slot 1 is passed on as an SLua.LuaTable, and the bool in slot 2 has
			// no default here.
			var ret=LuaBind.SmOpenSearchObjectDataWindow(a1,a2);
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
	static public int SmReleaseCustomSceneObject_s(IntPtr l) {
		try {
			UnityEngine.GameObject a1;
			checkType(l,1,out a1);
			// Takes the GameObject itself, where the other custom-object calls above take strings.
			LuaBind.SmReleaseCustomSceneObject(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUiLockButton_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// SmUiLockButton, SmUiUnlockButton and SmUiPlayAnim each take one string and push only
			// the flag; SmUiWaitAnim below reads nothing and pushes a result.
			LuaBind.SmUiLockButton(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUiUnlockButton_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SmUiUnlockButton(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUiPlayAnim_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SmUiPlayAnim(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUiWaitAnim_s(IntPtr l) {
		try {
			var ret=LuaBind.SmUiWaitAnim();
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
	static public int SmLogMessage_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// SmLogMessage takes one string and returns nothing, SmLogWait reads nothing and
			// returns a value, and SmLogEntryData takes three strings and returns nothing.
			LuaBind.SmLogMessage(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmLogWait_s(IntPtr l) {
		try {
			var ret=LuaBind.SmLogWait();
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
	static public int SmLogEntryData_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			LuaBind.SmLogEntryData(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmCallStart_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmCallStart(a1);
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
	static public int SmCallWaitReceive_s(IntPtr l) {
		try {
			float a1;
			checkType(l,1,out a1);
			// The float in slot 1 is the only argument. SmCallStart above takes a string and
			// SmCallReceive and SmCallEnd read nothing, and all four push a result, while
			// SmCallDisp takes a bool and pushes none.
			var ret=LuaBind.SmCallWaitReceive(a1);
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
	static public int SmCallReceive_s(IntPtr l) {
		try {
			var ret=LuaBind.SmCallReceive();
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
	static public int SmCallDisp_s(IntPtr l) {
		try {
			bool a1;
			checkType(l,1,out a1);
			LuaBind.SmCallDisp(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmCallEnd_s(IntPtr l) {
		try {
			var ret=LuaBind.SmCallEnd();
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
	static public int SmOpenGearMessageDialog_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// Two strings and a result; SmCloseGearDialog and SmCloseGearWindow below read nothing
			// and push only the flag.
			var ret=LuaBind.SmOpenGearMessageDialog(a1,a2);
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
	static public int SmCloseGearDialog_s(IntPtr l) {
		try {
			LuaBind.SmCloseGearDialog();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmCloseGearWindow_s(IntPtr l) {
		try {
			LuaBind.SmCloseGearWindow();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmClearInfo_s(IntPtr l) {
		try {
			LuaBind.SmClearInfo();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUpdateInfo_s(IntPtr l) {
		try {
			LuaBind.SmUpdateInfo();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmMapPosition_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			// An int, then a float, both read unconditionally, with the result pushed back.
			var ret=LuaBind.SmMapPosition(a1,a2);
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
	static public int SmIsMovable_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			// Two ints in, one result out; SmIsMovableDirection below reads one int.
			var ret=LuaBind.SmIsMovable(a1,a2);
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
	static public int SmIsMovableDirection_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmIsMovableDirection(a1);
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
	static public int GetSoSearchMapSettings_s(IntPtr l) {
		try {
			// Reads nothing and pushes the returned value.
			var ret=LuaBind.GetSoSearchMapSettings();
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
	static public int SmHideSelectedObjectsState_s(IntPtr l) {
		try {
			// SmHideSelectedObjectsState and SmResumeSelectedObjectsState read nothing and push
			// only the flag.
			LuaBind.SmHideSelectedObjectsState();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmResumeSelectedObjectsState_s(IntPtr l) {
		try {
			LuaBind.SmResumeSelectedObjectsState();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUpdateSearchedObjectRateInMap_s(IntPtr l) {
		try {
			float a1;
			checkType(l,1,out a1);
			// The float in slot 1 is the only argument, and only the flag is pushed.
			LuaBind.SmUpdateSearchedObjectRateInMap(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmHide_s(IntPtr l) {
		try {
			LuaBind.SmHide();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmShow_s(IntPtr l) {
		try {
			// SmHide above pushes only the flag, while SmShow reads nothing and pushes a result.
			var ret=LuaBind.SmShow();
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
	static public int SmUpdateEventActionButton_s(IntPtr l) {
		try {
			LuaBind.SmUpdateEventActionButton();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmBgShake_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			double a2;
			checkType(l,2,out a2);
			double a3;
			checkType(l,3,out a3);
			double a4;
			checkType(l,4,out a4);
			// Four doubles from slots 1 to 4, all read unconditionally; nothing but the flag goes
			// back.
			LuaBind.SmBgShake(a1,a2,a3,a4);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmSetUnsearchedObjectColor_s(IntPtr l) {
		try {
			UnityEngine.Color a1;
			checkType(l,1,out a1);
			// The Color in slot 1 is read with the same checkType conversion that ColorSet uses
			// for its slot 2.
			LuaBind.SmSetUnsearchedObjectColor(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmPlayerEnergy_s(IntPtr l) {
		try {
			float a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			int a3;
			checkType(l,3,out a3);
			// Two floats, then an int in slot 3, all read unconditionally, and a result pushed
			// back.
			var ret=LuaBind.SmPlayerEnergy(a1,a2,a3);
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
	static public int SmPlayerAddEnergy_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			// Here the int comes first and the float second, the reverse of SmPlayerEnergy's
			// float-then-int tail, so the Lua argument order differs between the two calls.
			var ret=LuaBind.SmPlayerAddEnergy(a1,a2);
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
	static public int SmPlayerGetEnergyLevel_s(IntPtr l) {
		try {
			var ret=LuaBind.SmPlayerGetEnergyLevel();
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
	static public int SmPlayerDirtyTicket_s(IntPtr l) {
		try {
			// SmPlayerDirtyTicket and SmPlayerDirty read nothing and push only the flag;
			// SmPlayerGetEnergyLevel above reads nothing and pushes a result.
			LuaBind.SmPlayerDirtyTicket();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmPlayerDirty_s(IntPtr l) {
		try {
			LuaBind.SmPlayerDirty();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int TicketGet_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			// One int in slot 1 and a result pushed back.
			var ret=LuaBind.TicketGet(a1);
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
	static public int TicketConsume_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			string a4;
			checkType(l,4,out a4);
			SLua.LuaFunction a5;
			checkType(l,5,out a5);
			// Five slots like Dialog, with an int in place of Dialog's first string: an int, three
			// strings and a LuaFunction, all read unconditionally.
			var ret=LuaBind.TicketConsume(a1,a2,a3,a4,a5);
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
	static public int SmInput_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			SLua.LuaFunction a4;
			checkType(l,4,out a4);
			// Three strings and a LuaFunction in slot 4, the same layout that SmEntryCustomObject
			// reads.
			var ret=LuaBind.SmInput(a1,a2,a3,a4);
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
	static public int SmHighLight_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// SmHighLight and SmHighLightButton take one string and SmRemoveHighLight takes none,
			// and all three push only the flag.
			LuaBind.SmHighLight(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmHighLightButton_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SmHighLightButton(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmRemoveHighLight_s(IntPtr l) {
		try {
			LuaBind.SmRemoveHighLight();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUiDirtyUpdateItem_s(IntPtr l) {
		try {
			LuaBind.SmUiDirtyUpdateItem();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmTrashItem_s(IntPtr l) {
		try {
			// Reads nothing and pushes a result, where SmUiDirtyUpdateItem above pushes nothing.
			var ret=LuaBind.SmTrashItem();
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
	static public int SmUiTipsMessage_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.SmUiTipsMessage(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmGetPositionMessage_s(IntPtr l) {
		try {
			var ret=LuaBind.SmGetPositionMessage();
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
	static public int SmGetTouchPosition_s(IntPtr l) {
		try {
			// SmGetPositionMessage and SmGetTouchPosition read nothing and each push one result.
			var ret=LuaBind.SmGetTouchPosition();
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
	static public int AdvClose_s(IntPtr l) {
		try {
			var ret=LuaBind.AdvClose();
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
	static public int EventClose_s(IntPtr l) {
		try {
			// AdvClose and EventClose read nothing and each push a result, as SmCloseEvent does
			// further down.
			var ret=LuaBind.EventClose();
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
	static public int SmIsOpenMessageWindow_s(IntPtr l) {
		try {
			var ret=LuaBind.SmIsOpenMessageWindow();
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
	static public int SmOpenMessageWindow_s(IntPtr l) {
		try {
			// SmIsOpenMessageWindow and SmOpenMessageWindow push a result, SmCloseMessageWindow
			// below pushes none, and SmWaitCloseMessageWindow pushes one again; none of the four
			// reads an argument.
			var ret=LuaBind.SmOpenMessageWindow();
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
	static public int SmCloseMessageWindow_s(IntPtr l) {
		try {
			LuaBind.SmCloseMessageWindow();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmWaitCloseMessageWindow_s(IntPtr l) {
		try {
			var ret=LuaBind.SmWaitCloseMessageWindow();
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
	static public int SmMessage_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// One string in slot 1 and a result pushed back.
			var ret=LuaBind.SmMessage(a1);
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
	static public int SmMessagePriority_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			// The number is read as double; SmMessagePosition below reads two doubles, and neither
			// pushes a result.
			LuaBind.SmMessagePriority(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmMessagePosition_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			double a2;
			checkType(l,2,out a2);
			LuaBind.SmMessagePosition(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvClearMessage_s(IntPtr l) {
		try {
			// Reads nothing and pushes only the flag.
			LuaBind.AdvClearMessage();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmSelect_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			SLua.LuaTable a2;
			checkType(l,2,out a2);
			SLua.LuaFunction a3;
			checkType(l,3,out a3);
			// A string, a LuaTable and a LuaFunction, read in that slot order and all without
			// defaults, with the result pushed back.
			var ret=LuaBind.SmSelect(a1,a2,a3);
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
	static public int AdvBgEntry_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			string a1;
			checkType(l,1,out a1);
			double a2;
			checkType(l,2,out a2);
			// Two required slots, then a3 defaulting to -1000 and a4 to 1f. AdvBgEntry(s, 2)
			// passes (s, 2, -1000, 1) and AdvBgEntry(s, 2, 5) passes (s, 2, 5, 1); only a fourth
			// argument changes a4.
			int a3=-1000;
			if(argc>=3) checkType(l,3,out a3);
			float a4=1f;
			if(argc>=4) checkType(l,4,out a4);
			var ret=LuaBind.AdvBgEntry(a1,a2,a3,a4);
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
	static public int AdvBgFadeOut_s(IntPtr l) {
		try {
			float a1;
			checkType(l,1,out a1);
			// One float in, one result out; AdvBgFade below reads a Color and a float.
			var ret=LuaBind.AdvBgFadeOut(a1);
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
	static public int AdvBgFade_s(IntPtr l) {
		try {
			UnityEngine.Color a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			var ret=LuaBind.AdvBgFade(a1,a2);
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
	static public int AdvHighLightButton_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// AdvHighLightButton takes one string and AdvRemoveHighLight takes nothing, and both
			// push only the flag.
			LuaBind.AdvHighLightButton(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvRemoveHighLight_s(IntPtr l) {
		try {
			LuaBind.AdvRemoveHighLight();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvCharacterCustomize_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			UnityEngine.Vector3 a3;
			checkType(l,3,out a3);
			// A string and two Vector3 values, the same slots that BcAdvCharCustomize reads;
			// AdvCharacterInactive below reads nothing.
			LuaBind.AdvCharacterCustomize(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvCharacterInactive_s(IntPtr l) {
		try {
			LuaBind.AdvCharacterInactive();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvEntryTutorialArrow_s(IntPtr l) {
		try {
			float a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			// Three floats, all read unconditionally. AdvEntryTutorialArrowLong below reads the
			// identical slots and differs only in the LuaBind function it calls, and
			// AdvRemoveTutorialArrow reads nothing.
			var ret=LuaBind.AdvEntryTutorialArrow(a1,a2,a3);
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
	static public int AdvEntryTutorialArrowLong_s(IntPtr l) {
		try {
			float a1;
			checkType(l,1,out a1);
			float a2;
			checkType(l,2,out a2);
			float a3;
			checkType(l,3,out a3);
			var ret=LuaBind.AdvEntryTutorialArrowLong(a1,a2,a3);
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
	static public int AdvRemoveTutorialArrow_s(IntPtr l) {
		try {
			LuaBind.AdvRemoveTutorialArrow();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmCloseEvent_s(IntPtr l) {
		try {
			var ret=LuaBind.SmCloseEvent();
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
	static public int SmUpdateConsole_s(IntPtr l) {
		try {
			// SmCloseEvent above reads nothing and pushes a result; SmUpdateConsole reads nothing
			// and pushes none.
			LuaBind.SmUpdateConsole();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmAddObjectAction_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			int a3;
			checkType(l,3,out a3);
			// Two strings and an int, with a void call. SmUpdateActionList below takes one string
			// and pushes a result, and SmClearActionList reads nothing.
			LuaBind.SmAddObjectAction(a1,a2,a3);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUpdateActionList_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.SmUpdateActionList(a1);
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
	static public int SmClearActionList_s(IntPtr l) {
		try {
			LuaBind.SmClearActionList();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmUpdateSrGearStatus_s(IntPtr l) {
		try {
			LuaBind.SmUpdateSrGearStatus();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int SmTalkCharactor_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			bool a2;
			checkType(l,2,out a2);
			// A string and a bool, both read unconditionally; the call is void, like
			// SmUpdateSrGearStatus above, which reads nothing.
			LuaBind.SmTalkCharactor(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvDefPosition_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			UnityEngine.Vector3 a2;
			checkType(l,2,out a2);
			// A string and a Vector3 in slots 1 and 2; only the flag is pushed.
			LuaBind.AdvDefPosition(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvDefCharacter_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			// Three required strings. The LuaFunction in slot 4 stays null when argc is 3 and is
			// read only when a fourth argument is present, so AdvDefCharacter(a, b, c) reaches
			// LuaBind with null as its last value.
			SLua.LuaFunction a4=null;
			if(argc>=4) checkType(l,4,out a4);
			LuaBind.AdvDefCharacter(a1,a2,a3,a4);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvShowCharacter_s(IntPtr l) {
		try {
			int argc=LuaDLL.lua_gettop(l);
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			// The same optional slot 4, with default 1f, as BcAdvCharShow: three strings alone
			// pass 1 as the fourth value, while a fourth argument of 0.5 passes 0.5.
			float a4=1f;
			if(argc>=4) checkType(l,4,out a4);
			var ret=LuaBind.AdvShowCharacter(a1,a2,a3,a4);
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
	static public int AdvShowCharacters_s(IntPtr l) {
		try {
			string[] a1;
			// checkArray reads each of slots 1 to 3 as a string[], and the three arrays go to
			// LuaBind.AdvShowCharacters as separate arguments in slot order.
			checkArray(l,1,out a1);
			string[] a2;
			checkArray(l,2,out a2);
			string[] a3;
			checkArray(l,3,out a3);
			var ret=LuaBind.AdvShowCharacters(a1,a2,a3);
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
	static public int AdvExitCharacter_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			var ret=LuaBind.AdvExitCharacter(a1,a2);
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
	static public int AdvMoveCharacter_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			var ret=LuaBind.AdvMoveCharacter(a1,a2);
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
	static public int AdvPlayCharactor_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// Reads the same two string slots as AdvExitCharacter and AdvMoveCharacter above, but
			// the call is void, so only the flag is pushed.
			LuaBind.AdvPlayCharactor(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvWaitCharacterState_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			// Two strings and a result pushed back; AdvGetCharacterObject below reads one string
			// and pushes its result.
			var ret=LuaBind.AdvWaitCharacterState(a1,a2);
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
	static public int AdvGetCharacterObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.AdvGetCharacterObject(a1);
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
	static public int AdvCharacterInactiveColor_s(IntPtr l) {
		try {
			UnityEngine.Color a1;
			checkType(l,1,out a1);
			// Reads a Color from slot 1 and pushes nothing; AdvCharacterResetInactiveColor below
			// reads nothing at all.
			LuaBind.AdvCharacterInactiveColor(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int AdvCharacterResetInactiveColor_s(IntPtr l) {
		try {
			LuaBind.AdvCharacterResetInactiveColor();
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int MakeRoot_s(IntPtr l) {
		try {
			double a1;
			checkType(l,1,out a1);
			double a2;
			checkType(l,2,out a2);
			double a3;
			checkType(l,3,out a3);
			double a4;
			checkType(l,4,out a4);
			// Four doubles from slots 1 to 4, all read unconditionally, and the result pushed
			// back.
			var ret=LuaBind.MakeRoot(a1,a2,a3,a4);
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
	static public int SmLoadCharactorEvent_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// One string in slot 1 and a result pushed back.
			var ret=LuaBind.SmLoadCharactorEvent(a1);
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
	static public int DtShow_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			bool a2;
			checkType(l,2,out a2);
			// A string and a bool. DtShowDetail and DtShowDetailInner below take only the string
			// and DtCloseDetail takes nothing, and each of the four pushes a result.
			var ret=LuaBind.DtShow(a1,a2);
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
	static public int DtShowDetail_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.DtShowDetail(a1);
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
	static public int DtShowDetailInner_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.DtShowDetailInner(a1);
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
	static public int DtCloseDetail_s(IntPtr l) {
		try {
			var ret=LuaBind.DtCloseDetail();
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
	static public int bit32bor_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			// Both operands are read as int, so the Lua numbers become 32-bit signed ints before
			// LuaBind.bit32bor sees them; bit32band and bit32lshift below read the same two slots
			// and push a result the same way.
			var ret=LuaBind.bit32bor(a1,a2);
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
	static public int bit32band_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			var ret=LuaBind.bit32band(a1,a2);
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
	static public int bit32lshift_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			int a2;
			checkType(l,2,out a2);
			var ret=LuaBind.bit32lshift(a1,a2);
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
	static public int SmResultIsRankup_s(IntPtr l) {
		try {
			// Reads nothing and pushes a result.
			var ret=LuaBind.SmResultIsRankup();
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
	static public int BlEntryMessage_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// BlEntryMessage takes one string, BlEntryAdvMessage two and BlEntryAdvChoice one, and
			// all three push only the flag.
			LuaBind.BlEntryMessage(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BlEntryAdvMessage_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			LuaBind.BlEntryAdvMessage(a1,a2);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int BlEntryAdvChoice_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			LuaBind.BlEntryAdvChoice(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int TimeSend_s(IntPtr l) {
		try {
			int a1;
			checkType(l,1,out a1);
			// An int from slot 1, and only the flag pushed.
			LuaBind.TimeSend(a1);
			pushValue(l,true);
			return 1;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[Preserve]
	static public int EchoCallEvent_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// EchoCallEvent and EchoGetObject take one string and push a result; EchoEntryObject
			// between them reads three strings and a LuaFunction.
			var ret=LuaBind.EchoCallEvent(a1);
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
	static public int EchoEntryObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			string a2;
			checkType(l,2,out a2);
			string a3;
			checkType(l,3,out a3);
			SLua.LuaFunction a4;
			checkType(l,4,out a4);
			var ret=LuaBind.EchoEntryObject(a1,a2,a3,a4);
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
	static public int EchoGetObject_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			var ret=LuaBind.EchoGetObject(a1);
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
	static public int HexColor2Color_s(IntPtr l) {
		try {
			string a1;
			checkType(l,1,out a1);
			// The string in slot 1 goes to LuaBind.HexColor2Color unchanged, and the result is
			// pushed after the flag.
			var ret=LuaBind.HexColor2Color(a1);
			pushValue(l,true);
			pushValue(l,ret);
			return 2;
		}
		catch(Exception e) {
			return error(l,e);
		}
	}
	/// <summary>
	/// Builds the LuaBind table on the Lua state: getTypeTable opens it under that name, each
	/// addMember below adds one wrapper, and createTypeMetatable closes it. A wrapper defined above
	/// but not added here is not placed in the table by this method.
	/// </summary>
	[Preserve]
	static public void reg(IntPtr l) {
		getTypeTable(l,"LuaBind");
		// addMember names each entry after the method passed in and drops the _s suffix, which
		// marks a static function, so IsOpenAllGear_s is called from Lua as LuaBind.IsOpenAllGear;
		// renaming a wrapper renames the Lua function.
		addMember(l,IsOpenAllGear_s);
		addMember(l,AdBannerOn_s);
		addMember(l,AdBannerOff_s);
		addMember(l,AdMovie_s);
		addMember(l,FadeIn_s);
		addMember(l,BlackOut_s);
		addMember(l,WhiteOut_s);
		addMember(l,WaitFade_s);
		addMember(l,BgmPlay_s);
		addMember(l,BgmFadeOutAsync_s);
		addMember(l,BgmWaitStart_s);
		addMember(l,BgmFade_s);
		addMember(l,BgmLoopOff_s);
		addMember(l,SeEntryBankAsync_s);
		addMember(l,SeReleaseBank_s);
		addMember(l,SePlay_s);
		addMember(l,SeFadeOut_s);
		addMember(l,Dialog_s);
		addMember(l,CameraAnimationPlay_s);
		addMember(l,CameraAnimationWait_s);
		addMember(l,CameraSetLutTexture_s);
		addMember(l,CameraUiAnimationPlay_s);
		addMember(l,CameraUiAnimationWait_s);
		addMember(l,ColorSet_s);
		addMember(l,ColorAnime_s);
		addMember(l,ColorAnimeComplete_s);
		addMember(l,AlphaAnime_s);
		addMember(l,AlphaAnimeComplete_s);
		addMember(l,GoFadeOut_s);
		addMember(l,GoFadeIn_s);
		addMember(l,GoAnimationPlay_s);
		addMember(l,GoAnimationPlayChild_s);
		addMember(l,GoAnimationSpeed_s);
		addMember(l,GoAnimationWait_s);
		addMember(l,GoEndDestroy_s);
		addMember(l,GoLocalMove_s);
		addMember(l,GoLocalJump_s);
		addMember(l,GoScale_s);
		addMember(l,GoPunchScale_s);
		addMember(l,GoShakeScale_s);
		addMember(l,GoRotate_s);
		addMember(l,GoShakeRotate_s);
		addMember(l,TweenLoops_s);
		addMember(l,TweenRelative_s);
		addMember(l,GoTweenPlay_s);
		addMember(l,GoTweenPause_s);
		addMember(l,GoTweenRestart_s);
		addMember(l,GoTweenPlayChild_s);
		addMember(l,GoTweenPauseChild_s);
		addMember(l,GoTweenRestartChild_s);
		addMember(l,GoParticlePlay_s);
		addMember(l,GoParticleWait_s);
		addMember(l,GoEnableChild_s);
		addMember(l,WinOpen_s);
		addMember(l,WinSelect_s);
		addMember(l,BcLockButton_s);
		addMember(l,BcHighLightButton_s);
		addMember(l,BcRemoveHighLight_s);
		addMember(l,BcAdvCharShow_s);
		addMember(l,BcAdvCharCustomize_s);
		addMember(l,BcAdvMessClose_s);
		addMember(l,BcAdvMessage_s);
		addMember(l,BcGetTime_s);
		addMember(l,BcIsOpenNotReleaseExtention_s);
		// SmSave and LuaPersistence are added here in the same order as they are defined above;
		// the order of the addMember calls does not change the names Lua sees.
		addMember(l,SmSave_s);
		addMember(l,LuaPersistence_s);
		addMember(l,SmIsDisableEvent_s);
		addMember(l,SmGetMapInfo_s);
		addMember(l,SmGetMapNo_s);
		addMember(l,SmSetNodeNo_s);
		addMember(l,SmGetNodeNo_s);
		addMember(l,SmGetNodeNoByType_s);
		addMember(l,SmGetDirectionNodeNo_s);
		addMember(l,SmGetNodeDirectionNodeNo_s);
		addMember(l,SmGetNodeNoString_s);
		addMember(l,SmGetSceneNo_s);
		addMember(l,SmGetNodeNoFromPosition_s);
		addMember(l,SmGetPositionFromNodeNo_s);
		addMember(l,SmGetMovableNodeList_s);
		addMember(l,SmGetMoveCost_s);
		addMember(l,SmGetSceneObject_s);
		addMember(l,SmGetSceneObjectChild_s);
		addMember(l,SmEntryCustomObject_s);
		addMember(l,SmDeleteCustomObject_s);
		addMember(l,SmGetCustomObject_s);
		addMember(l,SmGetCustomObjectChild_s);
		addMember(l,SmGetSearchingGameObject_s);
		addMember(l,SmSetSearchingGameObject_s);
		addMember(l,SmSetSearchedObject_s);
		addMember(l,SmEnableCustomObject_s);
		addMember(l,SmEnableCustomObjectCollider_s);
		addMember(l,SmOpenSearchObjectDataWindow_s);
		addMember(l,SmReleaseCustomSceneObject_s);
		addMember(l,SmUiLockButton_s);
		addMember(l,SmUiUnlockButton_s);
		addMember(l,SmUiPlayAnim_s);
		addMember(l,SmUiWaitAnim_s);
		addMember(l,SmLogMessage_s);
		addMember(l,SmLogWait_s);
		addMember(l,SmLogEntryData_s);
		addMember(l,SmCallStart_s);
		addMember(l,SmCallWaitReceive_s);
		addMember(l,SmCallReceive_s);
		addMember(l,SmCallDisp_s);
		addMember(l,SmCallEnd_s);
		addMember(l,SmOpenGearMessageDialog_s);
		addMember(l,SmCloseGearDialog_s);
		addMember(l,SmCloseGearWindow_s);
		addMember(l,SmClearInfo_s);
		addMember(l,SmUpdateInfo_s);
		addMember(l,SmMapPosition_s);
		addMember(l,SmIsMovable_s);
		addMember(l,SmIsMovableDirection_s);
		addMember(l,GetSoSearchMapSettings_s);
		addMember(l,SmHideSelectedObjectsState_s);
		addMember(l,SmResumeSelectedObjectsState_s);
		addMember(l,SmUpdateSearchedObjectRateInMap_s);
		addMember(l,SmHide_s);
		addMember(l,SmShow_s);
		addMember(l,SmUpdateEventActionButton_s);
		addMember(l,SmBgShake_s);
		addMember(l,SmSetUnsearchedObjectColor_s);
		addMember(l,SmPlayerEnergy_s);
		addMember(l,SmPlayerAddEnergy_s);
		addMember(l,SmPlayerGetEnergyLevel_s);
		addMember(l,SmPlayerDirtyTicket_s);
		addMember(l,SmPlayerDirty_s);
		addMember(l,TicketGet_s);
		addMember(l,TicketConsume_s);
		addMember(l,SmInput_s);
		addMember(l,SmHighLight_s);
		addMember(l,SmHighLightButton_s);
		addMember(l,SmRemoveHighLight_s);
		addMember(l,SmUiDirtyUpdateItem_s);
		addMember(l,SmTrashItem_s);
		addMember(l,SmUiTipsMessage_s);
		addMember(l,SmGetPositionMessage_s);
		addMember(l,SmGetTouchPosition_s);
		addMember(l,AdvClose_s);
		addMember(l,EventClose_s);
		addMember(l,SmIsOpenMessageWindow_s);
		addMember(l,SmOpenMessageWindow_s);
		addMember(l,SmCloseMessageWindow_s);
		addMember(l,SmWaitCloseMessageWindow_s);
		addMember(l,SmMessage_s);
		addMember(l,SmMessagePriority_s);
		addMember(l,SmMessagePosition_s);
		addMember(l,AdvClearMessage_s);
		addMember(l,SmSelect_s);
		addMember(l,AdvBgEntry_s);
		addMember(l,AdvBgFadeOut_s);
		addMember(l,AdvBgFade_s);
		addMember(l,AdvHighLightButton_s);
		addMember(l,AdvRemoveHighLight_s);
		addMember(l,AdvCharacterCustomize_s);
		addMember(l,AdvCharacterInactive_s);
		addMember(l,AdvEntryTutorialArrow_s);
		addMember(l,AdvEntryTutorialArrowLong_s);
		addMember(l,AdvRemoveTutorialArrow_s);
		addMember(l,SmCloseEvent_s);
		addMember(l,SmUpdateConsole_s);
		addMember(l,SmAddObjectAction_s);
		addMember(l,SmUpdateActionList_s);
		addMember(l,SmClearActionList_s);
		addMember(l,SmUpdateSrGearStatus_s);
		addMember(l,SmTalkCharactor_s);
		addMember(l,AdvDefPosition_s);
		addMember(l,AdvDefCharacter_s);
		addMember(l,AdvShowCharacter_s);
		addMember(l,AdvShowCharacters_s);
		addMember(l,AdvExitCharacter_s);
		addMember(l,AdvMoveCharacter_s);
		addMember(l,AdvPlayCharactor_s);
		addMember(l,AdvWaitCharacterState_s);
		addMember(l,AdvGetCharacterObject_s);
		addMember(l,AdvCharacterInactiveColor_s);
		addMember(l,AdvCharacterResetInactiveColor_s);
		addMember(l,MakeRoot_s);
		addMember(l,SmLoadCharactorEvent_s);
		addMember(l,DtShow_s);
		addMember(l,DtShowDetail_s);
		addMember(l,DtShowDetailInner_s);
		addMember(l,DtCloseDetail_s);
		addMember(l,bit32bor_s);
		addMember(l,bit32band_s);
		addMember(l,bit32lshift_s);
		addMember(l,SmResultIsRankup_s);
		addMember(l,BlEntryMessage_s);
		addMember(l,BlEntryAdvMessage_s);
		addMember(l,BlEntryAdvChoice_s);
		addMember(l,TimeSend_s);
		addMember(l,EchoCallEvent_s);
		addMember(l,EchoEntryObject_s);
		addMember(l,EchoGetObject_s);
		addMember(l,HexColor2Color_s);
		// The constructor argument is null, so no constructor wrapper is registered for LuaBind,
		// unlike LuaAction's reg, which passes its constructor; only the static functions added
		// above are set on this table.
		createTypeMetatable(l,null, typeof(LuaBind));
	}
}
