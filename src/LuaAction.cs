using System;
using SLua;

/// <summary>
/// A C# callback handed to Lua; the Lua helpers (callAsCoroutine, callEventAsCoroutine) call
/// Invoke with their result when the coroutine ends.
/// </summary>
[CustomLuaClass]
public class LuaAction
{
	Action<object> mAction;

	public LuaAction(Action<object> action)
	{
		mAction = action;
	}

	public void Invoke(object result)
	{
		mAction(result);
	}
}
