/*
 * Debug and access helpers for SLua tables. Both Dump overloads write the table into a
 * StringWriter through DumpLuaTableInternal and log the text once. The getters read a number or an
 * array entry by key.
 */
using System.IO;
using UnityEngine;
using SLua;


public static class LuaTableExtension
{
    /// <summary>
    /// (デバッグ用)ダンプ
    /// </summary>
    static public void Dump(this LuaTable luaTable)
    {
        if (luaTable == null)
        {
            return;
        }

        StringWriter sw = new StringWriter();
        DumpLuaTableInternal(sw, luaTable);
        Debug.Log(sw.ToString());
    }

    /// <summary>
    /// (デバッグ用)ダンプ
    /// </summary>
    static public void Dump(this LuaTable luaTable,string name)
    {
        if (luaTable == null)
        {
            Debug.Log(name + " is null");
            return;
        }
        StringWriter sw = new StringWriter();
        sw.WriteLine(name+":");
        DumpLuaTableInternal(sw, luaTable);
        Debug.Log(sw.ToString());
    }

    /// <summary>
    /// Recurses depth-first, indenting two spaces per level. A nested table prints its key alone,
    /// with its entries indented below it, e.g. "stats" then "  hp:10".
    /// </summary>
    static private void DumpLuaTableInternal(StringWriter stream, LuaTable luaTable,int level=0)
    {
        string tab = new string(' ',level*2);
        foreach (LuaTable.TablePair pair in luaTable)
        {
            if (pair.value.GetType() == typeof(LuaTable))
            {
                stream.WriteLine(tab + pair.key);
                DumpLuaTableInternal(stream, (LuaTable)pair.value, level + 1);
            }
            else
            {
                stream.WriteLine(tab + pair.key + ":" + pair.value);
            }
        }
    }

    public static int GetIntValue(this LuaTable luaTable, string name,int nilValue=-1)
    {
        var value = luaTable[name];
        if (value == null)
            return nilValue;
        // The value must be a boxed double and is truncated toward zero, so 2.9 gives 2 and -2.9
        // gives -2. Any other boxed type makes the unboxing throw InvalidCastException.
        return (int)(double)value;
    }

    public static object GetArrayValue(this LuaTable luaTable, string name,int index)
    {
        // The index is passed to the table unchanged. A missing name yields a null array, and the
        // lookup then throws NullReferenceException.
        LuaTable array = (LuaTable)luaTable[name];
        return array[index];
    }
}
