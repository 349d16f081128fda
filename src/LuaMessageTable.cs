/*
 * Looks up entries in a two-level Lua table, first by category and then by id.
 */
using SLua;

public class LuaMessageTable
{
	private LuaTable allMessageTable;

    public LuaMessageTable(LuaTable messageTable)
    {
        allMessageTable = messageTable;
    }

    public string GetMessage(string category, string id)
    {
		// A missing category gives an empty string here and null in GetMessageTable.
		LuaTable t = (LuaTable)allMessageTable [category];
		if (t == null) {
			return string.Empty;
		}
		// A missing id also gives an empty string, but a non-string entry makes the cast throw
		// InvalidCastException.
		return (string)t [id] ?? string.Empty;
    }

	public LuaTable GetMessageTable(string category, string id)
	{
		LuaTable t = (LuaTable)allMessageTable [category];
		if (t == null) {
			return null;
		}
		return (LuaTable)t [id];
	}
}
