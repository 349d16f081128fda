// Stand-in for Unity's UnityEngine.Object (engine not in the project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	/// Base of every engine object: a name, and "null" once destroyed.
	public class Object {
		static int sNextId;
		int mId = --sNextId;
		string mName;
		internal bool mDestroyed;

		/// <summary>
		/// A destroyed object still gives its name in this stub, unlike Unity, which throws a
		/// MissingReferenceException when a destroyed object's name is read.
		/// </summary>
		public virtual string name { get { return mName; } set { mName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return mId; }
		public override int GetHashCode() { return mId; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && mDestroyed; }
		public override string ToString() { return (mDestroyed ? "null" : name) + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.mDestroyed; }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a)) return IsNull(b);
			return (object)a == (object)b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// Destroys the object at the end of the frame (or after t seconds of stand-in time).
		public static void Destroy(Object obj, float t = 0) {
			if (IsNull(obj)) return;
			Frames.ScheduleDestroy(obj, t);
		}
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so any object that is not already null is
		/// destroyed. Unity refuses to destroy an asset when the flag is false and logs an error
		/// instead.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) {
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}
		public static void DestroyObject(Object obj, float t = 0) { Destroy(obj, t); }

		/// Runs the object's destruction now. GameObjects and components override it.
		internal virtual void DestroyNow() { mDestroyed = true; }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.mParent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.SetSceneTree(SceneManagement.Scene.sDontDestroyOnLoad);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		/// Active objects only, as Unity does: components on active GameObjects, and GameObjects themselves.
		public static Object[] FindObjectsOfType(Type type) {
			var list = new List<Object>();
			foreach (var go in GameObject.sAll.ToArray()) {
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.mComponents) if (!c.mDestroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		// Instantiate: clones a GameObject tree with its components; references inside the tree point at the clones.
		public static Object Instantiate(Object original) { return CloneRoot(original, null, false, null); }
		public static Object Instantiate(Object original, Transform parent) { return CloneRoot(original, parent, false, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return CloneRoot(original, parent, instantiateInWorldSpace, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneRoot(original, null, false, Tuple.Create(position, rotation)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneRoot(original, parent, false, Tuple.Create(position, rotation)); }
		public static T Instantiate<T>(T original) where T : Object { return (T)CloneRoot(original, null, false, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneRoot(original, parent, false, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneRoot(original, parent, worldPositionStays, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneRoot(original, null, false, Tuple.Create(position, rotation)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneRoot(original, parent, false, Tuple.Create(position, rotation)); }

		static Object CloneRoot(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> pose) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null) {
				// A ScriptableObject or other plain asset: a field-by-field copy.
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map, typeof(Object));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject.sSuspendLifeCycle++;
			GameObject root;
			try {
				var pairs = new List<KeyValuePair<Component, Component>>();
				root = CloneTree(srcGo, map, pairs);
				root.name = srcGo.name + "(Clone)";
				foreach (var p in pairs) {
					CopyFields(p.Key, p.Value, map, typeof(Component));
					if (p.Key is Behaviour b) ((Behaviour)p.Value).mEnabled = b.mEnabled;
				}
				if (parent != null) root.transform.SetParent(parent, worldStays);
				if (pose != null) { root.transform.position = pose.Item1; root.transform.rotation = pose.Item2; }
			} finally {
				GameObject.sSuspendLifeCycle--;
			}
			root.RefreshActive(false);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs) {
			var go = new GameObject(src.name);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			go.mActiveSelf = src.mActiveSelf;
			if (src.transform is RectTransform) go.AddComponent<RectTransform>();
			go.transform.CopyLocal(src.transform);
			map[src.transform] = go.transform;
			foreach (var c in src.mComponents) {
				if (c is Transform || c.mDestroyed) continue;
				var copy = go.AddComponentRaw(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.mChildren.ToArray()) {
				var cgo = CloneTree(child.gameObject, map, pairs);
				cgo.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		/// Copies the fields declared below the engine's base classes: a script's serialized fields, as Unity does
		/// (the rest keep their initial values), and every field of the stand-ins' own components.
		/// References to objects inside the tree are remapped to the clones.
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, Type stop) {
			for (Type t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType) {
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject)) break;
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || JsonUtility.IsSerialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map));
			}
		}

		/// Engine objects are remapped (or kept), lists/arrays and [Serializable] classes are copied, the rest is shared.
		static object CloneValue(object v, Dictionary<object, object> map) {
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate) return v;
			if (map.TryGetValue(v, out var m)) return m;
			if (v is Object) return v;
			Type t = v.GetType();
			if (t.IsArray && t.GetArrayRank() == 1) {
				var a = (Array)v;
				var c = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = c;
				for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var l = (IList)Activator.CreateInstance(t);
				map[v] = l;
				foreach (var e in (IList)v) l.Add(CloneValue(e, map));
				return l;
			}
			bool system = t.Namespace != null && t.Namespace.StartsWith("System");
			if (!system && (t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace != "UnityEngine")) {
				// The map is keyed by reference, so two fields that point at one [Serializable]
				// instance still share a single copy in the clone. Unity's serializer stores plain
				// serializable classes inline, so such fields become separate objects after
				// Instantiate.
				object c = t.IsValueType ? v : MemberwiseCopy(v);
				if (!t.IsValueType) map[v] = c;
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(c, CloneValue(f.GetValue(v), map));
				return c;
			}
			return v;
		}
		static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object MemberwiseCopy(object v) { return sMemberwiseClone.Invoke(v, null); }
	}
}
