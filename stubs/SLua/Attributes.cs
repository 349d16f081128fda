// Stand-in for SLua's attributes and its callback type (the Lua binding plug-in is not in the project).
using System;

namespace SLua
{
	/// <summary>A C# function Lua calls: arguments on the stack of l; returns how many results it pushed.</summary>
	public delegate int LuaCSFunction(IntPtr l);

	/// <summary>Marks a class whose wrapper binds it to Lua.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	public class CustomLuaClassAttribute : Attribute { }

	/// <summary>Keeps a member out of the generated wrapper.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DoNotToLuaAttribute : Attribute { }

	/// <summary>Marks a class whose static GetBindList() gives the reg functions LuaSvr runs, lowest order first.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class LuaBinderAttribute : Attribute
	{
		public int order;
		public LuaBinderAttribute(int order) { this.order = order; }
	}

	/// <summary>Marks a static method handed to native code as a callback.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
