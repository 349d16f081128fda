/// <summary>
/// An integer field of a Lua table, read and written on every access (Lua keeps it as a number).
/// </summary>
public class LuaTableInt
{
	LuaTableRef mLuaTableRef;
	string mKey;

	public LuaTableInt(LuaTableRef luaTableRef, string key)
	{
		mLuaTableRef = luaTableRef;
		mKey = key;
	}

	/// <summary> nil reads as 0 </summary>
	public int value
	{
		get { return System.Convert.ToInt32(mLuaTableRef[mKey]); }
		set { mLuaTableRef[mKey] = (double)value; }
	}

	public static implicit operator int(LuaTableInt luaTableInt)
	{
		return luaTableInt.value;
	}
}
