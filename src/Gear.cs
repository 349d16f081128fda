/*
 * Wraps entries of the Lua tables "gear.ex", "gear.sr" and "gear.en" as typed C# gear objects.
 * ExGear and SrGear lookups are cached per id in static dictionaries, while EnGear is built fresh
 * on every call. GearBase keeps the Lua table and reads its shared fields on each access. SrGear
 * and EnGear copy their own fields once, in the constructor.
 */
using System.Collections.Generic;

public class Gear {
    /// <summary>
    /// Clears only exGearDict, so cached SrGear objects remain after this call.
    /// </summary>
    public static void FlushCache() {
        exGearDict.Clear();
    }

    public static ExGear GetExGearParameter(string gearId) {
        ExGear ret;
        if (exGearDict.TryGetValue(gearId, out ret)) {
            return ret;
        }
        var lt = (SLua.LuaTable)m.lua.luaState["gear.ex"];
        ret = new ExGear(gearId, (SLua.LuaTable)lt[gearId]);
        exGearDict[gearId] = ret;
        return ret;
    }

    public static SrGear GetSrGearParameter(string gearId) {
        SrGear ret;
        if (srGearDict.TryGetValue(gearId, out ret)) {
            return ret;
        }
        var lt = (SLua.LuaTable)m.lua.luaState["gear.sr"];
        ret = new SrGear(gearId, (SLua.LuaTable)lt[gearId]);
        srGearDict[gearId] = ret;
        return ret;
    }

    public static List<SrGear> GetSrGearList() {
        var lt = (SLua.LuaTable)m.lua.luaState["gear.sr"];
        List<SrGear> ret = new List<SrGear>();
        // Goes through GetSrGearParameter for every key, so each SrGear visited is cached,
        // including gears that IsOpened filters out.
        foreach (SLua.LuaTable.TablePair pair in lt) {
            var gear = GetSrGearParameter((string)pair.key);
            if (gear.IsOpened()) {
                ret.Add(gear);
            }
        }
        return ret;
    }

    public  static EnGear GetEnGearParameter(string gearId) {
        // Has no cache, so rt and apl are read fresh from Lua on each call.
        var lt = m.lua.luaState.getTable("gear.en");
        return new EnGear(gearId, (SLua.LuaTable)lt[gearId]);
    }

    private static Dictionary<string, ExGear> exGearDict = new Dictionary<string, ExGear>();
    private static Dictionary<string, SrGear> srGearDict = new Dictionary<string, SrGear>();

    public class GearBase {
        protected SLua.LuaTable luaTable;
        public string id;
        /// <summary>
        /// A static flag shared by all gear kinds. It lets IsOpened skip the Lua check for any key
        /// other than "ng".
        /// </summary>
        public static bool isOpenAllGear = false;

        public GearBase(string id, SLua.LuaTable table) {
            this.id = id;
            this.luaTable = table;
        }

        public int sid {
            get {
                // Lua numbers arrive as double, so the value is unboxed as double first and then
                // truncated to int.
                return (int)((double)luaTable["sid"]);
            }
        }
        public string name {
            get {
                // "name" is a Lua array, indexed from 1: index 1 holds name and index 2 holds
                // englishName.
                return (string)((SLua.LuaTable)luaTable["name"])[1];
            }
        }
        public string englishName {
            get {
                return (string)((SLua.LuaTable)luaTable["name"])[2];
            }
        }
        public string explanation  {
            get {
                return (string)luaTable["exp"];
            }
        }
        public string attr {
            get {
                return (string)luaTable["attr"];
            }
        }

        /// <summary>
        /// "open" is read as {key, arg}. For example, {"x", 3} calls the Lua function
        /// gear.judgeOpen.x with 3. A nil result counts as false, and any other non-boolean result
        /// fails the cast.
        /// </summary>
        public bool IsOpened() {
            var t = (SLua.LuaTable)luaTable["open"];
            var key = (string)t[1];
            if (key != "ng" && isOpenAllGear) {
                return true;
            }
            var funcName = "gear.judgeOpen." + key;
            var f = m.lua.luaState.getFunction(funcName);
            object ret = f.call(t[2]) ?? false;
            return (bool)ret;
        }

    }

    public class ExGear : GearBase {
        public ExGear(string id, SLua.LuaTable table) : base(id, table) {
        }

        public float cdt {
            get {
                // ExGear properties read the table on each access and narrow the value from double
                // to float.
                return (float)((double)luaTable["cdt"]);
            }
        }
        public float apply {
            get {
                return (float)((double)luaTable["apl"]);
            }
        }
        public float rt {
            get {
                return (float)((double)luaTable["rt"]);
            }
        }
        public float lt {
            get {
                return (float)((double)luaTable["lt"]);
            }
        }
    }

    public class SrGear : GearBase {
        public string type;
        public int ticket;
        public string consumeType;
        public string tag;
        public string label;

        /// <summary>
        /// These fields are copied once here, so a cached SrGear keeps the values it had when it
        /// was first built.
        /// </summary>
        public SrGear(string id, SLua.LuaTable luaTable) : base(id, luaTable) {
            type = (string)luaTable["type"];
            ticket = (int)((double)luaTable["ticket"]);
            consumeType = (string)luaTable["con"];
            tag = (string)luaTable["tag"];
            label = (string)luaTable["lb"];
        }
    }

    public class EnGear : GearBase {
        public float rt;
        public float apply;

        public EnGear(string id, SLua.LuaTable luaTable) : base(id, luaTable) {
            rt = (float)((double)luaTable["rt"]);
            apply = (float)((double)luaTable["apl"]);
        }
    }
}
