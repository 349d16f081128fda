// Stand-in for SLua's LuaSvr: makes the state and runs the [LuaBinder] lists that register the wrappers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SLua
{
	public class LuaSvr
	{
		public LuaState luaState { get; private set; }

		public LuaSvr()
		{
			// The object that runs Yield's waits is made now, as the plug-in makes its proxy here.
			var proxy = LuaSvrGameObject.instance;
		}

		/// <summary>
		/// Creates the state with the standard libraries, runs the reg functions of each
		/// [LuaBinder(n)] class's GetBindList(), lowest n first, reporting tick(percent), then complete().
		/// </summary>
		public void init(Action<int> tick, Action complete)
		{
			luaState = new LuaState();
			try {
				Assembly.Load("Assembly-CSharp");
			} catch(Exception) {
			}
			var binders = new List<KeyValuePair<int, Type>>();
			foreach(var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try {
					types = asm.GetTypes();
				} catch(ReflectionTypeLoadException e) {
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach(var type in types) {
					var attr = type.GetCustomAttribute<LuaBinderAttribute>();
					if(attr != null) { binders.Add(new KeyValuePair<int, Type>(attr.order, type)); }
				}
			}
			var list = new List<Action<IntPtr>>();
			foreach(var binder in binders.OrderBy(b => b.Key)) {
				var get = binder.Value.GetMethod("GetBindList", BindingFlags.Public | BindingFlags.Static);
				if(get != null) { list.AddRange((Action<IntPtr>[])get.Invoke(null, null)); }
			}
			IntPtr l = luaState.lua.Handle;
			for(int i = 0; i < list.Count; i++) {
				try {
					list[i](l);
				} catch(Exception e) {
					UnityEngine.Debug.LogError("lua bind " + list[i].Method.DeclaringType + ": " + e);
				}
				tick?.Invoke((i + 1) * 100 / list.Count);
			}
			tick?.Invoke(100);
			complete?.Invoke();
		}
	}

	/// <summary>The hidden object whose coroutines wait for what Lua's Yield(x) hands over.</summary>
	public class LuaSvrGameObject : UnityEngine.MonoBehaviour
	{
		static LuaSvrGameObject sInstance;

		internal static LuaSvrGameObject instance {
			get {
				if(sInstance == null) {
					var go = new UnityEngine.GameObject("LuaSvrProxy");
					DontDestroyOnLoad(go);
					sInstance = go.AddComponent<LuaSvrGameObject>();
				}
				return sInstance;
			}
		}
	}
}
