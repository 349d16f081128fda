// Stand-in for Unity's UnityEngine.GameObject (engine not in the project).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	/// An object in a scene: a name, a Transform, components, and an active flag that drives their life cycle.
	public sealed class GameObject : Object {
		/// Every live GameObject, in creation order (root order within a scene follows it).
		internal static List<GameObject> sAll = new List<GameObject>();
		/// While above zero, activation runs no life cycle (Instantiate builds its tree first).
		internal static int sSuspendLifeCycle;

		internal List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		/// The activeInHierarchy the components were last told of.
		internal bool mActiveNotified;
		internal int mScene;
		/// An asset (a prefab from a bundle): in no scene, never active in the hierarchy, no life cycle.
		internal bool mAsset;
		[ThreadStatic] static bool sMakingAsset;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			mAsset = sMakingAsset;
			sMakingAsset = false;
			if (!mAsset) {
				mScene = Scene.sActive;
				sAll.Add(this);
			}
			AddComponentRaw(typeof(Transform));
			RefreshActive(false);
			if (components != null) foreach (var t in components) AddComponent(t);
		}

		/// A prefab asset (asset bundles): kept out of the scenes, its scripts never woken; Instantiate makes live copies.
		internal static GameObject CreateAsset(string name, params Type[] components) {
			sMakingAsset = true;
			try { return new GameObject(name, components); } finally { sMakingAsset = false; }
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return mTransform; } }
		/// <summary>
		/// Any int is kept here, whereas Unity accepts only layers 0 to 31 and reports an error for
		/// anything else.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag and CompareTag just compares strings, whereas Unity reports
		/// an error for a tag that is not defined in the project.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return mTag == t; }
		public Scene scene { get { return new Scene(mScene); } }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy { get { return activeInTree && !(mTransform?.root.gameObject.mAsset ?? mAsset); } }
		/// Active up to the root (a prefab asset's tree counts, for component searches).
		internal bool activeInTree { get { return mActiveSelf && (mTransform?.mParent == null || mTransform.mParent.gameObject.activeInTree); } }
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) {
			if (mActiveSelf == value || mDestroyed) return;
			mActiveSelf = value;
			RefreshActive(false);
		}

		/// Tells the components of this tree of any change of activeInHierarchy (Awake/OnEnable or OnDisable).
		internal void RefreshActive(bool force) {
			if (sSuspendLifeCycle > 0 || mDestroyed) return;
			bool now = activeInHierarchy;
			if (now != mActiveNotified || force) {
				mActiveNotified = now;
				foreach (var c in mComponents.ToArray()) {
					if (mActiveNotified != now) return; // a script changed it again; that call told the tree
					if (c.mDestroyed || !(c is Behaviour b)) continue;
					if (now) b.Activate(); else b.Deactivate();
				}
				if (!now) foreach (var c in mComponents.ToArray()) (c as MonoBehaviour)?.StopAllCoroutines();
			}
			if (mTransform != null) foreach (var ch in mTransform.mChildren.ToArray()) if (mActiveNotified == now) ch.gameObject.RefreshActive(false);
		}

		/// Moves the tree to a scene; a root moved to no scene (0) becomes an asset.
		internal void SetSceneTree(int scene) {
			mScene = scene;
			if (scene == 0 && !mAsset && mTransform.mParent == null) {
				mAsset = true;
				sAll.Remove(this);
				RefreshActive(false);
			}
			foreach (var ch in mTransform.mChildren) ch.gameObject.SetSceneTree(scene);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (mDestroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = AddComponentRaw(type);
			if (c is Behaviour b && mActiveNotified && sSuspendLifeCycle == 0) b.Activate();
			return c;
		}

		/// Adds a component without running its life cycle; a RectTransform takes the place of the Transform.
		internal Component AddComponentRaw(Type type) {
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent: " + type + " is not a component type");
			if (typeof(Transform).IsAssignableFrom(type) && mTransform != null) {
				if (type.IsInstanceOfType(mTransform)) return mTransform;
				return ReplaceTransform(type);
			}
			Component.sPendingOwner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); } finally { Component.sPendingOwner = null; }
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is Transform t) mTransform = t;
			if (c is MonoBehaviour mb) Frames.sBehaviours.Add(mb);
			return c;
		}

		Component ReplaceTransform(Type type) {
			var old = mTransform;
			Component.sPendingOwner = this;
			Transform t;
			try { t = (Transform)Activator.CreateInstance(type, true); } finally { Component.sPendingOwner = null; }
			t.mGameObject = this;
			t.CopyLocal(old);
			t.mParent = old.mParent;
			if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = t;
			t.mChildren = old.mChildren;
			foreach (var ch in t.mChildren) ch.mParent = t;
			old.mChildren = new List<Transform>();
			old.mParent = null;
			old.mDestroyed = true;
			mComponents[mComponents.IndexOf(old)] = t;
			mTransform = t;
			return t;
		}

		public Component GetComponent(Type type) {
			foreach (var c in mComponents) if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) {
			foreach (var c in mComponents) if (!c.mDestroyed && c.GetType().Name == type) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public Component[] GetComponents(Type type) { return mComponents.Where(c => !c.mDestroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return mComponents.Where(c => !c.mDestroyed && c is T).Cast<T>().ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) {
			if (!includeInactive && !activeInTree) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var ch in mTransform.mChildren) {
				c = ch.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list) {
			if (!includeInactive && !activeInTree) return;
			list.AddRange(GetComponents(type));
			foreach (var ch in mTransform.mChildren) ch.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		public Component GetComponentInParent(Type type) {
			for (Transform t = mTransform; t != null; t = t.mParent)
				if (t.gameObject.activeInTree) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) {
			var list = new List<Component>();
			for (Transform t = mTransform; t != null; t = t.mParent)
				if (includeInactive || t.gameObject.activeInTree) list.AddRange(t.gameObject.GetComponents(type));
			return list.ToArray();
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

		/// Calls the named method on every MonoBehaviour of this object.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool found = false;
			foreach (var c in mComponents.ToArray()) if (c is MonoBehaviour mb && !mb.mDestroyed) found |= mb.CallByName(methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			// The options argument is ignored and a missing receiver is never reported, whereas
			// Unity logs an error under RequireReceiver when no object in the tree takes the
			// message.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (var ch in mTransform.mChildren.ToArray()) ch.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		/// The first active GameObject with this name; a name holding '/' is a path from an object ('/' first: from a root).
		public static GameObject Find(string name) {
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (var go in sAll.ToArray()) {
				if (go.mDestroyed || go.name != first || !go.activeInHierarchy || rootOnly && go.mTransform.mParent != null) continue;
				if (slash < 0) return go;
				var t = go.mTransform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return sAll.Where(g => !g.mDestroyed && g.activeInHierarchy && g.mTag == tag).ToArray(); }

		bool mDying;
		internal override void DestroyNow() {
			if (mDestroyed || mDying) return;
			mDying = true;
			if (mTransform.mParent != null) {
				mTransform.mParent.mChildren.Remove(mTransform);
				mTransform.mParent = null;
			}
			DisableTree();
			DestroyTree();
		}
		void DisableTree() {
			if (mActiveNotified) {
				mActiveNotified = false;
				foreach (var c in mComponents.ToArray()) if (c is Behaviour b && !c.mDestroyed) b.Deactivate();
			}
			foreach (var c in mComponents.ToArray()) (c as MonoBehaviour)?.StopAllCoroutines();
			foreach (var ch in mTransform.mChildren.ToArray()) ch.gameObject.DisableTree();
		}
		void DestroyTree() {
			mDying = true;
			foreach (var c in mComponents.ToArray()) if (!(c is Transform)) c.DestroyComponent();
			foreach (var ch in mTransform.mChildren.ToArray()) ch.gameObject.DestroyTree();
			mTransform.mDestroyed = true;
			mDestroyed = true;
			sAll.Remove(this);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// Base of everything attached to a GameObject.
	public class Component : Object {
		[ThreadStatic] internal static GameObject sPendingOwner;
		internal GameObject mGameObject;

		public Component() { mGameObject = sPendingOwner; sPendingOwner = null; }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject?.transform; } }
		public override string name { get { return mGameObject?.name; } set { if (mGameObject != null) mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool CompareTag(string t) { return mGameObject.CompareTag(t); }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return mGameObject.TryGetComponent(out component); }
		public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { mGameObject.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return mGameObject.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return mGameObject.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return mGameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { mGameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { mGameObject.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return mGameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public Component[] GetComponentsInParent(Type t, bool includeInactive = false) { return mGameObject.GetComponentsInParent(t, includeInactive); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return mGameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { mGameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { mGameObject.BroadcastMessage(methodName, parameter, options); }

		internal override void DestroyNow() {
			if (mDestroyed) return;
			if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
			if (this is Behaviour b && mGameObject != null && mGameObject.mActiveNotified) b.Deactivate();
			(this as MonoBehaviour)?.StopAllCoroutines();
			DestroyComponent();
		}
		/// Runs OnDestroy (for a behaviour that woke) and takes the component off its object.
		internal virtual void DestroyComponent() {
			mDestroyed = true;
			mGameObject?.mComponents.Remove(this);
		}
	}

	/// A component that can be enabled and disabled.
	public class Behaviour : Component {
		internal bool mEnabled = true;
		internal bool mAwoken;
		/// OnEnable ran and OnDisable hasn't since.
		internal bool mEnabledNotified;

		public bool enabled {
			get { return mEnabled; }
			set {
				if (mEnabled == value) return;
				mEnabled = value;
				if (mDestroyed || !mAwoken || mGameObject == null || !mGameObject.mActiveNotified) return;
				if (!value) Deactivate();
				else if (!mEnabledNotified) { mEnabledNotified = true; OnEnableCalled(); }
			}
		}
		public bool isActiveAndEnabled { get { return mEnabledNotified && !mDestroyed; } }

		/// The object became active: Awake once, then OnEnable if enabled.
		internal void Activate() {
			if (!mAwoken) { mAwoken = true; AwakeCalled(); }
			if (mEnabled && !mEnabledNotified && !mDestroyed && mGameObject.mActiveNotified) { mEnabledNotified = true; OnEnableCalled(); }
		}
		internal void Deactivate() {
			if (mEnabledNotified) { mEnabledNotified = false; OnDisableCalled(); }
		}
		internal virtual void AwakeCalled() { }
		internal virtual void OnEnableCalled() { }
		internal virtual void OnDisableCalled() { }
	}

	/// Asset objects with serialized fields (loaded from JSON in the stand-in).
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className) {
			var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(x => x != null);
			return t == null ? null : CreateInstance(t);
		}
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			so.Wake();
			return so;
		}
		/// An asset of this type read from JSON (Resources, asset bundles): fields from the JSON, then Awake and OnEnable.
		internal static ScriptableObject CreateFromJson(Type type, string json, string name) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = name;
			if (!string.IsNullOrEmpty(json)) JsonUtility.FromJsonOverwrite(json, so);
			so.Wake();
			return so;
		}
		void Wake() {
			LifeCycle.Call(this, "Awake");
			LifeCycle.Call(this, "OnEnable");
		}
		internal override void DestroyNow() {
			if (mDestroyed) return;
			LifeCycle.Call(this, "OnDisable");
			LifeCycle.Call(this, "OnDestroy");
			mDestroyed = true;
		}
	}
}
