/*
 * Exposes helpers to Lua through SLua's CustomLuaClass. They build area ids of the form
 * "layer-level-area", parse them back, and look up an area's parameters in the Lua table
 * "area.info". Each result is wrapped in Table, whose properties read fields by key.
 */
using SLua;
using System.Linq;

[CustomLuaClass]
public class Area
{
	public static string GetId(int layer, int level, int area)
	{
		return string.Format("{0}-{1}-{2}", layer, level, area);
	}

    public static string GetId(int[] area)
    {
        return GetId(area[0], area[1], area[2]);
    }

	public static Table GetParameter(int layer, int level, int area)
	{
        return GetParameter(GetId(layer, level, area));
	}

    public static Table GetParameter(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        var table = m.lua.luaState.getTable("area.info");
        var area = (LuaTable)table[id];
        if (area == null)
        {
            return null;
        }
        return new Table(area);
    }

    static readonly char[] idSplitCharactor = new char[] { '-' };
    
	public static int[] IdToArray(string id)
	{
        var elements = id.Split(idSplitCharactor);
		if (elements.Length != 3)
		{
			return null;
		}
        return elements.Select(int.Parse).ToArray();
	}

	public static string IconToSpriteName(string icon)
	{
		return "layer_areaicon_" + icon;
	}

    public class Table
    {
        LuaTable mTable;
        public UnityEngine.Color unsearchdObjectColor = UnityEngine.Color.white;

        public Table(LuaTable table)
        {
            mTable = table;
            // The "usc" string is given a "#" prefix and parsed as an HTML colour into
            // unsearchdObjectColor.
            UnityEngine.ColorUtility.TryParseHtmlString("#" + (string)mTable["usc"], out unsearchdObjectColor);
        }

        /// <summary>
        /// Lua numbers arrive as double, hence the double cast before the int or float conversion.
        /// "name" is a Lua array, so keys 1 and 2 are its first and second elements.
        /// </summary>
        public int mapNo => (int)(double)mTable["map"];
        public string name => (string)((LuaTable)mTable["name"])[1];
        public string englishName => (string)((LuaTable)mTable["name"])[2];
		public string shortName => (string)mTable["sname"];
        public string icon => (string)mTable["icon"];
        public float defaultSearchTime => (float)(double)mTable["st"];
        public int salvageBonus => mTable.GetIntValue("slb", -1);
        public int completeBonus => mTable.GetIntValue("cmb", -1);
    }
}
