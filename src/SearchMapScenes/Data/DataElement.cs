/*
 * Describes search map categories and entries, and copies an entry's per-section states out of Lua
 * tables into a C# array that ClearNew and UpdateStates keep current.
 */
using SLua;
using UnityEngine;

namespace SearchMapScenes.Data
{
    public class CategoryInfo
    {
        public int index;
        public string name;
        public string enName;
        public string displayName;
        public Sprite spriteIcon;
        public Sprite spriteIconSmall;
    }

    public class DataElement
    {
        public string name;
        public int openIndex;
        public int sortIndex;
        public CategoryInfo category;
        public string serialCode;
        public string displayName;
        public string textureName;
        public string thumbnailName;
        public string detailTextureName;
        public string detailMainSpriteName;
        public string text;
        public string[] tags;
        public DataSectionState[] sectionStates;
        public LuaTable luaSectionState;


        public void ClearNew()
        {
            // The Lua function is called first so that the following UpdateStates reads the
            // changed Lua data.
            m.lua.luaState.getFunction("dtClearNew").call(name);
            UpdateStates();
        }

        public void UpdateStates()
        {
            LuaTable luaDetail = SearchMapData.GetLuaDataDetailTable(name);
            // The array must already be sized, and its length sets how many detail entries are
            // read.
            for (int i = 0; i < sectionStates.Length; i++)
            {
                // Lua tables are 1-based, so C# slot 0 reads Lua entry 1.
                LuaTable luaSection = (LuaTable)luaDetail[i + 1];
                // A section name missing from luaSectionState gives -1, cast unchanged to
                // DataSectionState.
                sectionStates[i] = (DataSectionState)luaSectionState.GetIntValue((string)luaSection["name"], -1);
            }
        }
    }

}
