/// <summary>
/// LuaTableValueCache of an integer; Lua keeps it as a number (double).
/// </summary>
public class LuaTableIntCache : LuaTableValueCache<int>
{
	public LuaTableIntCache(LuaTableRef luaTableRef, string key) : base(luaTableRef, key) { }

	protected override int FromLua(object luaValue)
	{
		return System.Convert.ToInt32(luaValue);
	}

	protected override object ToLua(int value)
	{
		return (double)value;
	}
}
