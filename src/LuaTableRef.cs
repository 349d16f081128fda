using SLua;

/// <summary>
/// A shared reference to a Lua table. The values bound to it follow SetLuaTable when the script's
/// table is replaced.
/// </summary>
public class LuaTableRef
{
	public LuaTable luaTable { get; private set; }

	public LuaTableRef(LuaTable luaTable)
	{
		this.luaTable = luaTable;
	}

	public void SetLuaTable(LuaTable luaTable)
	{
		this.luaTable = luaTable;
	}

	public object this[string key]
	{
		get { return luaTable[key]; }
		set { luaTable[key] = value; }
	}
}
