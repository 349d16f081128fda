/*
 * Runs Lua functions as Unity coroutines that wait until the Lua side signals completion.
 * Initialize must run first: it stores the Lua state and fetches the helper functions
 * callAsCoroutine and callEventAsCoroutine. Each async method calls one helper with its target and
 * a LuaAction callback, then yields one frame at a time until that callback clears a local busy
 * flag. The observer variants also pass the callback's argument to OnNext and then complete. Event
 * calls look up a named field on a table and do nothing when the table or the field is absent.
 */
using UnityEngine;
using System.Collections;
using SLua;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

public class LuaCtl
{
    public static LuaState luaState { get; protected set; }
	public static LuaSvr lua;

	public static LuaFunction luaFuncCallAsCoroutine { get; protected set; }
	public static LuaFunction luaFuncCallEventAsCoroutine { get; protected set; }

	public static void Initialize(LuaState _luaState)
	{
        luaState = _luaState;
		luaFuncCallAsCoroutine = luaState.getFunction("callAsCoroutine");
		luaFuncCallEventAsCoroutine = luaState.getFunction("callEventAsCoroutine");
	}

	public static IEnumerator CallAsCoroutineAsync(LuaFunction luaFunc, object param = null, object param2 = null, object param3 = null)
	{
		if( null == luaFunc )
		{
			// A null function ends the coroutine at once without calling Lua.
			yield break;
		}

		bool isBusy = true;

		// The helper receives the target function, the completion callback and up to three
		// parameters, in that order.
		luaFuncCallAsCoroutine.call(new object[]
		                            {
			luaFunc, 
			new LuaAction(a =>
			              {
				isBusy = false;
			}), 
			param, param2, param3
		});
		
		// If the Lua side never invokes the callback, this loop keeps waiting.
		while(isBusy)
		{
			yield return null;
		}
	}

	public static IEnumerator CallAsCoroutineAsync(string luaFuncName, object param = null, object param2 = null, object param3 = null)
	{
        LuaFunction luaFunc = luaState.getFunction(luaFuncName);
		if( null == luaFunc )
		{
            Debug.LogError("not found function :" + luaFuncName);
			yield break;
		}

        // Yielding the nested enumerator makes Unity run it to the end before this coroutine
        // resumes.
        yield return CallAsCoroutineAsync(luaFunc, param, param2, param3);
    }

	public static IEnumerator CallAsCoroutineAsync(IObserver<object> observer, LuaFunction luaFunc, object param = null)
	{
		bool isBusy = true;
		
		// This variant forwards only one parameter.
		luaFuncCallAsCoroutine.call(luaFunc,
		                            new LuaAction(a => {
			isBusy = false;

				observer.OnNext(a);
		}),
		                            param
		                            );
		
		while(isBusy)
		{
			yield return null;
		}
		observer.OnCompleted();
	}

    /// <summary>
    /// luaテーブルのフィールドの関数を呼び出す。
    /// </summary>
    /// <returns></returns>
    /// <param name="luaTableName">Lua table name.</param>
    /// <param name="eventName">Event name.</param>
    public static IEnumerator CallEventAsync(string luaTableName, string eventName)
    {
        // The table is read through the lua field's state, not luaState, so lua must also be set.
        LuaTable luaTable = lua.luaState.getTable(luaTableName);
        return CallEventAsync(luaTable, eventName);
    }

	public static IEnumerator CallEventAsync(LuaTable luaTable, string eventName)
	{
		if( null != luaTable && null != luaTable[eventName]) {
			
			// The observer-based coroutine is wrapped as an observable and turned back into a
			// coroutine so this one can wait on it.
			yield return Observable.FromCoroutine<object>(observer => CallEventAsCoroutineAsync(observer, luaTable, eventName))
				.StartAsCoroutine();
		
		}
    }

    static IEnumerator CallEventAsCoroutineAsync(IObserver<object> observer, LuaTable luaTable, string eventName)
    {
        bool isBusy = true;

        luaFuncCallEventAsCoroutine.call(luaTable, eventName,
                                    new LuaAction(a =>
                                    {
                                        isBusy = false;

                                        observer.OnNext(a);
                                    })
                                    );
		
		while(isBusy)
		{
			yield return null;
		}
		observer.OnCompleted();
    }
}
