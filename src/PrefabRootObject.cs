/*
 * Marks a Lua-exposed root object type that adds nothing to RootObjectBase.
 */
using SLua;

[CustomLuaClass]
public class PrefabRootObject : RootObjectBase {
}
