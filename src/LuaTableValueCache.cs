using System;
using UniRx;

/// <summary>
/// A field of a Lua table kept as an observable copy. Setting value writes it to Lua and notifies
/// subscribers; ForceUpdate reads it again after Lua has changed it. Subscribers get the current
/// value at once.
/// </summary>
public class LuaTableValueCache<T> : IObservable<T>
{
	LuaTableRef mLuaTableRef;
	string mKey;
	ReactiveProperty<T> mValue;

	public LuaTableValueCache(LuaTableRef luaTableRef, string key)
	{
		mLuaTableRef = luaTableRef;
		mKey = key;
		mValue = new ReactiveProperty<T>(FromLua(luaTableRef[key]));
	}

	public T value
	{
		get { return mValue.Value; }
		set
		{
			mLuaTableRef[mKey] = ToLua(value);
			mValue.Value = value;
		}
	}

	/// <summary>
	/// Reads the field from Lua; subscribers hear of it only when it changed.
	/// </summary>
	public void ForceUpdate()
	{
		mValue.Value = FromLua(mLuaTableRef[mKey]);
	}

	/// <summary> nil reads as default(T) </summary>
	protected virtual T FromLua(object luaValue)
	{
		return luaValue == null ? default(T) : (T)luaValue;
	}

	protected virtual object ToLua(T value)
	{
		return value;
	}

	public IDisposable Subscribe(IObserver<T> observer)
	{
		return mValue.Subscribe(observer);
	}

	public static implicit operator T(LuaTableValueCache<T> cache)
	{
		return cache.value;
	}

	public override string ToString()
	{
		return value.ToString();
	}
}
