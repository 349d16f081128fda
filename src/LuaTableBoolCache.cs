/// <summary>
/// LuaTableValueCache of a flag; nil reads as false.
/// </summary>
public class LuaTableBoolCache : LuaTableValueCache<bool>
{
	public LuaTableBoolCache(LuaTableRef luaTableRef, string key) : base(luaTableRef, key) { }
}
