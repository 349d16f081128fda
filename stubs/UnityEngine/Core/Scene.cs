// Stand-in for Unity's UnityEngine.SceneManagement.Scene and the engine's list of loaded scenes (engine not in the project).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {

	/// A handle to a loaded scene. New GameObjects join the active scene; DontDestroyOnLoad moves them to its own scene.
	public struct Scene {
		internal class Data { public string name, path; public int buildIndex; public bool isLoaded; }
		static Dictionary<int, Data> sScenes = new Dictionary<int, Data>();
		static int sNextHandle;
		internal static int sActive, sDontDestroyOnLoad;

		int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		static Scene() { ResetAll(); }

		Data data { get { sScenes.TryGetValue(m_Handle, out var d); return d; } }
		public int handle { get { return m_Handle; } }
		public string name { get { return data?.name; } internal set { if (data != null) data.name = value; } }
		public string path { get { return data?.path; } }
		public int buildIndex { get { return data?.buildIndex ?? -1; } }
		public bool isLoaded { get { return data?.isLoaded ?? false; } internal set { if (data != null) data.isLoaded = value; } }
		public bool isDirty { get { return false; } }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public bool IsValid() { return data != null; }
		public GameObject[] GetRootGameObjects() {
			int h = m_Handle;
			return GameObject.sAll.Where(g => !g.mDestroyed && g.mScene == h && g.transform.mParent == null).ToArray();
		}
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object o) { return o is Scene s && s.m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
		public override string ToString() { return name; }

		// Hooks for the scene manager stand-in.

		/// Registers a new loaded scene (not yet active).
		internal static Scene Create(string name, int buildIndex, string path = null) {
			int h = ++sNextHandle;
			sScenes[h] = new Data { name = name, buildIndex = buildIndex, path = path ?? "Assets/Scenes/" + name + ".unity", isLoaded = true };
			return new Scene(h);
		}
		/// The scene new GameObjects join.
		internal static Scene active { get { return new Scene(sActive); } set { sActive = value.m_Handle; } }
		internal static Scene dontDestroyOnLoad { get { return new Scene(sDontDestroyOnLoad); } }
		/// Loaded scenes other than the DontDestroyOnLoad one, in load order.
		internal static Scene[] loaded { get { return sScenes.Where(p => p.Value.isLoaded && p.Key != sDontDestroyOnLoad).OrderBy(p => p.Key).Select(p => new Scene(p.Key)).ToArray(); } }
		/// Destroys every root object of the scene now (OnDisable/OnDestroy run).
		internal static void DestroyRoots(Scene s) {
			foreach (var go in s.GetRootGameObjects()) Object.DestroyImmediate(go);
		}
		/// Destroys the scene's objects and forgets the scene.
		internal static void Unload(Scene s) {
			DestroyRoots(s);
			sScenes.Remove(s.m_Handle);
		}
		/// Back to the start: one loaded, active scene ("Main", build index 0) and the DontDestroyOnLoad scene.
		internal static void ResetAll() {
			sScenes.Clear();
			sNextHandle = 0;
			var ddol = Create("DontDestroyOnLoad", -1, "");
			sDontDestroyOnLoad = ddol.m_Handle;
			sActive = Create("Main", 0).m_Handle;
		}
	}
}
